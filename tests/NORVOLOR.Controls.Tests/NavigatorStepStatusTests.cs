/*
 * Checks the navigator's status helpers: how a group combines its steps' statuses and which
 * statuses call for work.
 */
using NORVOLOR.Mustang.Controls.Navigator;
using Xunit;

namespace NORVOLOR.Controls.Tests
{
    /// <summary>
    /// The navigator's step status: a group of steps takes the most pressing status of its members.
    /// </summary>
    public class NavigatorStepStatusTests
    {
        /// <summary>
        /// The expected status comes first and the steps after it. Invalidated outranks Complete
        /// and InComplete, and each of those outranks None. An empty group gives None.
        /// </summary>
        [Theory]
        [InlineData(NavigatorStepStatus.Invalidated, NavigatorStepStatus.Complete, NavigatorStepStatus.InComplete, NavigatorStepStatus.Invalidated)]
        [InlineData(NavigatorStepStatus.InComplete, NavigatorStepStatus.None, NavigatorStepStatus.InComplete)]
        [InlineData(NavigatorStepStatus.Complete, NavigatorStepStatus.None, NavigatorStepStatus.Complete)]
        [InlineData(NavigatorStepStatus.None, NavigatorStepStatus.None)]
        [InlineData(NavigatorStepStatus.None)]
        public void GroupStatusFollowsThePriorityOfItsSteps(NavigatorStepStatus expected, params NavigatorStepStatus[] steps)
        {
            Assert.Equal(expected, NavigatorStepStatusExtensions.DerivedStatus(steps));
        }

        [Fact]
        public void OnlyIncompleteAndInvalidatedStepsRequireWork()
        {
            // The extension is called on the enum value itself: the two statuses a group can
            // escalate to need work, and the other two do not.
            Assert.True(NavigatorStepStatus.InComplete.RequiresWork());
            Assert.True(NavigatorStepStatus.Invalidated.RequiresWork());
            Assert.False(NavigatorStepStatus.None.RequiresWork());
            Assert.False(NavigatorStepStatus.Complete.RequiresWork());
        }
    }
}
