using System;
using System.Collections.Generic;
using System.Linq;

namespace NORVOLOR.Mustang.Automation.Montage
{
    /// <summary>
    /// Changes of several sources gathered into one event: each source once, in the order of its
    /// first change.
    /// </summary>
    public class AccumulationEventArgs<T> : EventArgs
    {
        /// <summary>Initializes the event for one source.</summary>
        public AccumulationEventArgs(T source)
        {
            AccumulatedEventArgs = new List<T> { source };
        }

        /// <summary>Initializes the event of two gathered events; the first is null when nothing was gathered before.</summary>
        public AccumulationEventArgs(AccumulationEventArgs<T> first, AccumulationEventArgs<T> second)
        {
            AccumulatedEventArgs = (first?.AccumulatedEventArgs ?? Enumerable.Empty<T>()).Concat(second.AccumulatedEventArgs).Distinct().ToList();
        }

        /// <summary>Gets the sources that changed.</summary>
        public IReadOnlyList<T> AccumulatedEventArgs { get; }
    }
}
