/*
 * Shows an EBSD pattern through the base image viewer. Setting EbsdImage copies the pattern into
 * DisplayImage, and DisplayImage's own callback then sets the image rectangle and redraws.
 * ProjectionParameters and CurrentlyShowingPatternCenter have no callback and are only stored
 * here, for templates or tools that read them.
 */
using System.Windows;
using NORVOLOR.Mustang.Data.Image;
using NORVOLOR.Mustang.EbsdProcessing.SystemCalibration;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Ebsd
{
    /// <summary>
    /// Shows an EBSD pattern, and its pattern centre from the projection parameters when asked.
    /// </summary>
    public class EbsdImageViewer : ImageViewer
    {
        /// <summary>
        /// The link runs one way: setting DisplayImage directly leaves EbsdImage unchanged, while
        /// setting EbsdImage to null also clears the displayed image.
        /// </summary>
        public static readonly DependencyProperty EbsdImageProperty = DependencyProperty.Register(
            nameof(EbsdImage), typeof(IImageCorrection), typeof(EbsdImageViewer),
            new FrameworkPropertyMetadata(null, (d, e) => ((EbsdImageViewer)d).DisplayImage = (IImageCorrection)e.NewValue));

        public static readonly DependencyProperty ProjectionParametersProperty = DependencyProperty.Register(
            nameof(ProjectionParameters), typeof(EbsdProjectionParameters), typeof(EbsdImageViewer));

        /// <summary>
        /// Defaults to false, and nothing in this class reacts when it changes, so whatever shows
        /// the centre must bind to it.
        /// </summary>
        public static readonly DependencyProperty CurrentlyShowingPatternCenterProperty = DependencyProperty.Register(
            nameof(CurrentlyShowingPatternCenter), typeof(bool), typeof(EbsdImageViewer));

        /// <summary>The pattern shown.</summary>
        public IImageCorrection EbsdImage
        {
            get { return (IImageCorrection)GetValue(EbsdImageProperty); }
            set { SetValue(EbsdImageProperty, value); }
        }

        public EbsdProjectionParameters ProjectionParameters
        {
            get { return (EbsdProjectionParameters)GetValue(ProjectionParametersProperty); }
            set { SetValue(ProjectionParametersProperty, value); }
        }

        /// <summary>Whether the pattern centre is shown, and may be moved by the pattern centre tool.</summary>
        public bool CurrentlyShowingPatternCenter
        {
            get { return (bool)GetValue(CurrentlyShowingPatternCenterProperty); }
            set { SetValue(CurrentlyShowingPatternCenterProperty, value); }
        }
    }
}
