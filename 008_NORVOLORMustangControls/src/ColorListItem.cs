using System;
using System.Globalization;
using System.Windows.Media;
using NORVOLOR.Mustang.Common;
using NORVOLOR.Mustang.Controls.ColorSelection;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    ///     Class representing a color list item
    /// </summary>
    public class ColorListItem : NotificationBase
    {
        #region Private fields

        private Brush brush;
        private bool isUserDefined;

        #endregion

        #region Public properties

        /// <summary>
        ///     Gets or sets the hue of the brush in this item
        /// </summary>
        internal double HueValue { get; set; }

        /// <summary>
        ///     Gets or sets the Saturation of the brush in this item
        /// </summary>
        internal double Saturation { get; set; }

        /// <summary>
        ///     Gets or sets the brightness of the brush in this item
        /// </summary>
        internal double Brightness { get; set; }

        #endregion

        #region Construction

        /// <summary>
        ///     Initializes a new instance of a <see cref="ColorListItem" /> item
        /// </summary>
        /// <param name="brush">Brush that item displays a color from</param>
        /// <param name="isUserDefined">Flag that determines if the item is user defined</param>
        /// <param name="name">Item name</param>
        internal ColorListItem(Brush brush, bool isUserDefined, string name = "")
        {
            this.brush = brush;
            this.isUserDefined = isUserDefined;
            // The brush must be assigned before this call, since the hue, saturation and
            // brightness are all derived from it.
            this.CalculateHue();
            this.Name = name;
        }

        /// <summary>
        ///     Initializes a new instance of a <see cref="ColorListItem" /> item
        /// </summary>
        /// <param name="brush">Brush that item displays a color from</param>
        public ColorListItem(Brush brush)
            : this(brush, false, "")
        {
        }

        /// <summary>
        ///     Initializes a new instance of a <see cref="ColorListItem" /> item
        /// </summary>
        /// <param name="color">Color that item displays</param>
        /// <param name="isUserDefined">Flag that determineds if the item is user defined</param>
        internal ColorListItem(Color color, bool isUserDefined)
            : this(new SolidColorBrush(color), isUserDefined, "")
        {
            // Only the brush this constructor creates is frozen; brushes passed in by callers are
            // kept as they are.
            this.brush.Freeze();
        }

        /// <summary>
        ///     Initializes a new instance of a <see cref="ColorListItem" /> item
        /// </summary>
        /// <param name="brush">Brush that item displays a color from</param>
        /// <param name="hue">Hue to remember for this item</param>
        public ColorListItem(Brush brush, double hue)
        {
            // This constructor skips CalculateHue, so the given hue is kept as is, while
            // Saturation, Brightness and Name keep their defaults and the item is not user
            // defined.
            this.brush = brush;
            this.HueValue = hue;
        }

        #endregion

        #region Private methods

        /// <summary>
        ///     Updates the hue value from the brush
        /// </summary>
        private void CalculateHue()
        {
            var colorBrush = this.brush as SolidColorBrush;
            if (colorBrush != null)
            {
                var hsvVal = ColorUtilities.RGB2HSB(
                    new ColorUtilities.RGB(colorBrush.Color.R, colorBrush.Color.G, colorBrush.Color.B));
                // Pure black and pure white are tested on the exact bytes, so near-black or
                // near-white colours still get a computed hue.
                if ((colorBrush.Color.R == 0 && colorBrush.Color.G == 0 && colorBrush.Color.B == 0) ||
                    (colorBrush.Color.R == 255 && colorBrush.Color.G == 255 && colorBrush.Color.B == 255))
                {
                    // -1 is the no-hue marker; the Hue getter turns it into an empty string for
                    // items that are not user defined.
                    this.HueValue = -1; // Black and white have no hue
                }
                else
                {
                    this.HueValue = Math.Round(hsvVal.H);
                }
                this.Saturation = Math.Round(hsvVal.S);
                this.Brightness = Math.Round(hsvVal.B);
            }
            else
            {
                // Gradient, image and null brushes get the no-hue marker with saturation and
                // brightness fixed at 1.
                this.HueValue = -1;
                this.Saturation = 1;
                this.Brightness = 1;
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        ///     Gets or sets the hue of the brush in this item
        /// </summary>
        public string Hue
        {
            get
            {
                if (this.isUserDefined)
                {
                    var colorBrush = this.brush as SolidColorBrush;
                    if (colorBrush != null)
                    {
                        if ((colorBrush.Color.R == 0 && colorBrush.Color.G == 0 && colorBrush.Color.B == 0) ||
                            (colorBrush.Color.R == 255 && colorBrush.Color.G == 255 && colorBrush.Color.B == 255))
                        {
                            // A user-defined black or white item shows only the marker, with no
                            // hue number.
                            return "*";
                        }
                        else
                        {
                            var hueText = this.HueValue.ToString(CultureInfo.CurrentCulture);
                            return string.Format(CultureInfo.CurrentCulture, "{0}*", hueText);
                        }
                    }
                    else
                    {
                        // A user-defined item whose brush is not a SolidColorBrush shows its name
                        // in the hue column instead of a number.
                        return this.Name;
                    }
                }
                else
                {
                    // Hues are rounded when calculated, so "0.#" shows whole numbers unless a
                    // fractional hue was set directly.
                    return this.HueValue == -1
                        ? string.Empty
                        : this.HueValue.ToString("0.#", CultureInfo.CurrentCulture);
                }
            }
            set
            {
                // Parsing uses the current culture, matching how the getter formats the value;
                // text that is not a number throws. The "*" suffix the getter adds for
                // user-defined items cannot be parsed back.
                this.HueValue = double.Parse(value, CultureInfo.CurrentCulture);
                this.RaisePropertyChanged("Hue");
            }
        }

        /// <summary>
        ///     Gets or sets the name of this item
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        ///     Gets or sets the brush of the color in this item
        /// </summary>
        public Brush Brush
        {
            get { return this.brush; }
            set
            {
                // Changing the brush does not recalculate the hue, saturation or brightness; they
                // keep the values of the previous brush.
                this.brush = value;
                this.RaisePropertyChanged("Brush");
            }
        }

        /// <summary>
        ///     Gets brush that should be used to display the border
        /// </summary>
        public Brush BorderBrush
        {
            get
            {
                if (this.brush != null)
                {
                    // A new black brush is created on each read whenever a brush is present; with
                    // no brush, no border is drawn.
                    return new SolidColorBrush(Colors.Black);
                }
                return null;
            }
        }

        /// <summary>
        ///     Gets a value indicating whether this item represents user defined color item
        /// </summary>
        public bool IsUserDefined
        {
            get { return this.isUserDefined; }
        }

        #endregion
    }
}
