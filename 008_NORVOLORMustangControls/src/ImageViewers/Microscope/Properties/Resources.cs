using System.Globalization;
using System.Resources;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.Properties
{
    /// <summary>
    /// The texts of the microscope image viewer (Resources.resx beside this file).
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager => resourceManager ?? (resourceManager = new ResourceManager(
            "NORVOLOR.Mustang.Controls.ImageViewers.Microscope.Properties.Resources", typeof(Resources).Assembly));

        internal static CultureInfo Culture { get; set; }

        /// <summary>Looks up a text like "Width: {0} ({1} px)".</summary>
        internal static string CalculatorWidthLabelFormat => ResourceManager.GetString(nameof(CalculatorWidthLabelFormat), Culture);

        /// <summary>Looks up a text like "Height: {0} ({1} px)".</summary>
        internal static string CalculatorHeightLabelFormat => ResourceManager.GetString(nameof(CalculatorHeightLabelFormat), Culture);

        /// <summary>Looks up a text like "Area:{0}{1} ({2} px²)".</summary>
        internal static string CalculatorAreaLabelFormat => ResourceManager.GetString(nameof(CalculatorAreaLabelFormat), Culture);
    }
}
