/*
 * Runs one scan on a fixed reader through the Impinj Octane SDK and writes the tags it saw to the
 * output file. Start builds the nested reader and runs StartReader on the calling thread.
 * StartReader launches ProcessData on a second thread, connects, applies report and antenna
 * settings, and waits for either the Shutdown flag or the end of a timed run. OnTagsReported
 * appends each reported tag to mResultList, and ProcessData drains that list into a report of
 * distinct EPCs and, in pattern mode, a report of matching tags. StartReader joins ProcessData
 * after Stop, so neither report changes while the file is written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using Impinj.OctaneSdk;

namespace RFID
{
    /// <summary>
    /// Used for every port value except the wand port, as chosen in Main. It only forwards to the
    /// nested SDK subclass, which reads this object's settings, status and counter fields through
    /// mFixedReader.
    /// </summary>
    class FixedReader : Reader
    {
        public override void Start()
        {
            // Blocks until scanning, file output and disconnect have finished. MainForm_Load calls
            // Start on a worker thread, so the form keeps running meanwhile.
            ImpinjReader mImpinjReader = new ImpinjReader(this);
            mImpinjReader.StartReader();
        }

        //required Impinj reader class
        class ImpinjReader : SpeedwayReader
        {
            FixedReader mFixedReader;
            /// <summary>
            /// Distinct tags in first-seen order. A repeated EPC raises the SeenCount of the stored
            /// entry instead of adding a row. Only ProcessData writes to it.
            /// </summary>
            TagReport mTagReport = new TagReport();
            /// <summary>
            /// Subset of mTagReport whose EPC matched a pattern. This is the report written to the
            /// file in pattern mode.
            /// </summary>
            TagReport mPattTagReport = new TagReport();
            /// <summary>
            /// Index of the next mResultList entry that ProcessData has not handled. Only the
            /// processing thread reads or changes it.
            /// </summary>
            int mIter = 0;
            /// <summary>
            /// Holds every tag from every SDK report in arrival order and is never trimmed. The SDK
            /// callback and ProcessData share it, and both lock the list itself.
            /// </summary>
            List<Tag> mResultList = new List<Tag>();
            /// <summary>
            /// Upper bound on retries when reading an entry back from mResultList gives null.
            /// </summary>
            const int MAX_WHILE_LOOP_ITER = 100;
            const string OUTPUT_FIELD_SEPARATOR = ",";
    
            public Impinj.OctaneSdk.SearchMode SearchMode { get; set; }

            public ImpinjReader(FixedReader fixedReader) { mFixedReader = fixedReader; }

            public override void OnTagsReported(TagsReportedEventArgs args)
            {
                // The SDK calls this as reports arrive. Each append is locked because ProcessData
                // reads Count and entries at the same time.
                foreach (Tag mCurrentTagFromList in args.TagReport.Tags)
                {
                    lock (mResultList) { mResultList.Add(mCurrentTagFromList); }
                }
                base.OnTagsReported(args);
            }

            //
            // Implementation of the OnLogging method.
            //
            public override void OnLogging(LoggingEventArgs args)
            {
                LogEntry entry = args.Entry;
                // Echoes each SDK log entry and its level to the console.
                System.Console.WriteLine("Log level={0} {1}",
                    entry.Level, entry.Message);
                base.OnLogging(args);
            }
            public void StartReader()
            {
                // The processing thread starts before Connect, so it is already polling when the
                // first report arrives. It runs until Shutdown becomes true.
                ThreadStart mThreadDelegate = new ThreadStart(ProcessData);
                Thread mProcessingThread = new Thread(mThreadDelegate);
                mProcessingThread.Start();
                
                try
                {
                    try
                    {
                        // If Connect throws, notConnected stays true, and MainForm.Shutdown then
                        // sets OutputComplete to -1.
                        MainForm.notConnected = true;
                        mFixedReader.mStatusMessage = "Connecting to reader.....";
                        Connect(mFixedReader.mIP);
                        MainForm.notConnected = false;
                    }
                    catch (Exception e)
                    {
                        // A failed connect is shown, written to error.txt in the working directory
                        // and flagged. Execution still goes on to the settings steps, and any
                        // exception they raise lands in the outer catch.
                        Console.WriteLine("Error: Cannot connect to LorbeVo RFID", e);
                        MessageBox.Show("Tried to connect using ip: " + mFixedReader.mIP + "\nError: " + e.Message);
                        File.WriteAllText("error.txt", e.Message + "\n" + e.StackTrace);
                        mFixedReader.mStatusMessage = "Error: Cannot connect to LorbeVo RFID";
                        MainForm.readFailed = true;
                    }
                    ClearSettings();
                    // Starts from factory settings with individual reports. Each Include flag
                    // follows the matching output option, so the tag fields appended to output
                    // lines are filled in.
                    Settings mSettings = QueryFactorySettings();
                    mSettings.Report.Mode = ReportMode.Individual;
                    mSettings.Report.IncludeAntennaPortNumber = mFixedReader.OutputPortNum;
                    mSettings.Report.IncludeFirstSeenTime = mFixedReader.OutputTimestamp;
                    mSettings.Report.IncludeSeenCount = mFixedReader.OutputCount;
                    mSettings.Report.IncludeSerializedTid = mFixedReader.OutputTagID;

                    // Ports 1 to 4 are disabled, then only the port named by mPort is enabled with
                    // the configured transmit power and receive sensitivity. mPort must parse as
                    // an integer; for example, "2" enables port 2.
                    mSettings.Antennas[1].IsEnabled = false;
                    mSettings.Antennas[2].IsEnabled = false;
                    mSettings.Antennas[3].IsEnabled = false;
                    mSettings.Antennas[4].IsEnabled = false;
                    mFixedReader.mStatusMessage = "Loading Antenna settings.....";
                    Int32 mechanismportindex = Convert.ToInt32(mFixedReader.mPort);
                    mSettings.Antennas[mechanismportindex].IsEnabled = true;
                    mSettings.Antennas[mechanismportindex].TxPowerInDbm = mFixedReader.TxPwr;
                    mSettings.Antennas[mechanismportindex].RxSensitivityInDbm = mFixedReader.RxPwr;
                    SearchMode = SearchMode.DualTarget;
                    mSettings.SearchMode = SearchMode;
                    ApplySettings(mSettings);

                    try
                    {
                        // General-purpose outputs 2 and 4 are on for the scan and are switched off
                        // again after it. Errors setting them are ignored and the run goes on.
                        SetGpo(2, true);
                        SetGpo(4, true);
                    }
                    catch
                    {
                    }

                    mFixedReader.mStatusMessage = "Starting Reader.....";
                    Start();
                    mFixedReader.mStatusMessage = "Reading...";

                    //wait to stop
                    if (mFixedReader.mContinue == 1)
                    {
                        // Continuous mode (mContinue 1) polls every millisecond until
                        // MainForm.Shutdown sets the flag from the button or from the form
                        // closing.
                        while (!mFixedReader.Shutdown)
                        {
                            Thread.Sleep(1);

                        }
                    }
                    else
                    {
                        // Timed mode: mLoops counts seconds, so a loops value of 5 sleeps 5000 ms.
                        // The form's Shutdown then raises the flag, which also ends ProcessData,
                        // and closes the form through Invoke.
                        System.Threading.Thread.Sleep(mFixedReader.mLoops * 1000);
                        mFixedReader.mMainForm.Shutdown();
                    }

                    mFixedReader.mStatusMessage = "Stopping Reader.....";
                    // Join must come after Stop and before output. ProcessData finishes its
                    // current batch after it sees Shutdown, and only then are the reports stable
                    // to enumerate.
                    Stop();
                    mProcessingThread.Join();
                    mFixedReader.mStatusMessage = "Writing data to File...";

                    //write data to file
                    System.IO.StreamWriter mOutputFile = new System.IO.StreamWriter(mFixedReader.mOutFile);
                    TagReport mOutputReport;
                    // Pattern mode writes only matching tags; otherwise every distinct tag is
                    // written.
                    if (mFixedReader.mPattRead)
                    { mOutputReport = mPattTagReport; }
                    else
                    { mOutputReport = mTagReport; }
                    foreach (Impinj.OctaneSdk.Tag mOutputTag in mOutputReport.Tags)
                    {
                        String mOutputString = "";
                        // The EPC is copied in groups of four characters. With separators on and
                        // an EPC of at least 24 characters, a dash goes between groups, so a
                        // 24-character EPC becomes six groups joined by five dashes. Shorter EPCs
                        // are written without dashes.
                        for (int i = 0; i < mOutputTag.Epc.Length; i = i + 4)
                        {
                            mOutputString += mOutputTag.Epc.Substring(i, 4);
                            if ((i < mOutputTag.Epc.Length - 4) && (mFixedReader.OutputSeparators) && (mOutputTag.Epc.Length >= 24))
                            {
                                mOutputString += "-";
                            }
                        }

                        // Optional fields follow in a fixed order (port, first-seen time, seen
                        // count, TID), each preceded by a comma, and only if both the output
                        // option and the matching report setting are on.
                        if (mFixedReader.OutputPortNum)
                            mOutputString += OUTPUT_FIELD_SEPARATOR + mOutputTag.AntennaPortNumber;
                        if (mFixedReader.OutputTimestamp)
                            mOutputString += OUTPUT_FIELD_SEPARATOR + mOutputTag.FirstSeenTime;
                        if (mFixedReader.OutputCount)
                            mOutputString += OUTPUT_FIELD_SEPARATOR + mOutputTag.SeenCount;
                        if (mFixedReader.OutputTagID)
                            mOutputString += OUTPUT_FIELD_SEPARATOR + mOutputTag.SerializedTid;
                        // A failed write is logged and flagged, and the loop carries on with the
                        // next tag.
                        try
                        {
                            mOutputFile.WriteLine(mOutputString);
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine("Error: Cannot write output to file", e);
                            mFixedReader.mStatusMessage = "Error: Cannot write output to file";
                            MainForm.readFailed = true;
                        }
                    }
                    mOutputFile.Close();
                    // Set only after the file is closed; a failed line makes it -1.
                    rfid.OutputComplete = MainForm.readFailed ? -1 : 1;
                    ClearSettings();
                }
                catch (Exception e)
                {
                    MessageBox.Show("Error: " + e.Message);
                    MainForm.readFailed = true;
                    Console.WriteLine("Error: An error occured while performing this operation", e);
                    // A failed run closes the form as a finished timed scan does, so the run ends.
                    if (!mFixedReader.Shutdown)
                        mFixedReader.mMainForm.Shutdown();
                }

                //shut down reader and form
                try
                {
                    // This is reached after both success and the outer catch, so outputs are
                    // switched off and the reader disconnected in either case. Each step has its
                    // own guard, so one failure does not skip the next.
                    SetGpo(2, false);
                    SetGpo(4, false);
                }
                catch
                {
                }
                try
                {
                    Disconnect();
                }
                catch (Exception e)
                {
                    // A failed disconnect replaces an earlier success value with -1.
                    rfid.OutputComplete = -1;
                    Console.WriteLine("Error: Cannot disconnect from LorbeVo RFID", e);
                }
            }

            /// <summary>
            /// Handles mResultList entries from mIter onward until Shutdown is set, re-reading
            /// Count under the lock on each pass. The outer loop has no sleep between passes.
            /// </summary>
            private void ProcessData()
            {
                while (!mFixedReader.Shutdown)
                {
                    int mCount;
                    lock (mResultList) { mCount = mResultList.Count; }
                    while (mIter < mCount)
                    {
                        bool mTagFound = false;

                        // Each new entry is compared by EPC with every stored tag. A match raises
                        // that stored tag's SeenCount by one, so an EPC reported three times is
                        // kept once with its first SeenCount plus two.
                        foreach (Tag itemInTagReportOtherList in mTagReport.Tags)
                        {
                            try
                            {
                                int idInterationMaxCount = 0;
                                Tag CurrentTagFromList = null;
                                // Reads the entry at mIter under the lock, retrying up to
                                // MAX_WHILE_LOOP_ITER times while it comes back null. A null after
                                // all retries skips only this one comparison.
                                while (CurrentTagFromList == null && idInterationMaxCount < MAX_WHILE_LOOP_ITER)
                                {
                                    lock (mResultList) { CurrentTagFromList = mResultList.ElementAt(mIter); } idInterationMaxCount++;
                                }
                                if (CurrentTagFromList == null)
                                {
                                    Console.WriteLine("MAX_WHILE_LOOP_ITER reached");
                                    continue;
                                }
                                string CurrentTagFromListEpc = CurrentTagFromList.Epc;
                                if (itemInTagReportOtherList.Epc.Equals(CurrentTagFromListEpc))
                                {
                                    mTagFound = true; itemInTagReportOtherList.SeenCount++; break;
                                }

                            }
                            catch (Exception e)
                            {
                                Console.WriteLine(e.Data.ToString());
                            }
                        }

                        // First sighting of this EPC. The entry is read again with the same
                        // retries, and a null result advances mIter here because continue bypasses
                        // the increment at the bottom.
                        if (!mTagFound)
                        {
                            int idInterationMaxCount = 0;
                            Tag CurrentTagFromList = null; while (CurrentTagFromList == null
                                   && idInterationMaxCount < MAX_WHILE_LOOP_ITER)
                            { lock (mResultList) { CurrentTagFromList = mResultList.ElementAt(mIter); } idInterationMaxCount++; }
                            if (CurrentTagFromList == null)

                            {
                                Console.WriteLine("MAX_WHILE_LOOP_ITER reached");
                                mIter++;
                                continue;
                            }

                            mTagReport.Tags.Add(CurrentTagFromList);
                            // This count is shown by the form as items read. It rises once per
                            // distinct EPC.
                            mFixedReader.mTagCount++;

                            // Patterns are tested only on first sighting, so each EPC is counted
                            // as found at most once.
                            if (mFixedReader.mPattRead)
                            {
                                // mMatch starts true, so an empty pattern list makes every new tag
                                // count as found.
                                bool mMatch = true;
                                char[] mCharChk;
                                char[] mEPCChar = CurrentTagFromList.Epc.ToCharArray();

                                for (int i = 0; i < mFixedReader.mPattList.Count; i++)
                                {

                                    int mSeparators = 0;

                                    mCharChk = mFixedReader.mPattList.ElementAt(i).ToCharArray();                                    
                                    // A pattern can match only an EPC of exactly its length. Each
                                    // character must equal the EPC's character or be one of the
                                    // wildcards '*', 'x' or 'X', and the comparison is
                                    // case-sensitive. For example, pattern 3000xxxx matches EPC
                                    // 30001234, while 3001xxxx fails at the fourth character.
                                    if (mCharChk.Length == mEPCChar.Length)
                                    {
                                        mMatch = true;
                                        for (int j = 0; j < CurrentTagFromList.Epc.Length; j++)
                                        {
                                            if ((mCharChk[j + mSeparators] != '*') && (mCharChk[j + mSeparators] != 'x') && (mCharChk[j + mSeparators] != 'X') && (mCharChk[j + mSeparators] != mEPCChar[j]))
                                            {
                                                mMatch = false;
                                                break;
                                            }
                                        }
                                    }
                                    else { mMatch = false; }
                                    // The first matching pattern ends the search.
                                    if (mMatch)
                                    {
                                        break;
                                    }
                                }

                                if (mMatch)
                                {
                                    mPattTagReport.Tags.Add(CurrentTagFromList);
                                    // The beep runs on its own thread, so the tone does not hold
                                    // up processing.
                                    ThreadStart mdelegetemp = new ThreadStart(mFixedReader.PlaySound);
                                    Thread tempSound = new Thread(mdelegetemp);
                                    tempSound.Start();
                                    mFixedReader.mPattTagCount++;
                                }
                            }
                        }

                        // Moves past the entry whether it was new or a repeat.
                        mIter++;
                    }
                }
            }//end ProcessData



        }

    }
}
