/*
 * Describes the allowed ranges of three float sensor calibration settings, TOffset, VOffset and
 * VPerC, together with their write access. Each range becomes a range validator that includes both
 * Min and Max. These validators are either combined so that a value must meet all three, or picked
 * one at a time by property name. WriteAccess is stored through a wrapper field, and the JSON and
 * data contract serializers carry that field, not the property.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using Newtonsoft.Json;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.TM3000
{
    [Serializable]
    [DataContract(Name = "SensorCalibrationCapabilities", Namespace = "http://contracts.example/saturn/common/ed/detector/tm3000")]
    public class SensorCalibrationCapabilities : ICapability, ICapabilityValidator 
    {
        /// <summary>
        /// Without an explicit access level, the capabilities get WriteAccess.None.
        /// </summary>
        public SensorCalibrationCapabilities (CapabilityRange<float> tOffsetCapabilities, CapabilityRange<float> vOffsetCapabilities, CapabilityRange<float> vPerCCapabilities)
            :this(tOffsetCapabilities, vOffsetCapabilities, vPerCCapabilities,  WriteAccess.None)
        {
        }

        public SensorCalibrationCapabilities(CapabilityRange<float> tOffsetCapabilities, CapabilityRange<float> vOffsetCapabilities, CapabilityRange<float> vPerCCapabilities, WriteAccess writeAccess)
        {
            TOffsetCapabilities = tOffsetCapabilities;
            VOffsetCapabilities = vOffsetCapabilities;
            VPerCCapabilities = vPerCCapabilities;
            WriteAccess = writeAccess;
        }

        /// <summary>
        /// The range's Min and Max are both valid, so a TOffset equal to either bound passes.
        /// </summary>
        private Validator GetTOffsetValidator ()
        {
            return new RangeValidator<float>(TOffsetCapabilities.Min, RangeBoundaryType.Inclusive, TOffsetCapabilities.Max, RangeBoundaryType.Inclusive, "Invalid TOffset {0}.");
        }

        private Validator GetVOffsetValidator()
        {
            return new RangeValidator<float>(VOffsetCapabilities.Min, RangeBoundaryType.Inclusive, VOffsetCapabilities.Max, RangeBoundaryType.Inclusive, "Invalid VOffset {0}.");
        }

        private Validator GetVPerCValidator()
        {
            return new RangeValidator<float>(VPerCCapabilities.Min, RangeBoundaryType.Inclusive, VPerCCapabilities.Max, RangeBoundaryType.Inclusive, "Invalid VPerC {0}.");
        }

        [DataMember]
        [JsonProperty]
        public CapabilityRange<float> TOffsetCapabilities { get; private set; }

        [DataMember]
        [JsonProperty]
        public CapabilityRange<float> VOffsetCapabilities { get; private set; }

        [DataMember]
        [JsonProperty]
        public CapabilityRange<float> VPerCCapabilities { get; private set; }


        [JsonIgnore]
        [IgnoreDataMember]
        public WriteAccess WriteAccess
        {
            get => norvolorWriteAccess.Value;
            private set => norvolorWriteAccess.Value = value;
        }

        [DataMember]
        [JsonProperty]
        private Types.Enums.NORVOLOREnum<WriteAccess> norvolorWriteAccess;

        public Validator GetValidator ()
        {
            // Passes an empty message. The composite is built from the three per-setting
            // validators, each with its own fixed message.
            return GetValidator(string.Empty);
        }

        public Validator GetValidator (string errorMessage) {
            // A value passes only if it lies inside all three ranges at once.
            return new AndCompositeValidator(GetTOffsetValidator(), GetVOffsetValidator(), GetVPerCValidator());
        }

        public Validator GetPropertyValidator<T> (string propertyName) {
            return GetPropertyValidator<T>(propertyName, string.Empty);
        }

        public Validator GetPropertyValidator<T>(string propertyName, string errorMessage)
        {
            // Names must match exactly, including case. Any other name, null included, throws
            // InvalidOperationException.
            switch (propertyName)
            {
                case "TOffset":
                    return GetTOffsetValidator();
                case "VOffset":
                    return GetVOffsetValidator();
                case "VPerC":
                    return GetVPerCValidator();
            }
            throw new InvalidOperationException("Unrecognised property name");
        }
    }

}
