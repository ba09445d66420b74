/*
 * Callback given a System.IO.Stream; a bare Stream would resolve to this namespace.
 */
using System.IO;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream
{
    public delegate void Negotiator(System.IO.Stream stream);
}
