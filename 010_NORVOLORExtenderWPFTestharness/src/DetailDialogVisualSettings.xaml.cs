/*
 * Exposes the shared, type-level DetailsDialogStyle settings as bindable instance properties of a
 * window. Each getter reads the static style directly, so the window keeps no values of its own
 * and every instance sees the same settings. Each setter writes the static value only when it
 * differs from the current one, then raises PropertyChanged so bindings refresh. Reset restores
 * the style defaults and then announces all nine properties, because that change happens outside
 * the setters.
 */
using NORVOLOR.Extender.Controls.Styles;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NORVOLOR.Extender.WPF.Testharness
{
    /// <summary>
    /// Interaction logic for DetailDialogVisualSettings.xaml
    /// </summary>
    public partial class DetailDialogVisualSettings : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// There is no backing field: the value lives on DetailsDialogStyle. A change made here is
        /// therefore visible to any other code that reads the same static member.
        /// </summary>
        public Color DialogBackgroundColor
        {
            get
            {
                return NORVOLOR.Extender.Controls.Styles.DetailsDialogStyle.DialogBackgroundColor;
            }
            set
            {
                var current = NORVOLOR.Extender.Controls.Styles.DetailsDialogStyle.DialogBackgroundColor;

                // Color equality compares the channel values. Assigning a color equal to the
                // current one leaves the style untouched and raises no notification, which
                // prevents a needless binding refresh.
                if (current != value)
                {
                    NORVOLOR.Extender.Controls.Styles.DetailsDialogStyle.DialogBackgroundColor = value;
                    RaisePropertyChanged("DialogBackgroundColor");
                }
            }
        }

        public Color HeaderTextColor
        {
            get
            {
                return NORVOLOR.Extender.Controls.Styles.DetailsDialogStyle.HeaderTextColor;
            }
            set
            {
                var current = NORVOLOR.Extender.Controls.Styles.DetailsDialogStyle.HeaderTextColor;

                if (current != value)
                {
                    NORVOLOR.Extender.Controls.Styles.DetailsDialogStyle.HeaderTextColor = value;
                    RaisePropertyChanged("HeaderTextColor");
                }
            }
        }

        public Color DetailsTextColor
        {
            get
            {
                return NORVOLOR.Extender.Controls.Styles.DetailsDialogStyle.DetailsTextColor;
            }
            set
            {
                var current = NORVOLOR.Extender.Controls.Styles.DetailsDialogStyle.DetailsTextColor;

                if (current != value)
                {
                    NORVOLOR.Extender.Controls.Styles.DetailsDialogStyle.DetailsTextColor = value;
                    RaisePropertyChanged("DetailsTextColor");
                }
            }
        }

        /// <summary>
        /// This follows the same read-compare-write-notify pattern as the color properties. The
        /// comparison is whatever != means for the FontFamily type.
        /// </summary>
        public FontFamily HeaderTextFontFamily
        {
            get
            {
                return NORVOLOR.Extender.Controls.Styles.DetailsDialogStyle.HeaderTextFontFamily;
            }
            set
            {
                var current = NORVOLOR.Extender.Controls.Styles.DetailsDialogStyle.HeaderTextFontFamily;

                if (current != value)
                {
                    NORVOLOR.Extender.Controls.Styles.DetailsDialogStyle.HeaderTextFontFamily = value;
                    RaisePropertyChanged("HeaderTextFontFamily");
                }
            }
        }

        public FontStyle HeaderTextFontStyle
        {
            get
            {
                return NORVOLOR.Extender.Controls.Styles.DetailsDialogStyle.HeaderTextFontStyle;
            }
            set
            {
                var current = NORVOLOR.Extender.Controls.Styles.DetailsDialogStyle.HeaderTextFontStyle;

                if (current != value)
                {
                    NORVOLOR.Extender.Controls.Styles.DetailsDialogStyle.HeaderTextFontStyle = value;
                    RaisePropertyChanged("HeaderTextFontStyle");
                }
            }
        }

        public double HeaderTextSize
        {
            get
            {
                return NORVOLOR.Extender.Controls.Styles.DetailsDialogStyle.HeaderTextSize;
            }
            set
            {
                var current = NORVOLOR.Extender.Controls.Styles.DetailsDialogStyle.HeaderTextSize;

                // The double comparison is exact. A value such as 12.0000001 counts as a change
                // from 12. Because NaN != NaN is true, setting NaN always writes the value and
                // raises the event.
                if (current != value)
                {
                    NORVOLOR.Extender.Controls.Styles.DetailsDialogStyle.HeaderTextSize = value;
                    RaisePropertyChanged("HeaderTextSize");
                }
            }
        }

        public FontFamily DetailsTextFontFamily
        {
            get
            {
                return NORVOLOR.Extender.Controls.Styles.DetailsDialogStyle.DetailsTextFontFamily;
            }
            set
            {
                var current = NORVOLOR.Extender.Controls.Styles.DetailsDialogStyle.DetailsTextFontFamily;

                if (current != value)
                {
                    NORVOLOR.Extender.Controls.Styles.DetailsDialogStyle.DetailsTextFontFamily = value;
                    RaisePropertyChanged("DetailsTextFontFamily");
                }
            }
        }

        public FontStyle DetailsTextFontStyle
        {
            get
            {
                return NORVOLOR.Extender.Controls.Styles.DetailsDialogStyle.DetailsTextFontStyle;
            }
            set
            {
                var current = NORVOLOR.Extender.Controls.Styles.DetailsDialogStyle.DetailsTextFontStyle;

                if (current != value)
                {
                    NORVOLOR.Extender.Controls.Styles.DetailsDialogStyle.DetailsTextFontStyle = value;
                    RaisePropertyChanged("DetailsTextFontStyle");
                }
            }
        }

        /// <summary>
        /// This is the last of the nine style properties. Any property added here also needs a
        /// matching RaisePropertyChanged call in Reset, or its bindings will show stale values
        /// after a reset.
        /// </summary>
        public double DetailsTextSize
        {
            get
            {
                return NORVOLOR.Extender.Controls.Styles.DetailsDialogStyle.DetailsTextSize;
            }
            set
            {
                var current = NORVOLOR.Extender.Controls.Styles.DetailsDialogStyle.DetailsTextSize;

                if (current != value)
                {
                    NORVOLOR.Extender.Controls.Styles.DetailsDialogStyle.DetailsTextSize = value;
                    RaisePropertyChanged("DetailsTextSize");
                }
            }
        }
        public DetailDialogVisualSettings()
        {
            InitializeComponent();
        }

        // Resets the styles
        private void Reset(object sender, RoutedEventArgs e)
        {
            // ResetStyles changes the static values without going through the setters above, so no
            // PropertyChanged fires on its own. The notifications that follow must come after this
            // call, so that bindings re-read the restored defaults and not the old values.
            NORVOLOR.Extender.Controls.Styles.DetailsDialogStyle.ResetStyles();
            // Each name must match its property name exactly. A misspelt name raises an event that
            // no binding answers, and that control keeps showing the value from before the reset.
            RaisePropertyChanged("DialogBackgroundColor");
            RaisePropertyChanged("HeaderTextColor");
            RaisePropertyChanged("DetailsTextColor");
            RaisePropertyChanged("HeaderTextFontFamily");
            RaisePropertyChanged("HeaderTextFontStyle");
            RaisePropertyChanged("HeaderTextSize");
            RaisePropertyChanged("DetailsTextFontFamily");
            RaisePropertyChanged("DetailsTextFontStyle");
            RaisePropertyChanged("DetailsTextSize");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The delegate is copied to a local before the null check. If the last subscriber is
        /// removed between the check and the call, the copy is still invoked and no null delegate
        /// is called. With no subscribers, nothing happens.
        /// </summary>
        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
