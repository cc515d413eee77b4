/*
 * Talks to the SPin HTTP endpoint over XML through one HttpClient whose base address comes from
 * SpinApiSettings.BaseUrl. PostAsync serializes the request with XmlSerializer and sends it;
 * GetAsync sends a plain GET; both hand the send to SendAsync. SendAsync turns network failures,
 * non-success status codes and unreadable XML into SpinApiException and returns null for an empty
 * body. Callers must therefore handle both an exception and a null result.
 */
using System.Text;
using System.Xml.Serialization;
using Microsoft.Extensions.Options;
using Prinozo.Integration.SPin.Exceptions;
using Prinozo.Integration.SPin.Extensions;
using Prinozo.Integration.SPin.Models;

namespace Prinozo.Integration.SPin.Services
{
    /// <summary>
    /// Sends each request as XML (the models' Xml attributes, root element &lt;request&gt;) to
    /// BaseUrl plus the endpoint, and reads the XML &lt;response&gt; back.
    /// </summary>
    public class SpinHttpClient : ISpinHttpClient
    {
        private readonly HttpClient _httpClient;

        public SpinHttpClient(HttpClient httpClient, IOptions<SpinApiSettings> settings)
        {
            _httpClient = httpClient;
            _httpClient.BaseAddress = new Uri(settings.Value.BaseUrl.TrimEnd('/') + "/");
        }

        public async Task<TResponse?> PostAsync<TRequest, TResponse>(string endpoint, TRequest request)
            where TRequest : BaseRequest
            where TResponse : response
        {
            // Serializes by the runtime type of request, not TRequest, so properties of a derived
            // request class are written too.
            var xml = new StringBuilder();
            using (var writer = new StringWriter(xml))
                new XmlSerializer(request.GetType()).Serialize(writer, request);
            var content = new StringContent(xml.ToString(), Encoding.UTF8, "application/xml");
            // The content is built once, before the lambda, so SendAsync only wraps the actual
            // send.
            return await SendAsync<TResponse>(() => _httpClient.PostAsync(endpoint, content));
        }

        public Task<TResponse?> GetAsync<TResponse>(string endpoint) where TResponse : response
        {
            return SendAsync<TResponse>(() => _httpClient.GetAsync(endpoint));
        }

        /// <summary>
        /// Shared by POST and GET: runs the send, checks the status, then deserializes the body as
        /// TResponse.
        /// </summary>
        private static async Task<TResponse?> SendAsync<TResponse>(Func<Task<HttpResponseMessage>> send)
            where TResponse : response
        {
            HttpResponseMessage reply;
            try
            {
                reply = await send();
            }
            catch (HttpRequestException ex)
            {
                // Only HttpRequestException is wrapped; a timeout from HttpClient surfaces as
                // TaskCanceledException and passes through as is.
                throw new SpinApiException("SPin endpoint unreachable: " + ex.Message, ex);
            }
            // The body is read before the status check so that an error message can carry the
            // server's reply text.
            var body = await reply.Content.ReadAsStringAsync();
            if (!reply.IsSuccessStatusCode)
                throw new SpinApiException($"SPin endpoint answered {(int)reply.StatusCode}: {body}");
            // An empty or whitespace body counts as no response and yields null rather than an
            // exception.
            if (string.IsNullOrWhiteSpace(body))
                return null;
            try
            {
                using var reader = new StringReader(body);
                return (TResponse?)new XmlSerializer(typeof(TResponse)).Deserialize(reader);
            }
            catch (InvalidOperationException ex)
            {
                // XmlSerializer.Deserialize reports malformed or mismatched XML as
                // InvalidOperationException, which becomes SpinApiException here.
                throw new SpinApiException("SPin reply could not be read: " + ex.Message, ex);
            }
        }
    }
}
