using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Media3D;

namespace NORVOLOR.Mustang.Automation.Montage
{
    /// <summary>
    /// Who set a montage field's offset.
    /// </summary>
    public enum OffsetSource
    {
        /// <summary>No offset has been set.</summary>
        None,

        /// <summary>Set by hand in the montage viewer (dragging a field, or resetting it).</summary>
        Switch
    }

    /// <summary>
    /// One field of a montage: the area an image of an analysis was acquired at, in stage
    /// millimetres, and the offset that aligns it with its neighbours.
    /// </summary>
    public class MontageField : INotifyPropertyChanged
    {
        private readonly Rect nominalBounds;

        /// <summary>Initializes the field of an analysis at its nominal place.</summary>
        public MontageField(Guid analysisId, Rect nominalBounds)
        {
            AnalysisId = analysisId;
            this.nominalBounds = nominalBounds;
        }

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Gets the analysis the field belongs to.</summary>
        public Guid AnalysisId { get; }

        /// <summary>Gets the alignment offset, in millimetres.</summary>
        public Point3D Offset { get; private set; }

        /// <summary>Gets who set the offset last.</summary>
        public OffsetSource OffsetSource { get; private set; }

        /// <summary>Gets the field's place in the montage: its nominal place moved by the offset.</summary>
        public Rect Bounds => new Rect(nominalBounds.X + Offset.X, nominalBounds.Y + Offset.Y, nominalBounds.Width, nominalBounds.Height);

        /// <summary>Gets or sets whether the field has been shown in the montage.</summary>
        public bool HasBeenDisplayed { get; set; }

        /// <summary>Gets or sets the field's stacking order, 1 at the back.</summary>
        public int ZOrder { get; set; }

        /// <summary>Moves the field by a new alignment offset.</summary>
        public void SetOffset(Point3D offset, OffsetSource source)
        {
            Offset = offset;
            OffsetSource = source;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Offset)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Bounds)));
        }
    }
}
