using System.Windows.Media;

namespace NORVOLOR.Mustang.Data.Image.EbsdMap.Settings
{
    /// <summary>
    /// An EDS map mixed into an EBSD map image, with its colour.
    /// </summary>
    public class EDSMapsImageSettingsItem
    {
        /// <summary>Gets or sets the map's name.</summary>
        public string Name { get; set; }

        /// <summary>Gets or sets the map's colour.</summary>
        public Color Color { get; set; }
    }
}
