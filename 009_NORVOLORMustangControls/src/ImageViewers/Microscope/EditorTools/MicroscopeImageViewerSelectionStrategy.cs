/*
 * Default selection strategy linking a selection tool to its microscope viewer. The tool registers
 * itself through SetSelectionTool, and the viewer is always reached through that tool. Selection
 * is enabled only when the viewer shows image data whose acquisition area is a
 * MicroscopeAreaOfInterest. IsSelectionEnabledChanged is raised when the tool is set, when viewer
 * events are subscribed or unsubscribed, and when DisplayImage changes, so listeners query again.
 * The tool's regions are copied into the viewer's Selection, and completion raises
 * SelectionCompletedEvent on the viewer.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using NORVOLOR.Mustang.Controls;
using NORVOLOR.Mustang.Data;
using NORVOLOR.Mustang.Data.Regions;
using System.Windows.Media.Effects;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
    public class MicroscopeImageViewerSelectionStrategy : ISelectionStrategy
    {
        #region Public Members

        public virtual bool IsSelectionEnabled
        {
            get
            {
                // A missing viewer, image or image data at any level means no selection.
                if (EDImageViewer == null || EDImageViewer.DisplayImage == null || EDImageViewer.DisplayImage.ImageData == null)
                    return false;

                try
                {
                    // An AcquisitionArea that throws NotImplementedException counts as not a
                    // microscope area, not as an error.
                    return (EDImageViewer.DisplayImage.ImageData.AcquisitionArea is MicroscopeAreaOfInterest);
                }
                catch (NotImplementedException)
                {
                    return false;
                }
            }
        }

        public event EventHandler IsSelectionEnabledChanged;

        protected virtual void OnIsSelectionEnabledChanged(EventArgs ea)
        {
            // With no subscribers the event is null, so it is checked before the call.
            if (IsSelectionEnabledChanged != null)
                IsSelectionEnabledChanged(this, ea);
        }
        private void OnIsSelectionEnabledChanged()
        {
            OnIsSelectionEnabledChanged(EventArgs.Empty);
        }

        #endregion

        #region ISelectionStrategy Members

        protected SelectionEditorTool SelectionTool { get; private set; }


        protected MicroscopeImageViewerBase EDImageViewer
        {
            get
            {
                // The viewer is not stored here; it is read from the tool each time and is null
                // until SetSelectionTool has been called.
                if (SelectionTool != null)
                    return SelectionTool.ImageViewer;
                else
                    return null;
            }
        }

        /// <summary>
        /// Used by a selection tool to set itself.
        /// </summary>
        /// <param name="tool">The tool.</param>
        public virtual void SetSelectionTool(SelectionEditorTool tool)
        {
            SelectionTool = tool;
            // Raised because setting a tool changes which viewer IsSelectionEnabled inspects.
            OnIsSelectionEnabledChanged();
        }

        public virtual void SubscribeToViewerEvents(MicroscopeImageViewerBase viewer)
        {
            if (viewer == null)
                return;

            viewer.PropertyChanged += OnViewerPropertyChanged;

            OnIsSelectionEnabledChanged();
        }

        public virtual void UnsubscribeFromViewerEvents(MicroscopeImageViewerBase viewer)
        {
            if (viewer == null)
                return;

            viewer.PropertyChanged -= OnViewerPropertyChanged;

            // Raised after unhooking as well, so listeners notice that the viewer is no longer
            // being watched.
            OnIsSelectionEnabledChanged();
        }

        protected virtual void OnViewerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e == null) return;

            // The enabled state depends on the displayed image, so a DisplayImage change makes
            // listeners check it again.
            if (e.PropertyName == "DisplayImage")
                OnIsSelectionEnabledChanged();
        }

        public virtual void OnSelectedRegionChanged(RegionBase oldValue, RegionBase newValue)
        {
            if (this.EDImageViewer == null)
                return;

            // Copies the tool's new region into the viewer's Selection so that the viewer holds
            // the current region.
            this.EDImageViewer.Selection = newValue;
        }

        /// <summary>
        /// Called when the Selection Tool completes a selection action.
        /// </summary>
        public virtual void OnSelectionComplete()
        {
            if (this.EDImageViewer == null)
                return;

            // The event is raised on the viewer with the viewer as its source, so it routes from
            // there.
            this.EDImageViewer.RaiseEvent(new RoutedEventArgs(
                MicroscopeImageViewerBase.SelectionCompletedEvent,
                this.EDImageViewer));
        }

        protected virtual BitmapImage StrategyCursorOverlay
        {
            // Returns null, meaning no strategy overlay; subclasses can override it to add one.
            get { return null; }
        }

        /// <summary>
        /// Gets the Cursor to be used by the Selection Tool when a particular strategy is being used. 
        /// </summary>
        /// <returns>The Strategy Cursor.</returns>
        public Cursor GetCursor(BitmapImage modeOverlayBitmap)
        {
            // The cursor is composed on a 32x32 canvas with a drop shadow, and child images are
            // layered in the order they are added.
            var canvas = new Canvas
                            {
                                Width = 32,
                                Height = 32,
                                Effect = new DropShadowEffect()
                            };

            // The base select image is added first, so both overlays draw above it.
            canvas.Children.Add(new Image { Source = new BitmapImage(Global.MakePackUri(@"Images/SelectCursor.png")) });

            if (modeOverlayBitmap != null)
            {
                var image = new Image { Source = modeOverlayBitmap };
                Canvas.SetLeft(image, 13);
                // Bottom-aligns the mode overlay at y=11. For example, an overlay 8 pixels high
                // gets top 3, and one 14 pixels high gets top -3, which places it partly above the
                // canvas.
                Canvas.SetTop(image, 11 - modeOverlayBitmap.PixelHeight);
                canvas.Children.Add(image);
            }

            BitmapImage overlayBitmap = this.StrategyCursorOverlay;

            if (overlayBitmap != null)
            {
                var image = new Image {Source = overlayBitmap};
                Canvas.SetLeft(image, 13);
                // The strategy overlay sits at fixed top 18, below the mode overlay, at the same
                // left offset.
                Canvas.SetTop(image, 18);
                canvas.Children.Add(image);
            }

            return Utilities.CursorHelper.CreateCursor(canvas, 10, 15);
        }

        #endregion
}
}
