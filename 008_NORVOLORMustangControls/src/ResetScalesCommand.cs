namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// Represents a command to reset the scales of the graph.
    /// </summary>
    public class ResetScalesCommand : GraphCommandBase 
    {
        /// <summary>
        /// Resets the scales on the graph.
        /// </summary>
        /// <param name="graph">The graph to have its scales reset.</param>
        protected override void OnExecute(IGraph graph)
        {
            // graph is never null here because the base class checks it before calling.
            graph.ResetScales();
        }
    }
}
