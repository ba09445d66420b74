/*
 * Describes one marker drawn on a spectrum at an energy position in keV, with a relative height, a
 * dash style and cap, and an identity given by an X-ray line group, a quant line type or a brush.
 * Each public constructor first runs the private constructor for the shared values, then checks
 * and stores its identifying value. Every property setter goes through SetProperty, which stores
 * the value and raises PropertyChanged only when it differs, so bound views react to real changes
 * only.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using System.Windows.Shapes;
using NORVOLOR.Mustang.SpectrumAnalysis.Interfaces;

namespace NORVOLOR.Mustang.Controls.Spectrum
{
    public class CustomLineMarkers : INotifyPropertyChanged
    {

        private double energyPosition_keV;
        private double relativeHeight;
        private XrayLineGroup line;
        private PenLineCap dashCap;
        private DashStyle dashStyle;
        private Brush brush;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sets the values shared by all markers; each public constructor reaches it through
        /// this(...) before its own identity check.
        /// </summary>
        private CustomLineMarkers(double energyPosition_keV, double relativeHeight, DashStyle dashStyle, PenLineCap dashCap)
        {
            this.EnergyPosition_keV = energyPosition_keV;
            this.RelativeHeight = relativeHeight;
            this.DashStyle = dashStyle;
            this.DashCap = dashCap;
        }

        public CustomLineMarkers(XrayLineGroup lineGroup, double energyPosition_keV, double relativeHeight, DashStyle dashStyle, PenLineCap dashCap) : this(energyPosition_keV, relativeHeight, dashStyle, dashCap)
        {
            // None is refused because the marker must name a line group; the shared values are
            // already set when this throws, but the instance is never returned.
            if (lineGroup == XrayLineGroup.None)
            {
                throw new ArgumentException(string.Format("Line group cannot be {0}", lineGroup), "lineGroup");
            }
            else
            {
                this.Line = lineGroup;
            }
        }

        /// <summary>
        /// Shorthand that draws the marker as a solid line with flat caps.
        /// </summary>
        public CustomLineMarkers(XrayLineGroup lineGroup, double energyPosition_keV, double relativeHeight) 
                                    : this (lineGroup,energyPosition_keV,relativeHeight,DashStyles.Solid, PenLineCap.Flat)
        {

        }

        public CustomLineMarkers(QuantLineType quantlLine, double energyPosition_keV, double relativeHeight, DashStyle dashStyle, PenLineCap dashCap) : this(energyPosition_keV, relativeHeight, dashStyle, dashCap)
        {
            if (quantlLine == QuantLineType.None)
            {
                throw new ArgumentException(string.Format("Line cannot be {0}", quantlLine), "quantlLine");
            }
            else
            {
                this.Line = quantlLine;
            }
        }

        public CustomLineMarkers(QuantLineType quantLine, double energyPosition_keV, double relativeHeight)
                                    : this(quantLine, energyPosition_keV, relativeHeight, DashStyles.Solid, PenLineCap.Flat)
        {

        }

        /// <summary>
        /// A brush-identified marker leaves Line at its default value; a null brush is rejected so
        /// the marker cannot start without something to paint with.
        /// </summary>
        public CustomLineMarkers(Brush brush, double energyPosition_keV, double relativeHeight, DashStyle dashStyle, PenLineCap dashCap) : this(energyPosition_keV, relativeHeight, dashStyle, dashCap)
        {
            if (brush == null)
            {
                throw new ArgumentNullException("brush");
            }
            else
            {
                this.Brush = brush;
            }
        }

        /// <summary>
        /// Same defaults as the other short overloads: solid dashes and flat caps.
        /// </summary>
        public CustomLineMarkers(Brush brush, double energyPosition_keV, double relativeHeight) 
                                    : this(brush, energyPosition_keV, relativeHeight, DashStyles.Solid, PenLineCap.Flat)
        {

        }

        public double RelativeHeight
        {
            get { return relativeHeight; }
            set { this.SetProperty(ref relativeHeight, value); }
        }


        public double EnergyPosition_keV
        {
            get { return energyPosition_keV; }
            set { this.SetProperty(ref energyPosition_keV, value); }
        }

        public XrayLineGroup Line
        {
            get { return line; }
            set { this.SetProperty(ref line, value); }
        }

        public DashStyle DashStyle
        {
            get { return dashStyle; }
            set { this.SetProperty(ref dashStyle, value); }
        }

        public PenLineCap DashCap
        {
            get { return dashCap; }
            set { this.SetProperty(ref dashCap, value); }
        }


        public Brush Brush
        {
            get { return brush; }
            set { this.SetProperty(ref brush, value); }
        }

        /// <summary>
        /// Compares with object.Equals, so a stored null and a given null count as equal; on a
        /// match it returns false and raises nothing. Example: setting RelativeHeight to 0.5 when
        /// it already is 0.5 returns false, while setting it to 0.8 stores it and raises
        /// PropertyChanged with "RelativeHeight", filled in by CallerMemberName.
        /// </summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (object.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            // While a constructor runs no handler can be attached yet, so the null-conditional
            // call skips the event instead of throwing.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }
}
