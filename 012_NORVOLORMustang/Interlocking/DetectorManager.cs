using System.Collections.Generic;

namespace NORVOLOR.Mustang.Interlocking
{
    /// <summary>
    /// Keeps the condition of each interlocked detector, by detector ID.
    /// </summary>
    public sealed class DetectorManager
    {
        private readonly Dictionary<string, IDetectorCondition> conditions = new Dictionary<string, IDetectorCondition>();

        /// <summary>
        /// Returns the condition of a detector, adding one if the detector has none yet.
        /// </summary>
        /// <param name="detectorId">The ID of the detector.</param>
        /// <returns>The condition of the detector.</returns>
        public IDetectorCondition AddDetectorCondition(string detectorId)
        {
            lock (conditions)
            {
                if (!conditions.TryGetValue(detectorId, out var condition))
                {
                    condition = new DetectorCondition();
                    conditions.Add(detectorId, condition);
                }
                return condition;
            }
        }

        /// <summary>
        /// Removes the condition of a detector.
        /// </summary>
        /// <param name="detectorId">The ID of the detector.</param>
        public void RemoveDetectorCondition(string detectorId)
        {
            lock (conditions)
            {
                conditions.Remove(detectorId);
            }
        }
    }
}
