/*
 * Base class for both readers. It stores the scan's settings, the pattern list, and the counters
 * and status text that the form polls. Main calls SettingsInit and then Read. Read records the
 * remaining parameters, loads patterns, creates MainForm and runs its message loop, which returns
 * only when the form closes. The form runs the subclass's Start on a worker thread, and that
 * thread updates counters, status text and the Shutdown flag through the members here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Impinj.OctaneSdk;
using System.IO;

namespace RFID
{
    abstract class Reader
    {
        protected const int LOOPS_MS_TIME = 1000;
        /// <summary>
        /// Port value that marks the wand reader.
        /// </summary>
        protected const String mWandPort = "5";
        protected string mIP;
        protected string mPort;
        protected string mOutFile;
        protected int mContinue;
        protected int mLoops;
        protected int mTxPwr;
        protected int mRxPwr;
        /// <summary>
        /// True once a single pattern or a pattern file has been loaded. It turns on matching, the
        /// found count and the Found labels.
        /// </summary>
        protected bool mPattRead;
        protected string mStatusMessage = "Please wait.....";
        protected int mTagCount;
        protected int mPattTagCount;
        protected int mSearchCounter;
        protected MainForm mMainForm;
        protected List<String> mPattList = new List<string>();

        public abstract void Start();

        public string IP { get { return mIP; } }
        public string Port { get { return mPort; } }
        public string OutFile { get { return mOutFile; } }
        public int Continue { get { return mContinue; } }
        public int Loops { get { return mLoops; } }
        public int TxPwr { get { return mTxPwr; } set { mTxPwr = value; } }
        public int RxPwr { get { return mRxPwr; } set { mRxPwr = value; } }
        public bool PattRead { get { return mPattRead; } }
        public string StatusMessage { get { return mStatusMessage; } set { mStatusMessage = value; } }
        public int TagCount { get { return mTagCount; } }
        public int PattTagCount { get { return mPattTagCount; } }
        public int SearchTagCounter { get { return mSearchCounter; } }
        public bool Shutdown { get; set; }
        public bool OutputSeparators { get; set; }
        public bool OutputPortNum { get; set; }
        public bool OutputTimestamp { get; set; }
        public bool OutputCount { get; set; }
        public bool OutputTagID { get; set; }

        public void Read(string ip, string port, string outFile, int cont, int loops, string singlePatt, string pattFile)
        {
            mIP = ip;
            mPort = port;
            mOutFile = outFile;
            mContinue = cont;
            mLoops = loops;

            // A single pattern takes precedence over a pattern file. Its dashes are removed, so
            // 3000-1234 becomes 30001234.
            if (singlePatt != null)
            {
                if (singlePatt.Contains('-'))
                {
                    singlePatt= singlePatt.Replace("-", "");
                }
                mPattRead = true;
                mPattList.Add(singlePatt);
            }
            else if (pattFile != null)
            {
                try
                {
                    // A failed load is logged and rethrown, so the form is never shown.
                    LoadPattFile(pattFile);
                }
                catch
                {
                    Console.WriteLine("it throws");
                    throw;
                }
            }
            if ((GetType().Equals(typeof(WandReader))) && (Port == mWandPort))
            {
                ((WandReader)this).WandReaderLocal = true;
            }
            // Application.Run blocks here until the form closes.
            mMainForm = new MainForm(this);
            mMainForm.Show();
            mMainForm.BringToFront();
            mMainForm.Focus();
            Application.Run(mMainForm);
        }

        public void SettingsInit(int tx, int rx, bool separator, bool portnum, bool timestamp, bool count, bool tagid)
        {
            TxPwr = tx;
            RxPwr = rx;
            OutputSeparators = separator;
            OutputPortNum = portnum;
            OutputTimestamp = timestamp;
            OutputCount = count;
            OutputTagID = tagid;
        }

        protected void PlaySound()
        {
            Console.Beep(3000, 65);
        }

        void LoadPattFile(string pattFile)
        {
            string line = "";
            try
            {
                System.IO.StreamReader pattreader = new System.IO.StreamReader(pattFile);
                while ((line = pattreader.ReadLine()) != null)
                {
                    // Dashes are stripped only when the fifth character is a dash, so 3000-1234
                    // becomes 30001234 but 30001-234 stays as it is. Every line, even an empty
                    // one, becomes a pattern.
                    if (line.Length > 4 && line.Substring(4, 1).Equals("-"))
                    {
                        line= line.Replace("-", "");
                    }
                    mPattList.Add(line);
                }
                pattreader.Close();
            }
            catch
            {
                throw;
            }
            // Set only after the whole file has been read, so a failed load leaves pattern mode
            // off.
            mPattRead = true;
        }
    }
}
