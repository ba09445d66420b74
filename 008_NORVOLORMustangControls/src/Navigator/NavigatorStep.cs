namespace NORVOLOR.Mustang.Controls.Navigator
{
    /// <summary>
    /// Contains information for a single navigator step
    /// </summary>
    internal class NavigatorStep
    {
        /// <summary>
        /// Initializes a new instance of the NavigatorStep class.
        /// </summary>
        public NavigatorStep(string caption)
        {
            // The caption is fixed when the step is created. This object is the button's Content,
            // so the template shows it.
            Caption = caption;
        }

        /// <summary>
        /// Gets the caption.
        /// </summary>
        public string Caption { get; private set; }
    }
}
