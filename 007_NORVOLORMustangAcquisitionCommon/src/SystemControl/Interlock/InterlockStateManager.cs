using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using log4net;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Interlock
{
    /// <summary>
    /// Holds one restriction record per individual state bit; a state bit is cleared from
    /// InterlockState while any record for it exists and set again once its last reason is removed.
    /// </summary>
    public class InterlockStateManager
    {
        /// <summary>
        /// Logger is resolved from the declaring type so log output is tagged with this class.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly string clientId;
        /// <summary>
        /// Every read-modify-write of this collection and of interlockState happens under
        /// interlockStateLockObject; the synchronized collection only guards single calls, not the
        /// lookup-then-add sequences.
        /// </summary>
        private readonly SynchronizedCollection<InterlockStateRestrictionInfo> interlockStateRestrictions;

        private readonly object interlockStateLockObject;
        private readonly string logId;
        private readonly InterlockState possibleStates;
        private InterlockState interlockState;
        
        public event EventHandler InterlockRetrictionReasonsChanged;
        public event EventHandler InterlockStateChanged;

        /// <summary>
        /// possibleStates is both the starting state (nothing restricted) and the mask every add or
        /// remove request is checked against.
        /// </summary>
        public InterlockStateManager(string clientId, InterlockState possibleStates)
        {
            this.clientId = clientId;
            this.possibleStates = possibleStates;
            interlockStateRestrictions = new SynchronizedCollection<InterlockStateRestrictionInfo>();
            interlockState = possibleStates;
            interlockStateLockObject = new object();
            logId = "InterlockStateManager (" + clientId + ")";
        }

        /// <summary>
        /// Add an interlock restriction for the provided restricted states. This method is used to add an interlock restriction (for example powerRestricted), in this case the method needs to be called 
        /// with the new states that shall not be available (validPowerStates). This results in resetting of the bit(s) where the states reside.
        /// </summary>
        /// <param name="interlockType"></param>
        /// <param name="restrictedStates"></param>
        /// <param name="restrictionReason"></param>
        /// <param name="interlockOrigin"></param>
        /// <exception cref="InvalidOperationException"></exception>
        public void AddInterlockRestriction(InterlockType interlockType, InterlockState restrictedStates, InterlockRestrictionReason restrictionReason, InterlockOrigin interlockOrigin)
        {
            // Runs before the lock, so a request naming any state outside possibleStates throws
            // and leaves restrictions and state untouched.
            ThrowIfStateNotPossible(restrictedStates);

            int previousTotalRestrictionCount;
            int newTotalRestrictionCount;
            InterlockState previousInterlockState;
            InterlockState newInterlockState;

            lock (interlockStateLockObject)
            {
                // Store the old state(s) so that we can check later if they have changed (and therefore send an event/log it)
                previousInterlockState = InterlockState;
                // The count is taken with the state so the events raised after the lock reflect
                // exactly this call's change.
                previousTotalRestrictionCount = TotalRestrictionCount;

                // Since is possible that the provided restrictedStates are given by several options, understand if the restrictions are for a single state or for multiple ones
                // For every restricted state, treat its bit separately and take out its bit from the states InterlockState
                IEnumerable<InterlockState> restrictedStatesArray = restrictedStates.GetIndividualFlags();

                // Each single bit gets its own record; for example restricting two states at once
                // yields two records, or adds a reason to each existing one. SingleOrDefault
                // relies on at most one record per bit.
                foreach (InterlockState restrictedState in restrictedStatesArray)
                {
                    // From the provided interlockStateRestrictionInfo of the interlocked manager choose the state(s) restriction(s) that have state(restrictedState)
                    InterlockStateRestrictionInfo interlockStateRestrictionInfo = interlockStateRestrictions.Where(r => r.RestrictedState == restrictedState).SingleOrDefault();
                    if (interlockStateRestrictionInfo == null)
                    {
                        // Add a restriction if restrictionInfo do not include restriction for the specific restricted state
                        interlockStateRestrictions.Add(new InterlockStateRestrictionInfo(clientId, interlockType, restrictedState, restrictionReason, interlockOrigin));
                    }
                    else
                    {
                        // Add an interlock restriction to the interlockStateRestrictionInfo which contains the restriction of the specific restricted state
                        interlockStateRestrictionInfo.AddRestriction(interlockType, restrictionReason, interlockOrigin);
                    }               
                    Log.Info($"[{logId}] Interlock restriction added for '{restrictedState}' " + $"(type: {interlockType}, reason: {restrictionReason})");
                }
                //  After adding restriction for every restricted state, the restriction has been removed from the overall InterlockState in order to be followed by the client.
                InterlockState = InterlockState & ~restrictedStates;

                // Store the new state(s) so that we can check later if they have changed
                newInterlockState = InterlockState;
                // Events are raised outside the lock so handlers that call back into this manager
                // cannot deadlock on it.
                newTotalRestrictionCount = TotalRestrictionCount;               
            }

            // Raise events for any state changes
            RaiseChangeEvents(previousInterlockState, previousTotalRestrictionCount, newInterlockState, newTotalRestrictionCount);
        }


        /// <summary>
        /// The interlockStateRestrictions are the overall restrictions of the interlocks of different types, states and reasons.
        /// With this method the manager provides a read-only copy of the interlockStateRestrictions to the outside clients.
        /// </summary>
        public ReadOnlyCollection<InterlockStateRestrictionInfo> InterlockStateRestrictions
        {
            get
            {
                // Returns a snapshot list; later changes to the manager do not show up in a copy
                // already handed out.
                return interlockStateRestrictions.ToList().AsReadOnly();
            }
        }        

        public InterlockState InterlockState
        {
            get
            {
                return interlockState;
            }

            // Only logs and stores on a real change, so repeated restrictions of an already
            // cleared bit produce no log line.
            private set
            {
                if (InterlockState != value)
                {
                    Log.Notice($"[{logId}] Interlock state changed, {InterlockState} -> {value}");
                    interlockState = value;
                }
            }
        }

        /// <summary>
        /// Check the changes, and raise the events if any changes have occurred with respect to the state(s) after full process period.
        /// (e.g. when restrictions are added and removed which means that the previous states are changing)
        /// </summary>
        /// <param name="previousState"></param>
        /// <param name="previousReasonCount"></param>
        /// <param name="newState"></param>
        /// <param name="newReasonCount"></param>
        private void RaiseChangeEvents(InterlockState previousState, int previousReasonCount, InterlockState newState, int newReasonCount)
        {
            // Raise any state or reason count changes
            if (previousState != newState)
            {
                // State and reason-count events are independent: adding a second reason to an
                // already restricted state changes only the count.
                RaiseInterlockStateChanged();
            }

            if (previousReasonCount != newReasonCount)
            {
                RaiseInterlockRestrictionReasonsChanged();
            }
        }

        private void RaiseInterlockRestrictionReasonsChanged()
        {
            InterlockRetrictionReasonsChanged?.Invoke(this, EventArgs.Empty);
        }

        private void RaiseInterlockStateChanged()
        {
            InterlockStateChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Remove an interlock restriction for the provided restricted states. This method is used to remove an interlock restriction (for example powerRestricted), in this case the method needs to be called
        /// with the new states that shall be allowed (validPowerStates). This results in setting of the bit(s) where the states are are set to resolve the restriction and make the states available again.
        /// </summary>
        /// <param name="interlockType"></param>
        /// <param name="statesToAllow"></param>
        /// <param name="reason"></param>
        /// <param name="interlockOrigin"></param>
        /// <exception cref="InvalidOperationException"></exception>
        public void RemoveInterlockRestriction(InterlockType interlockType,InterlockState statesToAllow,InterlockRestrictionReason reason,InterlockOrigin interlockOrigin)
        {
            // Same validation as adding; an unknown state throws before any restriction is
            // touched.
            ThrowIfStateNotPossible(statesToAllow);

            int newTotalRestrictionCount;
            InterlockState previousInterlockState;
            InterlockState newInterlockState;
            int previousTotalRestrictionCount;

            lock (interlockStateLockObject)
            {
                previousInterlockState = InterlockState;
                previousTotalRestrictionCount = TotalRestrictionCount;

                // Since is possible that the provided statesToAllow are given by several options, understand if the restrictions are for a single state or for multiple ones
                // For every allowed state, treat its bit separately and then with the use of 
                // InterlockState | allowedState, set the bit(s) where the state(s) reside(s) in order to change its state
                IEnumerable<InterlockState> statesToAllowArray = statesToAllow.GetIndividualFlags();
                // Work on a local copy and assign once at the end, so the setter logs a single
                // transition for the whole call.
                newInterlockState = InterlockState;

                // Initialize a list to hold states to be removed from the collection outside the foreach-block
                Collection<InterlockStateRestrictionInfo> stateToBeRemoved = new Collection<InterlockStateRestrictionInfo>();

                // A bit is only set again when its record has no type restrictions left; removing
                // one of several reasons keeps the state blocked.
                foreach (InterlockState allowedState in statesToAllowArray)
                {
                    // From the provided interlockStateRestrictionInfo of the interlocked manager choose the state(s) restriction(s) 
                    // that have the same state(allowedState) as the state which the restraint has been resolved
                    InterlockStateRestrictionInfo interlockStateRestrictionInfo = interlockStateRestrictions.Where(r => r.RestrictedState == allowedState).SingleOrDefault();
                    
                    // Inner if block to check if the removal has been performed or no(e.g if while tying to resove the restriction no restriction was found)
                    if (interlockStateRestrictionInfo != null && interlockStateRestrictionInfo.RemoveRestriction(interlockType, reason, interlockOrigin))
                    {
                        Log.Info($"[{logId}] Interlock restriction removed for '{allowedState}' " + $"(type: {interlockType}, reason: {reason})");

                        // Check if there are left any InterlockTypeRestrictionInfos regarding that restriction state (allowedState) and if not
                        if (!interlockStateRestrictionInfo.InterlockTypeRestrictions.Any())
                        {
                            // When restriction to a state has been removed, it can be used/enabled since the State bit is being set
                            newInterlockState |= allowedState;

                            // Add the state to a collection for removal outside the foreach-block to avoid modification of the enumerable collection.
                            stateToBeRemoved.Add(interlockStateRestrictionInfo);
                        }
                    }
                }

                // Iterate the stateToBeRemoved collection for removal outside the foreach-block
                foreach (InterlockStateRestrictionInfo state in stateToBeRemoved)
                {
                    // Removal is deferred until after the loop so the enumeration above never sees
                    // the collection change.
                    interlockStateRestrictions.Remove(state);
                }

                newTotalRestrictionCount = TotalRestrictionCount;

                // Log an INFO message indicating that there are remaining interlock restrictions if any restriction remain
                if (newTotalRestrictionCount != 0)
                {
                    // Reports the sum of all remaining reasons across every state, not the number
                    // of restricted states.
                    Log.Info($"[{logId}] {newTotalRestrictionCount} interlock restriction{(newTotalRestrictionCount == 1 ? string.Empty : "s")} still in place");
                }

                // Update the InterlockState of the interlocked manager
                this.InterlockState = newInterlockState;
            }       

            // Check the changes, and raise the events if any changes have occurred 
            // with respect to the state(s) after full process period (e.g. when restrictions are added and removed which means that the previous states are changing)
            RaiseChangeEvents(previousInterlockState, previousTotalRestrictionCount, newInterlockState, newTotalRestrictionCount);
        }

        /// <summary>
        /// Removes every reason from the given origin across all states, regardless of type or
        /// reason; states left with no reasons become available again.
        /// </summary>
        public void RemoveInterlockRestrictions(InterlockOrigin interlockOrigin)
        {
            int newTotalRestrictionCount;

            InterlockState previousInterlockState;
            InterlockState newInterlockState;
            int previousTotalRestrictionCount;

            lock (interlockStateLockObject)
            {
                previousInterlockState = InterlockState;
                previousTotalRestrictionCount = TotalRestrictionCount;
                newInterlockState = InterlockState;

                // Iterate the restricted states. Each of these restricted states' restrictions of the given origin will be removed
                Collection<InterlockStateRestrictionInfo> stateToBeRemoved = new Collection<InterlockStateRestrictionInfo>();

                // Enumerating the synchronized collection directly is only valid because nothing
                // is removed from it until the second loop.
                foreach (InterlockStateRestrictionInfo restrictionInfo in interlockStateRestrictions)
                {
                    restrictionInfo.RemoveRestrictions(interlockOrigin);

                    // Check if there are left any InterlockTypeRestrictionInfos regarding the provided restricted state and if not
                    if (!restrictionInfo.InterlockTypeRestrictions.Any())
                    {
                        // Add the state to a collection for removal outside the foreach-block to avoid modification of the enumerable collection.
                        stateToBeRemoved.Add(restrictionInfo);                                       
                        //  If all restrictions for a state are removed change its state (set the bit of the state - where the bit is being set and the state value is being picked up the value of the restricted state
                        // No matter the type,reason or origin)
                        newInterlockState |= restrictionInfo.RestrictedState;
                    }
                }

                // Iterate the stateToBeRemoved collection for removal outside the foreach-block
                foreach (InterlockStateRestrictionInfo state in stateToBeRemoved)
                {
                    interlockStateRestrictions.Remove(state);
                }
                // Store the new the new state(s) in order to check later if has occured
                newTotalRestrictionCount = TotalRestrictionCount;

                Log.Info($"[{logId}] Interlock restrictions reset for interlock origin {interlockOrigin}");

                // Log an INFO message indicating that there are remaining interlock restrictions if any restarinction remain
                if (newTotalRestrictionCount != 0)
                {
                    Log.Info($"[{logId}] {newTotalRestrictionCount} interlock restriction{(newTotalRestrictionCount == 1 ? string.Empty : "s")} still in place");
                }

                this.InterlockState = newInterlockState;
            }

            // Raise events for any state changes
            RaiseChangeEvents(previousInterlockState, previousTotalRestrictionCount, newInterlockState, newTotalRestrictionCount);
        }

        /// <summary>
        /// This method is used to remove all restrictions for specific interlock type
        /// As the name indicates restrictions for interlock state are being reset (in terms of interlock state)
        /// </summary>
        /// <param name="interlockType"></param>
        public void RemoveInterlockRestrictions(InterlockType interlockType)
        {
            // Removes every restriction of the given type across all states, whatever its reason
            // or origin.
            int newTotalRestrictionCount;

            InterlockState previousInterlockState;
            InterlockState newInterlockState;
            int previousTotalRestrictionCount;

            lock (interlockStateLockObject)
            {
                previousInterlockState = InterlockState;
                previousTotalRestrictionCount = TotalRestrictionCount;
                newInterlockState = InterlockState;

                // Initialize a list to hold states to be removed from the collection outside the foreach-block
                Collection<InterlockStateRestrictionInfo> stateToBeRemoved = new Collection<InterlockStateRestrictionInfo>();

                foreach (InterlockStateRestrictionInfo restrictionInfo in interlockStateRestrictions)
                {
                    restrictionInfo.RemoveRestrictions(interlockType);

                    // Check if there are left any InterlockTypeRestrictionInfos regarding the provided restricted state and if not
                    if (!restrictionInfo.InterlockTypeRestrictions.Any())
                    {
                        // Add the state to a collection for removal outside the foreach-block to avoid modification of the enumerable collection.
                        stateToBeRemoved.Add(restrictionInfo);

                        //  If all restrictions for a state are removed change its state (set the bit of the state - where the bit is being set and the state value is being picked up the value of the restricted state
                        // No matter the type,reason or origin)
                        newInterlockState |= restrictionInfo.RestrictedState;
                    }
                }

                // Iterate the stateToBeRemoved collection for removal outside the foreach-block
                foreach (InterlockStateRestrictionInfo state in stateToBeRemoved)
                {
                    interlockStateRestrictions.Remove(state);
                }
                // Store the new the new state(s) in order to check later if has occured
                newTotalRestrictionCount = TotalRestrictionCount;

                Log.Info($"[{logId}] Interlock restrictions reset for interlock type {interlockType}");

                // Log an INFO message indicating that there are remaining interlock restrictions if any restarinction remain
                if (newTotalRestrictionCount != 0)
                {
                    Log.Info($"[{logId}] {newTotalRestrictionCount} interlock restriction{(newTotalRestrictionCount == 1 ? string.Empty : "s")} still in place");
                }

                this.InterlockState = newInterlockState;
            }

            // Raise events for any state changes			        
            RaiseChangeEvents(previousInterlockState, previousTotalRestrictionCount, newInterlockState, newTotalRestrictionCount);
        }        

        /// <summary>
        ///  Log an error message and throw if any of the requested states is not possible for this client
        /// </summary>
        /// <param name="requestedStates"></param>
        /// <exception cref="InvalidOperationException"></exception>
        private void ThrowIfStateNotPossible(InterlockState requestedStates)
        {
            // Bits requested but not in possibleStates; for example possibleStates 0b011 and
            // request 0b110 gives 0b100, which throws.
            InterlockState nonPossibleStates = requestedStates & ~possibleStates;
            if (nonPossibleStates != 0)
            {
                string exceptionReason = $"The states {nonPossibleStates} are not possible for this client.  Possible states: {possibleStates}";
                Log.Error($"[{logId}] {exceptionReason}");
                throw new InvalidOperationException(exceptionReason);
            }
        }

        /// <summary>
        /// The total amount of restrictions based on reasonings of the manager. 
        /// ( e.g. for each reasoning (title) of the restriction use LINQ to calculate the total restriction counts for the state that the manager follows)
        /// </summary>
        public int TotalRestrictionCount
        {
            get
            {
                // Counts reasons, not records: one state restricted by two types with one reason
                // each counts as 2.
                lock (interlockStateLockObject)
                {
                    return interlockStateRestrictions.Sum(r => r.InterlockTypeRestrictions.Sum(x => x.RestrictionReasons.Count));
                }
            }
        }
    }
}
