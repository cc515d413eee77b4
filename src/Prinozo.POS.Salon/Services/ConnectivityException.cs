using System;

namespace Prinozo.POS.Salon.Services
{
    /// <summary>
    /// Exception thrown when there are connectivity issues with the device or server
    /// </summary>
    public class ConnectivityException : Exception
    {
        /// <summary>
        /// Creates a new ConnectivityException with the specified message
        /// </summary>
        /// <param name="message">Error message</param>
        public ConnectivityException(string message) : base(message)
        {
        }
    }
} 
