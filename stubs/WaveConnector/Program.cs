// Stand-in for the wand's connector program (a device's software): a TCP server on 127.0.0.1:10000 that
// speaks WandReader.cs's protocol. The client sends REGU, or SEAR and then its patterns ("12**,3456\0",
// '*' matches any one character); each gets OK\0\0. The wand then sends, every 200 ms, the tags listed in
// the file given as the first argument (default tags.txt; first field of each line, as for the reader
// stand-in) as comma-separated tokens, only those matching a pattern in SEAR mode, followed by the search
// counter SCnnn, until the client sends STOP. It then waits for the next client.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace WaveConnector
{
    class Program
    {
        static void Main(string[] args)
        {
            string tagFile = args.Length > 0 ? args[0] : "tags.txt";
            TcpListener listener = new TcpListener(IPAddress.Loopback, 10000);
            listener.Start();
            Console.WriteLine("Wave Connector listening on 127.0.0.1:10000, tags from " + tagFile);
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    try { Serve(client.GetStream(), tagFile); }
                    catch (IOException e) { Console.WriteLine("Client gone: " + e.Message); }
                }
            }
        }

        static void Serve(NetworkStream stream, string tagFile)
        {
            string command = ReadCommand(stream);
            Console.WriteLine("Command: " + command);
            string[] patterns = null;
            Send(stream, "OK\0\0");
            if (command == "SEAR")
            {
                StringBuilder list = new StringBuilder();
                int b;
                while ((b = stream.ReadByte()) > 0) list.Append((char)b);
                patterns = list.ToString().Split(',');
                Console.WriteLine("Patterns: " + list);
                Send(stream, "OK\0\0");
            }
            string[] tags = File.Exists(tagFile)
                ? File.ReadAllLines(tagFile).Select(l => l.Split(',')[0].Trim()).Where(t => t.Length > 0).ToArray()
                : new string[0];
            int searched = 0;
            while (true)
            {
                StringBuilder tokens = new StringBuilder();
                foreach (string tag in tags)
                {
                    searched++;
                    if (patterns == null || patterns.Any(p => Matches(p, tag))) tokens.Append(tag).Append(',');
                }
                tokens.Append("SC").Append(Math.Min(searched, 99999)).Append(',');
                Send(stream, tokens.ToString());
                for (int i = 0; i < 20; i++)
                {
                    if (stream.DataAvailable)
                    {
                        Console.WriteLine("Command: " + ReadCommand(stream));
                        return;
                    }
                    Thread.Sleep(10);
                }
            }
        }

        static bool Matches(string pattern, string tag)
        {
            return pattern.Length == tag.Length && pattern.Zip(tag, (p, t) => p == '*' || p == t).All(m => m);
        }

        static string ReadCommand(NetworkStream stream)
        {
            byte[] bytes = new byte[4];
            int read = 0;
            while (read < 4)
            {
                int n = stream.Read(bytes, read, 4 - read);
                if (n == 0) throw new IOException("connection closed");
                read += n;
            }
            return Encoding.ASCII.GetString(bytes);
        }

        static void Send(NetworkStream stream, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
