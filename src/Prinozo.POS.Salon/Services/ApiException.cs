using System;

namespace Prinozo.POS.Salon.Services
{
    /// <summary>
    /// Exception thrown when an API call fails
    /// </summary>
    public class ApiException : Exception
    {
        /// <summary>
        /// HTTP status code returned by the API
        /// </summary>
        public int StatusCode { get; }
        
        /// <summary>
        /// Creates a new ApiException with the specified message and status code
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="statusCode">HTTP status code</param>
        public ApiException(string message, int statusCode) : base(message)
        {
            // The status code is stored as given, with no range check against valid HTTP codes.
            StatusCode = statusCode;
        }
    }
} 
