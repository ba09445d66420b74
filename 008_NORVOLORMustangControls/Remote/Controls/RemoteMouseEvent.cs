using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Input;

namespace NORVOLOR.Remote.Controls
{
    /// <summary>
    /// A mouse event of a remote client, in the coordinates of the control it shows.
    /// </summary>
    [DataContract]
    [KnownType(typeof(RemoteMouseButtonEvent))]
    [KnownType(typeof(RemoteMouseWheelEvent))]
    public class RemoteMouseEvent
    {
        /// <summary>Gets or sets the mouse position relative to the control.</summary>
        [DataMember]
        public Point Position { get; set; }

        /// <summary>Gets or sets the modifier keys held down.</summary>
        [DataMember]
        public ModifierKeys KeyboardModifiers { get; set; }

        /// <summary>Gets or sets the state of the middle button.</summary>
        [DataMember]
        public MouseButtonState MiddleButton { get; set; }
    }

    /// <summary>
    /// A mouse button event of a remote client.
    /// </summary>
    [DataContract]
    public class RemoteMouseButtonEvent : RemoteMouseEvent
    {
        /// <summary>Gets or sets the number of clicks in a row.</summary>
        [DataMember]
        public int ClickCount { get; set; }
    }

    /// <summary>
    /// A mouse wheel event of a remote client.
    /// </summary>
    [DataContract]
    public class RemoteMouseWheelEvent : RemoteMouseEvent
    {
        /// <summary>Gets or sets the wheel movement (120 a notch).</summary>
        [DataMember]
        public int Delta { get; set; }
    }
}
