using System.Windows;

namespace NORVOLOR.Mustang.Controls.ProgressBarDialog
{
    /// <summary>
    /// Starts the presentation model's method once the window is shown.
    /// </summary>
    public partial class ProgressBarWindow
    {
        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            PresentationModel.OnLoadedCommand.Execute(null);
        }
    }
}
