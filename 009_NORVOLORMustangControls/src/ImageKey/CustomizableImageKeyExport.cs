using System;
using System.Collections.Generic;
using System.Windows;
using NORVOLOR.Mustang.Controls.ExportImage;
using NORVOLOR.Mustang.Controls.Utilities;

namespace NORVOLOR.Mustang.Controls.ImageKey
{
    /// <typeparam name="TViewer">The type of the viewer being exported.</typeparam>
    /// <summary>
    /// This class enables generic export functionality for image key classes.
    /// </summary>
    public class CustomizableImageKeyExport<TViewer> : ImageExportBase<TViewer> where TViewer : System.Windows.Controls.UserControl, new()
    {
        /// <param name="original">The viewer being exported.</param>
        /// <summary>
        /// Construct an export utility using the specified viewer.
        /// </summary>
        protected CustomizableImageKeyExport(TViewer original) : base(original)
        {
        }


        /// <param name="clone">The clone of original that needs the properties set.</param>
        /// <summary>
        /// Override in derived classes to set the properties specific to imagekey viewer.
        /// </summary>
        protected virtual void SetViewerSpecificProperties(TViewer clone) { }

        /// <summary>
        /// Override in derived classes to get the list of properties to be copies from original viewer to exported cloned viewer.
        /// </summary>
        protected virtual IEnumerable<DependencyProperty> DependencyPropertiesToCopy
        {
            get
            {
                // By default every writeable dependency property is copied to the clone; derived
                // classes narrow this when some must not be copied.
                return WriteableDependencyProperties();
            }
        }

        /// <summary>
        /// Gets the default apearance and size settings when exporting a text based image.
        /// </summary>
        protected override ExportImageSettings ExportSettings
        {
            get { return CustomizableImageKeySettings.Default; }
        }

        /// <summary>
        /// Gets the type of this export.
        /// </summary>
        protected override ExportType ExportType
        {
            get { return ExportType.CustomizableImage; }
        }

        /// <summary>
        /// Create a container for child controls of the export dialog.
        /// </summary>
        /// <returns>The exported property page.</returns>
        protected override IExportImagePropertyPage? ConstructPropertyPage()
        {
            return null;
        }

        /// <summary>
        /// Clones the original viewer control.
        /// </summary>
        /// <param name="original">The original viewer control.</param>
        /// <returns>The cloned viewer control.</returns>
        protected override TViewer CloneViewer(TViewer original)
        {
            // The new() constraint means the clone is a fresh, unloaded instance that has to be
            // laid out by hand before it can render.
            TViewer clone = new TViewer();
            if (clone != null)
            {
                clone.BeginInit();
                // Properties are copied between BeginInit and EndInit so the clone takes all of
                // them in one initialisation pass.
                CopyPropertyValues(original, clone, DependencyPropertiesToCopy);

                // Make sure the viewer is rendered inert (no mouse/keyboard/input) since
                // this isn't actively being used for user interaction.
                StyleOptions.SetIsViewInteractive(clone, false);

                // Representation of export image size based on the settings
                double viewportWidth = original.ActualWidth;
                // The clone takes the original's current rendered size, so an original that has
                // not been laid out gives a zero-sized export.
                double viewportHeight = original.ActualHeight;

                // Setting width and height to image property size
                clone.Width = viewportWidth;
                clone.Height = viewportHeight;

                // Derived settings are applied after the size is fixed and before layout, so they
                // take part in the measure and arrange below.
                SetViewerSpecificProperties(clone);

                // Simulate a measure-arrange cycle to ensure that the viewer will render it's content properly and to the correct content size.
                clone.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                // Arrange uses the original's size and not the measured desired size, so the
                // exported image matches the on-screen key.
                clone.Arrange(new Rect(0, 0, viewportWidth, viewportHeight));

                // Update the layout and render the image to the source.
                clone.UpdateLayout();

                clone.EndInit();
            }
            return clone;
        }
    }
}
