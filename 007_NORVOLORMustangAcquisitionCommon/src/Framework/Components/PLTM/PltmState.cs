using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.PLTM
{
    /// <summary>
    /// The current state of the PLTM
    /// </summary>
    [DataContract (Name = "PltmState", Namespace = "http://vendor.example/saturn/common/components/pltm")]
    [JsonConverter (typeof (StringEnumConverter))]
    public enum PltmState
    {
		/// <summary>
		/// Zero is kept as Unknown so a default state is never read as Idle.
		/// </summary>
		[EnumMember]
		Unknown               = 0,

		/// <summary>
		/// not idle, but otherwise in a state other than the well-defined defined below. Implies an unknown situation.
		/// </summary>
		[EnumMember]
		Busy                  = 1,

		/// <summary>
		/// An AXI transaction timed out.
		/// </summary>
		[EnumMember]
		Error_AxiTimeout      = 2,

		/// <summary>
		/// The last AXI4/AXI Stream response from the host was not "Ok".
		/// </summary>
		[EnumMember]
		Error_BadAxiResponse  = 3,

		/// <summary>
		/// The last CRC calculated by the PLTM CRC Module does not equal the value that was received with the ParameterList by the  Host Interface
		/// </summary>
		[EnumMember]
		Error_IncorrectCrc    = 4,

		/// <summary>
		/// The setting of dma_control_req is not one of the defined codes shown above.
		/// </summary>
		[EnumMember]
		Error_InvalidDmaControlRequest = 5,

		/// <summary>
		/// The last Parameter Id included in a ParameterList is undefined, so list processing cannot proceed
		/// </summary>
		[EnumMember]
		Error_UndefinedPid    = 6,

		/// <summary>
		/// DMA transfer field of parameter registers has code 00, MainCPUDone = 1 and no errorFifo => systemBusy = 0
		/// </summary>
		[EnumMember]
		Idle                  = 7,

		/// <summary>
		/// List transfer was paused by the host interface after processing of the current parameter list item has completed.
		/// notified by interrupt => systemError = 0,  after the dma pause bit in the parameter register is cleared
		/// </summary>
		[EnumMember]
		Paused                = 8,

		/// <summary>
		/// Pause active - but PLTM is processing - interim state
		/// </summary>
		[EnumMember]
		Pausing               = 9, // opcode written == 3 but interrupt has not fired
	}
}
