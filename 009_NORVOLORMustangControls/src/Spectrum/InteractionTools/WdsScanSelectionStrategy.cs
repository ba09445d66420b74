/*
 * Selection strategy that turns a swipe on the spectrum viewer into WDS scan regions. It watches
 * PropertyChanged on the tool's selected region and, on each change, sends the current energy
 * range to the viewer. The first send of a swipe passes true for a new region, and later sends
 * pass false. On completion it detaches and the viewer is told to finalize. Viewer events go
 * unused, and the cursor stays the horizontal resize cursor.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

using NORVOLOR.Mustang.Controls.Spectrum;

namespace NORVOLOR.Mustang.Controls.Spectrum.InteractionTools
{
    public class WdsScanSelectionStrategy : ISelectionStrategy
    {
        private SwipeSelectionTool selectionTool;
        private SpectrumSelection activeSelection;
        private Cursor cursor;

        /// <summary>
        /// Stays true until the first range of a swipe is sent; OnSelectionComplete sets it back to
        /// true.
        /// </summary>
        private bool newSwipeRegion = true;

        public event EventHandler CursorChanged = delegate { };

        public WdsScanSelectionStrategy()
        {
            Cursor = Cursors.SizeWE;
        }

        #region ISelectionStrategy Members

        /// <summary>
        /// An instance binds to one tool only; a second call throws, so each tool needs its own
        /// strategy.
        /// </summary>
        public void SetSelectionTool(SwipeSelectionTool tool)
        {
            if (this.selectionTool != null)
            {
                throw new InvalidOperationException("Cannot use the same selection strategy instance "
                    + "more than once.");
            }

            this.selectionTool = tool;
        }

        public void SubscribeToViewerEvents(ISpectrumViewer viewer)
        {
            return;
        }

        public void UnsubscribeFromViewerEvents()
        {
            return;
        }

        /// <summary>
        /// Both parameters are ignored; the tool's current SelectedRegion is used, and a null
        /// region is skipped.
        /// </summary>
        public void OnSelectedRegionChanged(SpectrumSelection oldValue, SpectrumSelection newValue)
        {
            SubscribeToSelectionEvents(this.selectionTool.SelectedRegion);
        }

        /// <summary>
        /// Order matters: unsubscribing first clears activeSelection when it is the tool's current
        /// region, so AddWdsScanRegion then takes its finalize branch instead of adding a range.
        /// </summary>
        public void OnSelectionComplete()
        {
            UnsubscribeFromSelectionEvents(this.selectionTool.SelectedRegion);
            AddWdsScanRegion(true);

            this.newSwipeRegion = true;
        }

        public Cursor Cursor
        {
            get
            {
                return this.cursor;
            }
            private set
            {
                // Skips the event when the cursor is unchanged.
                if (this.cursor == value)
                {
                    return;
                }

                this.cursor = value;
                OnCursorChanged();
            }
        }

        #endregion

        private void OnCursorChanged(EventArgs ea)
        {
            this.CursorChanged(this, ea);
        }

        private void OnCursorChanged()
        {
            OnCursorChanged(EventArgs.Empty);
        }



        private void SubscribeToSelectionEvents(SpectrumSelection selectedRegion)
        {
            if (selectedRegion == null)
            {
                return;
            }

            this.activeSelection = selectedRegion;
            this.activeSelection.PropertyChanged += OnSelectionPropertyChanged;
        }

        private void UnsubscribeFromSelectionEvents(SpectrumSelection selectedRegion)
        {
            if (selectedRegion != this.activeSelection)
            {
                return;
            }

            if (this.activeSelection != null)
            {
                this.activeSelection.PropertyChanged -= OnSelectionPropertyChanged;
                this.activeSelection = null;
            }
        }

        /// <summary>
        /// Any property change, whatever its name, sends the range again.
        /// </summary>
        private void OnSelectionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            AddWdsScanRegion(false);
        }

        private void AddWdsScanRegion(bool isSelectionComplete)
        {
           // Only the concrete SpectrumViewer takes WDS scan regions; any other viewer type makes
           // this a no-op.
           SpectrumViewer viewer = this.selectionTool.SpectrumViewer as SpectrumViewer;
            if (viewer == null)
            {
                return;
            }

            // check for a valid selection
            if (this.selectionTool == null || this.activeSelection == null)
            {
                if (isSelectionComplete)
                {
                    viewer.FinalizeWdsScanRegion();
                }
                return;
            }


            //retrieving details of current ranges selected by the user
            SpectrumSelection selection = this.activeSelection;

            // Zero or inverted ranges are skipped, for example min 5.0 and max 5.0. Because the
            // flag is cleared only after a send, the first valid range of a swipe still gets true.
            if (selection.MaximumEnergy - selection.MinimumEnergy > 0)
            {
                viewer.AddWdsScanRegion(selection.MinimumEnergy, selection.MaximumEnergy, newSwipeRegion);

                if (newSwipeRegion)
                {
                    newSwipeRegion = false;
                }                
            }
            
        }
    }
}
