/*
 * Builds an authorize URL by appending URL-encoded key/value pairs as a query string to an
 * endpoint that is parsed once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Lanvelio.Services.Identity
{
    public class AuthorizeRequest
    {
        private readonly Uri _authorizeEndpoint;

        public AuthorizeRequest(string authorizeEndpoint)
        {
            // A malformed endpoint throws UriFormatException here at construction, not later in
            // Create.
            _authorizeEndpoint = new Uri(authorizeEndpoint);
        }

        public string Create(IDictionary<string, string> values)
        {
            // Keys and values are each encoded, e.g. scope "a b" becomes scope=a+b. An empty
            // dictionary leaves the URL ending in a bare "?".
            var b = string.Join("&", values.Select(kvp =>
                                $"{WebUtility.UrlEncode(kvp.Key)}={WebUtility.UrlEncode(kvp.Value)}")
                                .ToArray());
            var url = $"{_authorizeEndpoint.AbsoluteUri}?{b}";
            return url;
        }
    }
}
