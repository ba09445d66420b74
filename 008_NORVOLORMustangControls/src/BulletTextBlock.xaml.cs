/*
 * Shows text next to either a plain bullet or a numbered bullet. Four dependency properties are
 * copied by their change callbacks into plain properties that raise PropertyChanged: Text into
 * InternalText, Number into the bullet text and visibilities, and the two font sizes into private
 * size properties. TextFontSize uses the header size while the number bullet is visible and the
 * standard size otherwise. The constructor seeds both sizes from the application's NormalFontSize
 * resource before InitializeComponent, so the first reads get those sizes.
 */
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// Interaction logic for BuletTextBlock.xaml
    /// </summary>
    public partial class BulletTextBlock : UserControl, INotifyPropertyChanged
    {
        private string internalText = string.Empty;
        private string numberBulletText = string.Empty;
        /// <summary>
        /// Left at the enum default, Visible, which matches Number's default of 0: the plain bullet
        /// shows and the number bullet is collapsed before any callback runs.
        /// </summary>
        private Visibility plainBulletVisibility;
        private Visibility numberBulletVisibility = Visibility.Collapsed;
        /// <summary>
        /// 12 is the fallback used when the resource lookup gives nothing usable.
        /// </summary>
        private double headerTextFontSize = 12.0D;
        private double standardTextFontSize = 12.0D;

        public BulletTextBlock()
        {
            try
            {
                // A missing resource (null unboxed to double), a value of the wrong type, or no
                // running Application all throw here; the catch leaves both sizes at 12.
                double normalFontSize = (double)Application.Current.TryFindResource("NormalFontSize");
                // Zero or negative resource values also fall back to 12.
                headerTextFontSize = normalFontSize > 0 ? normalFontSize : 12.0D;
                standardTextFontSize = normalFontSize > 0 ? normalFontSize : 12.0D;
            }
            catch { } // in design time app is not available

            // The size fields are set before this call, so bindings created by the XAML read the
            // seeded sizes.
            InitializeComponent();
        }

        #region Dependency Properties
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        // Using a DependencyProperty as the backing store for Text.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(BulletTextBlock), new PropertyMetadata(null, OnTextPropertyPropertyChanged));
        private static void OnTextPropertyPropertyChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            BulletTextBlock bulletTextBlock = d as BulletTextBlock;
            if (bulletTextBlock != null)
            {                
                // Null text is passed through as is, so InternalText can become null.
                bulletTextBlock.InternalText = (string)e.NewValue;

                // Raises a notification named "Text" in addition to the InternalText one raised by
                // the setter.
                bulletTextBlock.OnPropertyChanged(e.Property.Name);
            }
        }

        /// <summary>
        /// If Number is greater than zero, the number bullet is visible and shows Number; otherwise the plain bullet is visible.
        /// </summary>
        public int Number
        {
            get => (int)GetValue(NumberProperty);
            set => SetValue(NumberProperty, value);
        }

        // Using a DependencyProperty as the backing store for Number.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty NumberProperty = DependencyProperty.Register("Number", typeof(int), typeof(BulletTextBlock), new PropertyMetadata(0, OnNumberPropertyPropertyChanged));
        private static void OnNumberPropertyPropertyChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            BulletTextBlock bulletTextBlock = d as BulletTextBlock;
            if (bulletTextBlock != null)
            {
                var newValue = (int)e.NewValue;
                // Example: Number 3 gives bullet text "3", hides the plain bullet and shows the
                // number bullet; 0 or any negative value clears the text and shows the plain
                // bullet.
                if (newValue > 0)
                {
                    // Formatted with the current culture.
                    bulletTextBlock.NumberBulletText = newValue.ToString(CultureInfo.CurrentCulture);                    
                    bulletTextBlock.PlainBulletVisibility = Visibility.Collapsed;
                    bulletTextBlock.NumberBulletVisibility = Visibility.Visible;
                }
                else
                {
                    bulletTextBlock.NumberBulletText = string.Empty;
                    bulletTextBlock.PlainBulletVisibility = Visibility.Visible;
                    bulletTextBlock.NumberBulletVisibility = Visibility.Collapsed;
                }

                // The visibility setters have already raised TextFontSize changes; this adds one
                // named "Number".
                bulletTextBlock.OnPropertyChanged(e.Property.Name);
            }
        }

        public double HeaderFontSize
        {
            get => (double)GetValue(HeaderFontSizeProperty);
            set => SetValue(HeaderFontSizeProperty, value);
        }

        // Using a DependencyProperty as the backing store for HeaderFontSize.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty HeaderFontSizeProperty = DependencyProperty.Register("HeaderFontSize", typeof(double), typeof(BulletTextBlock), new PropertyMetadata(OnHeaderFontSizePropertyPropertyChanged));
        /// <summary>
        /// This registration gives no default, so the dependency property starts at 0.0, but this
        /// callback runs only when HeaderFontSize is set; until then the private header size keeps
        /// the seeded value.
        /// </summary>
        private static void OnHeaderFontSizePropertyPropertyChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            BulletTextBlock bulletTextBlock = d as BulletTextBlock;
            if(bulletTextBlock != null)
            {
                bulletTextBlock.HeaderTextFontSize = (double)e.NewValue;
            }
        }

        public double StandardFontSize
        {
            get => (double)GetValue(StandardFontSizeProperty);
            set => SetValue(StandardFontSizeProperty, value);
        }

        // Using a DependencyProperty as the backing store for StandardFontSize.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty StandardFontSizeProperty = DependencyProperty.Register("StandardFontSize", typeof(double), typeof(BulletTextBlock), new PropertyMetadata(OnStandardFontSizePropertyPropertyChanged));
        /// <summary>
        /// Works like the header callback: until StandardFontSize is set, the private standard size
        /// keeps the value seeded by the constructor.
        /// </summary>
        private static void OnStandardFontSizePropertyPropertyChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            BulletTextBlock bulletTextBlock = d as BulletTextBlock;
            if (bulletTextBlock != null)
            {
                bulletTextBlock.StandardTextFontSize = (double)e.NewValue;
            }
        }
        #endregion

        #region Properties
        public string NumberBulletText
        {
            get => numberBulletText;
            set
            {
                // The equality checks in these setters stop redundant notifications when a
                // callback assigns an unchanged value.
                if (numberBulletText == value)
                {
                    return;
                }

                numberBulletText = value;
                OnPropertyChanged(nameof(NumberBulletText));
            }
        }

        private double HeaderTextFontSize
        {
            get => headerTextFontSize;
            set
            {
                if (headerTextFontSize == value)
                {
                    return;
                }
                headerTextFontSize = value;
                OnPropertyChanged(nameof(HeaderTextFontSize));
                // TextFontSize is derived from this value, so it is announced as changed as well.
                OnPropertyChanged(nameof(TextFontSize));
            }
        }

        private double StandardTextFontSize
        {
            get => standardTextFontSize;
            set
            {
                if (standardTextFontSize == value)
                {
                    return;
                }
                standardTextFontSize = value;
                OnPropertyChanged(nameof(StandardTextFontSize));
                // TextFontSize is derived from this value too, so both are announced.
                OnPropertyChanged(nameof(TextFontSize));
            }
        }

        /// <summary>
        /// Example: with header 16 and standard 12, Number 2 gives 16 and Number 0 gives 12.
        /// </summary>
        public double TextFontSize => NumberBulletVisibility == Visibility.Visible ? HeaderTextFontSize : StandardTextFontSize;

        public string InternalText
        {
            get => internalText;
            set
            {
                if (internalText == value)
                {
                    return;
                }

                internalText = value;
                OnPropertyChanged(nameof(InternalText));
            }
        }

        public Visibility NumberBulletVisibility
        {
            get => numberBulletVisibility;
            set
            {
                if (numberBulletVisibility == value)
                {
                    return;
                }
                numberBulletVisibility = value;
                OnPropertyChanged(nameof(NumberBulletVisibility));
                // Switching bullets changes which size TextFontSize returns, so it is re-announced
                // here.
                OnPropertyChanged(nameof(TextFontSize));
            }
        }

        public Visibility PlainBulletVisibility
        {
            get => plainBulletVisibility;
            set
            {
                if (plainBulletVisibility == value)
                {
                    return;
                }
                plainBulletVisibility = value;
                OnPropertyChanged(nameof(PlainBulletVisibility));
                OnPropertyChanged(nameof(TextFontSize));
            }
        }
        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every notification, including those raised by name, passes through this virtual method,
        /// so a subclass can intercept all of them.
        /// </summary>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(this, args);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
