using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using RFID;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RFID.Tests
{
    /// <summary>
    /// Runs the program's own entry points in a scratch folder (run under Xvfb) and plays the person at the
    /// screen: answers every message box, hands the scan window to the test, closes what is left open.
    /// </summary>
    static class Scan
    {
        public const string Tag1 = "300833B2DDD9014000000001";
        public const string Tag2 = "300833B2DDD9014000000002";
        public const string Short = "AAAABBBBCCCCDDDD";

        public static int MessagesAnswered;

        /// <summary>A fresh working folder whose tags.txt the reader and wand stand-ins report.</summary>
        public static string Folder(params string[] tagLines)
        {
            string dir = Path.Combine(Path.GetTempPath(), "rfid-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllLines(Path.Combine(dir, "tags.txt"), tagLines);
            Environment.CurrentDirectory = dir;
            return dir;
        }

        /// <summary>Runs RFID.exe's Main and waits until its reader thread has written the output file.</summary>
        public static void Main(Action<Form> atWindow, params string[] args)
        {
            MethodInfo main = typeof(rfid).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            rfid.OutputComplete = 0;
            Run(() => { main.Invoke(null, new object[] { args }); return 0; }, atWindow);
            Assert.True(Until(() => rfid.OutputComplete != 0), "the reader never finished");
            Assert.Equal(1, rfid.OutputComplete);
        }

        public static int Run(Func<int> call, Action<Form> atWindow = null)
        {
            int result = 0;
            Exception error = null;
            Thread caller = new Thread(() => { try { result = call(); } catch (Exception e) { error = e; } });
            caller.Start();
            HashSet<Form> seen = new HashSet<Form>();
            while (!caller.Join(50))
            {
                foreach (Form form in OpenForms())
                {
                    if (form.GetType().Name == "MessageBoxForm" && seen.Add(form))
                    {
                        MessagesAnswered++;
                        form.BeginInvoke(new Action(form.Close));
                    }
                    else if (form.GetType().Name == "MainForm" && seen.Add(form) && atWindow != null)
                        atWindow(form);
                }
            }
            foreach (Form form in OpenForms())
                form.Invoke(new Action(form.Close));
            Assert.Null(error);
            return result;
        }

        public static string Label(Form form, string name)
        {
            return (string)form.Invoke(new Func<string>(() => form.Controls[name].Text));
        }

        public static bool Until(Func<bool> done)
        {
            for (int i = 0; i < 300 && !done(); i++) Thread.Sleep(50);
            return done();
        }

        public static string[] Lines(string file)
        {
            return File.ReadAllLines(file);
        }

        /// <summary>Starts the wand's connector stand-in (its bundle is named WaveConnector, so MainForm finds it running).</summary>
        public static Process StartWand()
        {
            string bundle = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/WaveConnector/bin/Debug/net48/WaveConnector");
            Process wand = Process.Start(new ProcessStartInfo(Path.GetFullPath(bundle)) { UseShellExecute = false, RedirectStandardOutput = true });
            wand.StandardOutput.ReadLine();
            return wand;
        }

        public static List<Form> OpenForms()
        {
            try { return Application.OpenForms.Cast<Form>().ToList(); }
            catch (InvalidOperationException) { return new List<Form>(); }
        }
    }
}
