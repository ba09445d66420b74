/*
 * Describes a numeric capability whose valid values run from Min to Max in whole steps of Step,
 * compared after rounding to DecimalPlaces. The constructors put the bounds in order. Contains
 * answers membership directly. The ICapabilityValidator methods wrap the same Min, Max, Step and
 * DecimalPlaces in a SteppedRangeValidator, which can also be bound to a named property.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities
{
    using System;
    using System.Runtime.Serialization;
    using Microsoft.Practices.EnterpriseLibrary.Validation;
    using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
    using Saturn.Extensions;

    [DataContract(Name = "CapabilitySteppedRange", Namespace = "http://contracts.example/saturn/common/capabilities")]
    public class CapabilitySteppedRange<T> : ICapabilitySteppedRange<T>, ICapabilityValidator where T : IComparable
    {
        #region properties
        [DataMember]
        public WriteAccess WriteAccess { get; private set; }

        #endregion //properties

        #region member variables
        /// <summary>
        /// Both bound types are set only here, so Contains and every validator built by this class
        /// treat Min and Max as allowed values.
        /// </summary>
        private readonly RangeBoundaryType lowerBoundType = RangeBoundaryType.Inclusive;
        private readonly RangeBoundaryType upperBoundType = RangeBoundaryType.Inclusive;
        #endregion //member variables

        #region constructors
        /// <summary>
        /// JSON deserialisation constructor.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        private CapabilitySteppedRange()
        {
            // Gives WriteAccess the same WhenIdle default that the four-argument constructor
            // passes on.
            WriteAccess = Capabilities.WriteAccess.WhenIdle;
        }

        /// <param name="min">allows instatiate the instance with minimum</param>
        /// <param name="max">allows instatiate the instance with maximum</param>
        /// <param name="step">allows instatiate the instance with step</param>
        /// <param name="decimalPlaces">allows instatiate the instance with decimal places</param>
        public CapabilitySteppedRange (T min, T max, T step, byte decimalPlaces)
            : this (min, max, step, decimalPlaces, WriteAccess.WhenIdle)
        {
        }

        /// <summary>
        /// Bounds given in the wrong order are swapped, not rejected: min 10 and max 2 yield Min 2
        /// and Max 10. Step and DecimalPlaces are stored without checks.
        /// </summary>
        public CapabilitySteppedRange (T min, T max, T step, byte decimalPlaces, WriteAccess writeAccess)
        {
            if (min.CompareTo (max) <= 0)
            {
                Min = min;
                Max = max;
            }
            else
            {
                Min = max;
                Max = min;
            }

            Step = step;
            DecimalPlaces = decimalPlaces;
            WriteAccess = writeAccess;
        }

        #endregion //constructors

        #region private functions
        /// <summary>
        /// Every validator handed out by this class is built here, so the validators and Contains
        /// share one set of bounds, step and rounding.
        /// </summary>
        private SteppedRangeValidator<T> GetSteppedRangeValidator (string errorMessage)
        {
            return new SteppedRangeValidator<T>(Min, lowerBoundType, Max, upperBoundType, Step, DecimalPlaces, errorMessage);
        }

        #endregion //private functions

        #region public functions
        /// <summary>
        /// Serves as the default error message for GetValidator(). For example, Min 0, Max 5 and
        /// Step 0.5 give "Valid range is 0 to 5 in steps of 0.5."
        /// </summary>
        public string ToValidRangeString ()
        {
            return $"Valid range is {Min} to {Max} in steps of {Step}.";
        }

        public bool Contains (T value)
        {
            double testvalue = Math.Round (Convert.ToDouble (value), DecimalPlaces);

            switch (lowerBoundType) {
                case RangeBoundaryType.Ignore:

                    break;
                case RangeBoundaryType.Exclusive:
                    if (testvalue.CompareTo (Convert.ToDouble (Min)) <= 0)
                        return false;
                    break;
                case RangeBoundaryType.Inclusive:
                    if (testvalue.CompareTo (Convert.ToDouble (Min)) < 0)
                        return false;
                    break;
                default:
                    throw new InvalidOperationException ("LowerBoundType not set");
            }

            switch (upperBoundType) {
                case RangeBoundaryType.Ignore:
                    break;
                case RangeBoundaryType.Exclusive:
                    if (testvalue.CompareTo (Convert.ToDouble (Max)) >= 0)
                        return false;
                    break;
                case RangeBoundaryType.Inclusive:
                    if (testvalue.CompareTo (Convert.ToDouble (Max)) > 0)
                        return false;
                    break;
                default:
                    throw new InvalidOperationException ("UpperBoundType not set");
            }

            // The step test uses the unrounded value's offset from Min; only the remainder gets
            // rounded.
            double diffMultiple = Convert.ToDouble (value) - Convert.ToDouble (Min);
            double convStep = Convert.ToDouble (Step);
            double r = diffMultiple % convStep;
            var roundedR = Math.Round (r, DecimalPlaces);
            // A remainder that rounds to Step itself is also accepted, because floating-point
            // modulo can fall just below Step for an exact multiple. With Min 0, Step 0.1, value
            // 0.3 and DecimalPlaces 1, r is about 0.09999999999999998, which rounds to 0.1 and
            // passes. A zero Step makes r NaN, so every value fails this test.
            if (roundedR != 0d && roundedR  != convStep) {
                return false;
            }

            return true;
        }
        #endregion //public functions

        #region ICapability<T>
        [DataMember]
        public byte DecimalPlaces { get; private set; }

        [DataMember]
        public T Max { get; private set; }

        /// <summary>
        /// The minimum value that the capability can be set to.
        /// </summary>
        [DataMember]
        public T Min { get; private set; }

        /// <summary>
        /// The values supported in the capability range are Min, Min+Step, Min+2Step, ...
        /// </summary>
        [DataMember]
        public T Step { get; private set; }

        #endregion //ICapability<T>

        #region ICapabilityValidator Members

        public Validator GetValidator()
        {
            return GetSteppedRangeValidator(ToValidRangeString());
        }

        public Validator GetValidator(string errorMessage)
        {
            return GetSteppedRangeValidator(errorMessage);
        }

        /// <summary>
        /// Wraps the stepped range validator in a PropertyValueValidator for the property
        /// propertyName of type U. This checks a value held in an object's property, not a bare
        /// value.
        /// </summary>
        public Validator GetPropertyValidator<U>(string propertyName)
        {
            return new PropertyValueValidator<U>(propertyName, GetValidator());
        }

        public Validator GetPropertyValidator<U>(string propertyName, string errorMessage)
        {
            return new PropertyValueValidator<U>(propertyName, GetSteppedRangeValidator(errorMessage));
        }

        #endregion
    }
}
