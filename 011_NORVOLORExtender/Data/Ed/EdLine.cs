using System;
using System.Collections.Generic;

namespace NORVOLOR.Extender.Data.Ed
{
    /// <summary>
    /// ED linescan data: a spectrum for each point of a line.
    /// </summary>
    public interface IEdLine : IDisposable
    {
        /// <summary>Gets or sets the line's label.</summary>
        string Label { get; set; }

        /// <summary>
        /// Marks elements as identified in the line, or not; line processing makes their profiles.
        /// </summary>
        /// <param name="atomicNumbers">The elements.</param>
        /// <param name="isIdentified">Whether they are identified.</param>
        void SetIdentifiedElements(IEnumerable<int> atomicNumbers, bool isIdentified);

        /// <summary>
        /// Marks no element as identified.
        /// </summary>
        void ClearIdentifiedElements();
    }

    /// <summary>
    /// An element's profile along a linescan: counts per live second at each point.
    /// </summary>
    public interface IEdLinescan
    {
        /// <summary>Gets the profile's label: the element and line.</summary>
        string Label { get; }

        /// <summary>Gets each point's dwell per frame in µs.</summary>
        double DwellTimePerPixelMicroseconds { get; }

        /// <summary>
        /// Gets the profile's values.
        /// </summary>
        /// <returns>Counts per live second, one per point.</returns>
        float[] GetDataValues();
    }

    /// <summary>
    /// The data a linescan acquisition fills.
    /// </summary>
    public interface IEdLinescanAcquisitionData
    {
        /// <summary>Gets the line.</summary>
        IEdLine EdLine { get; }

        /// <summary>Gets the sum spectrum of the line's points.</summary>
        IEdSpectrum EdSpectrum { get; }
    }

    /// <summary>
    /// A linescan's points, kept as a map of one line, one pixel per point.
    /// </summary>
    internal sealed class EdLine : IEdLine
    {
        public EdLine(EdMap map, double dwellSeconds)
        {
            Map = map;
            DwellSeconds = dwellSeconds;
        }

        /// <summary>Gets the points' data.</summary>
        public EdMap Map { get; }

        /// <summary>Gets each point's dwell per frame in seconds.</summary>
        public double DwellSeconds { get; }

        /// <inheritdoc />
        public string Label
        {
            get { return Map.Label; }
            set { Map.Label = value; }
        }

        /// <inheritdoc />
        public void SetIdentifiedElements(IEnumerable<int> atomicNumbers, bool isIdentified)
        {
            Map.SetIdentifiedElements(atomicNumbers, isIdentified);
        }

        /// <inheritdoc />
        public void ClearIdentifiedElements()
        {
            Map.ClearIdentifiedElements();
        }

        /// <inheritdoc />
        public void Dispose()
        {
            Map.Dispose();
        }
    }

    /// <summary>
    /// The data a linescan acquisition fills.
    /// </summary>
    internal sealed class EdLinescanAcquisitionData : IEdLinescanAcquisitionData
    {
        public EdLinescanAcquisitionData(EdLine edLine, IEdSpectrum edSpectrum)
        {
            EdLine = edLine;
            EdSpectrum = edSpectrum;
        }

        /// <inheritdoc />
        public IEdLine EdLine { get; }

        /// <inheritdoc />
        public IEdSpectrum EdSpectrum { get; }
    }
}
