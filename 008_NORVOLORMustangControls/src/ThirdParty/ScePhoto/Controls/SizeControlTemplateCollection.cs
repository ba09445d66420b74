/*
 * Holds an ordered list of SizeControlTemplate entries as one group.
 */
using System.Collections.ObjectModel;

namespace NORVOLOR.Mustang.Controls.ThirdParty.ScePhoto.Controls
{
    public class SizeControlTemplateCollection : Collection<SizeControlTemplate>
    {
    }
}
