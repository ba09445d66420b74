/*
 * Holds, for one interlock type, the reason/origin entries that keep it in force, starting with
 * the one given to the constructor. InterlockStateRestrictionInfo drops the whole object once
 * RestrictionReasons is empty. Entries live in a synchronized collection and are exposed only as
 * copies.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Interlock
{
	[DataContract(Name = "InterlockTypeRestrictionInfo", Namespace = "http://schemas.example/saturn/common/systemcontrol/interlock")]
	public class InterlockTypeRestrictionInfo
	{
		public InterlockTypeRestrictionInfo(InterlockType interlockType, InterlockRestrictionReason interlockRestrictionReason, InterlockOrigin interlockOrigin)
		{
			InterlockType = interlockType;

			interlockRestrictionReasons = new SynchronizedCollection<InterlockRestrictionReasonInfo>()
			{
				new InterlockRestrictionReasonInfo(interlockRestrictionReason, interlockOrigin)
			};
		}

		public void AddRestrictionReason(InterlockRestrictionReason interlockRestrictionReason, InterlockOrigin interlockOrigin)
		{
			// Duplicates are kept: adding the same reason and origin twice stores two entries, and
			// each needs its own RemoveRestrictionReason call.
			interlockRestrictionReasons.Add(new InterlockRestrictionReasonInfo(interlockRestrictionReason, interlockOrigin));
		}

        [DataMember]
		public InterlockType InterlockType { get; private set; }

        /// <summary>
        /// Remove an interlock restriction based on restriction reason and origin
        /// </summary>
        /// <param name="interlockRestrictionReason"></param>
        /// <param name="interlockOrigin"></param>
        /// <returns></returns>
		public bool RemoveRestrictionReason(InterlockRestrictionReason interlockRestrictionReason, InterlockOrigin interlockOrigin)
		{
			// Only the first entry matching both reason and origin is removed. The method returns
			// false when no entry matches.
			InterlockRestrictionReasonInfo restrictionToBeRemoved = interlockRestrictionReasons.Where(r => r.InterlockRestrictionReason == interlockRestrictionReason && r.InterlockOrigin == interlockOrigin).FirstOrDefault();
			if (restrictionToBeRemoved == null)
			{
				return false;
			}
			return interlockRestrictionReasons.Remove(restrictionToBeRemoved);
		}
        
        /// <summary>
        /// Remove an interlock restriction for specific origin
        /// </summary>
        /// <param name="interlockOrigin"></param>
		public void RemoveRestrictionReasons(InterlockOrigin interlockOrigin)
		{
			// Enumerates the copy from RestrictionReasons, so removing from the underlying
			// collection inside the loop does not disturb the enumeration; every entry of that
			// origin is removed.
			IEnumerable<InterlockRestrictionReasonInfo> restrictionsToRemove = this.RestrictionReasons.Where(r => r.InterlockOrigin == interlockOrigin);
			foreach (InterlockRestrictionReasonInfo restriction in restrictionsToRemove)
			{
				interlockRestrictionReasons.Remove(restriction);
			}                     
		}

        /// <summary>
        /// Read-only copy of the restriction reasons for the outside components with the purpose to enumerate it.
        /// </summary>
		public ReadOnlyCollection<InterlockRestrictionReasonInfo> RestrictionReasons
		{
			// ToList snapshot: a collection already returned does not see later additions or
			// removals.
			get { return this.interlockRestrictionReasons.ToList().AsReadOnly(); }
		}

		[DataMember]
		private readonly SynchronizedCollection<InterlockRestrictionReasonInfo> interlockRestrictionReasons;
	}
}
