// Stand-in for the fixed RFID reader's SDK (Impinj.OctaneSdk, a device): only the members FixedReader calls.
// No socket is opened. The reader reports the tags listed in the file named by the setting OCTANE_TAGS
// (environment; default tags.txt in the current directory), one line "EPC[,antenna[,TID]]" (antenna 1 when
// left out), every 200 ms while started, on the antennas that are enabled. Connect to the address named by
// OCTANE_REFUSE fails as an unreachable reader does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Impinj.OctaneSdk
{
    public enum ReportMode { Individual }

    public enum SearchMode { DualTarget }

    public class OctaneSdkException : Exception
    {
        public OctaneSdkException(string message) : base(message) { }
    }

    public class Tag
    {
        public string Epc { get; set; }
        public ushort AntennaPortNumber { get; set; }
        public ulong FirstSeenTime { get; set; }
        public int SeenCount { get; set; }
        public string SerializedTid { get; set; }
    }

    public class TagReport
    {
        public List<Tag> Tags { get; } = new List<Tag>();
    }

    public class TagsReportedEventArgs : EventArgs
    {
        public TagReport TagReport { get; set; }
    }

    public class LogEntry
    {
        public string Level { get; set; }
        public string Message { get; set; }
    }

    public class LoggingEventArgs : EventArgs
    {
        public LogEntry Entry { get; set; }
    }

    public class ReportSettings
    {
        public ReportMode Mode { get; set; }
        public bool IncludeAntennaPortNumber { get; set; }
        public bool IncludeFirstSeenTime { get; set; }
        public bool IncludeSeenCount { get; set; }
        public bool IncludeSerializedTid { get; set; }
    }

    public class AntennaSettings
    {
        public bool IsEnabled { get; set; } = true;
        public double TxPowerInDbm { get; set; }
        public double RxSensitivityInDbm { get; set; }
    }

    public class AntennaConfigGroup
    {
        readonly AntennaSettings[] mAntennas = { new AntennaSettings(), new AntennaSettings(), new AntennaSettings(), new AntennaSettings() };

        public AntennaSettings this[int port]
        {
            get
            {
                if (port < 1 || port > mAntennas.Length) throw new OctaneSdkException("No antenna port " + port);
                return mAntennas[port - 1];
            }
        }
    }

    public class Settings
    {
        public ReportSettings Report { get; } = new ReportSettings();
        public AntennaConfigGroup Antennas { get; } = new AntennaConfigGroup();
        public SearchMode SearchMode { get; set; }
    }

    public class SpeedwayReader
    {
        string mAddress;
        Settings mSettings;
        Thread mReportThread;
        volatile bool mRunning;

        public virtual void OnTagsReported(TagsReportedEventArgs args) { }

        public virtual void OnLogging(LoggingEventArgs args) { }

        public void Connect(string address)
        {
            if (address == Environment.GetEnvironmentVariable("OCTANE_REFUSE"))
                throw new OctaneSdkException("Unable to connect to " + address);
            mAddress = address;
            OnLogging(new LoggingEventArgs { Entry = new LogEntry { Level = "Info", Message = "Connected to " + address } });
        }

        public void Disconnect()
        {
            CheckConnected();
            Stop();
            mAddress = null;
        }

        public void ClearSettings()
        {
            CheckConnected();
            mSettings = new Settings();
        }

        /// <summary>
        /// Returns a new Settings with this stub's defaults (all four antennas enabled, zero power
        /// and sensitivity), not settings read from a reader.
        /// </summary>
        public Settings QueryFactorySettings()
        {
            CheckConnected();
            return new Settings();
        }

        public void ApplySettings(Settings settings)
        {
            CheckConnected();
            mSettings = settings;
        }

        /// <summary>
        /// The port and state are ignored. A real reader would switch its general-purpose output;
        /// this stub only checks that Connect has been called.
        /// </summary>
        public void SetGpo(ushort port, bool state)
        {
            CheckConnected();
        }

        public void Start()
        {
            CheckConnected();
            string tagFile = Environment.GetEnvironmentVariable("OCTANE_TAGS") ?? "tags.txt";
            string[] lines = File.Exists(tagFile) ? File.ReadAllLines(tagFile) : new string[0];
            mRunning = true;
            mReportThread = new Thread(() => Report(lines)) { IsBackground = true };
            mReportThread.Start();
        }

        public void Stop()
        {
            mRunning = false;
            if (mReportThread != null) mReportThread.Join();
            mReportThread = null;
        }

        void Report(string[] lines)
        {
            while (mRunning)
            {
                foreach (string line in lines)
                {
                    string[] fields = line.Trim().Split(',');
                    if (fields[0].Length == 0) continue;
                    ushort antenna = fields.Length > 1 ? ushort.Parse(fields[1]) : (ushort)1;
                    if (antenna < 1 || antenna > 4 || !mSettings.Antennas[antenna].IsEnabled) continue;
                    Tag tag = new Tag { Epc = fields[0] };
                    ReportSettings report = mSettings.Report;
                    if (report.IncludeAntennaPortNumber) tag.AntennaPortNumber = antenna;
                    if (report.IncludeFirstSeenTime) tag.FirstSeenTime = (ulong)(DateTime.UtcNow - new DateTime(1970, 1, 1)).Ticks / 10;
                    if (report.IncludeSeenCount) tag.SeenCount = 1;
                    if (report.IncludeSerializedTid && fields.Length > 2) tag.SerializedTid = fields[2];
                    TagsReportedEventArgs args = new TagsReportedEventArgs { TagReport = new TagReport() };
                    args.TagReport.Tags.Add(tag);
                    OnTagsReported(args);
                }
                Thread.Sleep(200);
            }
        }

        void CheckConnected()
        {
            if (mAddress == null) throw new OctaneSdkException("Reader is not connected");
        }
    }
}
