/*
 * Holds the ADC samples of a ramp capture with their timing, ADC-to-eV scale factor, pre-event
 * average and a double array named Dft, all fixed at construction. The properties are getter-only,
 * so no member can be reassigned after the constructor runs, though the arrays' contents stay
 * reachable through the returned references.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.Ed.Diagnostics
{
    public class EdRampSampleSet
    {
        #region Constructors

        /// <summary>
        /// Like the event sample set constructor, except that a Dft array takes the place of the
        /// rise time; arguments are stored without validation.
        /// </summary>
        public EdRampSampleSet(uint sampleIndex, double microsecondsPerSample, double scaleFactor_Adc_eV, uint[] adcSamples, double preEventSampleAverage, double[] dft)
        {
            SampleIndex = sampleIndex;
            MicrosecondsPerSample = microsecondsPerSample;
            ScaleFactor_Adc_eV = scaleFactor_Adc_eV;
            AdcSamples = adcSamples;
            PreEventSampleAverage = preEventSampleAverage;
            Dft = dft;
        }

        #endregion
        #region Properties

        [System.Runtime.Serialization.DataMember]
        public uint[] AdcSamples { get; }

        [System.Runtime.Serialization.DataMember]
        public double[] Dft { get; }

        [System.Runtime.Serialization.DataMember]
        public double MicrosecondsPerSample { get; }

        [System.Runtime.Serialization.DataMember]
        public double PreEventSampleAverage { get; }

        [System.Runtime.Serialization.DataMember]
        public uint SampleIndex { get; }

        [System.Runtime.Serialization.DataMember]
        public double ScaleFactor_Adc_eV { get; }

        #endregion
    }
}
