using System.Windows;

using NORVOLOR.Mustang.Data.Image.Annotations;


namespace NORVOLOR.Mustang.Controls.Annotations
{
    /// <summary>
    /// By default a renderer has no annotation and creates no adorners.
    /// </summary>
    public abstract class AnnotationRenderer : AnnotationRendererBase
    {
        /// <summary>
        /// Creates snap lines where required on the annotation adorner layer.
        /// </summary>
        public virtual void CreateAdorner(AnnotationLayer adornerLayer)
        {
        }

        /// <summary>
        /// Null by default. Renderers bound to an annotation override this.
        /// </summary>
        public virtual AnnotationBase Annotation
        {
            get
            {
                return null;
            }
        }
    }
}
