namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.PLTM
{
	/// <summary>
	/// ParameterList Bookmark
	/// </summary>
	public enum ParameterListBookmark
	{
		/// <summary>
		/// Zero is kept as Unknown so a default bookmark value is never taken as
		/// EndOfInitialConfiguration.
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// This Bookmark is added to the parameter list by the Opportunity to delineate the 
		/// configuration data vs scan data in the parameter list. The PLTM can be instructed to
		/// stop transferring data when the EndOfInitialConfiguration Bookmark is encountered.
		/// </summary>
		EndOfInitialConfiguration = 1,
	}

	/// <summary>
	/// TiTAN Common ParameterList IDs - from ETABLE (CT x/1008)
	/// Details of these parameter ID are captured in  SM-DD-0005-201 (2) - SW Interface Definition Document.
	/// PIDs which are unique to a component should be defined in each component's namespace
	/// </summary>
	public enum ParameterId_Common : int
	{
		/// <summary>
		/// The values 0xF0 to 0xFF are reserved here for common IDs; component IDs such as the beam
		/// control ones sit below this range.
		/// </summary>
		Unknown               = 0,

		/// <summary>
		/// A "16-bit bit pattern" can be programmed into a parameter list as a "tag" to mark a place in the data sequence
		/// so that it may later be easier to identify in a data buffer.  A working examples shows a specific pattern used by
		/// a software component to mark a beginning of a scan line (the "real" data).  MSB 0xAA5x LSB and 4 LSBits are 0 followed  by the 16-bit Bitfiled
		/// </summary>
		Bookmark              = 0xF0, // 240

		/// <summary>
		/// Generic Event ID Marker: used to identify a set-up for a specific "event".  These event definitions are "client-side", or Instrument specific.
		/// PLTM itself does not derive any meaning from these event definitions
		/// </summary>
		Event                 = 0xFB, // 251

		/// <summary>
		/// For TiTAN, all functional components are assigned a 16 bit ID.
		/// This ID is inserted in the low 2 bytes of the parameter id field, and the
		/// high two bytes are 0.
		/// Functional Components are identified by their unique IDs
		/// </summary>
		FunctionalComponentId = 0xFD, // 253

		/// <summary>
		/// DMA transfer of the remaining list is paused
		/// </summary>
		Pause                 = 0xFE, // 254

		/// <summary>
		/// Marks the end of a ParameterList
		/// </summary>
		EndOfData             = 0xFF, // 255

		// The older list protocol reserves 0xF0 to 0xFC as one group (Bookmark and Event among them).
		Reserved_F0           = 0xF0,
		Reserved_F1           = 0xF1,
		Reserved_F2           = 0xF2,
		Reserved_F3           = 0xF3,
		Reserved_F4           = 0xF4,
		Reserved_F5           = 0xF5,
		Reserved_F6           = 0xF6,
		Reserved_F7           = 0xF7,
		Reserved_F8           = 0xF8,
		Reserved_F9           = 0xF9,
		Reserved_FA           = 0xFA,
		Reserved_FB           = 0xFB,
		Reserved_FC           = 0xFC,
	}

	/// <summary>
	/// Beam Control Module ParameterList IDs
	/// </summary>
	public enum ParameterId_BeamControl : int
	{
		/// <summary>
		/// These values are not contiguous: 75, 81 and 82 are not used, so new IDs must not assume
		/// a sequence.
		/// </summary>
		Unknown               = 0,
		ChordStartPause       = 72,
		RunUp                 = 73,
		ScanLag               = 74,
		StepX                 = 76,
		StepY                 = 77,
		ScanDirection         = 78,
		Dwell                 = 79,
		MainsSync             = 80,
		Repeat                = 83,
		ChordStartX           = 84,
		ChordStartY           = 85,
		ChordLength           = 86,
		ChordTrigger          = 87,
		ChordStart            = 88,
	}
}
