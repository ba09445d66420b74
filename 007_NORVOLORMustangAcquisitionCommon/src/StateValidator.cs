using System;

using Microsoft.Practices.EnterpriseLibrary.Validation;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn
{
    /// <summary>
    /// Hackalicious way to check state of a subject without introducing cycle dependencies
    /// </summary>
    [Serializable]
    public abstract class StateValidator
    {
        /// <summary>
        /// The constructor is protected, so only subclasses create instances.
        /// </summary>
        protected StateValidator()
        {
        }

        /// <summary>
        /// Internal, so only this assembly can implement it; it reports problems with moving from
        /// current to new settings in the given state.
        /// </summary>
        internal abstract ValidationResults CheckState(object currentSettings, object newSettings, AcquisitionStates acquisitionState);
    }
}
