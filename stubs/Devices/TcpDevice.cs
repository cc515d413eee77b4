// Part of the device stand-ins: the TCP listener on 127.0.0.1 that the printer and terminals share; each connection is
// served on its own task and closed after.
using System.Net;
using System.Net.Sockets;

namespace Devices;

public abstract class TcpDevice(int port)
{
    private readonly TcpListener _listener = new(IPAddress.Loopback, port);

    public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

    protected void Listen()
    {
        _listener.Start();
        _ = AcceptAsync();
    }

    private async Task AcceptAsync()
    {
        while (true)
        {
            var client = await _listener.AcceptTcpClientAsync();
            _ = Task.Run(async () =>
            {
                using (client)
                    await ServeAsync(client);
            });
        }
    }

    protected abstract Task ServeAsync(TcpClient client);
}
