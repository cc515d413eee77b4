/*
 * Acts as the COM-creatable RFID component. The constructor loads settings.conf, falling back to a
 * default for each missing or invalid value, and hooks assembly resolution so that libraries
 * embedded as resources can load. Each read method resets the static OutputComplete to 0 and runs
 * Init on a new thread. It then polls once a second until a reader sets the value to 1 or -1, and
 * returns it. Init validates the IP and port, chooses WandReader for port "5" and FixedReader
 * otherwise, passes the current settings, and starts the read.
 */
using System;
using System.Net;
using System.Resources;
using System.IO;
using System.Threading;
using System.Reflection;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.InteropServices;


namespace RFID
{
	[ComVisible(true)]
	[Guid("644F7FDD-690B-44ad-9AFD-C5AFE3168D07")]
	[ClassInterface(ClassInterfaceType.None)]
	[ProgId("LorbeVo.RFIDLib")]
	public partial class rfid : IRFID
	{

		/// <summary>
		/// Ports are parsed as a byte and accepted from 1 to 5.
		/// </summary>
		private const byte MIN_PORT = 1;
		private const byte MAX_PORT = 5;
		
		/// <summary>
		/// This range is checked only when the settings file is read; the TxPwr setter accepts any
		/// value.
		/// </summary>
		private const int MIN_TX_PWR = 15;
		private const int MAX_TX_PWR = 30;
		
		/// <summary>
		/// Values from -70 to -30 are accepted, and 0 is accepted as well.
		/// </summary>
		private const int MIN_RX_PWR = -70;
		private const int MAX_RX_PWR = -30;
		
		// These must match the property names in the UI
		private const string TX_PWR_KEY = "transmission_power";
		private const string RX_PWR_KEY = "receiver_power_sensitivity";
		private const string OUTPUT_SEPARATORS_KEY = "separators_in_output";
		private const string OUTPUT_PORT_NUMBER_KEY = "port_no_in_output";
		private const string OUTPUT_TIMESTAMP_KEY = "timestamp_in_output";
		private const string OUTPUT_COUNT_KEY = "count_in_output";
		/// <summary>
		/// This key sets the private OutputTagID, which IRFID does not expose, so only the settings
		/// file can change it.
		/// </summary>
		private const string OUTPUT_TAG_ID_KEY = "tid_in_output";

		// Default values
		private const int DEFAULT_TX_PWR = 30;
		private const int DEFAULT_RX_PWR = -70;
		private const bool DEFAULT_OUTPUT_SEPARATORS = false;
		private const bool DEFAULT_OUTPUT_PORT_NUMBER = false;
		private const bool DEFAULT_OUTPUT_TIMESTAMP = false;
		private const bool DEFAULT_OUTPUT_COUNT = false;
		private const bool DEFAULT_OUTPUT_TAG_ID = false;
		
		/// <summary>
		/// A relative path, so it is resolved against the process's current directory.
		/// </summary>
		private const string SETTINGS_FILE_NAME = "settings.conf";
		
		
		/// <summary>
		/// Replaced by a new reader on every Init call.
		/// </summary>
		private Reader r; // object for reading the tags

		private System.Threading.Thread startReadProccess;

		/// <summary>
		/// Static, so WandReader can set it as rfid.OutputComplete. The value is shared by every
		/// instance and every read.
		/// </summary>
		public static int OutputComplete; // 0 on start; 1 if reader ok; -1 if no connection


	
	// ------------------------------------------
		public rfid()
		{
			// Settings are loaded before a client can set any property. Init reads the properties
			// when a read starts, so client changes made before then win.
			LoadSettings();
			// Every new instance adds one more handler to the current AppDomain.
			AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
	    }
		// ------------------------------------------

		public int TxPwr { get; set; }
		
		public int RxPwr { get; set; }
		
		public bool OutputSeparators { get; set; }
		
		public bool OutputPortNumber { get; set; }
		
		public bool OutputTimestamp { get; set; }
		
		public bool OutputCount { get; set; }
		
		public bool ReadActive { get; set; }
		
		public bool IsAlive { get; set; }
		
		private bool OutputTagID { get; set; }
		
		/// <summary>
		/// Becomes true once at least one line of settings.conf has been read.
		/// </summary>
		public bool SettingsFile { get; set; }

