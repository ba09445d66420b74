using System;
using System.ComponentModel;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace NORVOLOR.Mustang.Controls.Linescan
{
  public interface ILineView : IPointDataSource, INotifyPropertyChanged, IDisposable
  {
    string Label { get; }

    Pen LinePen { get; }

    /// <summary>
    /// The data source that the line is based off.
    /// ILine is an Image EBSD Map Control
    /// ILine is an Grayscale MicroscopeImage Control
    /// </summary>
    object DataSource { get; }

    /// <summary>
    /// forceUpdate asks for a refresh when subscribing, without waiting for a line event.
    /// </summary>
    void SubscribeToLineEvents(bool forceUpdate);

    void UnsubscribeFromLineEvents();

    DataRect CalculateDataBounds();
  }
}
