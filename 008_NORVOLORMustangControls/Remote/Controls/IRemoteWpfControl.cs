using System;
using System.ServiceModel;
using NORVOLOR.Remote.DataStream;

namespace NORVOLOR.Remote.Controls
{
    /// <summary>
    /// The service a remote client drives controls through: its input goes to the control named by
    /// id, and the control's bitmaps come back through the callback.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IDataStreamCallback))]
    public interface IRemoteWpfControl
    {
        /// <summary>A command of the client, by name, with its data.</summary>
        [OperationContract(IsOneWay = true)]
        void OnCustomEvent(Guid controlId, string descriptor, byte[] payload);

        /// <summary>The client captured the mouse.</summary>
        [OperationContract(IsOneWay = true)]
        void OnMouseCaptured(Guid controlId, RemoteMouseEvent mouseEvent);

        /// <summary>The client lost the mouse capture.</summary>
        [OperationContract(IsOneWay = true)]
        void OnMouseCaptureLost(Guid controlId, RemoteMouseEvent mouseEvent);

        /// <summary>A button went down.</summary>
        [OperationContract(IsOneWay = true)]
        void OnMouseDown(Guid controlId, RemoteMouseButtonEvent mouseEvent);

        /// <summary>The mouse entered the control.</summary>
        [OperationContract(IsOneWay = true)]
        void OnMouseEnter(Guid controlId, RemoteMouseEvent mouseEvent);

        /// <summary>The mouse left the control.</summary>
        [OperationContract(IsOneWay = true)]
        void OnMouseLeave(Guid controlId, RemoteMouseEvent mouseEvent);

        /// <summary>The left button went down.</summary>
        [OperationContract(IsOneWay = true)]
        void OnMouseLeftButtonDown(Guid controlId, RemoteMouseButtonEvent mouseEvent);

        /// <summary>The left button went up.</summary>
        [OperationContract(IsOneWay = true)]
        void OnMouseLeftButtonUp(Guid controlId, RemoteMouseButtonEvent mouseEvent);

        /// <summary>The mouse moved.</summary>
        [OperationContract(IsOneWay = true)]
        void OnMouseMove(Guid controlId, RemoteMouseEvent mouseEvent);

        /// <summary>A button went up.</summary>
        [OperationContract(IsOneWay = true)]
        void OnMouseUp(Guid controlId, RemoteMouseButtonEvent mouseEvent);

        /// <summary>The wheel turned.</summary>
        [OperationContract(IsOneWay = true)]
        void OnMouseWheel(Guid controlId, RemoteMouseWheelEvent mouseEvent);

        /// <summary>The size and background (0xAARRGGBB) the client shows the control with.</summary>
        [OperationContract(IsOneWay = true)]
        void SetRenderDetails(Guid controlId, double width, double height, int background);
    }

    /// <summary>
    /// The client's side of <see cref="IRemoteWpfControl"/>: it receives the controls' bitmaps as a
    /// data stream (see <see cref="BitmapData"/> for their layout). The service's callback contract
    /// is the stream's own, whose operations this inherits.
    /// </summary>
    public interface IRemoteWpfControlCallback : IDataStreamCallback
    {
    }
}
