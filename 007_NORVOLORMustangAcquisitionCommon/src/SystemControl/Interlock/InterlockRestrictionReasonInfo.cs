using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Interlock
{
	/// <summary>
	/// A class to contain the interlock restriction reasons and origin.
	/// </summary>
	[DataContract(Name = "InterlockRestrictionReasonInfo", Namespace = "http://vendor.example/saturn/common/systemcontrol/interlock")]
	public class InterlockRestrictionReasonInfo
	{
		/// <summary>
		/// 	Constructor
		/// </summary>
		/// <param name="interlockRestrictionReason">The interlock restriction reasons.</param>
		/// <param name="interlockOrigin">The interlock origin.</param>
		public InterlockRestrictionReasonInfo
		(InterlockRestrictionReason interlockRestrictionReason
		, InterlockOrigin interlockOrigin)
		{
			// The setters are private, so the values are fixed after construction. DataContract
			// deserialization fills them through those setters without calling this constructor.
			InterlockRestrictionReason = interlockRestrictionReason;
			InterlockOrigin = interlockOrigin;
		}

		/// <summary>
		///		The interlock origin.
		/// </summary>
		[DataMember]
		public InterlockOrigin InterlockOrigin { get; private set; }

		/// <summary>
		///		The interlock restriction reasons.
		/// </summary>
		[DataMember]
		public InterlockRestrictionReason InterlockRestrictionReason { get; private set; }
	}
}
