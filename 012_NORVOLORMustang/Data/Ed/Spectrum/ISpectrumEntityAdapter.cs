using NORVOLOR.Mustang.Collections;
using NORVOLOR.Mustang.Data.Image.Annotations;

namespace NORVOLOR.Mustang.Data.Ed.Spectrum
{
    /// <summary>
    /// A stored spectrum as a viewer shows it, with the annotations the user drew on it.
    /// </summary>
    public interface ISpectrumEntityAdapter
    {
        /// <summary>Gets the spectrum's name.</summary>
        string Label { get; }

        /// <summary>Gets the user's annotations of the spectrum.</summary>
        ILockingList<AnnotationBase> UserAnnotations { get; }
    }
}
