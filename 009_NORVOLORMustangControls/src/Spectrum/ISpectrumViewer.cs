/*
 * Declares the spectrum viewer surface that tools work against. It offers the main, WDS scan, user
 * annotation and comparison spectra with their visuals; X, Y and alternate Y axes; an info popup;
 * and normalisation settings. It also exposes hit-testing and selection of annotations at a point,
 * screen-coordinate conversion, scale reset, its Dispatcher and a MouseDown event.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace NORVOLOR.Mustang.Controls.Spectrum
{
    public interface ISpectrumViewer : INotifyPropertyChanged, IInputElement
    {
        event MouseButtonEventHandler MouseDown;

        Dispatcher Dispatcher { get; }

        SpectrumView Spectrum { get; }

        SpectrumView WdsScan { get; }

        SpectrumView UserAnnotationsSpectrum { get; }

        SpectrumVisual SpectrumVisual { get; }

        SpectrumVisual WdsScanVisual { get; }
        IEnumerable<SpectrumVisual> ComparisonSpectraVisuals { get; }

        IInputElement GraphRegion { get; }

        IAxis XAxis { get; }

        IAxis YAxis { get; }

        IAxis AltYAxis { get; }

        Popup InfoPopup { get; }

        bool ShowUserAnnotations { get; }
        bool CanModifyUserAnnotations { get; }

        bool IsNormalizationEnabled { get; set; }

        double NormalizationEnergy { get; set; }

        double NormalizationWindowWidth { get; set; }

        bool CanSelectAnnotation(Point position);
        bool SelectAnnotation(Point position);

        Point PointToScreen(Point point);

        void ResetScales();
    }
}
