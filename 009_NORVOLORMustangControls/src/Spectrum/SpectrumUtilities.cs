/*
 * Turns spectrum view data into plot points and windowed averages for a spectrum display. The view
 * may hold fixed-width channels, variable-width channels, or a set of variable-width lanes, and
 * each public method branches on which interface it implements. GetSpectrumPoints formats channels
 * into (energy keV, value) points, smoothing fixed data and binning variable data, then expands
 * them into a histogram or line outline closed at zero. Y values are divided by scale factors
 * built from live time and channel width, which turns counts into counts per second or counts per
 * second per eV. GetWdsScanWindowWidth and GetFilteredValueAtEnergy supply a window around a
 * normalization energy and the average value inside it.
 */
#region --using--

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using log4net;
using NORVOLOR.Mustang.Common;
using NORVOLOR.Mustang.Data.Ed;
using NORVOLOR.Mustang.Maths;
using NORVOLOR.Mustang.SpectrumAnalysis.Utilities;
using NORVOLOR.Mustang.Utilities;
using NORVOLOR.Mustang.Wds.Acquisition;
using NORVOLOR.Mustang.Wds.Data;
using NORVOLOR.Mustang.Wds.Synthesis;
using NORVOLOR.Mustang.Controls.Spectrum.Smoothing;

#endregion

namespace NORVOLOR.Mustang.Controls.Spectrum
{
    /// <summary>
    /// Stateless helpers; the only field is the logger, so every method depends only on its
    /// arguments.
    /// </summary>
    public static class SpectrumUtilities
    {
        /// <summary>
        /// Used only by GetAverageValue, which logs a warning and returns 0 instead of rethrowing.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(SpectrumUtilities));

        /// <summary>
        /// Returns (window width keV, normalization energy keV). A single variable-channel view
        /// snaps the requested energy to its nearest channel; a multi-lane view uses the first lane
        /// that succeeds. If that fails, it falls back to GetAveragingWindowWidth and the requested
        /// energy unchanged. Any other view type throws. spectrumView only sets a lower bound on
        /// the width.
        /// </summary>
        public static ValueTuple<double, double> GetWdsScanWindowWidth(ICommonSpectrumViewData view, ISpectrumViewData spectrumView, double requestedNormalizationEnergy_keV)
        {
            // The normalization energy reported is the X of the nearest channel, not the requested
            // value.
            bool TryGetWdsScanWindowWidth(IVariableChannelSpectrumViewData spectrumViewData, out double windowWidth_keV, out double normalizationEnergy_keV)
            {
                var numberOfChannels = spectrumViewData.NumberOfChannels;
                int normalizationIndex;

                // numberOfChannels is passed to the search, so only that many entries of the
                // buffer are considered.
                using (var channelData = BufferManager<Point>.Default.GetBuffer(numberOfChannels))
                {
                    spectrumViewData.GetChannelData(channelData.Data);
                    if (!SpectrumFunctions.TryGetIndexOfPointClosestToEnergy(channelData.Data, numberOfChannels, requestedNormalizationEnergy_keV, out normalizationIndex))
                    {
                        windowWidth_keV = -1;
                        normalizationEnergy_keV = -1;
                        return false;
                    }
                    normalizationEnergy_keV = channelData.Data[normalizationIndex].X;
                }

                // The window spans the found channel's neighbours, and the sum below takes
                // channels startIndex to endIndex - 1. For example, index 10 gives 9..11 and sums
                // the widths of channels 9 and 10. Index 0 sums channel 0 only. A one-channel
                // spectrum sums nothing, giving 0 unless spectrumView raises it.
                var startIndex = (normalizationIndex - 1).Clamp(0, numberOfChannels - 1);
                var endIndex = (normalizationIndex + 1).Clamp(0, numberOfChannels - 1);

                using (var channelWidths = BufferManager<double>.Default.GetBuffer(numberOfChannels))
                {
                    spectrumViewData.GetChannelWidthPerChannel_keV(channelWidths.Data);
                    windowWidth_keV = channelWidths.Data.Skip(startIndex).Take(endIndex - startIndex).Sum();
                }

                if (spectrumView != null)
                {
                    // ChannelWidth is in eV, so it is divided by 1000 to compare in keV; the
                    // window is never narrower than one fixed channel.
                    windowWidth_keV = Math.Max(windowWidth_keV, spectrumView.ChannelWidth / 1000d);
                }

                return true;
            }

            // The single variable-channel case is tested before the multi-lane case.
            if (view is IVariableChannelSpectrumViewData variableChannelSpectrumView)
            {
                if (TryGetWdsScanWindowWidth(variableChannelSpectrumView, out double calculatedWindowWidth_keV, out double calculatedNormalizationEnergy_keV))
                {
                    return new ValueTuple<double, double>(calculatedWindowWidth_keV, calculatedNormalizationEnergy_keV);
                }
                // If faild, use the default parameter
                return new ValueTuple<double, double>(GetAveragingWindowWidth(requestedNormalizationEnergy_keV), requestedNormalizationEnergy_keV);
            }

            if (view is IMultiVariableChannelSpectrumViewData multiVariableChannelSpectrumView)
            {
                foreach (var childView in multiVariableChannelSpectrumView.SpectraViewDataSnapShot)
                {
                    if (TryGetWdsScanWindowWidth(childView, out double calculatedWindowWidth_keV, out double calculatedNormalizationEnergy_keV))
                    {
                        return new ValueTuple<double, double>(calculatedWindowWidth_keV, calculatedNormalizationEnergy_keV);
                    }
                }
                // If faild, use the default parameter
                return new ValueTuple<double, double>(GetAveragingWindowWidth(requestedNormalizationEnergy_keV), requestedNormalizationEnergy_keV);
            }

            throw new NotSupportedException("Unsupported implementation of ICommonSpectrumViewData");
        }

