/*
 * Lists the FSD property identifiers. Each one carries a Property attribute that gives its display
 * text, its value type and, for some, its units. DataContract and EnumMember expose every member
 * to WCF serialization by name, and StringEnumConverter makes Json.NET write the member name
 * rather than the number, so renaming a member changes both wire forms. Every value is set
 * explicitly, from Unknown = 0 up to SynchronizationMode = 30, so a member's number does not
 * depend on where it sits in the list.
 */
using System.Runtime.Serialization;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Fsd
{
	[DataContract(Name = "FsdPropertyId", Namespace = "http://acquisition.example/saturn/common/fsd")]
	[JsonConverter(typeof(StringEnumConverter))]
	public enum FsdPropertyId
	{
		/// <summary>
		/// Unknown is 0, the value an unset field of this enum holds by default, and it has no
		/// Property attribute.
		/// </summary>
		[EnumMember]
		Unknown = 0,

		[EnumMember]
		[Property(DisplayString = "Acquisition mode", ValueType=typeof(FsdAcquisitionMode))]
		AcquisitionMode = 1,

		[EnumMember]
		[Property(DisplayString = "Trigger source for adc capture mode", ValueType=typeof(FsdAdcCaptureTriggerSource))]
		AdcCaptureTriggerSource = 2,

		[EnumMember]
		[Property(DisplayString = "Current ADC value", ValueType=typeof(uint))]
		AdcCurrent = 3,

		[EnumMember]
		[Property(DisplayString = "Current sum of ADC values", ValueType=typeof(int))]
		AdcSum = 4,

		[EnumMember]
		[Property(DisplayString = "ADC Value source", ValueType=typeof(byte))]
		AdcValueSource = 5,

		/// <summary>
		/// ImagingPropertyId has a DataBytesSent with the same units and value type but with the
		/// number 8, so like-named members of the two enums do not share numbers.
		/// </summary>
		[EnumMember]
		[Property(DisplayString = "Data bytes sent", ValueType=typeof(ulong), Units="Bytes")]
		DataBytesSent = 6,

		[EnumMember]
		[Property(DisplayString = "Data port number", ValueType=typeof(int))]
		DataPortNumber = 7,

		[EnumMember]
		[Property(DisplayString = "Denominator", ValueType=typeof(ushort))]
		Denominator = 8,

		[EnumMember]
		[Property(DisplayString = "Denominator (raw value)", ValueType=typeof(ushort))]
		DenominatorRawValue = 9,

		[EnumMember]
		[Property(DisplayString = "Digital gain", ValueType=typeof(double))]
		DigitalGain = 10,

		[EnumMember]
		[Property(DisplayString = "Digital gain (raw)", ValueType=typeof(double))]
		DigitalGain_Raw = 11,

		/// <summary>
		/// This member declares only a display string and gives no ValueType, unlike the other
		/// tagged members here.
		/// </summary>
		[EnumMember]
		[Property(DisplayString = "Dump all registers")]
		DumpAllRegisters = 12,

		[EnumMember]
		[Property(DisplayString = "Dump configuration on start", ValueType=typeof(bool))]
		DumpConfigurationOnStart = 13,

		[EnumMember]
		[Property(DisplayString = "Dump register writes", ValueType=typeof(bool))]
		DumpRegisterWrites = 14,

		[EnumMember]
		[Property(DisplayString = "Dump state changes", ValueType=typeof(bool))]
		DumpStateChanges = 15,

		[EnumMember]
		[Property(DisplayString = "Dwell", ValueType=typeof(double), Units="\u00B5s")]		//u00B5=Greek small letter mu
		Dwell_us = 16,
		
		[EnumMember]
		[Property(DisplayString = "Enable", ValueType=typeof(bool))]
		Enable = 17,

		[EnumMember]
		[Property(DisplayString = "Invert", ValueType=typeof(bool))]
		Invert = 18,

		[EnumMember]
		[Property(DisplayString = "Maximum pixel value", ValueType=typeof(uint))]
		MaximumPixelValue = 19,

		[EnumMember]
		[Property(DisplayString = "Number of fsd inputs", ValueType=typeof(byte))]
		NumberOfInputs = 20,
		
		[EnumMember]
		[Property(DisplayString = "Number of samples", ValueType=typeof(ushort))]
		NumberOfSamples = 21,

		/// <summary>
		/// Typed as sbyte, so its values run from -128 to 127, while Denominator is a ushort
		/// running from 0 to 65535.
		/// </summary>
		[EnumMember]
		[Property(DisplayString = "Numerator", ValueType=typeof(sbyte))]
		Numerator = 22,

		[EnumMember]
		[Property(DisplayString = "Pedestal", ValueType=typeof(uint))]
		Pedestal = 23,
		
		[EnumMember]
		[Property(DisplayString = "Pedestal default", ValueType = typeof(uint))]
		PedestalDefault = 24,

		[EnumMember]
		[Property(DisplayString = "Sample time", ValueType=typeof(double), Units="ns")]
		SampleTime_ns = 25,

		[EnumMember]
		[Property(DisplayString = "Sensor location", ValueType = typeof(SensorLocation))]
		SensorLocation = 26,

		[EnumMember]
		[Property(DisplayString = "Simulated data", ValueType=typeof(bool))]
		SimulatedData = 27,

		[EnumMember]
		[Property(DisplayString = "Simulated height", ValueType=typeof(ushort))]
		SimulatedHeight = 28,

		[EnumMember]
		[Property(DisplayString = "Simulated width", ValueType=typeof(ushort))]
		SimulatedWidth = 29,

		/// <summary>
		/// This is the highest value, 30. A new member needs a fresh number, because reusing an
		/// existing one would give two names the same value.
		/// </summary>
		[EnumMember]
		[Property(DisplayString = "Synchronization mode", ValueType=typeof(FsdSynchronizationMode))]
		SynchronizationMode = 30,
	}
}
