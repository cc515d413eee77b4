// Stand-in for a PAX payment terminal on the LAN: it accepts connections on its port, so a scan for terminals finds
// it, and answers a POSLink Initialize (A00) with A01 carrying the serial number it was given; other requests are
// read and dropped.
using System.Net.Sockets;
using System.Text;

namespace Devices;

public class PaxTerminal(int port, string serial) : TcpDevice(port)
{
    public PaxTerminal Start()
    {
        Listen();
        Console.WriteLine($"pax: listening on 127.0.0.1:{Port}, serial {serial}");
        return this;
    }

    protected override async Task ServeAsync(TcpClient client)
    {
        Console.WriteLine($"pax: connection from {client.Client.RemoteEndPoint}");
        // One request: STX, fields split by FS, ETX, then the LRC byte (read until it has come).
        var stream = client.GetStream();
        var received = new List<byte>();
        var buffer = new byte[1024];
        int count;
        while ((received.IndexOf(0x03) < 0 || received.IndexOf(0x03) == received.Count - 1) && (count = await stream.ReadAsync(buffer)) > 0)
            received.AddRange(buffer.Take(count));
        var text = Encoding.ASCII.GetString(received.ToArray());
        if (!text.StartsWith("\x02" + "A00\x1c"))
        {
            await stream.CopyToAsync(Stream.Null);
            return;
        }
        // Status, command, version, result code, result text, serial number.
        var body = Encoding.ASCII.GetBytes(string.Join('\x1c', "0", "A01", "1.28", "000000", "OK", serial) + "\x03");
        var reply = new List<byte> { 0x02 };
        reply.AddRange(body);
        reply.Add(body.Aggregate((byte)0, (lrc, b) => (byte)(lrc ^ b)));
        Console.WriteLine($"pax: A00 -> A01 serial {serial}");
        await stream.WriteAsync(reply.ToArray());
    }
}
