/*
 * Shows a square preview selection centred under the cursor while the mouse moves over the
 * microscope image, and hands the clicked image position to the particle selection strategy when
 * the button is released. The viewer's selection is cleared on load, on unload, on mouse leave and
 * whenever the grid size is zero. Cursor updates run when a viewer is attached or detached and
 * when its Name property changes, and each one sets the arrow cursor.
 */
using System.Windows;
using System.Windows.Input;
using NORVOLOR.Mustang.Data.Image;
using NORVOLOR.Mustang.Data.Regions;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
    public class ParticlePointSelectionTool : SelectionEditorTool
    {
        /// <summary>
        /// Kept here so MouseUp can call OnMouseUp with the image data; the same object is also
        /// passed to the base constructor.
        /// </summary>
        private readonly IImagePointSelectionStrategy strategy;

        public ParticlePointSelectionTool(IParticleSelectStrategy strategy) : base(strategy)
        {
            this.strategy = strategy;
        }

        /// <summary>
        /// Side of the preview square in image pixels; zero turns the preview off and clears any
        /// selection.
        /// </summary>
        public int SelectedGridSize { get; set; }

        public override void Unload()
        {
            if (ImageViewer != null)
                ImageViewer.Selection = null;
        }

        public override void Load()
        {
            if (ImageViewer != null)
                ImageViewer.Selection = null;
        }

        protected override void SubscribeToViewerEvents(MicroscopeImageViewerBase newValue)
        {
            base.SubscribeToViewerEvents(newValue);

            if (newValue != null)
            {
                newValue.PropertyChanged += OnImageViewerPropertyChanged;
            }
            UpdateCursor();
        }


        protected override void UnsubscribeFromViewerEvents(MicroscopeImageViewerBase oldValue)
        {
            base.UnsubscribeFromViewerEvents(oldValue);
            if (oldValue != null)
            {
                oldValue.PropertyChanged -= OnImageViewerPropertyChanged;
            }
            UpdateCursor();
        }

        private void OnImageViewerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ImageViewer.Name))
            {
                UpdateCursor();
            }
        }

        private void UpdateCursor()
        {
            Cursor = Controls.Cursors.Arrow;
        }

        public override void MouseMove(MouseEventArgs e)
        {
            if (EditorVisual == null || ImageViewer == null)
                return;

            // The preview is refreshed before the base handler runs, from the position relative to
            // the editor visual.
            UpdateImageViewerSelection(e.GetPosition(EditorVisual));
            base.MouseMove(e);
        }

        private void UpdateImageViewerSelection(Point mousePosition)
        {
            if (ImageViewer == null)
                return;

            var imageCorrection = ImageViewer.DisplayImage;
            if (imageCorrection == null)
                return;

            var imageDataSource = imageCorrection.ImageData;
            if (imageDataSource == null)
                return;

            var imagePosition = GetTransformedPosition(mousePosition);
            if (SelectedGridSize == 0)
            {
                ImageViewer.Selection = null;
                return;
            }
            var pixelSize = imageDataSource.PixelSize;
            // Each side is the grid size times PixelSize, and the square is centred on the point:
            // with grid 5, pixel size 2 and the cursor at (100, 50), it is 10 by 10 with its
            // corner at (95, 45).
            var gridDimensions = new Size(SelectedGridSize * pixelSize, SelectedGridSize * pixelSize);
            var gridOrigin = new Point(imagePosition.X - (gridDimensions.Width / 2), imagePosition.Y - (gridDimensions.Height / 2));
            ImageViewer.Selection = new RectangleRegion(gridOrigin, gridDimensions);
        }

        public override void MouseLeave(MouseEventArgs e)
        {
            ImageViewer.Selection = null;
            base.MouseLeave(e);
        }

        public override void MouseUp(MouseButtonEventArgs e)
        {
            if (EditorVisual == null || ImageViewer == null)
                return;

            var mousePosition = GetTransformedPosition(e.GetPosition(EditorVisual));
            var imageSource = ImageViewer.DisplayImage?.ImageData;

            if (imageSource == null)
                return;

            // Only the strategy acts on the click; the tool itself neither changes the selection
            // nor raises a completion here.
            strategy.OnMouseUp(mousePosition, imageSource);
        }
    }
}
