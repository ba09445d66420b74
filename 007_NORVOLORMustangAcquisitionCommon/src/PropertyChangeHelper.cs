using System;
using System.Globalization;

using Microsoft.Practices.EnterpriseLibrary.Validation;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn
{
    /// <summary>
    ///     The property change helper.
    /// </summary>
    internal static class PropertyChangeHelper
    {
        /// <summary>
        /// Checks if a property can be changed at the requested time.
        /// </summary>
        /// <param name="caller">
        /// The object calling this method.
        /// </param>
        /// <param name="propertyName">
        /// The name of the property being changed.
        /// </param>
        /// <param name="acquisitionState">
        /// The current acquisition state.
        /// </param>
        /// <param name="currentValue">
        /// The current value of the property.
        /// </param>
        /// <param name="newValue">
        /// The new value of the property.
        /// </param>
        /// <param name="capability">
        /// The capability of the property.
        /// </param>
        /// <param name="results">
        /// The results.
        /// </param>
        internal static void CheckCanChangeNow(
            object caller, 
            string propertyName, 
            AcquisitionStates acquisitionState, 
            object currentValue, 
            object newValue, 
            ICapability capability, 
            ValidationResults results)
        {
            // <argument null check>
            if (caller == null)
            {
                throw new ArgumentNullException("caller");
            }
            
            if (currentValue == null)
            {
                throw new ArgumentNullException("currentValue");
            }

            if (newValue == null)
            {
                throw new ArgumentNullException("newValue");
            }

            if (capability == null)
            {
                throw new ArgumentNullException("capability");
            }

            // </argument null check>
            // If we're not changing the value, we're okay
            if (currentValue.Equals(newValue))
            {
                // Equal values pass in every state, so resending an unchanged setting is never
                // rejected.
                return;
            }

            // If we're not running, then it is okay
            if ((AcquisitionStates.Running & acquisitionState) == 0 && (WriteAccess.AtAnyTime & capability.WriteAccess) != 0)
            {
                // Outside Running, the change is allowed when the capability shares any bit with
                // AtAnyTime.
                return;
            }

            // If we are running and the property can be written to when we're running
            if ((AcquisitionStates.Acquiring & acquisitionState) != 0 && (WriteAccess.WhenRunning & capability.WriteAccess) != 0)
            {
                // This tests Acquiring, not Running, so a state with Running but without Acquiring
                // falls through to the Independent check.
                return;
            }

            // If the property can always be written to.
            if ((WriteAccess.Independent & capability.WriteAccess) != 0)
            {
                // Independent allows the change in every acquisition state.
                return;
            }

            // A denial is added to results instead of thrown, so callers can collect several
            // failures. The caller's type is recorded as the target.
            results.AddResult(
                new ValidationResult(
                    string.Format(CultureInfo.InvariantCulture, "Cannot change the requested property at this time.  Property : {0}.", propertyName), 
                    caller.GetType(), 
                    string.Empty, 
                    string.Empty, 
                    null));
        }
    }
}
