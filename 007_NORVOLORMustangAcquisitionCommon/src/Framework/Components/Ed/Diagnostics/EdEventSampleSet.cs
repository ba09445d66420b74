/*
 * Carries one captured event's raw ADC samples together with what is needed to read them: the
 * sample index, microseconds per sample, the ADC-to-eV scale factor, the pre-event sample average
 * and the rise time in nanoseconds. All values are set once in the constructor. The private
 * setters let only this class, and the data contract serializer on deserialization, assign them.
 */
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.Ed.Diagnostics
{
    [DataContract(Name = "EdEventSampleSet", Namespace = NORVOLORNamespaces.Ed)]
    public class EdEventSampleSet
    {
        #region Constructors

        /// <summary>
        /// Stores each argument as given, with no range or null checks, so a null adcSamples stays
        /// null.
        /// </summary>
        public EdEventSampleSet(uint sampleIndex, double microsecondsPerSample, double scaleFactor_Adc_eV, uint[] adcSamples, double preEventSampleAverage, double risetime_ns)
        {
            SampleIndex = sampleIndex;
            MicrosecondsPerSample = microsecondsPerSample;
            ScaleFactor_Adc_eV = scaleFactor_Adc_eV;
            AdcSamples = adcSamples;
            PreEventSampleAverage = preEventSampleAverage;
            RiseTime_ns = risetime_ns;
        }

        #endregion
        #region Properties

        [DataMember]
        public uint[] AdcSamples { get; private set; }

        [DataMember]
        public double MicrosecondsPerSample { get; private set; }

        [DataMember]
        public double PreEventSampleAverage { get; private set; }

        [DataMember]
        public double RiseTime_ns { get; private set; }

        [DataMember]
        public uint SampleIndex { get; private set; }

        [DataMember]
        public double ScaleFactor_Adc_eV { get; private set; }

        #endregion
    }
}
