using System.Windows;

namespace NORVOLOR.Extender.WPF.Testharness
{
    /// <summary>
    /// The test harness application; it opens <see cref="MainWindow"/>.
    /// </summary>
    public partial class App : Application
    {
    }
}
