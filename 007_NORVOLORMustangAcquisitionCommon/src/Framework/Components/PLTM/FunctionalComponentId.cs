/*
 * Functional component IDs stored as ushort, the 16-bit width a parameter list item expects.
 */
using System.Diagnostics.CodeAnalysis;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.PLTM
{
	/// <summary>
	/// TiTAN issued FUNC_ID
	/// </summary>
	[SuppressMessage ("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32", Justification = "ushort is expected in the ParameterListItem")]
	public enum FunctionalComponentId : ushort
	{
		/// <summary>
		/// Unknown is 0xFFFF since 0 belongs to BeamControlModule.
		/// </summary>
		Unknown                    = 0xFFFF,
		BeamControlModule          = 0,
	}
}
