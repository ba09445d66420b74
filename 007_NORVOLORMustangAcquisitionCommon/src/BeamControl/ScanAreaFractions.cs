/*
 * Holds an X and a Y range of scan area fractions whose bounds are checked once in the constructor
 * and then exposed through private-setter properties for data contract serialization. ToString
 * renders all four bounds for display.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
    /// <summary>
    /// Class consolidates minimum and maximum fractions of the scan area in X and Y.
    /// </summary>
    [DataContract(Name = "ScanAreaFractions", Namespace = "http://scanlab.example/saturn/common/beamcontrol")]
    public class ScanAreaFractions
    {
        public ScanAreaFractions(double x_Minimum, double x_Maximum, double y_Minimum, double y_Maximum)
        {
            // Equal minimum and maximum pass, giving a zero-width range. Only a maximum below its
            // minimum throws, and X is checked before Y, so when both axes are reversed the X
            // message is the one reported.
            if (x_Maximum < x_Minimum)
            {
                throw new System.ArgumentException("The maximum x scan area fraction cannot be less than the minimum.");
            }
            if (y_Maximum < y_Minimum)
            {
                throw new System.ArgumentException("The maximum y scan area fraction cannot be less than the minimum.");
            }

            X_Minimum = x_Minimum;
            X_Maximum = x_Maximum;
            Y_Minimum = y_Minimum;
            Y_Maximum = y_Maximum;
        }

        public override string ToString()
        {
            // Uses invariant culture with three decimals, e.g. 0.1, 0.9, 0, 1 gives "X: 0.100 to
            // 0.900, Y: 0.000 to 1.000".
            return String.Format(CultureInfo.InvariantCulture, "X: {0:F3} to {1:F3}, Y: {2:F3} to {3:F3}", X_Minimum, X_Maximum, Y_Minimum, Y_Maximum);
        }

        [DataMember]
        public double X_Maximum { get; private set; }

        [DataMember]
        public double X_Minimum { get; private set; }

        [DataMember]
        public double Y_Maximum { get; private set; }

        [DataMember]
        public double Y_Minimum { get; private set; }
    }

}
