/*
 * Exercises the RFID reader program end to end through Main with command-line switches, through a
 * settings file, or through the COM class's Read_* methods. Scan's helpers are imported
 * statically: Folder is given tag entries and returns a directory, Lines reads an output file,
 * Until polls a condition, and Run executes a call and returns its result. Main takes an optional
 * callback that runs against the open form, which lets a test wait on labels or click buttons
 * before the program ends.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static RFID.Tests.Scan;

namespace RFID.Tests
{
    /// <summary>One test per job R1-R6, through Main or the COM class's Read_* methods.</summary>
    public class JobTests
    {
        [Fact]
        public void R1_TimedScanCountsAndWritesEachTagOnce()
        {
            Folder(Tag1 + ",1", Tag2 + ",2", Short + ",1");
            string counted = null;
            // The label is read inside the callback, while the form is still open.
            Main(form => { Until(() => Label(form, "lb_count") == "2"); counted = Label(form, "lb_count"); },
                "-ip", "127.0.0.1", "-port", "1", "-out", "scan.txt", "-loops", "1");
            Assert.Equal("2", counted);
            // Three tag entries are given, yet the count is 2 and the file has two lines, each tag
            // written once.
            Assert.Equal(new[] { "3008-33B2-DDD9-0140-0000-0001", Short }, Lines("scan.txt"));
        }

        [Fact]
        public void R2_ContinuousScanRunsUntilStop()
        {
            Folder(Tag1, Tag2);
            Main(form =>
            {
                Assert.True(Until(() => Label(form, "lb_count") == "2"));
                // The click is marshalled through Invoke because WinForms controls must be touched
                // from the thread that owns the form.
                form.Invoke(new MethodInvoker(() => ((Button)form.Controls["button1"]).PerformClick()));
            }, "-cont", "-out", "cont.txt");
            Assert.Equal(new[] { "3008-33B2-DDD9-0140-0000-0001", "3008-33B2-DDD9-0140-0000-0002" }, Lines("cont.txt"));
        }

        [Fact]
        public void R3_PatternFindsAndWritesOnlyMatches()
        {
            Folder(Tag1, Tag2, Short);
            string found = null;
            Main(form => { Until(() => Label(form, "lb_count") == "3"); found = Label(form, "lb_found_count"); },
                "-patt", "3008-XXXX-XXXX-XXXX-XXXX-XXX2", "-loops", "1", "found.txt");
            Assert.Equal("1", found);
            Assert.Equal(new[] { "3008-33B2-DDD9-0140-0000-0002" }, Lines("found.txt"));
        }

        [Fact]
        public void R4_SettingsFileSetsRunAndColumns()
        {
            string dir = Folder(Tag1 + ",1", Tag2 + ",2,E2801160200012345679");
            // Settings lines use the "-key=value;" form.
            File.WriteAllLines(Path.Combine(dir, "run.conf"), new[] { "-port=2;", "-out=set.txt;", "-loops=1;", "-portnum=1;", "-count=1;", "-tagid=1;" });
            Main(null, "-settings", "run.conf");
            // With -portnum, -count and -tagid switched on, the single line holds the tag, 2, a
            // number and the extra value given with Tag2.
            Assert.Matches(@"^3008-33B2-DDD9-0140-0000-0002,2,\d+,E2801160200012345679$", Assert.Single(Lines("set.txt")));
        }

        [Fact]
        public void R5_WandReadsFromTheConnector()
        {
            Folder(Tag1, Short, Tag2);
            using (Process wand = StartWand())
            {
                // The wand process is killed in finally so it never outlives the test, even if
                // Main throws.
                try { Main(null, "-port", "5", "-loops", "1", "-out", "wand.txt"); }
                finally { wand.Kill(); }
            }
            Assert.Equal(new[] { "3008-33B2-DDD9-0140-0000-0001", "3008-33B2-DDD9-0140-0000-0002" }, Lines("wand.txt"));
        }

        [Fact]
        public void R6_ComClassReadsWithItsSettings()
        {
            string dir = Folder(Tag1, Tag2, Short);
            // With separators and port numbers switched on, each line is a dashed tag followed by
            // ",1".
            File.WriteAllLines(Path.Combine(dir, "settings.conf"), new[] { "separators_in_output=true", "port_no_in_output=true" });
            IRFID reader = new rfid();
            // Read_rfid returns 1 on success and -1 on the failures below.
            Assert.Equal(1, Run(() => reader.Read_rfid("127.0.0.1", "1", "com.txt", 0, 1)));
            Assert.Equal(new[] { "3008-33B2-DDD9-0140-0000-0001,1", "3008-33B2-DDD9-0140-0000-0002,1", Short + ",1" }, Lines("com.txt"));
            Assert.Equal(1, Run(() => reader.Read_rfid_check_pattern("127.0.0.1", "1", "one.txt", "XXXXXXXXXXXXXXXXXXXXXXX2", 0, 1)));
            Assert.Equal(new[] { "3008-33B2-DDD9-0140-0000-0002,1" }, Lines("one.txt"));
            // A port out of range or a host name instead of an address: -1 and no file.
            Assert.Equal(-1, Run(() => reader.Read_rfid("127.0.0.1", "6", "bad.txt", 0, 1)));
            Assert.Equal(-1, Run(() => reader.Read_rfid_pattern("localhost", "1", "bad.txt", "patterns.txt", 0, 1)));
            Assert.False(File.Exists("bad.txt"));
            // A reader that can't connect: -1, a message, no file, and the call's window has closed itself (else the caller never exits).
            Environment.SetEnvironmentVariable("OCTANE_REFUSE", "127.0.0.9");
            try
            {
                // MessagesAnswered is read before the call so the later assertion proves at least
                // one message box was shown and answered.
                int answered = MessagesAnswered;
                bool closed = false;
                Assert.Equal(-1, Run(() =>
                {
                    int result = reader.Read_rfid("127.0.0.9", "1", "none.txt", 0, 1);
                    // This wait runs inside the same Run call, right after Read_rfid returns, and
                    // checks that no MainForm is left open.
                    closed = Until(() => !OpenForms().Any(form => form.GetType().Name == "MainForm"));
                    return result;
                }));
                Assert.True(closed, "the window of the failed read stayed open");
                Assert.True(MessagesAnswered > answered);
                Assert.False(File.Exists("none.txt"));
            }
            finally { Environment.SetEnvironmentVariable("OCTANE_REFUSE", null); }
        }
    }
}
