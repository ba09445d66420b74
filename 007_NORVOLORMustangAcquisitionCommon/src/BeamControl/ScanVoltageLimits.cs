/*
 * Models scan voltage limits as an X and a Y minimum/maximum pair compared by value, and a
 * capabilities object that validates a proposed limit set. CheckState takes the current and new
 * settings and checks each of the four new limits against its axis voltage range and each axis
 * span against its span range. It gathers every failure into one results object, then hands that
 * object to PropertyChangeHelper, which judges whether the change is allowed in the given
 * acquisition state.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
    /// <summary>
    /// Defines minimum and maximum valid low-y-in scanning voltages
    /// </summary>
    [DataContract(Name = "ScanVoltageLimits", Namespace = "http://scanlab.example/saturn/common/beamcontrol")]
    public class ScanVoltageLimits : IEquatable<ScanVoltageLimits>
    {
        /// <summary>
        /// The ordering check runs only here. The public setters accept any value later, and data
        /// contract deserialization does not call this constructor.
        /// </summary>
        public ScanVoltageLimits(double x_Minimum, double x_Maximum, double y_Minimum, double y_Maximum)
        {
            if (x_Maximum < x_Minimum)
            {
                throw new System.ArgumentException("The maximum x voltage limit cannot be less than the minimum.");
            }
            if (y_Maximum < y_Minimum)
            {
                throw new System.ArgumentException("The maximum y voltage limit cannot be less than the minimum.");
            }

            X_Minimum = x_Minimum;
            X_Maximum = x_Maximum;
            Y_Minimum = y_Minimum;
            Y_Maximum = y_Maximum;
        }

        [DataMember]
        public double X_Maximum { get; set; }

        [DataMember]
        public double X_Minimum { get; set; }

        [DataMember]
        public double Y_Maximum { get; set; }

        [DataMember]
        public double Y_Minimum { get; set; }

        /// <summary>
        /// Same invariant three-decimal format as the fractions type, e.g. "X: -5.000 to 5.000, Y:
        /// -5.000 to 5.000".
        /// </summary>
        public override string ToString()
        {
            return String.Format(CultureInfo.InvariantCulture, "X: {0:F3} to {1:F3}, Y: {2:F3} to {3:F3}", X_Minimum, X_Maximum, Y_Minimum, Y_Maximum);
        }

        #region Equality comparison

        public override bool Equals(object obj)
        {
            // Requires the exact same runtime type, so a derived instance never equals a base one
            // through this overload. On a match it delegates to the typed Equals.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            return Equals(obj as ScanVoltageLimits);
        }

        /// <summary>
        /// Matches only when all four doubles are exactly equal under ==, so 1.0 and 1.0000001
        /// count as different limits.
        /// </summary>
        public bool Equals(ScanVoltageLimits other)
        {
            // If parameter is null, return false.
            if (Object.ReferenceEquals(other, null))
            {
                return false;
            }

            // Check for full equality.
            return (X_Minimum == other.X_Minimum) &&
                    (X_Maximum == other.X_Maximum) &&
                    (Y_Minimum == other.Y_Minimum) &&
                    (Y_Maximum == other.Y_Maximum);
        }

        /// <summary>
        /// XOR of the four field hashes gives equal limits equal hashes, as Equals requires.
        /// Exchanging values between fields, e.g. swapping the X and Y ranges, yields the same
        /// hash, which costs only collisions.
        /// </summary>
        public override int GetHashCode()
        {
            return X_Minimum.GetHashCode() ^ X_Maximum.GetHashCode() ^ Y_Minimum.GetHashCode() ^ Y_Maximum.GetHashCode();
        }

        /// <summary>
        /// ReferenceEquals covers both-null and same-instance. The object casts below compare
        /// against null without re-entering this operator.
        /// </summary>
        public static bool operator ==(ScanVoltageLimits a, ScanVoltageLimits b)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            // Return true if the fields match:
            return a.Equals(b);
        }

        /// <summary>
        /// Defined as the negation of ==, so the two operators always agree.
        /// </summary>
        public static bool operator !=(ScanVoltageLimits a, ScanVoltageLimits b)
        {
            return !(a == b);
        }

        #endregion //Equality comparison
    }

    /// <summary>
    /// Voltage limits capabilities
    /// </summary>
    [DataContract(Name = "ScanVoltageLimitsCapabilities", Namespace = "http://scanlab.example/saturn/common/beamcontrol")]
    public class ScanVoltageLimitsCapabilities : StateValidator, ICapability
    {
        /// <summary>
        /// The ranges are stored as given without null checks. CheckState throws
        /// InvalidOperationException if any is still null when it runs.
        /// </summary>
        public ScanVoltageLimitsCapabilities(
            CapabilityRange<double> voltageCapabilities_X,
            CapabilityRange<double> spanCapabilities_X,
            CapabilityRange<double> voltageCapabilities_Y,
            CapabilityRange<double> spanCapabilities_Y,
            WriteAccess writeAccess)
        {
            VoltageCapabilities_X = voltageCapabilities_X;
            SpanCapabilities_X = spanCapabilities_X;
            VoltageCapabilities_Y = voltageCapabilities_Y;
            SpanCapabilities_Y = spanCapabilities_Y;

            // Wraps the enum so it serializes through the NORVOLORWriteAccess member instead of the
            // plain property.
            norvolorWriteAccess = new Types.Enums.NORVOLOREnum<WriteAccess>(writeAccess);
        }

        /// <summary>
        /// Gets flag to indicate if the scan voltage limits can be written (or read-only)
        /// </summary>
        public WriteAccess WriteAccess
        {
            // Reads through the wrapper field, so this property and the serialized member share
            // one value.
            get
            {
                return norvolorWriteAccess.Value;
            }
            private set
            {
                norvolorWriteAccess.Value = value;
            }
        }

        /// <summary>
        /// WriteAccess itself has no DataMember, so this field alone carries the access mode
        /// through serialization, under the name NORVOLORWriteAccess.
        /// </summary>
        [DataMember(Name = "NORVOLORWriteAccess")]
        private Types.Enums.NORVOLOREnum<WriteAccess> norvolorWriteAccess;

        [DataMember]
        public CapabilityRange<double> SpanCapabilities_X { get; set; }

        [DataMember]
        public CapabilityRange<double> SpanCapabilities_Y { get; set; }

        [DataMember]
        public CapabilityRange<double> VoltageCapabilities_X { get; set; }

        [DataMember]
        public CapabilityRange<double> VoltageCapabilities_Y { get; set; }

        /// <inheritdoc/>
        internal override Microsoft.Practices.EnterpriseLibrary.Validation.ValidationResults CheckState(object currentSettings, object newSettings, AcquisitionStates acquisitionState)
        {
            // Preconditions are checked in order: capability ranges first, then null arguments,
            // then argument types. Each failure throws instead of being returned as a validation
            // result.
            if ((VoltageCapabilities_X == null) || (SpanCapabilities_X == null) || (VoltageCapabilities_Y == null) || (SpanCapabilities_Y == null))
            {
                throw new InvalidOperationException("Must initialize capabilities object before calling CheckState.");
            }
            if (currentSettings == null)
            {
                throw new ArgumentNullException("currentSettings", "currentSettings must be providewd");
            }
            if (newSettings == null)
            {
                throw new ArgumentNullException("newSettings", "newSettings must be provided");
            }

            // The as casts give null for any other type, which the checks below turn into
            // ArgumentException.
            var castCurrentSettings = currentSettings as ScanVoltageLimits;
            var castNewSettings = newSettings as ScanVoltageLimits;
            if (null == castCurrentSettings)
            {
                throw new ArgumentException("currentSettings must be of type ScanLimits", "currentSettings");
            }
            if (null == castNewSettings)
            {
                throw new ArgumentException("newSettings must be of type ScanLimits", "newSettings");
            }

            // Each voltage validator reads the named limit from newSettings; each span is checked on
            // the axis maximum minus minimum. All must pass for the result to be valid.
            var validator = new Microsoft.Practices.EnterpriseLibrary.Validation.Validators.AndCompositeValidator(
                new Microsoft.Practices.EnterpriseLibrary.Validation.Validators.PropertyValueValidator<ScanVoltageLimits>("X_Minimum", GetRangeValidator(VoltageCapabilities_X, "x voltage")),
                new Microsoft.Practices.EnterpriseLibrary.Validation.Validators.PropertyValueValidator<ScanVoltageLimits>("X_Maximum", GetRangeValidator(VoltageCapabilities_X, "x voltage")),
                new Microsoft.Practices.EnterpriseLibrary.Validation.Validators.PropertyValueValidator<ScanVoltageLimits>("Y_Minimum", GetRangeValidator(VoltageCapabilities_Y, "y voltage")),
                new Microsoft.Practices.EnterpriseLibrary.Validation.Validators.PropertyValueValidator<ScanVoltageLimits>("Y_Maximum", GetRangeValidator(VoltageCapabilities_Y, "y voltage")));
            // The composite returns the results, and the span checks below append to that same
            // object. For example, X_Minimum -2 and X_Maximum 3 give a span of 5, which is checked
            // against SpanCapabilities_X.
            var validationResults = validator.Validate(newSettings);
            GetRangeValidator(SpanCapabilities_X, "x span").Validate(castNewSettings.X_Maximum - castNewSettings.X_Minimum, validationResults);
            GetRangeValidator(SpanCapabilities_Y, "y span").Validate(castNewSettings.Y_Maximum - castNewSettings.Y_Minimum, validationResults);

            // Runs after the range checks and adds its findings to the same results, given both
            // current and new settings.
            PropertyChangeHelper.CheckCanChangeNow(this, "scan limits", acquisitionState, castCurrentSettings, castNewSettings, this, validationResults);

            // Validation failures come back in the results object; the method throws only when its
            // preconditions fail.
            return validationResults;
        }

        /// <summary>
        /// Both bounds are inclusive: Min 0 and Max 10 accept 0 and 10 but reject 10.5. The doubled
        /// braces leave a literal {0} in the message template for the validator to fill with the
        /// rejected value, e.g. "Invalid x span: {0}." followed by the range text.
        /// </summary>
        private static Microsoft.Practices.EnterpriseLibrary.Validation.Validator<double> GetRangeValidator(CapabilityRange<double> range, string name)
        {
            return new RangeValidator<double>(range.Min, RangeBoundaryType.Inclusive, range.Max, RangeBoundaryType.Inclusive, 
                String.Format(CultureInfo.InvariantCulture, "Invalid {0}: {{0}}.  {1}", name, range.ToValidRangeString()));
        }
    }
}
