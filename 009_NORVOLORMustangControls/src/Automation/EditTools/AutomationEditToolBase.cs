using System.Windows.Input;



namespace NORVOLOR.Mustang.Controls.Automation.EditTools
{
    /// <summary>
    /// Base for viewer mouse and keyboard tools. Every handler is a no-op by default, so a tool
    /// overrides only the events it reacts to.
    /// </summary>
    public abstract class AutomationEditToolBase
    {
        /// <summary>
        /// True while a gesture is in progress, which the tools set only when mouse capture
        /// succeeds. ZoomableTool ignores the wheel while it is true.
        /// </summary>
        public virtual bool IsToolActive
        {
            get;
            protected set;
        }

        public virtual string EditToolTitle
        {
            get
            {
                // Tools without a title return an empty string, never null.
                return string.Empty;
            }
        }



        /// <summary>
        /// This method is called when the MontageViewer requires the cursor for the tool.
        /// </summary>
        public virtual Cursor GetCursor()
        {
            // The default hides the pointer, so a tool that wants a visible cursor must override
            // this.
            return System.Windows.Input.Cursors.None;
        }

        /// <summary>
        /// This method is called when the MontageViewer has received the MouseDown event,
        /// and uses it to potentially activate the tool (start drawing).
        /// </summary>
        public virtual void OnMouseDown(IAutomationViewer sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// This method is called when the MontageViewer has received the MouseUp event,
        /// and uses it to potentially stop the tool (stop drawing).
        /// </summary>
        public virtual void OnMouseUp(IAutomationViewer sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// This method is called when the MontageViewer has received the MouseMove event,
        /// and uses it to potentially draw its shapes if it's the active tool at the moment.
        /// </summary>
        public virtual void OnMouseMove(IAutomationViewer sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// This method is called when the MontageViewer has received the MouseWheel event.
        /// </summary>
        public virtual void OnMouseWheel(IAutomationViewer sender, MouseWheelEventArgs e)
        {
        }

        public virtual void OnKeyDown(IAutomationViewer sender, KeyEventArgs e)
        { }

        public virtual void OnKeyUp(IAutomationViewer sender, KeyEventArgs e)
        { }
    }
}
