namespace NORVOLOR.Mustang.Common
{
    /// <summary>
    /// The XML namespaces of the data and service contracts.
    /// </summary>
    public static class NORVOLORNamespace
    {
        /// <summary>
        /// The namespace of the notification contracts.
        /// </summary>
        public const string NotificationNamespace = "http://schemas.norvolor.com/Mustang/Notification";
    }
}
