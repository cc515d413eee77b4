// Stand-in for a network receipt printer (raw TCP printing): every connection that sends bytes is one job, written
// unchanged to a new file job-NNN.bin in the output folder.
using System.Net.Sockets;

namespace Devices;

public class ReceiptPrinter(int port, string folder) : TcpDevice(port)
{
    private int _jobs;

    public ReceiptPrinter Start()
    {
        Directory.CreateDirectory(folder);
        Listen();
        Console.WriteLine($"printer: listening on 127.0.0.1:{Port}, jobs go to {Path.GetFullPath(folder)}");
        return this;
    }

    protected override async Task ServeAsync(TcpClient client)
    {
        var job = new MemoryStream();
        await client.GetStream().CopyToAsync(job);
        if (job.Length == 0) return;
        var file = Path.Combine(folder, $"job-{Interlocked.Increment(ref _jobs):000}.bin");
        await File.WriteAllBytesAsync(file, job.ToArray());
        Console.WriteLine($"printer: {job.Length} bytes -> {file}");
    }
}
