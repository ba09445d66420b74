using System;
using System.Collections.Generic;
using System.Linq;

namespace NORVOLOR.Mustang.Data.Ebsd.PoleFigures
{
    /// <summary>
    /// How parallel queries of pole-figure drawing run: on all but one processor, so the
    /// interface thread keeps one.
    /// </summary>
    public static class ParallelSettings
    {
        /// <summary>The options of a parallel query.</summary>
        public static ParallelLinqOptions CreateParallelLinqOptions()
        {
            return new ParallelLinqOptions(Math.Max(1, Environment.ProcessorCount - 1));
        }

        /// <summary>A parallel query with the given options.</summary>
        public static ParallelQuery<T> AsParallel<T>(this IEnumerable<T> source, ParallelLinqOptions options)
        {
            return source.AsParallel().AsOrdered().WithDegreeOfParallelism(options.MaxDegreeOfParallelism);
        }
    }

    /// <summary>
    /// The options of a parallel query.
    /// </summary>
    public sealed class ParallelLinqOptions
    {
        /// <summary>Initializes the options.</summary>
        public ParallelLinqOptions(int maxDegreeOfParallelism)
        {
            MaxDegreeOfParallelism = maxDegreeOfParallelism;
        }

        /// <summary>Gets the most tasks the query runs at once.</summary>
        public int MaxDegreeOfParallelism { get; }
    }
}
