using System;

namespace NORVOLOR.Mustang.Data.Linescan
{
    /// <summary>
    /// The points of a line whose values changed: Count points from StartIndex on.
    /// </summary>
    public class LineDataChangedEventArgs : EventArgs
    {
        /// <summary>Initializes the event data.</summary>
        public LineDataChangedEventArgs(int startIndex, int count)
        {
            StartIndex = startIndex;
            Count = count;
        }

        /// <summary>Gets the first changed point.</summary>
        public int StartIndex { get; }

        /// <summary>Gets the number of changed points.</summary>
        public int Count { get; }
    }
}