		public int Read_rfid(string ip, string port, string outFilePath, int cont, int loops)
		{
			try {
				OutputComplete = 0;
				startReadProccess = new Thread(() => Init(ip, port, outFilePath, cont, loops, null, null));
				startReadProccess.Start();
				// Spins until the worker thread is alive or a result is already set, then sleeps
				// in one-second steps.
				do {} while (!startReadProccess.IsAlive && OutputComplete == 0);

				while (OutputComplete == 0) {
					Console.WriteLine("Back to sleep");
					Thread.Sleep(1000);
				}
				return OutputComplete;
			}
			catch {
				return -1;
			}
		}

		public int Read_rfid_check_pattern(string ip, string port, string outFilePath, string singlePatt, int cont, int loops)
		{
			try {
				OutputComplete = 0;
				startReadProccess = new Thread(() => Init(ip, port, outFilePath, cont, loops, singlePatt, null));
				startReadProccess.Start();
				do {} while (!startReadProccess.IsAlive && OutputComplete == 0);
				
				while (OutputComplete == 0) {
					Console.WriteLine("Back to sleep");
					Thread.Sleep(1000);
				}
				return OutputComplete;
			}
			catch {
				throw;
			}
		}

		public int Read_rfid_pattern(string ip, string port, string outFilePath, string pattFile, int cont, int loops)
		{
			try {
				OutputComplete = 0;
				startReadProccess = new Thread(() => Init(ip, port, outFilePath, cont, loops, null, pattFile));			
				startReadProccess.Start();
				do {} while (!startReadProccess.IsAlive && OutputComplete == 0);

				while (OutputComplete == 0) {
					Console.WriteLine("Back to sleep");
					Thread.Sleep(1000);
				}
				return OutputComplete;
			}
			catch {
				throw;
			}

		}
		
		private void Init(string ip, string port, string outFile, int cont, int loops, string singlePatt, string pattFile)
		{
			// A failed check sets -1 before any reader is created, which releases the waiting
			// caller.
			if (!ValidateIP(ip)) {
				OutputComplete = -1;
				return;
			}
			
			try {
				ValidatePort(port);
			}
			catch {
				OutputComplete = -1;
				return;
			}

			IsAlive = true;
			
			try {
				// Only the exact text "5" selects the wand reader. "05" passes ValidatePort but
				// gets a FixedReader.
				if (port == "5") {
					r = new WandReader();
				}
				else {
					r = new FixedReader();
				}
				
				// Current property values are passed in at the start of each read.
				r.SettingsInit(TxPwr, RxPwr, OutputSeparators, OutputPortNumber, OutputTimestamp, OutputCount, OutputTagID);
				r.Read(ip, port, outFile, cont, loops, singlePatt, pattFile);
			}
			catch (Exception) {
				throw;
			}
		}
		
		private bool ValidateIP(string ip)
		{
			IPAddress address;
			return IPAddress.TryParse(ip, out address);
		}
		
		private void ValidatePort(string port)
		{
			try {
				// Non-numeric text or values above 255 throw from Byte.Parse, and out-of-range
				// values throw FormatException. Init maps both to -1.
				byte p = Byte.Parse(port);
				if (p < MIN_PORT || p > MAX_PORT) {
					throw new FormatException("Port number out of range");
				}
			}
			catch {
				throw;
			}
		}
		
		private int ValidateTxPwr(string pwr)
		{
			try {
				int p = Int32.Parse(pwr);
				if (p < MIN_TX_PWR || p > MAX_TX_PWR) {
					throw new FormatException("Power out of range");
				}
				return p;
			}
			catch {
				throw;
			}
		}
		
		private int ValidateRxPwr(string pwr)
		{
			try {
				int p = Int32.Parse(pwr);
				// For example, -80 and -20 are rejected, while -50 and 0 pass.
				if ((p < MIN_RX_PWR || p > MAX_RX_PWR) && p != 0) {
					throw new FormatException("Power out of range");
				}
				return p;
			}
			catch {
				throw;
			}
		}
		
		private bool ValidateBool(string value)
		{
			try {
				return bool.Parse(value);
			}
			catch {
				throw;
			}
		}

