/*
 * Keeps running statistics for one named measurement without storing the samples. Each
 * AddMeasurement updates the average, maximum, minimum and last value. The item reports them as an
 * interval measurement (avg/max/min functions plus the sample count) or as a spot measurement
 * (last value), formatted with the supplied format string. Values come from the caller or from the
 * optional delegate read by the parameterless AddMeasurement. Reset starts a new interval but
 * leaves LastMeasurement as it was.
 */
using System;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel.IntervalTelemetry;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel.SpotTelemetry;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel
{
    public class SentinelMeasurementItem
    {
        private readonly string formatString;
        private readonly Func<double> getValueDelegate;

        /// <summary>
        /// Samples since the last Reset. It weights the running average and is reported as the
        /// sample count of interval measurements.
        /// </summary>
        private short numberOfSamples;

        public SentinelMeasurementItem(string name, string unit, string formatString, SentinelMeasurementItemType sentinelMeasurementItemType)
        {
            Name = name;
            Unit = unit;
            this.formatString = formatString;
            SentinelMeasurementItemType = sentinelMeasurementItemType;
            this.Reset();
        }

        public SentinelMeasurementItem(string name, string unit, string formatString, SentinelMeasurementItemType sentinelMeasurementItemType, Func<double> getValueDelegate)
            : this(name, unit, formatString, sentinelMeasurementItemType)
        {
            this.getValueDelegate = getValueDelegate;
        }

        public SentinelMeasurementItem(string name, string unit, string formatString, SentinelMeasurementItemType sentinelMeasurementItemType, Func<float> getValueDelegate)
            : this(name, unit, formatString, sentinelMeasurementItemType)
        {
            // Wraps the float delegate so both overloads store one Func<double>. The float is
            // widened each time it is read.
            this.getValueDelegate = () => getValueDelegate();
        }

        public void AddMeasurement()
        {
            if (getValueDelegate == null)
            {
                throw new InvalidOperationException("Cannot automatically add measurement - no get value delegate provided");
            }
            AddMeasurement(getValueDelegate());
        }

        public void AddMeasurement(double measurement)
        {
            // Incremental mean: with Average 4 over 2 samples, adding 7 gives (4*2+7)/3 = 5.
            Average = ((Average * numberOfSamples) + measurement) / (numberOfSamples + 1);
            // Comparisons with NaN are false, so this explicit check is what lets a NaN sample
            // become the maximum or minimum. It then stays until Reset, because later comparisons
            // against it are false too.
            if (measurement > Maximum || double.IsNaN(measurement))
            {
                Maximum = measurement;
            }
            if (measurement < Minimum || double.IsNaN(measurement))
            {
                Minimum = measurement;
            }
            this.LastMeasurement = measurement;
            numberOfSamples++;
        }

        public double Average { get; private set; }

        public IntervalMeasurement GetIntervalMeasurement()
        {
            return this.GetIntervalMeasurement(SentinelMeasurementFields.All);
        }

        /// <summary>
        /// Each set flag adds one function; with no flags, the result carries only name, unit and
        /// sample count. Before any sample, the reported values are the Reset values 0,
        /// double.MinValue and double.MaxValue.
        /// </summary>
        public IntervalMeasurement GetIntervalMeasurement(SentinelMeasurementFields sentinelMeasurementFields)
        {
            var intervalMeasurement = new IntervalMeasurement(Name, Unit, numberOfSamples);

            if (sentinelMeasurementFields.HasFlag(SentinelMeasurementFields.Average))
            {
                intervalMeasurement.AddFunction(SetMode.ModeAppend, new Function("avg", Average.ToString(formatString)));
            }

            if (sentinelMeasurementFields.HasFlag(SentinelMeasurementFields.Maximum))
            {
                intervalMeasurement.AddFunction(SetMode.ModeAppend, new Function("max", Maximum.ToString(formatString)));
            }

            if (sentinelMeasurementFields.HasFlag(SentinelMeasurementFields.Minimum))
            {
                intervalMeasurement.AddFunction(SetMode.ModeAppend, new Function("min", Minimum.ToString(formatString)));
            }

            return intervalMeasurement;
        }
        public SpotMeasurement GetSpotMeasurement()
        {
            return new SpotMeasurement(Name, Unit, LastMeasurement.ToString(formatString));
        }

        public double LastMeasurement { get; private set; }

        public double Maximum { get; private set; }

        public double Minimum { get; private set; }

        public string Name { get; }

        public void Reset()
        {
            this.numberOfSamples = 0;
            this.Average = 0;
            // Extreme starting values make the first sample become both the maximum and the
            // minimum.
            this.Maximum = double.MinValue;
            this.Minimum = double.MaxValue;
        }

        public SentinelMeasurementItemType SentinelMeasurementItemType { get; }

        public string Unit { get; }
    }
}
