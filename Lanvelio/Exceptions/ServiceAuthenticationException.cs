/*
 * Exception that can carry raw response content in Content. The string constructor does not pass
 * content on as the exception message.
 */
using System;

namespace Lanvelio.Exceptions
{
    public class ServiceAuthenticationException : Exception
    {
        public string Content { get; }

        public ServiceAuthenticationException()
        {
        }

        public ServiceAuthenticationException(string content)
        {
            Content = content;
        }
    }
}
