namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Crc
{
    /// <summary>
    /// CRC-16 (CCITT polynomial 0x1021, most significant bit first), chained through its seed.
    /// </summary>
    public static class Crc16
    {
        private const ushort Polynomial = 0x1021;

        /// <summary>
        /// Calculates the CRC of the data, starting from the given seed (the CRC of the data before it).
        /// </summary>
        public static ushort CalculateCrc(ushort seed, byte[] data)
        {
            var crc = seed;
            foreach (var b in data)
            {
                crc ^= (ushort)(b << 8);
                for (var bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ Polynomial) : (ushort)(crc << 1);
                }
            }

            return crc;
        }
    }
}
