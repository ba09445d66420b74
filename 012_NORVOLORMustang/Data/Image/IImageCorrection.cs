using System.Windows.Media;
using NORVOLOR.Mustang.Collections;
using NORVOLOR.Mustang.Data.Image.Annotations;

namespace NORVOLOR.Mustang.Data.Image
{
    /// <summary>
    /// An image prepared for display: its data, brightness/gamma correction and the user's
    /// annotations on it.
    /// </summary>
    public interface IImageCorrection
    {
        IImageData ImageData { get; }

        string Label { get; }

        /// <summary>The corrected image as drawn by the viewer.</summary>
        ImageSource Bitmap { get; }

        /// <summary>The annotations the user has drawn on the image, or null where none may be added.</summary>
        LockingObservableCollection<AnnotationBase> UserAnnotations { get; }

        void AutoBrightness();

        void AutoGamma();
    }
}
