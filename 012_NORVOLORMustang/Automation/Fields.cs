using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using NORVOLOR.Mustang.Automation.AreasAndLayouts;
using NORVOLOR.Mustang.Automation.Stage;

namespace NORVOLOR.Mustang.Automation
{
    /// <summary>
    /// Where a field stands in its acquisition.
    /// </summary>
    public enum FieldState
    {
        /// <summary>Waiting to be acquired.</summary>
        NotYetAcquired,

        /// <summary>Being acquired.</summary>
        Acquiring,

        /// <summary>Paused while being acquired.</summary>
        PausedDuringAcquisition,

        /// <summary>Acquired.</summary>
        Complete,

        /// <summary>Cancelled before it was acquired.</summary>
        CancelledBeforeAcquisition,

        /// <summary>Cancelled while being acquired.</summary>
        CancelledDuringAcquisition,

        /// <summary>Failed.</summary>
        Error
    }

    /// <summary>
    /// One field of an area: a stage position to acquire at.
    /// </summary>
    public class Field : INotifyPropertyChanged
    {
        private FieldState fieldState;

        /// <summary>Initializes the field at a stage position.</summary>
        public Field(Position stagePosition)
        {
            StagePosition = stagePosition;
        }

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Gets the stage position.</summary>
        public Position StagePosition { get; }

        /// <summary>Gets or sets the field's state.</summary>
        public FieldState FieldState
        {
            get => fieldState;
            set
            {
                if (fieldState != value)
                {
                    fieldState = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FieldState)));
                }
            }
        }
    }

    /// <summary>
    /// The fields an area is covered with, all of one size.
    /// </summary>
    public class Fields : List<Field>
    {
        /// <summary>Gets or sets a field's width, in millimetres.</summary>
        public double FieldWidth { get; set; }

        /// <summary>Gets or sets a field's height, in millimetres.</summary>
        public double FieldHeight { get; set; }

        /// <summary>Gets or sets the scale from stage to sample distances in X and Y (the tilt's foreshortening; 1 untilted).</summary>
        public Vector TiltCorrection { get; set; } = new Vector(1, 1);
    }

    /// <summary>
    /// An area with its fields, as a field viewer shows it.
    /// </summary>
    public class AreaFields : INotifyPropertyChanged
    {
        private bool isSelected;
        private bool isInvalid;
        private object errorMessage;

        /// <summary>Initializes the area with its fields and survey fields (either may be null).</summary>
        public AreaFields(AreaBase area, Fields fields, Fields surveyFields)
        {
            Area = area;
            Fields = fields;
            SurveyFields = surveyFields;
        }

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Gets or sets the area.</summary>
        public AreaBase Area { get; set; }

        /// <summary>Gets or sets the fields.</summary>
        public Fields Fields { get; set; }

        /// <summary>Gets or sets the fields of a survey of the area.</summary>
        public Fields SurveyFields { get; set; }

        /// <summary>Gets or sets whether the area is selected.</summary>
        public bool IsSelected
        {
            get => isSelected;
            set => Set(ref isSelected, value, nameof(IsSelected));
        }

        /// <summary>Gets or sets whether the area can't be acquired as it is.</summary>
        public bool IsInvalid
        {
            get => isInvalid;
            set => Set(ref isInvalid, value, nameof(IsInvalid));
        }

        /// <summary>Gets or sets why the area is invalid, shown as its tool tip.</summary>
        public object ErrorMessage
        {
            get => errorMessage;
            set => Set(ref errorMessage, value, nameof(ErrorMessage));
        }

        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (!Equals(field, value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
