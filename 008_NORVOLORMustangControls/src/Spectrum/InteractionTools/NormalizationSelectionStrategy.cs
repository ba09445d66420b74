/*
 * Turns a finished swipe into the viewer's normalisation settings. The swipe tool hands itself
 * over through SetSelectionTool, the viewer is held only between the subscribe and unsubscribe
 * calls, and only OnSelectionComplete acts, reading the tool's selected region.
 */
using System;
using System.Windows.Input;

namespace NORVOLOR.Mustang.Controls.Spectrum.InteractionTools
{
    /// <summary>
    /// A swipe over an energy range sets the viewer's normalisation to the range: its centre is
    /// the normalisation energy and its width the window.
    /// </summary>
    public class NormalizationSelectionStrategy : ISelectionStrategy
    {
        private SwipeSelectionTool selectionTool;
        private ISpectrumViewer viewer;

        /// <inheritdoc />
        public event EventHandler CursorChanged = delegate { };

        /// <inheritdoc />
        public Cursor Cursor => Cursors.SizeWE;

        /// <inheritdoc />
        public void SetSelectionTool(SwipeSelectionTool tool)
        {
            // An instance serves a single tool: any second call throws, even with the same tool.
            if (selectionTool != null)
            {
                throw new InvalidOperationException("Cannot use the same selection strategy instance more than once.");
            }
            selectionTool = tool;
        }

        /// <inheritdoc />
        public void SubscribeToViewerEvents(ISpectrumViewer spectrumViewer)
        {
            viewer = spectrumViewer;
        }

        /// <inheritdoc />
        public void UnsubscribeFromViewerEvents()
        {
            viewer = null;
        }

        /// <inheritdoc />
        public void OnSelectedRegionChanged(SpectrumSelection oldValue, SpectrumSelection newValue)
        {
        }

        /// <inheritdoc />
        public void OnSelectionComplete()
        {
            var selection = selectionTool?.SelectedRegion;
            // Nothing changes without a viewer or a region, for an empty or reversed range, or for
            // a range that lies wholly below zero energy.
            if (viewer == null || selection == null || selection.MaximumEnergy <= selection.MinimumEnergy || selection.MaximumEnergy < 0)
            {
                return;
            }
            // The window is the full swipe and the energy its centre: a swipe from 1.0 to 1.4 keV
            // gives a width of 0.4 and an energy of 1.2.
            viewer.NormalizationWindowWidth = selection.MaximumEnergy - selection.MinimumEnergy;
            viewer.NormalizationEnergy = (selection.MinimumEnergy + selection.MaximumEnergy) / 2;
            viewer.IsNormalizationEnabled = true;
        }
    }
}