        /// <summary>
        /// Gives 4% of the energy below 5 keV and 0.2 keV from 5 keV up. The two pieces meet at 5
        /// keV (0.04 * 5 = 0.2); for example, 2 keV gives 0.08 keV.
        /// </summary>
        public static double GetAveragingWindowWidth(double normaliseEnergy)
        {
            // Original ratio of window width over energy is 0.2 / 15 
            // Now default 4% from the energy axis including window edges
            return (normaliseEnergy >= 5) ? 0.2 : 0.04 * normaliseEnergy;
        }

        /// <summary>
        /// The window is centred on the energy; for example, energy 6 and width 0.2 average from
        /// 5.9 to 6.1 keV.
        /// </summary>
        public static double GetFilteredValueAtEnergy(double energy, double windowWidth, ICommonSpectrumViewData view, SpectrumUnit yAxisUnits)
        {
            var halfWidth = windowWidth / 2;
            return GetAverageValue(energy - halfWidth, energy + halfWidth, view, yAxisUnits);
        }

        /// <summary>
        /// Returns 0 for a null view, for a window outside the data, for a window with no channels,
        /// and for any exception, which includes an unsupported view type.
        /// </summary>
        private static double GetAverageValue(double startEnergy, double endEnergy, ICommonSpectrumViewData view, SpectrumUnit yAxisUnits)
        {
            if (view == null)
            {
                return 0;
            }

            var windowEnergyRange_keV = new Range<double>(startEnergy, endEnergy);

            (double TotalValue, int TotalCount) GetAverageValuePerSpectrum(IVariableChannelSpectrumViewData spectrumData)
            {
                var numberOfChannels = spectrumData.NumberOfChannels;

                using (var spectrum = BufferManager<Point>.Default.GetBuffer(numberOfChannels))
                {
                    spectrumData.GetChannelData(spectrum.Data);
                    // The data's span comes from the first and last channel X, so the intersection
                    // matches the data only when channel energies increase with index.
                    var spectrumWidthRange_keV = new Range<double>(spectrum.Data[0].X, spectrum.Data[numberOfChannels - 1].X);

                    if (!windowEnergyRange_keV.TryIntersection(spectrumWidthRange_keV, out Range<double> spectrumEnergyRange_keV))
                    {
                        return (0, 0);
                    }

                    // Both ends snap to the nearest channel of the clipped window, and the count
                    // below includes both end channels.
                    SpectrumFunctions.TryGetIndexOfPointClosestToEnergy(spectrum.Data, numberOfChannels, spectrumEnergyRange_keV.Min, out int startIndex);
                    SpectrumFunctions.TryGetIndexOfPointClosestToEnergy(spectrum.Data, numberOfChannels, spectrumEnergyRange_keV.Max, out int endIndex);

                    var numberOfFilteredChannels = endIndex - startIndex + 1;

                    using (var scaleFactors = BufferManager<double>.Default.GetBuffer(numberOfFilteredChannels))
                    {
                        // Scale factors are computed only for the window, starting at startIndex,
                        // so scaleFactors[i] belongs to spectrum channel i + startIndex.
                        GetScaleFactors(spectrumData, yAxisUnits, scaleFactors.Data, numberOfFilteredChannels, startIndex);

                        var total = 0.0;
                        for (int i = 0; i < numberOfFilteredChannels; i++) 
                        {
                            // Each channel is divided by its own factor before summing, because
                            // live time and width can differ per channel.
                            total += (spectrum.Data[i + startIndex].Y / scaleFactors.Data[i]);
                        }

                        // Returns the sum and the count rather than a mean, so callers can pool
                        // lanes and weight every channel equally.
                        return (total, numberOfFilteredChannels);
                    }
                }
            }

            try
            {
                if (view is ISpectrumViewData spectrumData)
                {
                    // Fixed-width path. StartChannelValue less half a width (both eV, converted to
                    // keV) is the lower edge of channel 0, and the index is the truncated number
                    // of widths above it. Example: start 0 eV, width 10 eV, energy 0.1 keV gives
                    // (0.1 + 0.005) / 0.01 = 10.5, so channel 10.
                    var spectrum = new double[spectrumData.NumberOfChannels];
                    spectrumData.GetChannelData(spectrum);

                    var width_keV = (double)spectrumData.ChannelWidth * 0.001;
                    var start_keV = (double)spectrumData.StartChannelValue * 0.001 - width_keV / 2;

                    var startChannel = (int)((startEnergy - start_keV) / width_keV);
                    var endChannel = (int)((endEnergy - start_keV) / width_keV);

                    // Clamping means a window lying wholly past one end averages just the edge
                    // channel. Only a reversed window (start above end) makes start exceed end;
                    // that throws and is caught below, returning 0.
                    startChannel = startChannel.Clamp(0, spectrumData.NumberOfChannels - 1);
                    endChannel = endChannel.Clamp(0, spectrumData.NumberOfChannels - 1);
                    if (startChannel > endChannel)
                    {
                        throw new ArgumentOutOfRangeException(nameof(startEnergy));
                    }

                    var total = 0.0;
                    for (var i = startChannel; i <= endChannel; i++)
                    {
                        total += spectrum[i];
                    }

                    // One live time and one width cover the whole spectrum, so scaling once after
                    // averaging gives the same result as scaling each channel.
                    var avgValue = total / (endChannel - startChannel + 1);

                    var scaleFactor = GetScaleFactor(spectrumData, yAxisUnits);
                    return avgValue / scaleFactor;
                }

                if (view is IVariableChannelSpectrumViewData variableSpectrumData)
                {
                    var (total, totalCount) = GetAverageValuePerSpectrum(variableSpectrumData);
                    return (totalCount == 0) ? 0 : total / totalCount;
                }

                if (view is IMultiVariableChannelSpectrumViewData multiVariableSpectrumData)
                {
                    var total = 0.0;
                    var totalCount = 0;

                    // Pools totals and counts over lanes, so a lane with more channels inside the
                    // window carries more weight.
                    foreach (var lane in multiVariableSpectrumData.SpectraViewDataSnapShot)
                    {
                        var (laneTotal, laneTotalCount) = GetAverageValuePerSpectrum(lane);
                        total += laneTotal;
                        totalCount += laneTotalCount;
                    }

                    return (totalCount == 0) ? 0 : total / totalCount;
                }

                throw new NotSupportedException("Unsupported implementation of ICommonSpectrumViewData");
            }
            catch (Exception e)
            {
                // Only the message is logged, and 0 is returned, so callers cannot tell a failure
                // from a true zero average.
                Log.Warn(e.Message);

                return 0;
            }
        }

