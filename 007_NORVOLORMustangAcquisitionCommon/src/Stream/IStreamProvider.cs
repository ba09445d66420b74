/*
 * Hands out a System.IO.Stream, fully qualified because a bare Stream here names the enclosing
 * namespace.
 */
using System.IO;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream
{
    public interface IStreamProvider
    {
        System.IO.Stream GetStream();
    }
}
