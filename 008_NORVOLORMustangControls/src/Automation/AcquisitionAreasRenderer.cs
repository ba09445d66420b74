using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using NORVOLOR.Mustang.Controls.Annotations;
using NORVOLOR.Mustang.Controls.ImageViewers;
using NORVOLOR.Mustang.Controls.ImageViewers.Microscope.Annotations;

namespace NORVOLOR.Mustang.Controls.Automation
{
    /// <summary>
    /// Draws the acquisition areas of a montage field over its image: each chord-list area filled
    /// with its background colour and outlined in its line colour, through the renderer's transform.
    /// </summary>
    public class AcquisitionAreasRenderer : AnnotationRendererBase
    {
        /// <summary>The areas drawn.</summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource), typeof(IEnumerable<AcquisitionAreaAnnotation>), typeof(AcquisitionAreasRenderer),
            new FrameworkPropertyMetadata(null, OnDrawingPropertyChanged));

        /// <summary>Which areas are drawn.</summary>
        public static readonly DependencyProperty ShowAcquisitionAreasProperty = DependencyProperty.Register(
            nameof(ShowAcquisitionAreas), typeof(AnnotationDisplayMode), typeof(AcquisitionAreasRenderer),
            new FrameworkPropertyMetadata(AnnotationDisplayMode.ShowAll, OnDrawingPropertyChanged));

        /// <summary>Gets or sets the areas drawn.</summary>
        public IEnumerable<AcquisitionAreaAnnotation> ItemsSource
        {
            get { return (IEnumerable<AcquisitionAreaAnnotation>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>Gets or sets which areas are drawn: none, the selected ones, or all (highlighted or not).</summary>
        public AnnotationDisplayMode ShowAcquisitionAreas
        {
            get { return (AnnotationDisplayMode)GetValue(ShowAcquisitionAreasProperty); }
            set { SetValue(ShowAcquisitionAreasProperty, value); }
        }

        /// <inheritdoc />
        public override void Draw(DrawingContext drawingContext)
        {
            var areas = ItemsSource;
            if (areas == null || ShowAcquisitionAreas == AnnotationDisplayMode.ShowNone)
            {
                return;
            }

            drawingContext.PushTransform(Transform ?? Transform.Identity);
            foreach (var area in areas.OfType<ChordListAnnotation>())
            {
                if (ShowAcquisitionAreas == AnnotationDisplayMode.ShowSelected && !area.Selected)
                {
                    continue;
                }

                var fill = new SolidColorBrush(area.BackgroundColor);
                fill.Freeze();
                var pen = new Pen(new SolidColorBrush(area.LineColor), area.LineWidth);
                pen.Freeze();
                drawingContext.DrawGeometry(fill, pen, area.GeneratePathGeometry());
            }
            drawingContext.Pop();
        }
    }
}
