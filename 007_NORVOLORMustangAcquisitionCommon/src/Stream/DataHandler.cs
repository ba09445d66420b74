/*
 * Declares a callback over a byte buffer, a byte count and caller context.
 */
using System.IO;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream
{
    public delegate int DataHandler(byte[] data, int bytesToProcess, object context);
}
