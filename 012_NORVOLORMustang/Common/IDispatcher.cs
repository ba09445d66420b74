namespace NORVOLOR.Mustang.Common
{
    /// <summary>
    /// The thread (dispatcher) on which a listener wants its notifications.
    /// </summary>
    public interface IDispatcher
    {
    }
}
