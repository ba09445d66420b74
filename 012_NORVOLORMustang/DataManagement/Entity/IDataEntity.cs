using System;

namespace NORVOLOR.Mustang.DataManagement.Entity
{
    /// <summary>
    /// A stored data item (an image, a map) known by its id.
    /// </summary>
    public interface IDataEntity
    {
        Guid Id { get; }
    }
}
