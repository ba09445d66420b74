/*
 * Declares a tool target that can take an annotation to insert.
 */
using NORVOLOR.Mustang.Data.Image.Annotations;


namespace NORVOLOR.Mustang.Controls.Annotations
{
    public interface IAnnotationTarget : IToolTarget
    {
        void InsertAnnotation(AnnotationBase annotation);
    }
}
