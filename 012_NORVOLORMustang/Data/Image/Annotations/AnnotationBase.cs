using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Data.Image.Annotations
{
    /// <summary>
    /// An annotation drawn on an image or a spectrum, in image (data) units. It tells of its
    /// changes, and says whether a point lies on it.
    /// </summary>
    public class AnnotationBase : INotifyPropertyChanged
    {
        private Color lineColor = Colors.Yellow;
        private double lineWidth = 1;
        private bool selected;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Guards the annotation's values against a concurrent reader.</summary>
        public object SyncLock { get; } = new object();

        public Color LineColor
        {
            get { return lineColor; }
            set { SetProperty(ref lineColor, value, nameof(LineColor)); }
        }

        public double LineWidth
        {
            get { return lineWidth; }
            set { SetProperty(ref lineWidth, value, nameof(LineWidth)); }
        }

        /// <summary>Whether the user has picked the annotation.</summary>
        public bool Selected
        {
            get { return selected; }
            set { SetProperty(ref selected, value, nameof(Selected)); }
        }

        /// <summary>
        /// Whether the point (image units) lies on the annotation, or within
        /// <paramref name="tolerance"/> of its outline.
        /// </summary>
        public virtual bool HitTest(Point point, double tolerance)
        {
            return false;
        }

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void SetProperty<T>(ref T field, T value, string propertyName)
        {
            if (Equals(field, value))
            {
                return;
            }

            field = value;
            RaisePropertyChanged(propertyName);
        }
    }
}
