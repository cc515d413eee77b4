// Stand-in for a network receipt printer (raw TCP printing): every connection that sends bytes is one job, written
// unchanged to a new file job-NNN.bin in the output folder.
using System.Net;
using System.Net.Sockets;

namespace Devices;

public class ReceiptPrinter(int port, string folder)
{
    private readonly TcpListener _listener = new(IPAddress.Loopback, port);
    private int _jobs;

    public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

    public ReceiptPrinter Start()
    {
        Directory.CreateDirectory(folder);
        _listener.Start();
        Console.WriteLine($"printer: listening on 127.0.0.1:{Port}, jobs go to {Path.GetFullPath(folder)}");
        _ = AcceptAsync();
        return this;
    }

    private async Task AcceptAsync()
    {
        while (true)
        {
            var client = await _listener.AcceptTcpClientAsync();
            _ = Task.Run(async () =>
            {
                using (client)
                {
                    var job = new MemoryStream();
                    await client.GetStream().CopyToAsync(job);
                    if (job.Length == 0) return;
                    var file = Path.Combine(folder, $"job-{Interlocked.Increment(ref _jobs):000}.bin");
                    await File.WriteAllBytesAsync(file, job.ToArray());
                    Console.WriteLine($"printer: {job.Length} bytes -> {file}");
                }
            });
        }
    }
}
