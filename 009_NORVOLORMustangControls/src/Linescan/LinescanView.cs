/*
 * Turns a LinescanData line into a point source for the plotter. X is the distance of each point's
 * idealised location from the line start, times field width and 1000. Y is the data value,
 * optionally divided by its maximum and smoothed with a moving average. X is fixed in the
 * constructor; every update rereads the raw values before normalising and smoothing, so those
 * steps never compound. Line data events are throttled over 500 ms with their ranges merged, then
 * UpdateDataPoints is queued on the UI dispatcher and raises DataChanged.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using NORVOLOR.Mustang.Common;
using NORVOLOR.Mustang.Data;
using NORVOLOR.Mustang.Data.Linescan;
using NORVOLOR.Mustang.ReactiveExtensions;
using NORVOLOR.Mustang.Utilities;

namespace NORVOLOR.Mustang.Controls.Linescan;

public sealed class LinescanView : NotificationBase, ILineView, IPointDataSource, INotifyPropertyChanged, IDisposable
{
    /// <summary>
    /// Walks the view's shared point array directly, so it sees whatever values the last update
    /// wrote.
    /// </summary>
    private class LinescanPointEnumerator : IPointEnumerator, IDisposable
    {
        private readonly Point[] dataPoints;

        private int currentIndex;

        public LinescanPointEnumerator(LinescanView linescanView)
        {
            dataPoints = linescanView.dataPoints;
            currentIndex = -1;
        }

        public void ApplyMappings(DependencyObject target)
        {
        }

        public void GetCurrent(ref Point p)
        {
            // Reading before the first MoveNext or after the end turns the index error into
            // InvalidOperationException, as enumerators do.
            try
            {
                p = dataPoints[currentIndex];
            }
            catch (IndexOutOfRangeException)
            {
                throw new InvalidOperationException();
            }
        }

        public bool MoveNext()
        {
            currentIndex++;
            if (currentIndex >= dataPoints.Length)
            {
                return false;
            }

            return true;
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }

    private readonly LinescanData linescan;

    private readonly ILinescanPositionInfo positionInfo;

    /// <summary>
    /// Length is fixed at construction from NumberOfPoints; later updates only rewrite Y.
    /// </summary>
    private readonly Point[] dataPoints;

    private readonly Point startPoint;

    private readonly double fieldWidthMm;

    private readonly Dispatcher uiDispatcher;

    private bool disposed;

    private bool isNormalised;

    private IDisposable linescanEventSubscriptions;

    /// <summary>
    /// A factor of 1 means no smoothing.
    /// </summary>
    private int smoothingFactor = 1;

    public event EventHandler DataChanged;

    public object DataSource => linescan;

    public LinescanData Linescan => linescan;

    public string Label => linescan.Label;

    public int ReferencePointPositionOnLine
    {
        get
        {
            return linescan.ReferencePointPositionOnLine;
        }
        set
        {
            linescan.ReferencePointPositionOnLine = value;
        }
    }

    public Pen LinePen
    {
        get;
        private set;
    }

    public bool IsNormalised
    {
        get
        {
            return isNormalised;
        }
        set
        {
            if (isNormalised != value)
            {
                isNormalised = value;
                RaisePropertyChanged("IsNormalised");
                // Recomputes from the raw line data, so switching normalisation off restores the
                // original values.
                UpdateDataPoints();
            }
        }
    }

    public int SmoothingFactor
    {
        get
        {
            return smoothingFactor;
        }
        set
        {
            // Only 1, 3, 5, 7 and 9 are accepted.
            if (value < 1 || value > 9 || value % 2 == 0)
            {
                throw new ArgumentOutOfRangeException("value", "SmoothingFactor must be an odd number be between 1 and 9");
            }

            if (smoothingFactor != value)
            {
                smoothingFactor = value;
                RaisePropertyChanged("SmoothingFactor");
                UpdateDataPoints();
            }
        }
    }

    public LinescanView(LinescanData linescan, Dispatcher uiDispatcher)
    {
        this.linescan = linescan;
        this.uiDispatcher = uiDispatcher;
        positionInfo = this.linescan.PositionInfo;
        startPoint = positionInfo.Start;
        if (this.linescan.AcquisitionArea != null)
        {
            fieldWidthMm = linescan.AcquisitionArea.FullScaleDeflectionmm;
        }
        else
        {
            // Without an acquisition area, distances use a field width of 1.
            fieldWidthMm = 1.0;
        }

        dataPoints = new Point[positionInfo.NumberOfPoints];
        for (int i = 0; i < dataPoints.Length; i++)
        {
            dataPoints[i] = new Point(IndexToDistance(i), 0.0);
        }

        // Y is filled here, so the subscription below needs no forced update.
        UpdateDataPoints();
        SubscribeToLineEvents(false);
        LinePen = new Pen();
        LinePen.Brush = new SolidColorBrush();
        BindingOperations.SetBinding(LinePen, Pen.ThicknessProperty, new Binding("DisplayThickness")
        {
            Source = this.linescan
        });
        BindingOperations.SetBinding(LinePen.Brush, SolidColorBrush.ColorProperty, new Binding("DisplayColor")
        {
            Source = this.linescan
        });
    }

    /// <summary>
    /// Does nothing once disposed. With forceUpdate it rereads the data and re-raises Label and
    /// ReferencePointPositionOnLine, for resubscribing after a gap in which changes were missed.
    /// </summary>
    public void SubscribeToLineEvents(bool forceUpdate)
    {
        if (!disposed)
        {
            CompositeDisposable compositeDisposable = new CompositeDisposable();
            compositeDisposable.Add(linescan.FromWeakPropertyChanged().Subscribe(OnLinescanPropertyChanged));
            IObservable<LineDataChangedEventArgs> source = linescan.FromWeakEvent(delegate (LinescanData line, EventHandler<LineDataChangedEventArgs> eh)
            {
                line.DataChanged += eh;
            }, delegate (LinescanData line, EventHandler<LineDataChangedEventArgs> eh)
            {
                line.DataChanged -= eh;
            });
            // ThrottleResponsive runs with a 500 ms window and merges pending arguments through
            // AggregateLineDataChangedEventArgs; the handler then rereads the whole line anyway.
            compositeDisposable.Add(source.ThrottleResponsive((LineDataChangedEventArgs prev, LineDataChangedEventArgs args) => AggregateLineDataChangedEventArgs(prev, args), TimeSpan.FromMilliseconds(500.0)).Subscribe(OnLinescanDataChanged));
            linescanEventSubscriptions = compositeDisposable;
            if (forceUpdate)
            {
                UpdateDataPoints();
                RaisePropertyChanged("Label");
                RaisePropertyChanged("ReferencePointPositionOnLine");
            }
        }
    }

    public void UnsubscribeFromLineEvents()
    {
        if (linescanEventSubscriptions != null)
        {
            linescanEventSubscriptions.Dispose();
            linescanEventSubscriptions = null;
        }
    }

    private void UpdateDataPoints()
    {
        using (CachedBuffer<float> cachedBuffer = linescan.DataValues())
        {
            // When the line has no data buffer, the view stops listening to the line and keeps its
            // old points without raising DataChanged.
            if (cachedBuffer == null)
            {
                UnsubscribeFromLineEvents();
                return;
            }

            for (int i = 0; i < dataPoints.Length; i++)
            {
                // Assumes the buffer holds at least one value per point.
                dataPoints[i].Y = cachedBuffer.Data[i];
            }
        }

        if (IsNormalised)
        {
            // A maximum of 0 makes the values NaN or infinite, and a negative maximum flips their
            // signs.
            double maxValue = dataPoints.Max((Point p) => p.Y);
            for (int j = 0; j < dataPoints.Length; j++)
            {
                dataPoints[j].Y /= maxValue;
            }
        }

        // Smoothing runs after normalisation, on the normalised values.
        ApplySmoothingFilter();
        OnDataChanged();
    }

    private void ApplySmoothingFilter()
    {
        int windowSize = SmoothingFactor;
        if (windowSize == 1)
        {
            return;
        }

        using CachedBuffer<double> cachedBuffer = BufferManager<double>.Default.GetBuffer(dataPoints.Length, false);
        int[] indices = new int[windowSize];
        // Truncates, so a window of 5 gives a half width of 2 and covers i-2 through i+2.
        int halfWindow = (int)((double)windowSize / 2.0);
        double[] smoothed = cachedBuffer.Data;
        for (int i = 0; i < dataPoints.Length; i++)
        {
            for (int j = 0; j < windowSize; j++)
            {
                indices[j] = i - halfWindow + j;
            }

            // Near the ends, indices are clamped into range. For i=0 with window 5, indices
            // -2,-1,0,1,2 become 0,0,0,1,2, so the first sample counts three times.
            if (i < windowSize || i >= dataPoints.Length - windowSize)
            {
                for (int k = 0; k < windowSize; k++)
                {
                    indices[k] = Math.Max(0, Math.Min(dataPoints.Length - 1, indices[k]));
                }
            }

            // Results go to a separate buffer so each window averages unsmoothed values; writing
            // in place would feed earlier results into later windows.
            smoothed[i] = indices.Average((int ix) => dataPoints[ix].Y);
        }

        for (int l = 0; l < dataPoints.Length; l++)
        {
            dataPoints[l].Y = smoothed[l];
        }
    }

    public void Dispose()
    {
        if (!disposed)
        {
            UnsubscribeFromLineEvents();
            disposed = true;
        }
    }

    private void OnLinescanPropertyChanged(PropertyChangedEventArgs ea)
    {
        if (ea.PropertyName == "Label")
        {
            RaisePropertyChanged("Label");
        }
        else if (ea.PropertyName == "ReferencePointPositionOnLine")
        {
            RaisePropertyChanged("ReferencePointPositionOnLine");
        }
    }

    /// <summary>
    /// Merges two changed ranges into the span covering both. A null or empty side yields the other
    /// one. For example, start 10 count 5 with start 12 count 10 gives start 10 and count 22-10=12.
    /// </summary>
    private LineDataChangedEventArgs AggregateLineDataChangedEventArgs(LineDataChangedEventArgs prev, LineDataChangedEventArgs args)
    {
        if (prev == null)
        {
            return args;
        }

        if (prev.Count == 0)
        {
            return args;
        }

        if (args == null || args.Count == 0)
        {
            return prev;
        }

        int startIndex = Math.Min(prev.StartIndex, args.StartIndex);
        int count = Math.Max(prev.StartIndex + prev.Count, args.StartIndex + args.Count) - startIndex;
        return new LineDataChangedEventArgs(startIndex, count);
    }

    private void OnLinescanDataChanged(LineDataChangedEventArgs e)
    {
        // BeginInvoke queues the update on the UI thread, where the plotter reads the points, and
        // returns at once.
        uiDispatcher.BeginInvoke((Action)UpdateDataPoints);
    }

    public DataRect CalculateDataBounds()
    {
        // X runs from 0 to the last point's distance; Y runs to 1 when normalised, otherwise to
        // the line's viewer Y-axis limit.
        return new DataRect(0.0, 0.0, IndexToDistance(linescan.NumberOfPoints - 1), IsNormalised ? 1.0 : linescan.ViewerYAxisLimit);
    }

    private double IndexToDistance(int index)
    {
        // For example, a point 0.25 from the start with a field width of 2 lies at 0.25*2*1000 =
        // 500.
        return (positionInfo.GetIdealisedPointLocation(index) - startPoint).Length * fieldWidthMm * 1000.0;
    }

    private void OnDataChanged()
    {
        this.DataChanged?.Invoke(this, EventArgs.Empty);
    }

    IPointEnumerator IPointDataSource.GetEnumerator(DependencyObject context)
    {
        return new LinescanPointEnumerator(this);
    }
}
