/*
 * Holds one montage field's image together with its image and overlay corrections, its width, its
 * selection state and a concurrent dictionary of acquisition-area annotations keyed by id. Adding,
 * removing or clearing annotations raises AnnotationsChanged, carrying this instance, only when
 * the set actually changes. IsSelected raises a property change only on a real change. The
 * renderer, control, adorner and z-order are assigned internally after construction, and Control
 * starts as null.
 */
using NORVOLOR.Mustang.Automation.Montage;
using NORVOLOR.Mustang.Common;
using NORVOLOR.Mustang.Controls.ImageViewers.Microscope.Annotations;
using NORVOLOR.Mustang.Controls.ImageViewers.Microscope.Renderers;
using NORVOLOR.Mustang.Data.Image;
using System;
using System.Collections.Concurrent;
using System.Windows;

namespace NORVOLOR.Mustang.Controls.Automation
{
    public class ImageInfo : NotificationBase
    {            
        private bool isSelected;
        public event EventHandler<AccumulationEventArgs<ImageInfo>> AnnotationsChanged;
        /// <summary>
        /// Keyed by a caller-supplied Guid; TryAdd ignores a duplicate id, so the first annotation
        /// stored under an id stays.
        /// </summary>
        private ConcurrentDictionary<Guid, AcquisitionAreaAnnotation> annotations = new ConcurrentDictionary<Guid, AcquisitionAreaAnnotation>();

        public ImageInfo(MontageField field, IImageCorrection imageCorrection, IImageCorrection overlayCorrection, int width)
        {
            this.Field = field;
            this.ImageCorrection = imageCorrection;
            this.OverlayCorrection = overlayCorrection;
            this.Width = width;
            this.Control = null;
        }

        public MontageField Field { get; private set; }
        public IImageCorrection ImageCorrection { get; private set; }
        public IImageCorrection OverlayCorrection { get; private set; }
        internal AcquisitionAreasRenderer AnnotationRenderer { get; set; }
        public int Width { get; private set; }
        internal UIElement Control { get; set; }
        internal SelectedAdorner Adorner { get; set; }

        public bool IsSelected
        {
            get { return isSelected; }
            internal set
            {
                // The equality guard stops a repeated assignment of the same value from raising
                // PropertyChanged.
                if (isSelected != value)
                {
                    isSelected = value;
                    this.RaisePropertyChanged(nameof(IsSelected));
                }
            }
        }

        internal int ZIndex { get; set; }

        public void AddChordListHighlight(Guid id, AcquisitionAreaAnnotation annotation)
        {
            // The event fires only when the id was new; adding the same id twice raises one event.
            if(this.annotations.TryAdd(id, annotation))
            {
                this.AnnotationsChanged?.Invoke(this, new AccumulationEventArgs<ImageInfo>(this));
            }
        }
        public void RemoveChordListHighlight(Guid id)
        {
            // Removing an id that is not present changes nothing and raises no event.
            if(this.annotations.TryRemove(id, out var _))
            {
                this.AnnotationsChanged?.Invoke(this, new AccumulationEventArgs<ImageInfo>(this));
            }
        }
        public void ClearChordListHighlights()
        {
            // Skips the event when the set is already empty, so clearing twice in a row notifies
            // once.
            if (!this.annotations.IsEmpty)
            {
                this.annotations.Clear();
                this.AnnotationsChanged?.Invoke(this, new AccumulationEventArgs<ImageInfo>(this));
            }
        }

        /// <summary>
        /// Returns the live dictionary, so changes made through it raise no AnnotationsChanged.
        /// </summary>
        internal ConcurrentDictionary<Guid, AcquisitionAreaAnnotation> Annotations => this.annotations;
    }
}
