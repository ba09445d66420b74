using System.Windows.Input;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// Exposes commands for graphs.
    /// </summary>
    public static class GraphCommands
    {
        /// <summary>
        /// All three commands are single shared instances, so any state they hold is shared by
        /// every graph that binds to them.
        /// </summary>
        static GraphCommands()
        {
            ResetScales = new ResetScalesCommand();
            Copy = new CopyToClipboardCommand();
            SaveAs = new SaveAsCommand();
        }

        /// <summary>
        /// Gets a command to reset the scales of the graph.
        /// </summary>
        public static ICommand ResetScales { get; private set; }

        /// <summary>
        /// Gets a command to copy the graph to the clipboard.
        /// </summary>
        public static ICommand Copy { get; private set; }

        /// <summary>
        /// Gets a command to save the graph as an image file.
        /// </summary>
        public static ICommand SaveAs { get; private set; }
    }
}
