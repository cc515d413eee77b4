/*
 * Declares the COM dispatch interface that clients late-bind to. Through it a client starts a
 * plain read, a single-pattern read or a pattern-file read, and sets reader power and output
 * options. Every member has a fixed DispId.
 */
using System;
using System.Runtime.InteropServices;


namespace RFID
{
	[ComVisible(true)]
	[Guid("DDA177C0-EA66-47e9-A810-6BB1A4BB092D")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IRFID
	{
		/// <summary>
		/// Each read method blocks until rfid.OutputComplete is set, then returns it: 1 on success,
		/// -1 on failure.
		/// </summary>
		[DispId(1)]
		int Read_rfid(string IPAddress, string Port, string OutputFilePath, int LContinue, int NLoops);

		[DispId(2)]
		int Read_rfid_check_pattern(string IPAddress, string Port, string OutputFilePath, string singlePatt, int LContinue, int NLoops);

		[DispId(3)]
		int Read_rfid_pattern(string IPAddress, string Port, string OutputFilePath, string pattFile, int LContinue, int NLoops);

		[DispId(4)]
		int TxPwr { get; set; }

		[DispId(5)]
		int RxPwr { get; set; }

		[DispId(6)]
		bool OutputSeparators { get; set; }

		[DispId(7)]
		bool OutputPortNumber { get; set; }

		[DispId(8)]
		bool OutputTimestamp { get; set; }

		[DispId(9)]
		bool OutputCount { get; set; }

		[DispId(11)]
		bool SettingsFile { get; set; }
	}
}
