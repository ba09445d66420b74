using System.Collections.Generic;
using System.Linq;

namespace NORVOLOR.Mustang.Controls.Navigator
{
    /// <summary>
    /// Extension functions for the navigator step status enum
    /// </summary>
    public static class NavigatorStepStatusExtensions
    {  
        /// <summary>
        /// Inverse of RequiresNoWork
        /// </summary>
        public static bool RequiresWork(this NavigatorStepStatus enumValue)
        {
            return !RequiresNoWork(enumValue);
        }

        /// <summary>
        /// Determines if the step requires no further work
        /// </summary>
        public static bool RequiresNoWork(this NavigatorStepStatus enumValue)
        {
            // None counts as needing no work, the same as Complete.
            return (enumValue == NavigatorStepStatus.Complete) || (enumValue == NavigatorStepStatus.None);
        }

        /// <summary>
        /// Derives an overall status from a collection of step statuses
        /// </summary>
        public static NavigatorStepStatus DerivedStatus(IEnumerable<NavigatorStepStatus> collection)
        {
            // The checks run in priority order: Invalidated beats InComplete, which beats None and
            // Complete. For example, {Complete, InComplete, Invalidated} gives Invalidated.
            bool hasInvalidStep = collection.Any(s => (s == NavigatorStepStatus.Invalidated));
            if (hasInvalidStep)
            {
                return NavigatorStepStatus.Invalidated;
            }

            bool hasInCompleteStep = collection.Any(s => (s == NavigatorStepStatus.InComplete));
            if (hasInCompleteStep)
            {
                return NavigatorStepStatus.InComplete;
            }

            // An empty collection passes All, so it gives None. A mix of None and Complete, such
            // as {None, Complete}, gets past this check and gives Complete.
            bool allStepsNone = collection.All(s => (s == NavigatorStepStatus.None));
            if (allStepsNone)
            {
                return NavigatorStepStatus.None;
            }

            bool allStepsComplete = collection.All(s => RequiresNoWork(s));
            if (allStepsComplete)
            {
                return NavigatorStepStatus.Complete;
            }

            // Any status other than these four makes the checks above fail and falls through to
            // None.
            return NavigatorStepStatus.None;
        }
    }
}
