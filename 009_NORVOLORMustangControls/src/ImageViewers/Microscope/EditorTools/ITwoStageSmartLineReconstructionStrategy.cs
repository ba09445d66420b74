/*
 * Declares a two-stage line reconstruction strategy exposing its oblique-rectangle view state, a
 * start command, readiness and field-validity flags, and the current smart map. A settable
 * Func<double> callback sits beside FullScaleDeflectionmm, and a setter accepts an IProgress<int>
 * for progress.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using NORVOLOR.Mustang.DataManagement.Entity;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
    public interface ITwoStageSmartLineReconstructionStrategy : INotifyPropertyChanged
    {
        ILineObliqueRectViewState LineObliqueRectViewState { get; }
        ICommand StartReconstructionCommand { get; }

        double FullScaleDeflectionmm { get; }

        bool IsReadyForReconstruction { get; set; }

        bool RegionFieldsAreValid { get; set; }

        IDataEntity CurrentSmartMap { get; }

        bool IsSelectionEnabled { get; }

        Func<double> FullScaleDeflectionCallBack { get; set; }

        void SetProgressBarCallBack(IProgress<int> progress);
    }
}
