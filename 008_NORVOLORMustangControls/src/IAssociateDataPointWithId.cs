/*
 * Links a data point to its own GUID and its layer's GUID, and carries its selection state.
 */
using System;

namespace NORVOLOR.Mustang.Controls
{
  public interface IAssociateDataPointWithId
  {
    Guid DataPointGuid { get; }

    Guid DataLayerGuid { get; set; }

    bool IsSelected { get; set; }
  }
}
