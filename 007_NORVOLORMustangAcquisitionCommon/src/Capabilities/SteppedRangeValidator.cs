using System;
using System.Reflection;

using log4net;

using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities
{
    public class SteppedRangeValidator<T>
        : ValueValidator<T> where T : IComparable
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public SteppedRangeValidator(T lowerBound, RangeBoundaryType lowerBoundType, T upperBound, RangeBoundaryType upperBoundType, T step, byte decimalPlaces, string messageTemplate)
            : base(messageTemplate, (string)null, false)
        {
            LowerBound = lowerBound;
            LowerBoundType = lowerBoundType;
            UpperBound = upperBound;
            UpperBoundType = upperBoundType;
            Step = step;
            DecimalPlaces = decimalPlaces;
        }

        public byte DecimalPlaces { get; }

        protected override void DoValidate(T objectToValidate, object currentTarget, string key, ValidationResults validationResults)
        {
            var invalid = false;
            var value = Math.Round(Convert.ToDouble(objectToValidate), DecimalPlaces);
            switch (this.LowerBoundType)
            {
                case RangeBoundaryType.Ignore:
                    break;
                case RangeBoundaryType.Inclusive:
                    if (value.CompareTo(Convert.ToDouble(LowerBound)) >= 0) break;
                    invalid = true;
                    break;
                case RangeBoundaryType.Exclusive:
                    if (value.CompareTo(Convert.ToDouble(LowerBound)) > 0) break;
                    invalid = true;
                    break;
                default:
                    Log.Error($"[SteppedRangeValidator] {key} LowerBoundType not set");
                    throw new InvalidOperationException("LowerBoundType not set");
            }
            switch (this.UpperBoundType)
            {
                case RangeBoundaryType.Ignore:
                    break;
                case RangeBoundaryType.Inclusive:
                    if (value.CompareTo(Convert.ToDouble(UpperBound)) <= 0) break;
                    invalid = true;
                    break;
                case RangeBoundaryType.Exclusive:
                    if (value.CompareTo(Convert.ToDouble(UpperBound)) < 0) break;
                    invalid = true;
                    break;
                default:
                    Log.Error($"[SteppedRangeValidator] {key} UpperBoundType not set");
                    throw new InvalidOperationException("UpperBoundType not set");
            }
            if (invalid)
            {
                Log.Error($"[SteppedRangeValidator] DoValidate failed, {key}, {objectToValidate}, range: {LowerBound} to {UpperBound}, step: {Step}, precision: {DecimalPlaces}");
                this.LogValidationResult(validationResults, this.MessageTemplate, currentTarget, key);
                return;
            }

            var offset = Convert.ToDouble(objectToValidate) - Convert.ToDouble(LowerBound);
            var step = Convert.ToDouble(Step);
            var modulo = (offset % step);
            var roundedModulo = Math.Round(modulo, DecimalPlaces);
            if (roundedModulo != 0 && roundedModulo != step)
            {
                Log.Warn($"[{nameof(SteppedRangeValidator<T>)}] DoValidate warning, {key}, {objectToValidate}, range: {LowerBound} to {UpperBound}, step: {Step}, precision: {DecimalPlaces}");
                Log.Warn($"{objectToValidate} % {step} = {roundedModulo} ({offset % step})");
            }
        }

        public T LowerBound { get; }

        public RangeBoundaryType LowerBoundType { get; }

        public T Step { get; }

        public T UpperBound { get; }

        public RangeBoundaryType UpperBoundType { get; }

        protected override string DefaultNegatedMessageTemplate => throw new NotSupportedException();

        protected override string DefaultNonNegatedMessageTemplate => this.MessageTemplate;
    }
}
