/*
 * A disposable point enumerator that reports whether the current point is selected and accepts
 * screen positions.
 */
using System;
using System.Windows;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace NORVOLOR.Mustang.Controls
{
  public interface IPointSelectionEnumerator : IPointEnumerator, IDisposable
  {
    bool CurrentPointIsSelected();

    void AddScreenPosition(Point screenPosition);
  }
}
