/*
 * Drives one read session against the wand reader software over TCP. Start connects first,
 * retrying only when the reader is local. It then runs Handshake to send the read mode and any
 * search patterns. GetTags gathers comma-separated tag strings into mResultList, either until
 * Shutdown or for a set number of loops. Start then sends STOP, writes the filtered rows to the
 * output file and sets rfid.OutputComplete, which releases the caller blocked in rfid.
 * StartWandReader only waits for the local software to come up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;


namespace RFID
{
	internal class WandReader : Reader {
		/// <summary>
		/// StartWandReader sleeps one second per count, so it waits about 15 seconds in total.
		/// </summary>
		private const int INIT_WAND_READER_WAIT_TIME = 15; // seconds

		// communication with wand reader software
		private const string REGULAR_READ = "REGU";
		/// <summary>
		/// Handshake sends SEAR instead of REGU when a pattern read is set up. OK and OFF are the
		/// replies it compares after trimming NUL padding.
		/// </summary>
		private const string SEARCH_READ = "SEAR";
		private const string RESPONSE_OK = "OK";
		private const string RESPONSE_OFF = "OFF";
		private const string STOP_COMMAND = "STOP";
		private const string REFRESH_COMMAND = "REFRESH";
		
		/// <summary>
		/// Commands and replies move in 4-byte blocks; STOP fills one block exactly.
		/// </summary>
		private const int SOCKET_COMMAND_LEN = 4;
		private const int SLEEP_TIME_FOR_LOOPS = 10; // millisec
		private const int MS_PER_SECOND = 1000;

		/// <summary>
		/// Local and remote connections both use this port; only the host differs.
		/// </summary>
		private const int PORT_LOC = 10000; // local port for wand reader


		// fields
		private bool mWandReaderLocal;
		
		// properties
		public bool WandReaderLocal {
			get { return mWandReaderLocal; }
			set { mWandReaderLocal = value; }
		}

		private bool mInitWandReader;
		public bool InitWandReader {
			get { return mInitWandReader; }
			set { mInitWandReader = value; }
		}
		
		// results
		private List<string> mResultList = new List<string>();
		private List<string> mPattFoundList = new List<string>();
		
		// private fields
		private bool mWandReaderConnected;
		
		public override void Start ()
		{
			if (mIP == "0.0.0.0" || Port == "5") {
				if (mInitWandReader) {
					mWandReaderLocal = true;
					StartWandReader();
				}
			}

			TcpClient tcpclnt = new TcpClient();
			while (!mWandReaderConnected) {
				mStatusMessage = "Connecting to Reader.....";

				try {
					// Connect to the wand reader software running locally
					if (mWandReaderLocal) {
						if (IP == "0.0.0.0") {
							tcpclnt.Connect("localhost", PORT_LOC);
						}
						else {
							tcpclnt.Connect(mIP, PORT_LOC);
						}
					}
					else {
						// Connect to a remote application
						tcpclnt.Connect(mIP, PORT_LOC);			
					}
					mWandReaderConnected = true;
				}
				catch {
					// A remote connect failure ends the read with -1 at once. A local one counts
					// down 5 seconds in the status message and tries again, unless Shutdown is
					// raised meanwhile.
					if (!mWandReaderLocal) {
						mStatusMessage = "Connection Error";
						rfid.OutputComplete = -1;
						return;
					}
					
					for(int i=5; i>0; i--) {
						if (Shutdown) {
							rfid.OutputComplete = -1;
							return;
						}
						mStatusMessage = "Connection Error: Retry in " + i;
						Thread.Sleep(MS_PER_SECOND);
					}
				}
			}

			// If Handshake gives up because of Shutdown, Start returns without sending STOP or
			// writing the output file.
			if (!Handshake(tcpclnt.GetStream())) {
				tcpclnt.Close();
				return;
			}
			mStatusMessage = "Starting Reader.....";

			mStatusMessage = "Reading.....";
			// loop for continuos; otherwise, loop for loops
			if (mContinue == 1)
			{
				// Continuous mode polls with no sleep, reading whenever data is waiting, until
				// Shutdown.
				while(!Shutdown) {

					if (tcpclnt.GetStream().DataAvailable) {
						GetTags(tcpclnt.GetStream());
					}
				}
			}
			else
			{
				// Each loop is 100 polls 10 ms apart, so NLoops = 3 reads for about 3 seconds plus
				// GetTags time. After that the form is told to shut down.
				for(int j=0; j < mLoops; j++) {
					for(int k=0; k<100; k++) {
						if (tcpclnt.GetStream().DataAvailable) {
							GetTags(tcpclnt.GetStream());
						}
						Thread.Sleep(SLEEP_TIME_FOR_LOOPS);
					}
				}
				mMainForm.Shutdown();
			}

			
			Byte[] shutdownReader = System.Text.Encoding.ASCII.GetBytes(STOP_COMMAND);
			bool failed = false;
			// A failed STOP write marks the result -1, but the output file is still written.
			try {
				tcpclnt.GetStream().Write(shutdownReader, 0, SOCKET_COMMAND_LEN);
				tcpclnt.GetStream().Flush();
			}
			catch(Exception e){
				rfid.OutputComplete = -1;
				failed = true;
				e.ToString();
			}
			
			mStatusMessage = "Stopping Reader.....";

			tcpclnt.Close();
			
			// The output file is replaced on each run, not appended to.
			if (File.Exists(mOutFile)) {
				File.Delete(mOutFile);
			}
			mStatusMessage = "Writing data to File.....";
			StreamWriter sw = new StreamWriter(mOutFile);
			if (mResultList != null) {
				foreach (string row in mResultList) {
					string temp = "";
					// Rows of 24, 28 or 32 characters are split into 4-character groups joined by
					// '-', so 24 characters become six groups. Rows shorter than 24 are kept
					// whole. Other lengths keep only their first four characters.
					if (OutputSeparators) {
						temp = row.Length < 4 ? row : row.Substring(0, 4);
						if (row.Length == 24 || row.Length == 28 || row.Length == 32) {
							for (int i = 4; i < row.Length; i = i + 4) {
								temp = temp + "-" + row.Substring(i, 4);
							}
						}
						else if (row.Length < 24) {
							temp = row;
						}
					}
					else {
						temp = row;
					}
					try {
						// Only rows longer than 20 characters after formatting, or rows containing
						// "LT", are written, with "LT" removed. A row cut down to 4 characters is
						// therefore dropped unless it holds "LT".
						if ((temp.Length > 20) || (temp.Contains("LT"))) {
							sw.WriteLine(temp.Replace("LT",""));
						}
					}
					catch (Exception e) {
						Console.WriteLine("Error: Cannot write output to file", e);
						mStatusMessage = "Error: Cannot write output to file";
						rfid.OutputComplete = -1;
						failed = true;
					}
				}
				sw.Close();
				// Ends in 1 only when neither the STOP write nor any row write failed.
				rfid.OutputComplete = failed ? -1 : 1;
			}	
		}
		
		/// <summary>
		/// Joins the patterns with commas and turns the trailing comma into a NUL. Every X or x
		/// becomes '*'; for example ["12X","34"] becomes "12*,34\0".
		/// </summary>
		private bool Handshake(NetworkStream stream) {
			// setup the search tags
			StringBuilder sb = new StringBuilder();
			if (mPattRead) {
				foreach (string patt in mPattList)
				{
					sb.Append(patt).Append(',');
				}
				sb.Replace(',', '\0', sb.Length - 1, 1);
				sb.Replace('X', '*').Replace('x', '*');  // wildcard for singulation patterns
			}
			
			// Do the initial handshake
			Byte[] sendBytes;
			if (mPattRead) {
				sendBytes = System.Text.Encoding.ASCII.GetBytes(SEARCH_READ);
			}
			else {
				sendBytes = System.Text.Encoding.ASCII.GetBytes(REGULAR_READ);
			}
			// Write errors here are swallowed; the reply wait that follows decides the outcome.
			try {
				stream.Write(sendBytes, 0, sendBytes.Length);
				stream.Flush();
			}
			catch {}

			try {
				//---read back the text---
				Byte[] bytes = new Byte[SOCKET_COMMAND_LEN];

				while (!stream.DataAvailable) if (Shutdown) return false;

				// Up to 4 bytes are read once data appears. This method returns false only if
				// Shutdown is raised during a wait.
				stream.Read(bytes, 0, SOCKET_COMMAND_LEN);
				if (System.Text.Encoding.ASCII.GetString(bytes).Trim('\0') == RESPONSE_OK) {
					// In pattern mode an OK is followed by sending the pattern string and waiting
					// for a second 4-byte reply. The content of that reply is not acted on.
					if (mPattRead) {
						try {
							// Send the search tags
							sendBytes = System.Text.Encoding.ASCII.GetBytes(sb.ToString());
							stream.Write(sendBytes, 0, sendBytes.Length);
							stream.Flush();
						}
						catch {}
						// Wait for acknowledgement
						bytes = new Byte[SOCKET_COMMAND_LEN];
						while (!stream.DataAvailable) if (Shutdown) return false;
						stream.Read(bytes, 0, SOCKET_COMMAND_LEN);
						if (System.Text.Encoding.ASCII.GetString(bytes).Trim('\0') == RESPONSE_OK) {
							// Looks like we're good to go
						}
					}
				}
				else if (System.Text.Encoding.ASCII.GetString(bytes).Trim('\0') == RESPONSE_OFF) {
					// OFF means the software isn't ready yet: wait 3 seconds and repeat the whole
					// handshake.
					System.Threading.Thread.Sleep(3000);
					mStatusMessage = "Waiting for Wave Connector Software.....";
					Handshake(stream);
				}
			}
			catch {}
			// Any other reply, or an exception while reading, still leads here and returns true.
			return true;
		}

		private void StartWandReader() {
			// Wait for the wand reader software to start
			mStatusMessage = "Initializing Wave Reader.";
			// Each step sleeps one second and appends a dot to the status message. Shutdown ends
			// the wait early with -1.
			for(int i=0; i<INIT_WAND_READER_WAIT_TIME; i++) {
				if (Shutdown) {
					rfid.OutputComplete = -1;
					return;
				}
				Thread.Sleep(1000);
				mStatusMessage += ".";
			}
		}
		// Get the tags
		private void GetTags(NetworkStream stream)
		{

			
			int bytesRead;
			byte[] bytes = new Byte[256];
			StringBuilder output = new StringBuilder();

			// Drains everything currently available in 256-byte ASCII chunks. It then drops one
			// trailing comma, trims, and splits on commas.
			while (stream.DataAvailable) {
				bytesRead = stream.Read(bytes, 0, bytes.Length);
				output.Append(System.Text.Encoding.ASCII.GetString(bytes, 0, bytesRead));
			}
			if (output.ToString().EndsWith(",")) {
				output.Remove(output.Length-1, 1);
			}
			foreach (string tag in output.ToString().Trim().Split(",".ToCharArray())) {
				// Gather the SRFID search counter information
				if (tag.Contains("SC") && tag.Count<char>() < 7) {
					int tagVal = Int32.Parse(tag.Replace("SC", "").ToString());
					mSearchCounter =  tagVal;
				}

				// Tags longer than 20 characters are stored once each. Entries containing "LT" are
				// stored on every arrival, even repeats.
				if (!mResultList.Contains(tag) && tag.Length > 20 ) {
					mResultList.Add(tag);
				}
				else if (tag.Contains("LT")) {
					mResultList.Add(tag);
				}
				Console.WriteLine("tag = "+tag);
				if (mPattRead) {
					mPattTagCount = mResultList.Count;
				}
			}
			// The count includes every stored row, "LT" entries among them.
			mTagCount = mResultList.Count;
		}
	}
} // end WandReader
