/*
 * Describes which imaging input settings a device accepts and validates a requested change against
 * them. The constructor fixes the allowed attenuations, the allowed offset-voltage range and the
 * write access. CheckState first checks its arguments, then builds an Enterprise Library composite
 * validator from those capabilities and validates the new settings. Finally, PropertyChangeHelper
 * adds entries when the acquisition state rules out a change. Both capability properties must be
 * non-null before CheckState runs, and failures are gathered into the returned results rather than
 * thrown.
 */
using System;
using System.Runtime.Serialization;

using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Types.Enums;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging
{
    [DataContract(Name = "ImagingInputSettingsCapabilities", Namespace = NORVOLORNamespaces.Imaging)]
    public class ImagingInputSettingsCapabilities : StateValidator, ICapability
    {
        #region Constructors

        public ImagingInputSettingsCapabilities(
            CapabilityList<ImagingAttenuation> imagingAttenuationCapabilities,
            CapabilityRange<double> offsetVoltageCapabilities,
            WriteAccess writeAccess)
        {
            ImagingAttenuationCapabilities = imagingAttenuationCapabilities;
            OffsetVoltageCapabilities = offsetVoltageCapabilities;
            WriteAccess = writeAccess;
        }

        #endregion
        #region Members

        /// <summary>
        /// Write access is serialized through this wrapper under the member name
        /// NORVOLORWriteAccess, while the WriteAccess property itself carries no DataMember and
        /// reads and writes through it.
        /// </summary>
        [DataMember(Name = "NORVOLORWriteAccess")]

        private NORVOLOREnum<WriteAccess> norvolorWriteAccess;

        #endregion
        #region Properties

        [DataMember]
        public CapabilityList<ImagingAttenuation> ImagingAttenuationCapabilities { get; set; }

        [DataMember]

        public CapabilityRange<double> OffsetVoltageCapabilities { get; set; }

        /// <summary>
        /// The setter is private, so code outside this class can set write access only through the
        /// constructor.
        /// </summary>
        public WriteAccess WriteAccess
        {
            get
            {
                return norvolorWriteAccess.Value;

            }
            private set
            {
                norvolorWriteAccess.Value = value;
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Get the domain validator for a capability list.
        /// </summary>
        /// <typeparam name="T">The type to validate.</typeparam>
        /// <param name="list">The list of valid values.</param>
        /// <param name="name">The name to print in validation errors.</param>
        /// <returns>A domain validator based on this object.</returns>
        private static Validator<T> GetDomainValidator<T>(CapabilityList<T> list, string name)
        {
            // Asks the capability list for its own validator with a message built from name, then
            // casts the result to DomainValidator<T>.
            return list.GetValidator("Inavlid " + name) as DomainValidator<T>;
        }

        /// <summary>
        /// Convert a capability range of doubles to a validator.
        /// </summary>
        /// <param name="range">The range.</param>
        /// <param name="name">The name of the range.</param>
        /// <returns>A validator corresponding to the specified range.</returns>
        private static Validator<double> GetRangeValidator(CapabilityRange<double> range, string name)
        {
            // Both bounds are inclusive, so Min and Max themselves pass; a range of -5 to 5
            // accepts -5.0 and 5.0 but rejects 5.0001. The message ends with the range's own
            // valid-range text.
            return new RangeValidator<double>(range.Min, RangeBoundaryType.Inclusive, range.Max, RangeBoundaryType.Inclusive, "Invalid " + name + ": " + range.ToValidRangeString() + ".");
        }

        #endregion
        #region ICapability Members

        /// <summary>
        /// Overrides StateValidator.CheckState, whose settings parameters are typed object, so
        /// their type is checked here. It throws for unset capabilities, null arguments or settings
        /// of another type. For invalid values it returns results and does not throw.
        /// </summary>
        internal override ValidationResults CheckState(
            object currentSettings, object newSettings, AcquisitionStates acquisitionState)
        {
            // validate inputs

            if (ImagingAttenuationCapabilities == null || OffsetVoltageCapabilities == null)
            {
                throw new InvalidOperationException("Must initialize capabilities object before calling CheckState.");
            }

            if (currentSettings == null)
            {
                throw new ArgumentNullException(nameof(currentSettings));
            }

            if (newSettings == null)
            {
                throw new ArgumentNullException(nameof(newSettings));
            }

            // as yields null for a wrong type, and the checks below turn that null into an
            // ArgumentException naming the parameter.
            ImagingInputSettings cur = currentSettings as ImagingInputSettings;
            ImagingInputSettings req = newSettings as ImagingInputSettings;

            if (cur == null)
            {
                throw new ArgumentException("currentSettings must be of type ImagingInputSettings", nameof(currentSettings));
            }

            if (req == null)
            {
                throw new ArgumentException("newSettings must be of type ImagingInputSettings", nameof(newSettings));
            }

            // check the validity of the new settings using the capability lists

            var validator = new AndCompositeValidator(
                new PropertyValueValidator<ImagingInputSettings>("ImagingAttenuation", GetDomainValidator(ImagingAttenuationCapabilities, "attenuation")),
                new PropertyValueValidator<ImagingInputSettings>("OffsetVoltage", GetRangeValidator(OffsetVoltageCapabilities, "offset voltage"))
            );

            // The property validators look up "ImagingAttenuation" and "OffsetVoltage" by name on
            // ImagingInputSettings, so renaming either property means changing these strings as
            // well.
            var results = validator.Validate(newSettings);

            // check whether the current acquisition state precludes changing any of the parameters
            PropertyChangeHelper.CheckCanChangeNow(
                this, "attenuation", acquisitionState, cur, req, ImagingAttenuationCapabilities, results);
            // Each call gets the current and requested settings plus the matching capability and
            // writes into the same results, so range errors and state restrictions come back
            // together in one object.
            PropertyChangeHelper.CheckCanChangeNow(
                this, "offset voltage", acquisitionState, cur, req, OffsetVoltageCapabilities, results);

            return results;
        }

        #endregion
    }
}
