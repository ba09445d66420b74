namespace NORVOLOR.XSyncAcquisition
{
    /// <summary>
    /// Simple helper structure to encapsulate an error code and an error message associated with a server error.
    /// </summary>
    internal class ErrorStatus
    {
        /// <summary>
        /// Default error status
        /// </summary>
        private static ErrorStatus defaultError = new ErrorStatus(ErrorCode.NoError, null);

        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorStatus"/> class.
        /// </summary>
        /// <param name="code">The error code.</param>
        /// <param name="message">The error message.</param>
        public ErrorStatus(ErrorCode code, string message)
        {
            // Both values are fixed once constructed; the setters are private.
            Code = code;
            Message = message;
        }

        /// <summary>
        /// Gets the error code associated with a server error.
        /// </summary>
        /// <value>Error code.</value>
        public ErrorCode Code { get; private set; }

        /// <summary>
        /// Gets the error message associated with a server error.
        /// </summary>
        /// <value>Error message.</value>
        public string Message { get; private set; }

        /// <summary>
        /// Gets the default server error status (NoError)
        /// </summary>
        /// <value>The ErrorStatus containing the default values.</value>
        public static ErrorStatus Default
        {
            get
            {
                // Every caller receives the same instance.
                return defaultError;
            }
        }
    }
}
