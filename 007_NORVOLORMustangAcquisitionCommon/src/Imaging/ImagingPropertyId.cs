/*
 * Lists the imaging property identifiers. Each one is tagged with a Property attribute that gives
 * its display text and, for most, a value type, units or a format string. DataContract and
 * EnumMember serialize members by name, and StringEnumConverter makes JSON carry the names too, so
 * renaming a member changes both wire forms. Values are explicit, from Unknown = 0 up to
 * AdcErrorDetected = 30, and they do not line up with FsdPropertyId: for example, DataPortNumber
 * is 7 there and 9 here.
 */
using System.Runtime.Serialization;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging
{
	[DataContract(Name = "ImagingPropertyId", Namespace = "http://acquisition.example/saturn/common/imaging")]
	[JsonConverter(typeof(StringEnumConverter))]
	public enum ImagingPropertyId
	{
		[EnumMember]
		Unknown = 0,

		[EnumMember]
		[Property(DisplayString = "Acquiring", ValueType = typeof(bool))]
		Acquiring = 1,

		[EnumMember]
		[Property(DisplayString = "Acquisition mode", ValueType = typeof(ImagingAcquisitionMode))]
		AcquisitionMode = 2,

		/// <summary>
		/// Declares no ValueType. DumpAllRegisters, StartAcquisition and StopAcquisition also
		/// declare none.
		/// </summary>
		[EnumMember]
		[Property(DisplayString = "Pl Acquisition state")]
		PlAcquisitionState = 3,

		[EnumMember]
		[Property(DisplayString = "Adc - current value", ValueType=typeof(uint))]
		AdcCurrent = 4,

		[EnumMember]
		[Property(DisplayString = "Adc - sum of values", ValueType=typeof(uint))]
		AdcSum = 5,

		[EnumMember]
		[Property(DisplayString = "Adc value source", ValueType=typeof(byte))]
		AdcValueSource = 6,

		[EnumMember]
		[Property(DisplayString = "Adc width", ValueType=typeof(byte))]
		AdcWidth = 7,

		[EnumMember]
		[Property(DisplayString = "Data bytes sent", Units="Bytes", ValueType=typeof(ulong))]
		DataBytesSent = 8,

		[EnumMember]
		[Property(DisplayString = "Data port number", ValueType=typeof(int))]
		DataPortNumber = 9,

		[EnumMember]
		[Property(DisplayString = "Digital gain", ValueType=typeof(double))]
		DigitalGain = 10,

		[EnumMember]
		[Property(DisplayString = "Dump all registers")]
		DumpAllRegisters = 11,

		[EnumMember]
		[Property(DisplayString = "Dump register writes", ValueType=typeof(bool))]
		DumpRegisterWrites = 12,

		[EnumMember]
		[Property(DisplayString = "Dump state changes", ValueType=typeof(bool))]
		DumpStateChanges = 13,

		[EnumMember]
		[Property(DisplayString = "Dwell", ValueType=typeof(double), Units="\u00B5s")]		//u00B5=Greek small letter mu
		Dwell_us = 14,

		[EnumMember]
		[Property(DisplayString = "Enable", ValueType=typeof(bool))]
		Enable = 15,

		[EnumMember]
		[Property(DisplayString = "Attenuation", ValueType=typeof(ImagingAttenuation))]
		ImagingAttenuation = 16,

		[EnumMember]
		[Property(DisplayString = "Voltages", ValueType=typeof(ImagingInputVoltages))]
		ImagingInputVoltages = 17,

		[EnumMember]
		[Property(DisplayString = "Imaging synchronization mode", ValueType=typeof(ImagingSynchronizationMode))]
		ImagingSynchronizationMode = 18,

		[EnumMember]
		[Property(DisplayString = "Imaging trigger source", ValueType=typeof(ImagingTriggerSource))]
		ImagingTriggerSource = 19,

		[EnumMember]
		[Property(DisplayString = "Invert", ValueType=typeof(bool))]
		Invert = 20,

		/// <summary>
		/// The only member with a FormatString. As a .NET format, "f3" gives fixed-point with three
		/// decimals, so 2.5 would render as 2.500.
		/// </summary>
		[EnumMember]
		[Property(DisplayString = "Maximum adc voltage", FormatString="f3", Units="V", ValueType=typeof(double))]
		MaximumAdcVoltage = 21,

		[EnumMember]
		[Property(DisplayString = "Number of image inputs", ValueType=typeof(byte))]
		NumberOfInputs = 22,

		[EnumMember]
		[Property(DisplayString = "Number of samples", ValueType=typeof(uint))]
		NumberOfSamples = 23,

		[EnumMember]
		[Property(DisplayString = "Number of samples discarded", ValueType=typeof(uint))]
		NumberOfSamplesDiscarded = 24,

		[EnumMember]
		[Property(DisplayString = "Offset", Units="V", ValueType=typeof(double))]
		Offset = 25,

		[EnumMember]
		[Property(DisplayString = "Pedestal", ValueType=typeof(uint))]
		Pedestal = 26,

		[EnumMember]
		[Property(DisplayString = "Scan info in data stream enable", ValueType = typeof(bool))]
		ScanInfoInDataStreamEnable = 27,

		[EnumMember]
		[Property(DisplayString = "Start acquisition command")]
		StartAcquisition = 28,

		[EnumMember]
		[Property(DisplayString = "Stop acquisition command")]
		StopAcquisition = 29,

		/// <summary>
		/// AdcErrorDetected holds the highest value, 30, so a new member needs 31 or a number not
		/// yet used.
		/// </summary>
		[EnumMember]
		[Property(DisplayString = "Adc error detected", ValueType = typeof(bool))]
		AdcErrorDetected = 30,
	}
}
