using System.Collections.Generic;
using NORVOLOR.Mustang.Data.Image.EbsdMap.Settings;

namespace NORVOLOR.Mustang.Data.Image.EbsdMap.HoverData
{
    /// <summary>
    /// What the EDS layers hover viewer shows: the EDS maps in the image.
    /// </summary>
    public class EdsLayersHoverData
    {
        public IEnumerable<EDSMapsImageSettingsItem> IncludedEdsMaps { get; set; }
    }
}
