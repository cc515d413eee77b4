/*
 * Shows scan progress and also controls how long the scan runs. On load it adapts its controls to
 * timed or continuous mode and to pattern mode, starts the local wand helper if it is not running,
 * then runs the reader's Start on a background thread. A timer copies the reader's counters and
 * status text into the labels. Shutdown is reached from the button, from the form closing or from
 * the fixed reader's worker thread; it raises the reader's Shutdown flag and closes the form. The
 * static readFailed and notConnected flags are set by the reader thread and decide whether
 * OutputComplete becomes -1.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace RFID
{
    partial class MainForm : Form
    {
        Reader mReader;
        /// <summary>
        /// Static, so the reader thread can set these flags without a form reference. Shutdown
        /// reads them.
        /// </summary>
        public static bool readFailed;
        public static bool notConnected;
        /// <summary>
        /// Executable name, looked up in the folder of the running assembly.
        /// </summary>
        string mWandReaderName = "WaveConnector.exe";

        public MainForm(Reader reader)
        {
            mReader = reader;
            // Reset for each new form, because static values would otherwise carry over from an
            // earlier form in the same process.
            readFailed = notConnected = false;
            InitializeComponent();
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // Timed mode (Continue 0) hides the stop button and shows the scan length instead.
            if (mReader.Continue == 0)
            {
                button1.Enabled = false;
                button1.Visible = false;
                label2.Text = "Scan started for " + mReader.Loops.ToString() + " seconds";
            }
            else
            {
                // Focusing the button lets Space press it, as label2 asks.
                button1.Focus();
            }

            if (mReader.PattRead)
            {
                lb_found.Visible = true;
                lb_found_count.Visible = true;
            }

            // If the helper cannot start, the button becomes a Close button and the method returns
            // before the reader thread starts. Pressing it runs Shutdown, which sets
            // OutputComplete to -1 because readFailed is set.
            if (mReader.GetType().Equals(typeof(WandReader)) && ((WandReader)mReader).WandReaderLocal && !isWandReaderActive())
            {
                if (!StartWandReader())
                {
                    mReader.StatusMessage = "Failed to load Wave Reader";
                    button1.Enabled = true;
                    button1.Visible = true;
                    button1.Text = "Close";
                    label2.Text = "Press to close";
                    readFailed = true;
                    return;
                }
                else
                {
                    ((WandReader)mReader).InitWandReader = true;
                }
                
            }
            // Start runs on its own thread; for the fixed reader it blocks for the whole scan.
            System.Threading.ThreadStart threadDelegate = new System.Threading.ThreadStart(mReader.Start);
            System.Threading.Thread mProcessingThread = new System.Threading.Thread(threadDelegate);
            mProcessingThread.Start();

            Console.WriteLine("Form loaded");
        }
        bool isWandReaderActive()
        {
            // Any process whose name contains the helper's base name counts as running.
            foreach (System.Diagnostics.Process proc in System.Diagnostics.Process.GetProcesses())
            {
                if (proc.ProcessName.Contains("WaveConnector"))
                    return true;
            }
            return false;
        }
        bool StartWandReader()
        {
            Console.WriteLine("Starting .exe");
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
            // Configure the process using the StartInfo properties.
            //get install folder of the component
            startInfo.FileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), mWandReaderName);
            // The "runas" verb asks for elevation, and it takes effect only with UseShellExecute =
            // true. The path uses the component's install folder, not the current directory.
            startInfo.UseShellExecute = true;
            startInfo.Verb = "runas";
            try
            {
                // Returns true only when Process.Start returns a process object. An exception
                // shows the path in a message box and returns false; a null result returns false
                // with no message.
                if (System.Diagnostics.Process.Start(startInfo) != null)
                {
                    return true;
                }
            }
            catch
            {
                string message = "Wave Connector Software was not found at expected location.\n\n"+startInfo.FileName;
                System.Windows.Forms.MessageBoxButtons buttons = System.Windows.Forms.MessageBoxButtons.OK;
                System.Windows.Forms.MessageBoxIcon icon = System.Windows.Forms.MessageBoxIcon.Exclamation;
                System.Windows.Forms.MessageBox.Show(message, "RFID.dll", buttons, icon);   
            }
            return false;
        }
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (mReader.PattRead)
            {
                // In pattern mode on port 5, the count label shows SearchTagCounter instead of
                // TagCount.
                if (mReader.Port == "5")
                {
                    lb_count.Text = mReader.SearchTagCounter.ToString();
                    lb_count.Refresh();
                }
                else
                {
                    lb_count.Text = mReader.TagCount.ToString();
                }
                lb_count.Refresh();
            }
            else
            {
                lb_count.Text = mReader.TagCount.ToString();
                lb_count.Refresh();
            }
            lb_found_count.Text = mReader.PattTagCount.ToString();
            lb_found_count.Refresh();

            lb_status.Text = mReader.StatusMessage;
            lb_status.Refresh();
        }

        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Skipped when the flag is already set, as it is when Shutdown's own Close raises this
            // event, so Shutdown runs only once per close.
            if (!mReader.Shutdown)
            {
                Shutdown();
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            Shutdown();
        }

        public void Shutdown()
        {
            // Only the failure value is set here. The success value is left to the reader thread,
            // which sets it after writing the output file.
            if (readFailed || notConnected)
            {
                rfid.OutputComplete = -1;
            }
            // The flag is raised before closing, so the reader's wait loop and ProcessData stop.
            mReader.Shutdown = true;
            // When a timed scan ends or a run fails, the fixed reader calls this from its worker
            // thread, so Close is marshalled to the UI thread.
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)(() => Close()));
            }
            else
            {
                Close();
            }
        }
    }
}
