// Stand-in for a PAX payment terminal on the LAN: it accepts connections on its port, so a scan for terminals finds
// it; what is sent to it is read and dropped.
using System.Net;
using System.Net.Sockets;

namespace Devices;

public class PaxTerminal(int port)
{
    private readonly TcpListener _listener = new(IPAddress.Loopback, port);

    public PaxTerminal Start()
    {
        _listener.Start();
        Console.WriteLine($"pax: listening on 127.0.0.1:{port}");
        _ = AcceptAsync();
        return this;
    }

    private async Task AcceptAsync()
    {
        while (true)
        {
            var client = await _listener.AcceptTcpClientAsync();
            Console.WriteLine($"pax: connection from {client.Client.RemoteEndPoint}");
            _ = Task.Run(async () =>
            {
                using (client)
                    await client.GetStream().CopyToAsync(Stream.Null);
            });
        }
    }
}