		private string ValidatePattern(string pattern)
		{
			// Lengths up to 24, or exactly 28 or 32, pass. Each remaining character must be a
			// decimal digit, X, x or '*'. The method returns null when the pattern is valid and an
			// error message otherwise.
			if (pattern.Length > 24 && pattern.Length != 28 && pattern.Length != 32) {
				return("Pattern too long.\nSize: " + pattern.Length + " Required: 24");
			}
			// Now we'll make sure the value is a valid tag pattern
			try  {
				char[] chars = pattern.ToCharArray();
				
				for (int i=0; i<chars.Length; i++) {
					// If it's not an X wildcard, make sure it's an int
					if (chars[i] != 'X' && chars[i] != 'x' && chars[i] != '*') {
						System.Convert.ToInt32(chars[i].ToString());
					}
				}
				return null;
			}
			catch(FormatException a) {
				a.ToString();
				return("Not valid tag. Problem with formating");
			}
			catch(OverflowException b) {
				b.ToString();
				return("Not valid tag. Problem with flow");
			}
		}
		
		private void LoadSettings()
		{
			Dictionary<string, string> rawSettings = new Dictionary<string, string>();
			try {
				// Each line is split at '='. A line without '=' or a repeated key throws and stops
				// reading, but the lines read before it are kept. A missing file leaves the
				// dictionary empty.
				foreach (string line in File.ReadAllLines(SETTINGS_FILE_NAME)) {
					SettingsFile = true;
					string[] keyval = line.Split('=');
					rawSettings.Add(keyval[0], keyval[1]);
				}
			}
			catch {}
			
			string temp;

			// Read the settings file or go with defaults
			try {
				// A missing key leaves temp null, which makes the parse throw, so the default is
				// used.
				rawSettings.TryGetValue(TX_PWR_KEY, out temp);
				TxPwr = ValidateTxPwr(temp);
			}
			catch {
				TxPwr = DEFAULT_TX_PWR;
			}
			try {
				rawSettings.TryGetValue(RX_PWR_KEY, out temp);
				RxPwr = ValidateRxPwr(temp);
			}
			catch {
				RxPwr = DEFAULT_RX_PWR;
			}
			try {
				rawSettings.TryGetValue(OUTPUT_SEPARATORS_KEY, out temp);
				OutputSeparators = ValidateBool(temp);
			}
			catch {
				OutputSeparators = DEFAULT_OUTPUT_SEPARATORS;
			}
			try {
				rawSettings.TryGetValue(OUTPUT_PORT_NUMBER_KEY, out temp);
				OutputPortNumber = ValidateBool(temp);
			}
			catch {
				OutputPortNumber = DEFAULT_OUTPUT_PORT_NUMBER;
			}
			try {
				rawSettings.TryGetValue(OUTPUT_TIMESTAMP_KEY, out temp);
				OutputTimestamp = ValidateBool(temp);
			}
			catch {
				OutputTimestamp = DEFAULT_OUTPUT_TIMESTAMP;
			}
			try {
				rawSettings.TryGetValue(OUTPUT_COUNT_KEY, out temp);
				OutputCount = ValidateBool(temp);
			}
			catch {
				OutputCount = DEFAULT_OUTPUT_COUNT;
			}
			try {
				rawSettings.TryGetValue(OUTPUT_TAG_ID_KEY, out temp);
				OutputTagID = ValidateBool(temp);
			}
			catch {
				OutputTagID = DEFAULT_OUTPUT_TAG_ID;
			}
		}

		private System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			// Reduces a name such as "LLRP.Impinj, Version=…" to "LLRP_Impinj" to match the
			// resource names. Satellite "_resources" requests and names with no matching resource
			// return null.
			string assemblyName = args.Name.Contains(',') ? args.Name.Substring(0, args.Name.IndexOf(',')) : args.Name.Replace(".dll", "");
			assemblyName = assemblyName.Replace(".", "_");
			if (assemblyName.EndsWith("_resources")) return null;
			ResourceManager resources = new ResourceManager(GetType().Namespace + ".Properties.Resources", Assembly.GetExecutingAssembly());
			byte[] bytes = (byte[])resources.GetObject(assemblyName);
			return bytes == null ? null : Assembly.Load(bytes);
		}




	} // RFID
} // namespace