        /// <summary>
        /// Returns null for a null view or strategy, and for any spectrum with fewer than 2
        /// channels, because the histogram end uses the last two points. Smoothing, cutoffs and
        /// noise-peak hiding apply only to fixed-channel views; binSize applies only to
        /// variable-channel views. Lanes append their outlines to one list in turn. If any lane is
        /// too short, the whole result is null, even when earlier lanes were already added.
        /// </summary>
        public static IReadOnlyList<Point> GetSpectrumPoints(ICommonSpectrumViewData view, ISmoothingStrategy smoothingStrategy, SpectrumDrawStyle drawStyle, 
            bool isNoisePeakHidden, double noisePeakCutoffEnergy, double? spectrumDataCutoffEnergy, SpectrumUnit yAxisUnits, short binSize)
        {
            if (view == null || smoothingStrategy == null)
            {
                return null;
            }

            var stylePoints = new List<Point>();

            // Captures view, binSize, drawStyle and yAxisUnits from the enclosing method; it is
            // shared by the single-lane and multi-lane branches.
            void ProcessVariableChannelSpectrumViewData(IVariableChannelSpectrumViewData spectrumData)
            {
                var originalLength = spectrumData.NumberOfChannels;
                var binnedArrayLength = CalculateBinnedArrayLength(originalLength, binSize);

                using (var spectrumDataArray = BufferManager<Point>.Default.GetBuffer(binnedArrayLength))
                {
                    // With WDS usage and the alternate axis on, Counts becomes CountsPerSecond and
                    // other units pass through unchanged.
                    var spectrumUnits = GetSpectrumUnits(yAxisUnits, AltYAxisUsage.Wds, true);
                    // The direction is taken from the outer view, not the lane. Only Analysis
                    // passes true to the bucketing in FormatVariableChannelData.
                    var wdsScanDirection = (view is IWdsSynthesisSpectrumViewData) ? WdsScanDirection.Synthesis : WdsScanDirection.Analysis;

                    FormatVariableChannelData(originalLength, spectrumData, drawStyle == SpectrumDrawStyle.Histogram, binSize, spectrumUnits, spectrumDataArray.Data, binnedArrayLength, wdsScanDirection);
                    AddStylePoints(drawStyle, stylePoints, spectrumDataArray.Data, binnedArrayLength);
                }
            }

            if (view is ISpectrumViewData spectrumViewData)
            {
                if (spectrumViewData.NumberOfChannels < 2)
                {
                    return null;
                }

                // Both arrays are sized exactly to the channel count, because
                // FormatFixedChannelData rejects any length mismatch.
                var dataPoints = new Point[spectrumViewData.NumberOfChannels];
                var smoothedData = new double[spectrumViewData.NumberOfChannels];

                smoothingStrategy.GetSmoothedData(spectrumViewData, smoothedData);

                // Channel width and start value are in eV and are converted to keV to match the
                // energy axis.
                var channelWidth_keV = spectrumViewData.ChannelWidth / (double)1000;
                var startChannel = spectrumViewData.StartChannelValue / (double)1000;

                var scaleFactor = GetScaleFactor(spectrumViewData, yAxisUnits);

                FormatFixedChannelData(spectrumViewData.NumberOfChannels, smoothedData, channelWidth_keV, startChannel, spectrumDataCutoffEnergy, noisePeakCutoffEnergy, isNoisePeakHidden, scaleFactor, drawStyle == SpectrumDrawStyle.Histogram, dataPoints);

                AddStylePoints(drawStyle, stylePoints, dataPoints, spectrumViewData.NumberOfChannels);
            }
            else if (view is IMultiVariableChannelSpectrumViewData multiVariableSpectrumViewData)
            {
                foreach (var spectrumData in multiVariableSpectrumViewData.SpectraViewDataSnapShot)
                {
                    if (spectrumData.NumberOfChannels < 2)
                    {
                        return null;
                    }
                    ProcessVariableChannelSpectrumViewData(spectrumData);
                }
            }
            else if (view is IVariableChannelSpectrumViewData variableChannelSpectrumViewData)
            {
                if (variableChannelSpectrumViewData.NumberOfChannels < 2)
                {
                    return null;
                }
                ProcessVariableChannelSpectrumViewData(variableChannelSpectrumViewData);
            }
            else
            {
                throw new NotSupportedException("Unsupported implementation of ICommonSpectrumViewData");
            }

            return stylePoints;
        }

