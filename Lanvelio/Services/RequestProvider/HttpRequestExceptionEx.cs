/*
 * HttpRequestException that also carries the HTTP status code. The shorter constructors chain to
 * the full one, passing null for the message and the inner exception.
 */
using System;
using System.Net;
using System.Net.Http;

namespace Lanvelio.Services.RequestProvider
{
    public class HttpRequestExceptionEx : HttpRequestException
    {
        public HttpStatusCode HttpCode { get; }

        public HttpRequestExceptionEx(HttpStatusCode code) : this(code, null, null)
        {
        }

        public HttpRequestExceptionEx(HttpStatusCode code, string message) : this(code, message, null)
        {
        }

        public HttpRequestExceptionEx(HttpStatusCode code, string message, Exception inner) : base(message, inner)
        {
            HttpCode = code;
        }
    }
}
