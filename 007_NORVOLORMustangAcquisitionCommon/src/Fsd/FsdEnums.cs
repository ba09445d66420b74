using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Fsd
{
	/// <summary>
	/// FSD Acquisition modes
	/// </summary>
    [DataContract (Name = "FsdAcquisitionMode", Namespace = "http://vendor.example/saturn/common/fsd")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum FsdAcquisitionMode
	{
		/// <summary>
		/// Unknown: error?
		/// </summary>
		[EnumMember]
		Unknown = 0,
		
		/// <summary>
		/// ADC - Hardware Aquistion
		/// </summary>
		[EnumMember]
		AdcCapture = 1,

		/// <summary>
		/// External Detector - Standard DMA Aquisition
		/// </summary>
		[EnumMember]
		Normal = 2,

		/// <summary>
		/// External Detector - Single Sample event
		/// </summary>
		[EnumMember]
		SingleSample = 3,
	}

	/// <summary>
	/// ADC Capture Mode trigger sources
	/// </summary>
    [DataContract (Name = "FsdAdcCaptureTriggerSource", Namespace = "http://vendor.example/saturn/common/fsd")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum FsdAdcCaptureTriggerSource
	{
		/// <summary>
		/// Unknown: error?
		/// </summary>
		[EnumMember]
		Unknown = 0,
		
		/// <summary>
		/// External source, with rising and/or falling edges configured
		/// </summary>
		[EnumMember]
		External = 1,

		/// <summary>
		/// A single sample will be taken after the pre-settling period
		/// </summary>
		[EnumMember]
		Immediate = 2,
	}
}