        /// <summary>
        /// A null or empty input gives an empty collection. Freezing makes the collection
        /// unmodifiable, and as a WPF Freezable it can then be used from threads other than its
        /// creator.
        /// </summary>
        public static PointCollection CreatePointCollection(IReadOnlyList<Point> points)
        {
            PointCollection ps;
            if (points == null || points.Count == 0)
            {
                ps = new PointCollection();
            }
            else
            {
                ps = new PointCollection(points);
            }
            ps.Freeze();
            return ps;
        }

        [DoNotObfuscate]
        internal static int CalculateBinnedArrayLength(int originalArrayLength, short binSize)
        {
            if (originalArrayLength < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(originalArrayLength));
            }

            if (binSize <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(binSize));
            }

            if (binSize == 1)
            {
                return originalArrayLength;
            }

            if (originalArrayLength == 0)
            {
                return 0;
            }

            if (originalArrayLength % binSize != 0)
            {
                return (originalArrayLength / binSize) + 1;
            }

            return originalArrayLength / binSize;
        }

        [DoNotObfuscate]
        internal static void FormatVariableChannelData(int numberOfChannels, IVariableChannelSpectrumViewData variableSpectrumViewData, bool isHistogramStyle, short softwareBinSize, SpectrumUnit yAxisUnits, Point[] outputArray, int outputArraylength, WdsScanDirection wdsScanDirection)
        {
            if (outputArray.Length < outputArraylength)
            {
                throw new ArgumentException($"{nameof(outputArray)} length ({outputArray.Length}) must be at least {outputArraylength}", nameof(outputArray));
            }

            using (var channelData = BufferManager<Point>.Default.GetBuffer(numberOfChannels))
            using (var channelWidths = BufferManager<double>.Default.GetBuffer(numberOfChannels))
            using (var scaleFactors = BufferManager<double>.Default.GetBuffer(numberOfChannels))
            {
                variableSpectrumViewData.GetChannelData(channelData.Data);
                variableSpectrumViewData.GetChannelWidthPerChannel_keV(channelWidths.Data);
                GetScaleFactors(variableSpectrumViewData, yAxisUnits, scaleFactors.Data, numberOfChannels);

                using (var channelDataBuckets = channelData.Data.Take(numberOfChannels).Bucket(softwareBinSize, wdsScanDirection == WdsScanDirection.Analysis).GetEnumerator())
                using (var channelWidthBuckets = channelWidths.Data.Take(numberOfChannels).Bucket(softwareBinSize, wdsScanDirection == WdsScanDirection.Analysis).GetEnumerator())
                using (var scaleFactorBuckets = scaleFactors.Data.Take(numberOfChannels).Bucket(softwareBinSize, wdsScanDirection == WdsScanDirection.Analysis).GetEnumerator())
                {
                    // outputArraylength is expected to be the bucket count from
                    // CalculateBinnedArrayLength, so each pass takes one bucket from each
                    // enumerator. The three enumerators are advanced together to keep them
                    // aligned.
                    for (var binnedIndex = 0; binnedIndex < outputArraylength; binnedIndex++)
                    {
                        scaleFactorBuckets.MoveNext();
                        channelDataBuckets.MoveNext();
                        channelWidthBuckets.MoveNext();

                        var widthBucket = channelWidthBuckets.Current;
                        var dataBucket = channelDataBuckets.Current;
                        var scaleFactorBucket = scaleFactorBuckets.Current;

                        var totalChannelScale = scaleFactorBucket.Sum();

                        // X starts at the lower edge of the bucket's first channel (its centre
                        // less half its width). Line styles add half the bucket's total width.
                        // Example: first centre 1.000 keV, three widths of 0.010 gives 0.995 for a
                        // histogram and 1.010 otherwise.
                        var bucketStart = dataBucket.First().X - widthBucket.First() / 2;
                        if (!isHistogramStyle)
                        {
                            bucketStart += widthBucket.Sum() / 2;
                        }
                        outputArray[binnedIndex].X = bucketStart;

                        outputArray[binnedIndex].Y = dataBucket.Sum(point => point.Y) / totalChannelScale;
                    }
                }
            }
        }

        /// <summary>
        /// X advances one width per channel from the first centre, or from its lower edge in
        /// histogram style. Each cutoff is compared against that X. Points below either cutoff get
        /// Y = -1; the data cutoff is checked first, and the noise cutoff applies only when
        /// isNoisePeakHidden is set.
        /// </summary>
        private static void FormatFixedChannelData(int numberOfChannels, double[] channelData, double channelWidth_keV, double startChannelValue_keV, double? spectrumDataCutoffEnergy, double noisePeakCutoffEnergy, bool isNoisePeakHidden, double scaleFactor, bool isHistogramStyle, Point[] outputArray)
        {
            if (channelData.Length != numberOfChannels)
            {
                throw new ArgumentException($"Array size does not match {nameof(numberOfChannels)}", nameof(channelData));
            }

            if (outputArray.Length != channelData.Length)
            {
                throw new InvalidOperationException("Non-matching array size");
            }

            var startOfChannel = startChannelValue_keV;

            if (isHistogramStyle)
            {
                startOfChannel -= channelWidth_keV / 2;
            }

            for (var i = 0; i < numberOfChannels; i++)
            {
                double channelValue;
                if (spectrumDataCutoffEnergy != null && startOfChannel < spectrumDataCutoffEnergy.Value)
                {
                    channelValue = -1;
                }
                else if (isNoisePeakHidden && startOfChannel < noisePeakCutoffEnergy)
                {
                    channelValue = -1;
                }
                else
                {
                    channelValue = channelData[i] / scaleFactor;
                }
                outputArray[i] = new Point(startOfChannel, channelValue);
                startOfChannel += channelWidth_keV;
            }
        }

        /// <summary>
        /// Line and Smooth share one outline; any other style falls back to a histogram.
        /// </summary>
        private static void AddStylePoints(SpectrumDrawStyle drawStyle, List<Point> stylePoints, Point[] spectrumData, int spectrumLength)
        {
            switch (drawStyle)
            {
                case SpectrumDrawStyle.Histogram:
                    AddHistogramStylePoints(stylePoints, spectrumData, spectrumLength);
                    break;

                case SpectrumDrawStyle.Line:
                case SpectrumDrawStyle.Smooth:
                    AddLineStylePoints(stylePoints, spectrumData, spectrumLength);
                    break;

                default:
                    AddHistogramStylePoints(stylePoints, spectrumData, spectrumLength); // draw histogram if no valid drawing style match is found
                    return;
            }
        }

        /// <summary>
        /// Builds a stepped outline of 2n + 2 points for n channels. Example: X 0,1,2 and Y a,b,c
        /// give (0,0),(0,a),(1,a),(1,b),(2,b),(2,c),(3,c),(3,0). The final step reuses the last gap
        /// as its width, which needs at least 2 channels.
        /// </summary>
        private static void AddHistogramStylePoints(List<Point> stylePoints, Point[] spectrumData, int spectrumLength)
        {
            // Capacity is raised rather than set, because several lanes can append to the same
            // list.
            stylePoints.Capacity += (spectrumLength * 2) + 2;
            stylePoints.Add(new Point(spectrumData[0].X, 0));

            for (var channelIndex = 0; channelIndex < spectrumLength; channelIndex++)
            {
                stylePoints.Add(new Point(spectrumData[channelIndex].X, spectrumData[channelIndex].Y));
                if (channelIndex + 1 < spectrumLength)
                {
                    //and add a corner to make it look better
                    stylePoints.Add(new Point(spectrumData[channelIndex + 1].X, spectrumData[channelIndex].Y));
                }
            }

            // Calculate width between last 2 channels, i.e. last channel width
            var lastPoint = spectrumData[spectrumLength - 1];
            // A zero gap here, from two equal last X values, leaves the closing edge at the last
            // X.
            var lastWidth = lastPoint.X - spectrumData[spectrumLength - 2].X;
            var histEnd = lastPoint.X + lastWidth;

            stylePoints.Add(new Point(histEnd, lastPoint.Y));
            stylePoints.Add(new Point(histEnd, 0));
        }

        /// <summary>
        /// Adds n + 2 points: the channel points themselves, dropped to zero at the first and last
        /// X so the outline closes on the baseline.
        /// </summary>
        private static void AddLineStylePoints(List<Point> stylePoints, Point[] spectrumData, int spectrumLength)
        {
            stylePoints.Capacity += spectrumLength + 2;
            stylePoints.Add(new Point(spectrumData[0].X, 0));

            for (var channelIndex = 0; channelIndex < spectrumLength; channelIndex++)
            {
                stylePoints.Add(new Point(spectrumData[channelIndex].X, spectrumData[channelIndex].Y));
            }

            stylePoints.Add(new Point(spectrumData[spectrumLength - 1].X, 0));
        }

        /// <summary>
        /// Returns 1 for counts or a null view. Otherwise it uses the spectrum's single live time
        /// and width (eV); for example, 100 s and 10 eV in counts per second per eV give 1000.
        /// </summary>
        public static double GetScaleFactor(ISpectrumViewData spectrumViewData, SpectrumUnit yAxisUnits)
        {
            if (spectrumViewData == null || yAxisUnits == SpectrumUnit.Counts)
            {
                return 1;
            }

            return CalculateScaleFactor(yAxisUnits, spectrumViewData.LiveTime, spectrumViewData.ChannelWidth);
        }

        /// <summary>
        /// Reads per-channel widths and live times from startIndex in the spectrum, and writes them
        /// from index 0 in scaleFactors. Widths arrive in keV and are multiplied by 1000 to give
        /// eV. Counts or a null view fill requestedLength entries with 1.
        /// </summary>
        public static void GetScaleFactors(IVariableChannelSpectrumViewData spectrumViewData, SpectrumUnit yAxisUnits, double[] scaleFactors, int requestedLength, int startIndex = 0)
        {
            if (scaleFactors.Length < requestedLength)
            {
                throw new ArgumentException($"Scale factors length ({scaleFactors.Length}) must be at least {requestedLength}", nameof(scaleFactors));
            }

            if (spectrumViewData == null || yAxisUnits == SpectrumUnit.Counts)
            {
                ArrayMethods.UnsafeSet(1, scaleFactors, 0, requestedLength);
                return;
            }

            using (var channelWidths = BufferManager<double>.Default.GetBuffer(requestedLength))
            using (var liveTimes = BufferManager<double>.Default.GetBuffer(requestedLength))
            {
                spectrumViewData.GetChannelWidthPerChannel_keV(channelWidths.Data, startIndex);
                spectrumViewData.GetLiveTimesPerChannel_s(liveTimes.Data, startIndex);

                for (var i = 0; i < requestedLength; i++)
                {
                    scaleFactors[i] = CalculateScaleFactor(yAxisUnits, liveTimes.Data[i], channelWidths.Data[i] * 1000);
                }
            }
        }

        /// <summary>
        /// A live time or width of zero or less is replaced by 1 so the divisor is never zero; for
        /// example, a live time of 0 in counts per second leaves counts unscaled. Counts is handled
        /// before any call here, so only the two per-second units are accepted.
        /// </summary>
        private static double CalculateScaleFactor(SpectrumUnit unit, double liveTime_s, double channelWidth_eV)
        {
            if (liveTime_s <= 0)
            {
                liveTime_s = 1;
            }

            if (channelWidth_eV <= 0)
            {
                channelWidth_eV = 1;
            }

            switch (unit)
            {
                case SpectrumUnit.CountsPerSecondPerEv:
                    return liveTime_s * channelWidth_eV;

                case SpectrumUnit.CountsPerSecond:
                    return liveTime_s;

                default:
                    throw new ArgumentException("SpectrumUnit not supported", nameof(unit));
            }
        }

        /// <summary>
        /// With Unknown usage, the alternate axis always means counts per second. With WDS usage,
        /// it changes only Counts to counts per second and leaves other units alone. Without the
        /// alternate axis, the unit is returned unchanged.
        /// </summary>
        public static SpectrumUnit GetSpectrumUnits(SpectrumUnit spectrumUnit, AltYAxisUsage altYAxisUsage, bool useAltYAxis = false)
        {
            switch (altYAxisUsage)
            {
                case AltYAxisUsage.Unknown:
                    return useAltYAxis ? SpectrumUnit.CountsPerSecond : spectrumUnit;
                case AltYAxisUsage.Wds:
                    return (useAltYAxis && spectrumUnit == SpectrumUnit.Counts) ? SpectrumUnit.CountsPerSecond : spectrumUnit;
                default:
                    throw new InvalidOperationException("Unknown AltYAxisUsage property value");
            }
        }

        /// <summary>
        /// A WDS scan shown in counts stays in counts, while any other unit becomes counts per
        /// second. Views that are not WDS scans keep the current unit.
        /// </summary>
        public static SpectrumUnit GetYAxisUnits(ICommonSpectrumViewData commonSpectrumView, SpectrumUnit currentUnits)
        {
            if(commonSpectrumView is IWdsScan && currentUnits != SpectrumUnit.Counts)
            {
                return SpectrumUnit.CountsPerSecond;
            }
            return currentUnits;
        }
    }
}
