using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using log4net;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Interlock
{
	/// <summary>
	/// Only RestrictedState and the type list are data members; clientId and logId are not
	/// serialized.
	/// </summary>
	[DataContract(Name = "InterlockStateRestrictionInfo", Namespace = "http://schemas.example/saturn/common/systemcontrol/interlock")]
	public class InterlockStateRestrictionInfo
	{
		/// <summary>
		/// A record is never created empty: it always starts with the restriction that caused it.
		/// </summary>
		public InterlockStateRestrictionInfo(string clientId, InterlockType interlockType,InterlockState restrictedState, InterlockRestrictionReason restrictionReason, InterlockOrigin interlockOrigin)
		{
            this.clientId = clientId;
            logId = "InterlockStateRestrictionInfo (" + clientId + ")";
            RestrictedState = restrictedState;

            // Initialize a thread-safe collection of interlock type restrictions holding the initial restriction
            interlockTypeRestrictions = new SynchronizedCollection<InterlockTypeRestrictionInfo>()
            {
                new InterlockTypeRestrictionInfo(interlockType, restrictionReason, interlockOrigin)
            };
        }

        /// <summary>
        /// The method adds a restriction for the provided restriction type. If restrictions of the same type already exist then the same object is added (just sets the different reason of the same InterlockType).
        /// It is being called when the method AddInterlockRestriction is called and only if there is an existinf restriction for the InterlockStateRestrictionInfo.
        /// </summary>
        /// <param name="interlockType"></param>
        /// <param name="restrictionReason"></param>
        /// <param name="interlockOrigin"></param>
        public void AddRestriction(InterlockType interlockType, InterlockRestrictionReason restrictionReason, InterlockOrigin interlockOrigin)
        {   
            // Find the IterlockTypeRestriction(s) of the same type and store it, if none, which means that there is no a restriction of the same type (interlock type), create a new IterlockTypeRestriction instance 
            InterlockTypeRestrictionInfo interlockTypeRestrictionInfo = interlockTypeRestrictions.Where(r => r.InterlockType == interlockType).SingleOrDefault();
            // At most one type entry per InterlockType; further restrictions of that type become
            // additional reasons on the same entry.
            if (interlockTypeRestrictionInfo == null)
            {
                interlockTypeRestrictions.Add(new InterlockTypeRestrictionInfo(interlockType, restrictionReason, interlockOrigin));
            }
            else
            {
                interlockTypeRestrictionInfo.AddRestrictionReason(restrictionReason, interlockOrigin);
            }
        }

        /// <summary>
        /// Read-only copy of the private interlockTypeRestrictions collection in order to expose the data to the public.
        /// </summary>
        public ReadOnlyCollection<InterlockTypeRestrictionInfo> InterlockTypeRestrictions
        {
            get
            {
                return interlockTypeRestrictions.ToList().AsReadOnly();
            }
        }

        /// <summary>
        /// Remove a restriction based on the provided parameters (type,reason and origin) which means that the restarction is being resolving 
        /// </summary>
        /// <param name="interlockType"></param>
        /// <param name="restrictionReason"></param>
        /// <param name="interlockOrigin"></param>
        /// <returns></returns>
        public bool RemoveRestriction(InterlockType interlockType, InterlockRestrictionReason restrictionReason, InterlockOrigin interlockOrigin)
        {
            // Returns false when no entry of that type exists, which the manager treats as nothing
            // removed and leaves the state bit unchanged.
            InterlockTypeRestrictionInfo interlockTypeRestrictionInfo = interlockTypeRestrictions.Where(r => r.InterlockType == interlockType).SingleOrDefault();
            if (interlockTypeRestrictionInfo == null)
            {
                return false;
            } 
            bool restrictionCountResolved = interlockTypeRestrictionInfo.RemoveRestrictionReason(restrictionReason, interlockOrigin);
            // If restriction for restricted state (in interlockTypeRestrictions ) has been resolved, remove it from interlock restriction(s).
            if (!interlockTypeRestrictionInfo.RestrictionReasons.Any())
            {
                // An emptied type entry is dropped so an empty InterlockTypeRestrictions means the
                // state has no restrictions left.
                interlockTypeRestrictions.Remove(interlockTypeRestrictionInfo);
            }
            return restrictionCountResolved;
        }

        /// <summary>
        /// Remove all restrictions of a specific origin for a specific InterlockStateRestrictionInfo
        /// </summary>
        /// <param name="interlockOrigin"></param>
        public void RemoveRestrictions(InterlockOrigin interlockOrigin)
        {
            // Initialize a list to hold interLock restrictions to be removed from the collection outside the foreach-block
            Collection<InterlockTypeRestrictionInfo> restrictionsToBeRemoved = new Collection<InterlockTypeRestrictionInfo>();

            // Iterates the read-only snapshot, so removing from the underlying collection inside
            // this method is allowed.
            foreach (var item in this.InterlockTypeRestrictions)
            {
                item.RemoveRestrictionReasons(interlockOrigin);

                // Check if there are left any restrictions and if not
                if (!item.RestrictionReasons.Any())
                {
                    // Add the restriction to the collection of items to be removed from the collection outside the foreach-block to avoid modification of the enumerable collection.
                    restrictionsToBeRemoved.Add(item);
                }
            }
            // Iterate the restrictionsToBeRemoved collection for removal outside the foreach-block
            foreach (var item in restrictionsToBeRemoved)
            {
                interlockTypeRestrictions.Remove(item);
            }
        }

        /// <summary>
        /// Remove all the restrictions of the provided interlock type
        /// </summary>
        /// <param name="interlockType"></param>
        public void RemoveRestrictions(InterlockType interlockType)
        {
            // The Where is lazily evaluated over a snapshot copy, so removing from the real
            // collection while iterating does not disturb the enumeration.
            IEnumerable<InterlockTypeRestrictionInfo> restrictionsToRemove = InterlockTypeRestrictions.Where(r => r.InterlockType == interlockType);
            foreach (InterlockTypeRestrictionInfo restriction in restrictionsToRemove)
            {
                interlockTypeRestrictions.Remove(restriction);
            }
        }
        
        /// <summary>
        /// The interlock state which is restricted
        /// </summary>
        [DataMember]
        public InterlockState RestrictedState { get; private set; }
      
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly string clientId;
        private readonly string logId;

        [DataMember]
        private readonly SynchronizedCollection<InterlockTypeRestrictionInfo> interlockTypeRestrictions;
	}
}
