namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
    using log4net;
    using NORVOLOR.Mustang.Data.Image.Annotations;
    using System;
    using System.ComponentModel;
    using System.Windows;

    /// <summary>
    /// Base class for for tools which create annotations
    /// </summary>
    public abstract class AnnotationTool : MicroscopeImageEditorTool
    {
        private AnnotationBase annotation;

        /// <summary>
        /// Changes the cursor based on whether this tool is allowed to
        /// add additional annotations to the viewer or not
        /// </summary>
        protected abstract void UpdateCursor();

        /// <summary>
        /// Raised when an annotation is completed
        /// </summary>
        public event EventHandler AnnotationFinished;

        public AnnotationBase Annotation
        {
            get { return annotation; }
            set { annotation = value; }
        }

        protected override void SubscribeToViewerEvents(MicroscopeImageViewerBase newValue)
        {
            base.SubscribeToViewerEvents(newValue);

            if (newValue != null)
            {
                newValue.PropertyChanged += OnImageViewerPropertyChanged;
            }

            // The cursor is refreshed after every attach and detach, because CanAddAnnotations
            // depends on the current viewer.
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

        /// <summary>
        /// These are the viewer properties that CanAddAnnotations depends on, so the cursor is
        /// refreshed whenever one of them changes.
        /// </summary>
        protected virtual void OnImageViewerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ShowUserAnnotations" || e.PropertyName == "DisplayImage" || e.PropertyName == "Name")
            {
                UpdateCursor();
            }
        }

        /// <summary>
        /// An annotation can be added only when a viewer is attached, user annotations are shown,
        /// an image with an annotation collection is displayed and the viewer is not fixed.
        /// </summary>
        protected virtual Boolean CanAddAnnotations
        {
            get
            {
                if (this.ImageViewer == null)
                {
                    return false;
                }

                if (!this.ImageViewer.ShowUserAnnotations)
                {
                    return false;
                }

                if (this.ImageViewer.DisplayImage == null)
                {
                    return false;
                }

                if (this.ImageViewer.DisplayImage.UserAnnotations == null)
                {
                    return false;
                }

                if (ImageViewers.ImageViewer.GetFixed(this.ImageViewer))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Abandons the drawing in progress. The annotation is removed and cleared before
        /// ResetAnnotationState runs and AnnotationFinished is raised, so handlers never see a
        /// half-drawn annotation.
        /// </summary>
        protected override void CancelDragging()
        {
            base.CancelDragging();

            this.ImageViewer.ReleaseMouseCapture();

            //"finish" the current annotation
            if (annotation != null)
            {
                //remove the current annotation
                this.Unload();
                annotation = null;
            }

            ResetAnnotationState();

            OnAnnotationFinished();
        }

        protected virtual void ResetAnnotationState()
        {
        }

        /// <summary>
        /// Removes the in-progress annotation from the image only while a drag is active.
        /// base.CancelDragging runs before this is called from CancelDragging, so if that clears
        /// Dragging, the annotation stays in the collection.
        /// </summary>
        public override void Unload()
        {

            base.Unload();

            if (!Dragging)
            {
                return;
            }

            if (annotation == null)
            {
                return;
            }

            if (this.ImageViewer == null || EditorVisual == null)
            {
                return;
            }

            if (this.ImageViewer.DisplayImage == null || this.ImageViewer.DisplayImage.UserAnnotations == null)
            {
                return;
            }

            //and remove it from the viewer's user annotations
            using (this.ImageViewer.DisplayImage.UserAnnotations.WriteLock)
            {
                if (this.ImageViewer.DisplayImage.UserAnnotations.Contains(annotation))
                {
                    this.ImageViewer.DisplayImage.UserAnnotations.Remove(annotation);
                }
            }
        }

        /// <summary>
        /// Called when an annotation is finished. Raises the AnnotationFinished event
        /// </summary>
        public virtual void OnAnnotationFinished()
        {
            AnnotationFinished?.Invoke(this, EventArgs.Empty);
        }
    }
}
