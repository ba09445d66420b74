using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.PLTM
{
	/// <summary>
	/// PLTM Property IDs
	/// </summary>
    [DataContract(Name = "PltmPropertyId", Namespace = "http://vendor.example/saturn/common/components/pltm")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum PltmPropertyId
	{
		/// <summary>
		/// Unknown (error) Property
		/// </summary>
		[EnumMember]
		Unknown = 0,

		/// <summary>
		/// The transfer state of the current ParameterLists
		/// </summary>
		[EnumMember]
		[Property (DisplayString = "The transfer state of the current ParameterLists", ValueType = typeof (string))]
		CurrentParameterListTransferState = 1,

		/// <summary>
		/// Dump all PLTM registers
		/// </summary>
		[EnumMember]
		[Property (DisplayString = "Dump all registers")]
		DumpAllRegisters = 2,

		/// <summary>
		/// Dump PLTM register writes
		/// </summary>
		[EnumMember]
		[Property (DisplayString = "Dump register writes", ValueType = typeof (bool))]
		DumpRegisterWrites = 3,

		/// <summary>
		/// Dump PLTM state change
		/// </summary>
		[EnumMember]
		[Property (DisplayString = "Dump state changes", ValueType = typeof (bool))]
		DumpStateChanges = 4,

		/// <summary>
		/// Register address of error or the end address
		/// </summary>
		[EnumMember]
		[Property (DisplayString = "Address of error or the end address", ValueType = typeof (uint))]
		EndOrErrorAddress = 5,

		/// <summary>
		/// PLTM error Register : ParameterList Item as it occurred (raw)
		/// </summary>
		[EnumMember]
		[Property (DisplayString = "The ParameterListItem which caused the error", ValueType = typeof (uint))]
		ErrorParameterListItem = 6,

		/// <summary>
		/// PLTM error Register : ParameterList Item as it occurred (decompiled)
		/// </summary>
		[EnumMember]
		[Property (DisplayString = "The ParameterListItem which caused the error", ValueType = typeof (string))]
		ErrorParameterListItemDecompiled = 7,

		/// <summary>
		/// Inject a single Parameter List Item
		/// </summary>
		[EnumMember]
		[Property (DisplayString = "Inject ParameterListItem", ValueType = typeof (uint))]
		InjectParameterListItem = 8,

		/// <summary>
		/// This is read-only state, true while an injected parameter list item is still being
		/// processed.
		/// </summary>
		[EnumMember]
		[Property (DisplayString = "PLTM Injection state busy", ValueType = typeof (bool))]
		InjectParameterListItemStateBusy = 9,

		/// <summary>
		/// A DMA transfer control request should be controlled with this property
		/// </summary>
		[EnumMember]
		[Property(DisplayString = "DMA transfer control request", ValueType = typeof(PltmControl))]
		ParameterListControl = 10,

		/// <summary>
		/// Get PltmStateInfo
		/// </summary>
		[EnumMember]
		[Property(DisplayString = "PLTM state information", ValueType = typeof(PltmStateInfo))]
		PltmStateInfo = 11,

		/// <summary>
		/// Number of "FIFO-ed" Parameter Lists  (batches) Queue might be a better term
		/// </summary>
		[EnumMember]
		[Property (DisplayString = "Number of Queued Parameter Lists", ValueType = typeof (int))]
		QueuedParameterLists = 12,

		/// <summary>
		/// Paired with EndOrErrorAddress, which reports the end address or the address where an
		/// error occurred.
		/// </summary>
		[EnumMember]
		[Property (DisplayString = "PLTM Start address", ValueType = typeof (uint))]
		StartAddress = 13,
	}
}
