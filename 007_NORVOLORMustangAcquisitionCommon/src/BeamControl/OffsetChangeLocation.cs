using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
    /// <summary>
    /// Class models the pixel offset to be compensated for at a certain point (chord/pixel) along the <see cref="Scanning_Path"/>.
    /// </summary>
    [DataContract(Name = "OffsetChangeLocation", Namespace = "http://scanlab.example/saturn/common/beamcontrol")]
    public class OffsetChangeLocation
    {
        /// <summary>
        /// ChordCount is a uint and PixelCount a ushort, so pixel indexes above 65535 cannot be
        /// stored.
        /// </summary>
        public OffsetChangeLocation(uint chordCount, ushort pixelCount)
        {
            ChordCount = chordCount;
            PixelCount = pixelCount;
        }

        /// <summary>
        /// Gets the chord index for this offset.
        /// </summary>
        [DataMember]
        public uint ChordCount { get; private set; }

        /// <summary>
        /// Equal when chord and pixel indexes both match; type checking is done by the as-cast, so
        /// a subclass can compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            OffsetChangeLocation asOffsetChangeLocation = obj as OffsetChangeLocation;
            if (asOffsetChangeLocation == null)
            {
                return false;
            }

            if (ChordCount != asOffsetChangeLocation.ChordCount)
            {
                return false;
            }
            if (PixelCount != asOffsetChangeLocation.PixelCount)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // Hash comes from the chord and pixel indexes, so equal locations hash alike in
            // dictionaries and sets.
            return ChordCount.GetHashCode() ^ PixelCount.GetHashCode();
        }

        /// <summary>
        /// Gets the pixel index for this offset.
        /// </summary>
        [DataMember]
        public ushort PixelCount { get; private set; }
    }

}
