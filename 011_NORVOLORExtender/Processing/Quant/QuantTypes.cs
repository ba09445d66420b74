using System.Collections.Generic;

namespace NORVOLOR.Extender.Processing.Quant
{
    /// <summary>
    /// Which elements a quantification analyses.
    /// </summary>
    public enum ElementListType
    {
        /// <summary>The elements identified in the spectrum.</summary>
        CurrentSpectrum,

        /// <summary>The elements set in the settings' fixed list.</summary>
        Fixed,

        /// <summary>Both.</summary>
        CurrentAndFixed
    }

    /// <summary>
    /// How the combined element of a stoichiometric quantification is bound.
    /// </summary>
    public enum IonType
    {
        /// <summary>The combined element is oxygen, each analysed element forming its oxide.</summary>
        AsOxide
    }

    /// <summary>
    /// How an element that is not measured is added to a quantification.
    /// </summary>
    public enum ProcessingOption
    {
        /// <summary>Every element is measured.</summary>
        None,

        /// <summary>The combined element is the difference of the measured total to 100 wt%.</summary>
        ElementByDifference,

        /// <summary>The combined element follows from the measured elements' valences.</summary>
        ElementByStoichiometry
    }

    /// <summary>
    /// The state of a quantification's results.
    /// </summary>
    public enum QuantAnalysisStatus
    {
        /// <summary>The results are from data still being acquired.</summary>
        Pending,

        /// <summary>The results are from complete data.</summary>
        Complete,

        /// <summary>No result: the status message says why.</summary>
        Failed
    }

    /// <summary>
    /// A conductive coating on the sample.
    /// </summary>
    public interface ISampleCoating
    {
        /// <summary>Gets or sets a value indicating whether the sample is coated.</summary>
        bool IsCoated { get; set; }

        /// <summary>Gets or sets the coating's element; its lines are fitted and it is not reported.</summary>
        int CoatingElement { get; set; }

        /// <summary>Gets or sets the coating's density in g/cm³.</summary>
        double Density { get; set; }

        /// <summary>Gets or sets the coating's thickness in nm.</summary>
        double Thickness { get; set; }
    }

    /// <summary>
    /// The settings of an SEM quantification.
    /// </summary>
    public interface ISEMQuantSettings
    {
        /// <summary>Gets or sets how an element that is not measured is added.</summary>
        ProcessingOption ProcessingOption { get; set; }

        /// <summary>Gets or sets the element added by difference or by stoichiometry.</summary>
        int CombinedElement { get; set; }

        /// <summary>Gets or sets how the combined element is bound.</summary>
        IonType TypeOfIon { get; set; }

        /// <summary>Gets or sets the number of ions of the combined element a formula is given for.</summary>
        double NumberOfIons { get; set; }

        /// <summary>Gets the sample's coating.</summary>
        ISampleCoating SampleCoating { get; }

        /// <summary>Gets or sets a value indicating whether elements below <see cref="SigmaLevel"/> sigmas are dropped.</summary>
        bool Thresholding { get; set; }

        /// <summary>Gets or sets the number of sigmas an element's line must reach to be reported when thresholding.</summary>
        double SigmaLevel { get; set; }

        /// <summary>Gets or sets a value indicating whether the results are normalised to 100 wt%.</summary>
        bool Normalised { get; set; }

        /// <summary>Gets or sets which elements are analysed.</summary>
        ElementListType TypeOfElementList { get; set; }

        /// <summary>Gets the elements fitted to separate overlapping peaks but not reported.</summary>
        IEnumerable<int> DeconvolutionElements { get; }

        /// <summary>
        /// Adds an element to the fixed list, or removes it.
        /// </summary>
        /// <param name="atomicNumber">The element.</param>
        /// <param name="include">Whether it is in the list.</param>
        void SetElement(int atomicNumber, bool include);

        /// <summary>
        /// Adds a deconvolution element, or removes it.
        /// </summary>
        /// <param name="atomicNumber">The element.</param>
        /// <param name="include">Whether it is fitted.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">No such element to add.</exception>
        void SetDeconvolutionElement(int atomicNumber, bool include);

        /// <summary>
        /// Removes every deconvolution element.
        /// </summary>
        void ClearDeconvolutionElements();
    }

    /// <summary>
    /// An element's result in a quantification.
    /// </summary>
    public interface ISEMQuantResult
    {
        /// <summary>Gets the element.</summary>
        int AtomicNumber { get; }

        /// <summary>Gets the line series measured: "K", "L" or "M"; empty for a combined element.</summary>
        string LineType { get; }

        /// <summary>Gets the weight percent.</summary>
        double WeightPercent { get; }

        /// <summary>Gets the weight percent's sigma, from the counting statistics.</summary>
        double WeightPercentSigma { get; }

        /// <summary>Gets the atomic percent.</summary>
        double AtomicPercent { get; }

        /// <summary>Gets the fit's reduced chi-square: near 1 when the line profiles explain the peaks.</summary>
        double ConfidenceFactor { get; }

        /// <summary>Gets a value indicating whether the element was measured from its line.</summary>
        bool IsQuantLine { get; }
    }

    /// <summary>
    /// The outcome of a quantification.
    /// </summary>
    public interface ISEMQuantStatus
    {
        /// <summary>Gets the state of the results.</summary>
        QuantAnalysisStatus Status { get; }

        /// <summary>Gets a message describing the outcome.</summary>
        string StatusMessage { get; }

        /// <summary>Gets the results, one per element.</summary>
        IEnumerable<ISEMQuantResult> Results { get; }
    }

    /// <summary>
    /// The quantification of one pixel of a chord list acquisition.
    /// </summary>
    public interface IPixelSEMQuantStatus
    {
        /// <summary>Gets the index of the pixel's chord list in the settings.</summary>
        int ChordListId { get; }

        /// <summary>Gets the pixel's X coordinate.</summary>
        int PixelX { get; }

        /// <summary>Gets the pixel's line.</summary>
        int PixelY { get; }

        /// <summary>Gets the counts of the pixel's spectrum.</summary>
        long TotalNumberOfCounts { get; }

        /// <summary>Gets the pixel's quantification.</summary>
        ISEMQuantStatus QuantStatus { get; }
    }
}
