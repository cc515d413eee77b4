/*
 * Sends one request to a payment terminal over TCP and turns its JSON reply into a ValorResponse.
 * The request is serialised to compact JSON and written as ASCII. The reply is read in a polling
 * loop and decoded as UTF-8. Each call opens and closes its own connection. No exception leaves
 * the method: timeouts and failures come back as responses with STATE 1.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Prinozo.Integration.Valor.Models;
using Newtonsoft.Json;

namespace Prinozo.Integration.Valor.Services
{
    public class ValorApi
    {
        public async Task<ValorResponse> ValorApiCall(string serverIp, int port, ValorRequest request)
        {
            // Null properties are skipped, so each request type sends only the fields its
            // constructor set.
            string serializeObject = JsonConvert.SerializeObject(request, Formatting.None, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                DefaultValueHandling = DefaultValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore
            });
            TcpClient tcpClient = new TcpClient(AddressFamily.InterNetwork);
            try
            {
                tcpClient.Connect(serverIp, port);
                NetworkStream stream = tcpClient.GetStream();
                byte[] data = Encoding.ASCII.GetBytes(serializeObject);
                await stream.WriteAsync(data, 0, data.Length);
                // waitCount caps the loop at ten passes, and each pass ends with a one-second
                // sleep.
                int waitCount = 0;
                data = new byte[1024];
                int bytes;
                int total = 0;
                do
                {
                    // Each read appends to what has already arrived, and the buffer grows when it
                    // is full, so a reply in several segments is kept whole.
                    if (total == data.Length)
                    {
                        Array.Resize(ref data, data.Length * 2);
                    }
                    bytes = await stream.ReadAsync(data, total, data.Length - total);
                    total += bytes;
                    System.Threading.Thread.Sleep(1000);
                    waitCount++;
                }
                while ((total <= 27 || stream.DataAvailable) && waitCount < 10);
                // A reply of 27 bytes or fewer counts as no reply.
                if (total <= 27)
                {
                    return new ValorResponse
                    {
                        STATE = 1,
                        ERROR_CODE = "TIMEOUT",
                        ERROR_MSG = "No response from server"
                    };
                }
                return JsonConvert.DeserializeObject<ValorResponse>(Encoding.UTF8.GetString(data, 0, total));
            }
            catch (Exception ex)
            {
                // Any failure, such as a refused connection or a reply that is not valid JSON, is
                // returned with ERROR_CODE "EXCEPTION" and the exception's message.
                return new ValorResponse
                {
                    STATE = 1,
                    ERROR_CODE = "EXCEPTION",
                    ERROR_MSG = ex.Message
                };
            }
            finally
            {
                // Runs on every path, so the socket is closed whether the call returns a reply, a
                // timeout or an exception response.
                tcpClient.Close();
            }
        }
    }
}
