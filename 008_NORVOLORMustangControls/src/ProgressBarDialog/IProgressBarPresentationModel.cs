using System;
using System.Windows;
using System.Windows.Input;

namespace NORVOLOR.Mustang.Controls.ProgressBarDialog
{
  /// <summary>
  /// Provides a viewmodel for non-blocking progress bar in the UI
  /// </summary>
  public interface IProgressBarPresentationModel
  {
    /// <summary>
    /// Gets or sets the work method that will generate the status step tasks for the progress bar to run
    /// </summary>
    Func<bool> MethodToRun { get; set; }

    /// <summary>
    /// Gets or sets the command that runs the work after the progress bar window has been loaded.
    /// </summary>
    ICommand OnLoadedCommand { get; set; }

    /// <summary>
    /// Gets or sets the title of the window
    /// </summary>
    string WindowTitle { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether or not to use an indeterminate progress bar type
    /// </summary>
    bool IsIndeterminate { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the window can close while running the work.
    /// </summary>
    bool DisableClosing { get; set; }

    /// <summary>
    /// Gets the window that is being used to display the progress bar
    /// </summary>
    Window Window { get; }

    /// <summary>
    /// Gets the result that the method to run stored in a variable.
    /// </summary>
    bool? MethodResult { get; }

    /// <summary>
    /// Sets the window member
    /// </summary>
    /// <param name="window">the window to set</param>
    void SetWindow(Window window);

    /// <summary>
    /// Calls the method specified in the MethodToRun member.
    /// </summary>
    void OnLoaded();
  }
}
