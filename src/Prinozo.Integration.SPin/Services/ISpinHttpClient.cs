using Prinozo.Integration.SPin.Models;
using System.Threading.Tasks;

namespace Prinozo.Integration.SPin.Services
{
    /// <summary>
    /// Defines the contract for an HTTP client that interacts with the SPin API.
    /// </summary>
    /// <remarks>This interface provides asynchronous methods for sending and receiving data from the SPin API.
    /// All methods are designed to handle specific request and response types, ensuring type safety and consistent API
    /// behavior. Implementations should ensure proper handling of network errors, timeouts, and API-specific
    /// constraints.</remarks>
    public interface ISpinHttpClient
    {
        /// <summary>
        /// The request type is constrained to BaseRequest and the reply to response; the result is
        /// nullable, so callers must handle a missing reply.
        /// </summary>
        Task<TResponse?> PostAsync<TRequest, TResponse>(string endpoint, TRequest request)
            where TRequest : BaseRequest
            where TResponse : response;

        /// <summary>
        /// Takes no request body; only the endpoint string selects the call, and a null result is
        /// possible.
        /// </summary>
        Task<TResponse?> GetAsync<TResponse>(string endpoint) where TResponse : response;
    }
}
