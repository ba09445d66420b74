namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel
{
    using System;

    /// <summary>
    /// Keeps a running average, minimum and maximum from a sample count alone, so no individual
    /// readings are stored; instances are not synchronized.
    /// </summary>
    public class SentinelStats
    {
        /// <summary>
        /// Total samples allows for the calculation of a rolling average without requiring the saving of all measurement values.
        /// </summary>

        //Total sample measurements accumulated

        #region Constructors
        private ulong numSamples;

        /// <summary> 
        /// Sentinel statistics used to study resource utilization (CPU, Disk, Memory, Network, and Threads).
        /// <br>
        /// Note: Allows delayed initialization of function used to measure a value. A function to measure value should be assigned to MeasureValue 
        /// after construction.
        /// </br>
        /// </summary> 
        /// <param name="name">Name of the Sentinel statistic</param> 
        /// <param name="unit">Unit the statistic's measured value is in.</param> 
        /// <remarks>
        /// Uses MeasureValue to get current measured value for statistic -- this is more memory efficient than creating new method for each
        /// measure needed (e.g. network utilization and CPU utilization). This comes at the expensive of accessing MeasureValue which needs
        /// to be assigned after construction.
        /// </remarks>
        /// <example>
        ///     //Sentinel Data: The following Construct HW Stat
        ///     SentinelStats cpuUsageStats = new SentinelStats("Percent CPU Usage", "%");
        ///     
        ///     //Update the function to measure CPU usage
        ///     cpuUsageStats.MeasureValue = SentinelStats.CreateDelegateFromProp("CpuUsage", new PerfCounterUtil());
        /// </example> 
        /// <see cref="CreateDelegateFromProp"/>

        public SentinelStats(string name, string unit)
            : this(name, unit, MeasureValUnassigned)
        {
            
        }
        /// <summary> 
        /// Sentinel statistics used to study resource utilization (CPU, Disk, Memory, Network, and Threads and HTTP) 
        /// </summary> 
        /// <param name="name">Name of the Sentinel statistic</param> 
        /// <param name="unit">Unit the statistic's measured value is in.</param> 
        /// <param name="measureVal">A function to measure value </param>
        /// <remarks>
        /// Uses MeasureValue to get current measured value for statistic -- this is more memory efficient than creating new method for each
        /// measure needed (e.g. network utilization and CPU utilization).</remarks>
        /// <example>
        ///     //Sentinel Data: The following Construct HW Stat
        ///     SentinelStats cpuUsageStats = new SentinelStats("Percent CPU Usage", "%", cpuPerCntr.CpuUsage);
        ///
        ///     Note: cpuPerCntr is a variable of PerfCounterUtil that gets present CPU usage.
        /// </example> 
        public SentinelStats(string name, string unit, Func<float> measureVal)
        {
            // MeasureValue may be the throwing placeholder; only the parameterless UpdateStats
            // depends on it, so UpdateStats(float) still works without one.
            this.Name = name;
            this.Unit = unit;
            this.MeasureValue = measureVal;

            this.numSamples = 0;
            this.Ave = 0;
            // Min starts at float.MaxValue and Max at float.MinValue so the first sample replaces
            // both; until then they hold these sentinels, not readings.
            this.Min = float.MaxValue;
            this.Max = float.MinValue;
        }

        #endregion Constructors

        #region Properties
        /// <summary>
        /// Measures (calculates) current value of statistic -- all that differs between statistics is how this value is measured.
        /// </summary>
        /// <example>
        /// This example shows how to create a SentinelStats for network utilization, where it's calculated;
        /// much like all SentinelStat, it's probably obtained by calling a method after it's constructed.
        /// <code>
        /// SentinelStats networkStats = new SentinelStats("Network Usage", "MB/s");
        /// networkPerCntr = new PerfCounterUtil("Network Interface", "Bytes Total/sec", "NetworkAdapter");
        /// networkStats.MeasureValue += () => networkPerCntr.NextValue() / 1048576.0f;
        /// </code>
        /// </example>
        public Func<float> MeasureValue { get; set; }

        /// <summary>
        /// Ave (rolling average) of statistic -- numeric value of task's workload/utilization per second---see Name and Unit.
        /// for statistic's name and unit (e.g "CPU" and "%" is average CPU usage in percentage).
        /// </summary> 
        public float Ave { get; private set; }

        /// <summary>
        /// Min (lowest) value of statistic taken during logging period. Epoch is reset by calling ResetStats method.
        /// </summary> 
        public float Min { get; private set; }

        /// <summary>
        /// Max (highest) value of statistic taken during logging period. Epoch is reset by calling ResetStats method.
        /// </summary>
        public float Max { get; private set; }

        /// <summary>
        /// Name of statistic e.g. CPU, Memory, Disk, Network, etc.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Units used in measuring this statistic e.g. units of memory measurement are K=1024.
        /// </summary>
        public string Unit { get; private set; }
        #endregion

        #region Methods
        /// <summary> 
        /// Creates a delegate that reads the named float property of the given object, for use as MeasureValue.
        /// The object being passed in should have a property that returns a float. 
        /// </summary>
        /// <example>
        /// Passing in StdSentinelTask task with "CpuUsage" will result in the CpuUsage property getter being returned as the measure function.
        /// </example>

        public static Func<float> CreateDelegateFromProp<T>(string propName, T obj)
        {
            // GetProperty returns null for an unknown or non-public name, so GetGetMethod then
            // fails; the property must also return float exactly for CreateDelegate to bind.
            System.Reflection.PropertyInfo prop = typeof(T).GetProperty(propName);
            // Binds the getter to obj, so every call reads the live property value rather than a
            // copy taken now.
            return (Func<float>)Delegate.CreateDelegate(typeof(Func<float>), obj, prop.GetGetMethod());
        }

        /// <summary> 
        /// Resets the Min and Max statistic of the current Sentinel.
        /// </summary> 
        /// <example> 
        /// statistic.ResetStats();
        /// </example>
        public void ResetStats()
        {
            // Must match the constructor's initial values; the sample count is cleared as well so
            // the average restarts instead of blending old and new epochs.
            this.numSamples = 0;
            this.Ave = 0;
            this.Min = float.MaxValue;
            this.Max = float.MinValue;
        }

        /// <summary>
        /// Get current value of statistic and update Min, Max, and Ave of this statistic. Uses measurem mV.
        /// </summary>
        public void UpdateStats()
        {
            // Throws MissingMethodException when no measuring function was assigned, leaving all
            // figures unchanged.
            float mV = this.MeasureValue();

            // Rebuilds the old sum from the average, adds the reading and divides by the
            // incremented count, e.g. Ave 10 over 2 samples plus 40 gives (20 + 40) / 3 = 20. The
            // increment must happen inside the divisor, after the multiply uses the old count.
            this.Ave = (this.Ave * this.numSamples + mV) / ++this.numSamples;

            // Max and Min are checked separately, not with else, because the first sample must set
            // both.
            if (mV > this.Max)
            {
                this.Max = mV;
            }

            if (mV < this.Min)
            {
                this.Min = mV;
            }

        }

        /// <summary>
        /// Update Min, Max, and Ave of this statistic using the passed value to assign for the time frame (2xWaitTime)
        /// </summary> 
        /// <param name="curValue">Current value of statistic for time frame sample.</param> 
        public void UpdateStats(float curValue)
        {
            // Same running average as the measuring overload, e.g. Ave 0 over 0 samples plus 5
            // gives 5 / 1 = 5. A NaN value makes Ave NaN until ResetStats, and is never taken as
            // Min or Max.
            this.Ave = (this.Ave * this.numSamples + curValue) / ++this.numSamples;

            if (curValue > this.Max)
            {
                this.Max = curValue;
            }

            if (curValue < this.Min)
            {
                this.Min = curValue;
            }
        }

        /// <summary>
        /// Method that is set as a place holder for if one need not measure with a function passed, but will rather quickly measure;
        /// Also when class is constructed (it is the default argument for the construct).
        /// </summary>
        private static float MeasureValUnassigned()
        {
            // Default for the two-argument constructor, so a missing measuring function fails
            // loudly at the first update rather than recording zeros.
            throw new MissingMethodException("SentinelStats: using unassigned measure value function");
        }
        #endregion
    }
}
