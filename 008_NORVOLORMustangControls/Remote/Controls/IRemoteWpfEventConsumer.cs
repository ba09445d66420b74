using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace NORVOLOR.Remote.Controls
{
    /// <summary>
    /// A control that is rendered for, and takes its input from, a remote client.
    /// </summary>
    public interface IRemoteWpfEventConsumer
    {
        /// <summary>Raised when the control's look has changed and it should be sent again.</summary>
        event EventHandler RedrawRequested;

        /// <summary>Gets the id the client names the control by.</summary>
        Guid Id { get; }

        /// <summary>Gets or sets the size the client shows the control at.</summary>
        Size RequestedSize { get; set; }

        /// <summary>Gets or sets the control's background.</summary>
        Brush Background { get; set; }

        /// <summary>Gets the dispatcher of the control's thread.</summary>
        Dispatcher Dispatcher { get; }

        /// <summary>A command of the client, by name, with its data.</summary>
        void OnCustomEvent(string descriptor, byte[] payload);

        /// <summary>The mouse entered the control.</summary>
        void OnRemoteMouseEnter(RemoteMouseEvent mouseEvent);

        /// <summary>The mouse left the control.</summary>
        void OnRemoteMouseLeave(RemoteMouseEvent mouseEvent);

        /// <summary>The mouse moved.</summary>
        void OnRemoteMouseMove(RemoteMouseEvent mouseEvent);

        /// <summary>A button went down.</summary>
        void OnRemoteMouseDown(RemoteMouseButtonEvent mouseEvent);

        /// <summary>The left button went down.</summary>
        void OnRemoteMouseLeftButtonDown(RemoteMouseButtonEvent mouseEvent);

        /// <summary>A button went up.</summary>
        void OnRemoteMouseUp(RemoteMouseButtonEvent mouseEvent);

        /// <summary>The left button went up.</summary>
        void OnRemoteMouseLeftButtonUp(RemoteMouseButtonEvent mouseEvent);

        /// <summary>The wheel turned.</summary>
        void OnRemoteMouseWheel(RemoteMouseWheelEvent mouseEvent);

        /// <summary>The client captured the mouse.</summary>
        void OnRemoteMouseCaptured(RemoteMouseEvent mouseEvent);

        /// <summary>The client lost the mouse capture.</summary>
        void OnRemoteMouseCaptureLost(RemoteMouseEvent mouseEvent);
    }
}
