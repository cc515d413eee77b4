using System;
using System.Diagnostics;
using System.IO;
using Xunit;
using static RFID.Tests.Scan;

namespace RFID.Tests
{
    /// <summary>The rules the jobs rest on: settings files, pattern matching and the wand's patterns.</summary>
    public class RuleTests
    {
        [Fact]
        public void SettingsFileSkipsCommentsDropsSpacesAndStopsAfterMapping()
        {
            string dir = Folder(Tag1 + ",1,E2801160200012345678");
            File.WriteAllLines(Path.Combine(dir, "run.conf"), new[]
            {
                "// -out=commented.txt;", "-out =spaced.txt;", "-out=rul es.txt/ after the slash", "-loops=1;",
                "-count=1;", "-mapping=Y;EPC;", "-tagid=1;",
            });
            // Of the three -out lines, the commented one is skipped and the later one wins. Its
            // inner space and the text after '/' are dropped, which gives rules.txt.
            Main(null, "-settings", "run.conf");
            Assert.Matches(@"^3008-33B2-DDD9-0140-0000-0001,\d+$", Assert.Single(Lines("rules.txt")));
            Assert.False(File.Exists("commented.txt") || File.Exists("spaced.txt"));
        }

        [Fact]
        public void SettingsConfKeepsValidValuesAndDefaultsTheRest()
        {
            string dir = Folder();
            File.WriteAllLines(Path.Combine(dir, "settings.conf"), new[]
            {
                "transmission_power=40", "receiver_power_sensitivity=0", "separators_in_output=yes", "port_no_in_output=True", "count_in_output = true",
            });
            IRFID read = new rfid();
            // 40 is not kept and 30 is expected in its place, while 0 is kept. "yes" does not read
            // as true but "True" does, and the key with spaces round '=' keeps its default.
            Assert.Equal(new object[] { true, 30, 0, false, true, false },
                new object[] { read.SettingsFile, read.TxPwr, read.RxPwr, read.OutputSeparators, read.OutputPortNumber, read.OutputCount });
        }

        [Fact]
        public void PatternFileMatchesWildcardsOfTheSameLengthOnly()
        {
            string dir = Folder(Tag1, Tag2, "E20000000000000000000099", Short);
            File.WriteAllLines(Path.Combine(dir, "patterns.txt"), new[] { "3008-33B2-DDD9-0140-0000-0002", "E2xx**XXXXXXXXXXXXXXXX99", "AAAABBBB" });
            IRFID reader = new rfid();
            Assert.Equal(1, Run(() => reader.Read_rfid_pattern("127.0.0.1", "1", "found.txt", "patterns.txt", 0, 1)));
            // Only Tag2 and the 24-character E2 tag come out; AAAABBBB finds nothing.
            Assert.Equal(new[] { Tag2, "E20000000000000000000099" }, Lines("found.txt"));
        }

        [Fact]
        public void WandSearchesWithThePatternsAndWritesWhatItFinds()
        {
            Folder(Tag1, Tag2, Short);
            using (Process wand = StartWand())
            {
                // The wand is killed in finally, so the connector process ends even when Main
                // throws.
                try { Main(null, "-port", "5", "-loops", "1", "-patt", "3008XXXXXXXXXXXXXXXXXXX2", "wand.txt"); }
                finally { wand.Kill(); }
            }
            Assert.Equal(new[] { "3008-33B2-DDD9-0140-0000-0002" }, Lines("wand.txt"));
        }
    }
}
