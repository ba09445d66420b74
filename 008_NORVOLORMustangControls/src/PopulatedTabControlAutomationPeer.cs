namespace NORVOLOR.Mustang.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Automation.Peers;

    /// <summary>
    ///  Provides class PopulatedTabControlAutomationPeer which defines AutomationPeer for the PopulatedTabControl element.
    ///  Extends <see cref="System.Windows.Automation.Peers.FrameworkElementAutomationPeer"/>.
    /// </summary>    
    public class PopulatedTabControlAutomationPeer : FrameworkElementAutomationPeer
    {
        #region Constructor

        /// <summary>
        /// Creates the new instance of the PopulatedTabControlAutomationPeer class.
        /// </summary>
        /// <param name="peerOwner">Indicates the object to be associated with this AutomationPeer.</param>
        /// <exception cref="ArgumentException">Argument is not of type <see cref="NORVOLOR.Mustang.Controls.PopulatedTabControl"/>.</exception>
        public PopulatedTabControlAutomationPeer(FrameworkElement peerOwner)
            : base(peerOwner)
        {
            // The PeerOwner cast depends on this check, so a peer for any other element fails at
            // construction instead of on first use.
            if (!(peerOwner is PopulatedTabControl))
            {
                throw new ArgumentException("Automation Test Error argument is not of type PopulatedTabControl");
            }
        }

        #endregion

        #region Other methods

        /// <summary>
        /// Returns children of the Parent controls PartItemsHolder as a list of <see cref="System.Windows.Automation.Peers.AutomationPeer"/>.
        /// If it extracts a null list it will create a new one and return.
        /// </summary>
        /// <returns>List of PartItemsHolder children as <see cref="System.Windows.Automation.Peers.AutomationPeer"/>.</returns>
        protected override List<AutomationPeer> GetChildrenCore()
        {
            // The base children are extended with the peer of PartItemsHolder so that automation
            // clients can reach the tab contents.
            var automationPeerList = base.GetChildrenCore();
            // A null base list gives an empty list, and in that case the items-holder peer is not
            // added.
            if (automationPeerList == null)
            {
                return new List<AutomationPeer>();
            }

            var statusControl = PeerOwner;
            if (statusControl == null)
            {
                // Each missing step returns the base children unchanged instead of failing.
                return automationPeerList;
            }

            var partItemsHolder = statusControl.PartItemsHolder;
            if (partItemsHolder == null)
            {
                return automationPeerList;
            }

            var tabControlAutomationPeer = UIElementAutomationPeer.CreatePeerForElement(partItemsHolder);
            if (tabControlAutomationPeer == null)
            {
                return automationPeerList;
            }

            automationPeerList.Add(tabControlAutomationPeer);

            return automationPeerList;
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// Get the Owning PopulatedTabControl.
        /// </summary>
        private PopulatedTabControl PeerOwner
        {
            get { return (PopulatedTabControl)this.Owner; }
        }

        #endregion
    }
}
