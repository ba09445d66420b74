using System;
using System.Diagnostics.CodeAnalysis;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.PropertyObjectManagers.Generic
{
    /// <summary>
    /// These commands are executable objects that are only executed, but have no return value.
    /// </summary>
    public class PropertyObjectManagerCommand : PropertyObjectManager<object>
    {
        /// <summary>
        /// Constructs an execution only, void, parameterized, command property object.
        /// </summary>
        /// <param name="objectID">The ID of the object.</param>
        /// <param name="executer">The executer.</param>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "is fine")]
        public PropertyObjectManagerCommand(PropertyPath objectID, Func<TimeSpan?, bool> executer)
            : base(objectID, PropertyObjectAccessType.Execute, PropertyObjectStorageType.Dynamic, null, null, o => executer(o))
        {
        }

        /// <summary>
        /// Dispose of this void command.
        /// </summary>
        /// <param name="disposing">True if this should execute a dispose.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
