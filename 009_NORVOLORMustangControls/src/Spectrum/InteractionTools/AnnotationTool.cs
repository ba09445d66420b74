namespace NORVOLOR.Mustang.Controls.Spectrum.InteractionTools {
  using NORVOLOR.Mustang.Data.Image.Annotations;
  using System;
  using System.ComponentModel;
  using System.Linq;
  using System.Windows;

  /// <summary>
  /// Defines how xray spectrum annotations may be added to an <see cref="ISpectrumViewer"/>
  /// </summary>
  public abstract class AnnotationTool : InteractionTool {
    /// <summary>
    /// Occurs whenever an annotation is finished.
    /// </summary>
    public event EventHandler AnnotationFinished;

    /// <summary>
    /// Creates a new instance of the <see cref="AnnotationTool"/> class.
    /// </summary>
    protected AnnotationTool() { }



    /// <summary>
    /// Gets whether on not this tool can add annotation.
    /// </summary>
    protected bool CanAddAnnotations {
      get {
        var viewer = SpectrumViewer;
        if (viewer == null) {
          return false;
        }

        // Annotations can only be added while they are shown, editable and have a spectrum to go
        // on.
        return viewer.ShowUserAnnotations
          && viewer.CanModifyUserAnnotations
          && viewer.UserAnnotationsSpectrum != null;
      }
    }

    /// <summary>
    /// Gets or sets the annotation this tool is positioning.
    /// </summary>
    public AnnotationBase Annotation {
      get { return annotation; }
      set {
        annotation = value;
      }
    }

    /// <summary>
    /// Gets or sets whether or not the user is currently dragging a new annotation.
    /// </summary>
    public bool Dragging {
      get {
        return dragging;
      }
      set {
        dragging = value;
      }
    }

    /// <summary>
    /// Subscribes to the property changes of the spectrum viewer.
    /// </summary>
    protected override void SubscribeToViewerEvents() {
      base.SubscribeToViewerEvents();
      var viewer = SpectrumViewer;
      if (viewer != null) {
        viewer.PropertyChanged += OnSpectrumViewerPropertyChanged;
      }
      // The cursor is refreshed after subscribing so it reflects the viewer as it is now.
      UpdateCursor();
    }

    /// <summary>
    /// Unsubscribes from the property changes of the spectrum viewer.
    /// </summary>
    protected override void UnsubscribeFromViewerEvents() {
      base.UnsubscribeFromViewerEvents();
      var viewer = SpectrumViewer;
      if (viewer != null) {
        viewer.PropertyChanged -= OnSpectrumViewerPropertyChanged;
      }
      UpdateCursor();
    }

    /// <summary>
    /// Updates the mouse cursor icon.
    /// </summary>
    protected abstract void UpdateCursor();

    private AnnotationBase annotation;
    private bool dragging;

    private void OnSpectrumViewerPropertyChanged(object sender, PropertyChangedEventArgs e) {
      // Only the visibility flag affects the cursor; changes to other viewer properties are
      // ignored.
      if (e.PropertyName == "ShowUserAnnotations") {
        UpdateCursor();
      }
    }

    /// <summary>
    /// Removes the <see cref="Annotation"/> being dragged from the viewer's user annotations.
    /// </summary>
    protected void Unload() {
      // Only an annotation still being dragged is taken off the viewer; a finished one stays.
      if (!dragging) {
        return;
      }

      var viewer = SpectrumViewer;
      if (viewer?.UserAnnotationsSpectrum?.UserAnnotations == null) {
        return;
      }

      var containsAnnotation = false;
      // The membership check holds the collection's read lock, but the removal takes place after
      // that lock is released.
      using (viewer.UserAnnotationsSpectrum.UserAnnotations.ReadLock) {
        containsAnnotation = viewer.UserAnnotationsSpectrum.UserAnnotations.Contains(annotation);
      }

      if (containsAnnotation) {
        viewer.UserAnnotationsSpectrum.TryRemoveUserAnnotation(annotation);
      }
    }

    /// <summary>
    /// Cancels and removes the annotation being created with this tool.
    /// </summary>
    protected void CancelAnnotation() {
      // The mouse is released before the cleanup, and AnnotationFinished is raised even when there
      // was no annotation to cancel.
      ReleaseMouse();
      if (annotation != null) {
        Unload();
        annotation = null;
      }

      OnAnnotationFinished();
    }

    /// <summary>
    /// Raises the <see cref="AnnotationFinished"/> event.
    /// </summary>
    public virtual void OnAnnotationFinished() {
      EventHandler handler = AnnotationFinished;
      if (handler != null) {
        handler(this, EventArgs.Empty);
      }
    }
  }
}
