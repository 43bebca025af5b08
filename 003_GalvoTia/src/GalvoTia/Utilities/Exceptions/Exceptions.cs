/*
 * Declares the exception types the program raises to tell failure kinds apart, such as the
 * InvalidParametersException thrown by the argument validators. Most carry only a message.
 * GeneralServerException adds the server's error code, CommunicationException keeps the underlying
 * exception as its inner exception, and EmailNotVerifiedException takes no arguments.
 */
using System;

namespace GalvoTia.Utilities.Exceptions
{
    /// <summary>
    /// An error the server answered with, under its error code.
    /// </summary>
    public class GeneralServerException : Exception
    {
        private readonly int _errorCode;

        public GeneralServerException(int errorCode, string message) : base(message)
        {
            // Kept apart from Message so callers can branch on the code without parsing text.
            _errorCode = errorCode;
        }

        public int ErrorCode
        {
            get { return _errorCode; }
        }
    }

    public class NotExistsException : Exception
    {
        public NotExistsException(string message) : base(message) { }
    }

    public class NotAvailableException : Exception
    {
        public NotAvailableException(string message) : base(message) { }
    }

    public class LoginFailedException : Exception
    {
        public LoginFailedException(string message) : base(message) { }
    }

    public class ProxyAuthenticationException : Exception
    {
        public ProxyAuthenticationException(string message) : base(message) { }
    }

    /// <summary>
    /// Thrown by ArgumentValidatorNotNull and ArgumentValidatorNotEmptyString after they log the
    /// error.
    /// </summary>
    public class InvalidParametersException : Exception
    {
        public InvalidParametersException(string message) : base(message) { }
    }

    public class VersionNotSupported : Exception
    {
        public VersionNotSupported(string message) : base(message) { }
    }

    public class UnsupportedCalendarException : Exception
    {
        public UnsupportedCalendarException(string message) : base(message) { }
    }

    public class InvalidDateTimeException : Exception
    {
        public InvalidDateTimeException(string message) : base(message) { }
    }

    public class CommunicationException : Exception
    {
        /// <summary>
        /// Passing innerException through keeps the original exception and its stack trace for
        /// logging.
        /// </summary>
        public CommunicationException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// The login succeeded but the user has not verified the e-mail address yet.
    /// </summary>
    public class EmailNotVerifiedException : Exception
    {
    }
}
