// Calls the RFID COM class as a COM client would. Run from this folder: the class reads settings.conf
// from the current directory, and the reader stand-in reports the tags in tags.txt.
using System;

namespace RfidCom
{
    class Program
    {
        static void Main(string[] args)
        {
            string ip = args.Length > 0 ? args[0] : "127.0.0.1";
            RFID.IRFID reader = new RFID.rfid();
            Console.WriteLine("TxPwr " + reader.TxPwr + ", RxPwr " + reader.RxPwr + ", separators " + reader.OutputSeparators);
            Console.WriteLine("Read_rfid: " + reader.Read_rfid(ip, "1", "all.txt", 0, 1));
            Console.WriteLine("Read_rfid_check_pattern: " + reader.Read_rfid_check_pattern(ip, "1", "one.txt", "3008XXXXXXXXXXXXXXXXXXX1", 0, 1));
            Console.WriteLine("Read_rfid_pattern: " + reader.Read_rfid_pattern(ip, "1", "some.txt", "patterns.txt", 0, 1));
        }
    }
}
