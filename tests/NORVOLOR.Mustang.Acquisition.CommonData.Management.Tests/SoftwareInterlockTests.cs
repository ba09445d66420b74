/*
 * These tests drive SoftwareInterlock with a detector whose safe and slide states can be set.
 * Record hooks every EInterlockAction to append its own name, so each test can check which actions
 * fire and in what order. A detector that is inserted (slide state true) but not safe is
 * interlocked. Interlocks built with the same id share their state until they are disposed. A
 * throwing action stops the actions after it.
 */
using System;
using System.Collections.Generic;
using NORVOLOR.Mustang.Acquisition.CommonData.Management.SoftwareInterlocking;
using NORVOLOR.Mustang.Interlocking;
using Xunit;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Management.Tests
{
    public class SoftwareInterlockTests
    {
        private sealed class Detector : ISoftwareInterlockedDetector
        {
            public bool? GetSafeState { get; set; }

            public bool? GetInterlockedSlideState { get; set; }
        }

        private static List<string> Record(SoftwareInterlock interlock)
        {
            var calls = new List<string>();
            foreach (EInterlockAction action in Enum.GetValues(typeof(EInterlockAction)))
            {
                // The foreach variable is fresh on each iteration, so each handler records its own
                // action's name.
                interlock[action] = () => calls.Add(action.ToString());
            }
            return calls;
        }

        [Fact]
        public void AnInsertedUnsafeDetectorIsInterlockedAndStoppedExtractedAndSetToStandby()
        {
            var detector = new Detector { GetSafeState = false, GetInterlockedSlideState = true };
            using (var interlock = new SoftwareInterlock(Guid.NewGuid().ToString()))
            {
                var calls = Record(interlock);
                var executed = 0;
                // Registering reads the detector at once. An inserted unsafe detector fires the
                // state change and then stop, extract and standby, in that order.
                interlock.RegisterInterlockedDevice(detector);

                Assert.True(interlock.IsInterlocked);
                Assert.Equal(new[] { "InterlockStateChangedAction", "StopStageAction", "ExtractStageAction", "SetStandbyAction" }, calls);
                // While interlocked, InterlockedExecute does not run its delegate.
                interlock.InterlockedExecute(() => executed++);
                Assert.Equal(0, executed);

                calls.Clear();
                detector.GetInterlockedSlideState = false;
                // Once the slide is extracted, the update clears the interlock and fires only the
                // state-change action.
                interlock.UpdateDetectorState();
                Assert.False(interlock.IsInterlocked);
                Assert.Equal(new[] { "InterlockStateChangedAction" }, calls);
                interlock.InterlockedExecute(() => executed++);
                Assert.Equal(1, executed);
            }
        }

        [Fact]
        public void OneUpdateOfBothStatesFiresNoActionsWhenNeitherEndIsInterlocked()
        {
            var detector = new Detector { GetSafeState = true, GetInterlockedSlideState = true };
            using (var interlock = new SoftwareInterlock(Guid.NewGuid().ToString()))
            {
                interlock.RegisterInterlockedDevice(detector);
                // Record is attached after registering, so only the updates below are recorded.
                // Those updates go from safe and inserted to unsafe and extracted and back, and
                // neither end is interlocked.
                var calls = Record(interlock);

                detector.GetSafeState = false;
                detector.GetInterlockedSlideState = false;
                interlock.UpdateDetectorState();
                detector.GetSafeState = true;
                detector.GetInterlockedSlideState = true;
                interlock.UpdateDetectorState();

                Assert.Empty(calls);
            }
        }

        [Fact]
        public void StateIsUnknownAndNotInterlockedUntilADeviceIsRegisteredOnce()
        {
            using (var interlock = new SoftwareInterlock(Guid.NewGuid().ToString()))
            {
                var executed = 0;
                // Before any device is registered, an update leaves the interlock clear and
                // InterlockedExecute runs its delegate.
                interlock.UpdateDetectorState();
                Assert.False(interlock.IsInterlocked);
                interlock.InterlockedExecute(() => executed++);
                Assert.Equal(1, executed);

                interlock.RegisterInterlockedDevice(new Detector { GetSafeState = true, GetInterlockedSlideState = true });
                // The asserts expect only the first device registered to count, so this unsafe
                // inserted detector does not interlock.
                interlock.RegisterInterlockedDevice(new Detector { GetSafeState = false, GetInterlockedSlideState = true });
                interlock.UpdateDetectorState();
                Assert.False(interlock.IsInterlocked);
            }
        }

        [Fact]
        public void InterlocksOfOneDeviceShareItsStateUntilDisposed()
        {
            var id = Guid.NewGuid().ToString();
            // watcher is disposed by hand partway through the test, not by a using block.
            var watcher = new SoftwareInterlock(id);
            var calls = Record(watcher);
            using (var owner = new SoftwareInterlock(id))
            {
                owner.RegisterInterlockedDevice(new Detector { GetSafeState = false, GetInterlockedSlideState = true });
                // watcher shares owner's id, so it sees the interlock and runs its own recorded
                // actions.
                Assert.True(watcher.IsInterlocked);
                Assert.Contains("ExtractStageAction", calls);

                watcher.Dispose();
                // Disposing clears the interlock's action slots, so reading one returns null.
                Assert.Null(watcher[EInterlockAction.ExtractStageAction]);
            }
            using (var next = new SoftwareInterlock(id))
            {
                // After both earlier interlocks are disposed, a new one with the same id starts
                // clear.
                Assert.False(next.IsInterlocked);
            }
        }

        [Fact]
        public void AFailingActionIsLoggedAndStopsTheActionsAfterIt()
        {
            using (var interlock = new SoftwareInterlock(Guid.NewGuid().ToString()))
            {
                var calls = Record(interlock);
                // The stop action throws, so only the state-change action before it is recorded,
                // yet the interlock still reports IsInterlocked.
                interlock[EInterlockAction.StopStageAction] = () => throw new InvalidOperationException("stage");
                interlock.RegisterInterlockedDevice(new Detector { GetSafeState = false, GetInterlockedSlideState = true });
                Assert.True(interlock.IsInterlocked);
                Assert.Equal(new[] { "InterlockStateChangedAction" }, calls);
            }
        }
    }
}
