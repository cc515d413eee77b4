/*
 * Entry point that turns command-line arguments, and optionally a settings file, into one scan.
 * Arguments are read left to right; flags that take a value consume the next argument, and a later
 * flag overwrites an earlier one. A settings file named by -settings is read afterwards, and each
 * key found there overwrites the argument value. Missing values then get defaults. Port 5 selects
 * the wand reader and any other port selects the fixed reader, and Read blocks in the form's
 * message loop until the scan ends. memarea turns a memory area chosen by the -mapping setting
 * into bit offsets.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Linq.Expressions;
using Impinj.OctaneSdk;
using System.IO;

namespace RFID
{
    partial class rfid
    {
        static void Main(string[] args)
        {
            // These locals start with the values used when neither the arguments nor the settings
            // file set them. mIP, mPort and mOutFile get their defaults only after parsing.
            string mIP = null;
            string mPort = null;
            string mOutFile = null;
            int mContinue = 0;
            int mLoops = 1;
            string mReadMode = null;
            string mSinglePatt = null;
            string mPattFile = null;
            bool mWandReaderLocal = false;
            int mTxPwr = 120;
            int mRxPwr = -80;
            bool mSettingsFile = false;
            string mSettingsPath = null;
            bool mOutputSeparators = true;
            bool mOutputPortNum = false;
            bool mOutputTimestamp = false;
            bool mOutputCount = false;
            bool mOutputTagID = false;
            bool mMapping = true;
            char mem = 'P';
            int startxw = 0;
            int starthx = 0;
            int xbit = 0;

            if (null != args && args.Length > 0)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    if (args[i] == "-ip")
                    {
                        // A flag given as the last argument has nothing to take and is ignored.
                        // Otherwise ++i skips the value it consumed.
                        if (i + 1 < args.Length)
                        {
                            mIP = args[i + 1];
                            Console.WriteLine("IP Address: " + mIP);
                            ++i;
                        }
                        continue;
                    } // if ip address

                    if (args[i] == "-port")
                    {
                        if (i + 1 < args.Length)
                        {
                            mPort = args[i + 1];
                            Console.WriteLine("Port Number: " + mPort);
                            ++i;
                        }
                        continue;
                    } // if port

                    if (args[i] == "-out")
                    {
                        if (i + 1 < args.Length)
                        {
                            mOutFile = args[i + 1];
                            Console.WriteLine("Output File: " + mOutFile);
                            ++i;
                        }
                        continue;
                    } // if output file
                    // -cont takes no value. It sets continuous mode, in which the scan lasts until
                    // it is stopped instead of running for mLoops seconds.
                    if (args[i] == "-cont")
                    {
                        mReadMode = args[i];
                        mContinue = 1;
                        Console.WriteLine("Read Mode: Continuous");
                        continue;
                    } // if continuous
                    if (args[i] == "-loops")
                    {
                        if (i + 1 < args.Length)
                        {
                            mLoops = Convert.ToInt32(args[i + 1]);
                            Console.WriteLine("Loops: " + mLoops);
                            ++i;
                        }
                        continue;
                    } // if loops
                    if (args[i] == "-patt")
                    {
                        if (i + 1 < args.Length)
                        {
                            // -patt and -pfile both set the read mode. If both are given, Read
                            // uses the single pattern and ignores the file.
                            mReadMode = args[i];
                            mSinglePatt = args[i + 1];
                            Console.WriteLine("Pattern Filter: " + mSinglePatt);
                            ++i;
                        }
                        continue;
                    } // if single pattern
                    if (args[i] == "-pfile")
                    {
                        if (i + 1 < args.Length)
                        {
                            mReadMode = args[i];
                            mPattFile = args[i + 1];
                            Console.WriteLine("Pattern Filter (Config File): " + mPattFile);
                            ++i;
                        }
                        continue;
                    } // if pattern file
                    if (args[i] == "-tx")
                    {
                        if (i + 1 < args.Length)
                        {
                            mTxPwr = Convert.ToInt32(args[i + 1]);
                            Console.WriteLine("TX Power: " + mTxPwr);
                            ++i;
                        }
                        continue;
                    } // if TX
                    if (args[i] == "-rx")
                    {
                        if (i + 1 < args.Length)
                        {
                            mRxPwr = Convert.ToInt32(args[i + 1]);
                            Console.WriteLine("RX Sensitivity: " + mRxPwr);
                            ++i;
                        }
                        continue;
                    } // if RX
                    if (args[i] == "-settings")
                    {
                        // The flag is recorded here, but the file itself is read only after all
                        // arguments are processed.
                        mSettingsFile = true;
                        if (i + 1 < args.Length)
                        {
                            mSettingsPath = args[i + 1];
                            Console.WriteLine("Settings path: " + mSettingsPath);
                            ++i;
                        }
                        continue;
                    } // if settings
                    else // check default output file name
                    {
                        // Any argument no branch above handled lands here. It first clears
                        // mOutFile, then becomes the output file if it is non-empty and not a
                        // known flag; so scan.txt on its own sets the output file, and such a word
                        // also replaces an earlier -out value. A flag that isFlag knows but no
                        // branch handles, such as -pattfile, leaves mOutFile empty.
                        mOutFile = "";
                        if (!string.IsNullOrEmpty(args[i]))
                        {
                            if (!isFlag(args[i]))
                            {
                                mOutFile = args[i];
                                Console.WriteLine("Output File: " + mOutFile);
                                continue;
                            }
                        }
                    }
                } // for args loop
            }
            //Settings file input
            if (mSettingsFile)
            {
                // Each settings line has the form key=value, with the key written without spaces
                // and followed directly by '='. Lines shorter than two characters and lines
                // starting with // are skipped.
                System.IO.StreamReader mSettings = new System.IO.StreamReader(mSettingsPath);
                string mLine="";//read from file
                while ((mLine = mSettings.ReadLine()) != null)
                {
                    if(mLine.Length >= 2 && mLine.Substring(0,2) != "//")
                    {
                        char[] mLChrs= mLine.ToCharArray();
                        int mMarker=0;
                        string mTemp = "";
                        // Collects the key up to the first '=' and leaves mMarker on that '='.
                        // Every line that reaches this point must contain an '='.
                        do{
                            if(mLChrs[mMarker] != '=')
                            {
                                mTemp += mLChrs[mMarker];
                            }
                            mMarker++;
                        }while(mLChrs[mMarker] != '=');

                        if(mTemp == "-ip")
                        {
                            mMarker++;
                            mTemp ="";
                            // The value runs from just after '=' to the first ';' or '/', with
                            // spaces dropped, so "-port= 2 ;" yields "2". A line with a value
                            // needs one of those terminators.
                            while((mLChrs[mMarker] != ';')&&(mLChrs[mMarker] != '/'))
                            {
                                if(mLChrs[mMarker]==' '){}//ignore spaces
                                else{mTemp += mLChrs[mMarker];}
                                mMarker++;
                            }
                            mIP = mTemp;
                            Console.WriteLine("IP Address: " + mIP);
                            continue;
                        }//end if ip

                        if(mTemp == "-port")
                        {
                            mMarker++;
                            mTemp ="";
                            while((mLChrs[mMarker] != ';')&&(mLChrs[mMarker] != '/'))
                            {
                                if(mLChrs[mMarker]==' '){}//ignore spaces
                                else{mTemp += mLChrs[mMarker];}
                                mMarker++;
                            }
                            mPort = mTemp;
                            Console.WriteLine("Port Number: " + mPort);
                            continue;
                        }//end if port

                        if(mTemp == "-out")
                        {
                            mMarker++;
                            mTemp ="";
                            while((mLChrs[mMarker] != ';')&&(mLChrs[mMarker] != '/'))
                            {
                                if(mLChrs[mMarker]==' '){}//ignore spaces
                                else{mTemp += mLChrs[mMarker];}
                                mMarker++;
                            }
                            mOutFile = mTemp;
                            Console.WriteLine("Output File: " + mOutFile);
                            continue;
                        }//end if output

                        if(mTemp == "-tx")
                        {
                            mMarker++;
                            mTemp ="";
                            while((mLChrs[mMarker] != ';')&&(mLChrs[mMarker] != '/'))
                            {
                                if(mLChrs[mMarker]==' '){}//ignore spaces
                                else{mTemp += mLChrs[mMarker];}
                                mMarker++;
                            }
                            // Numeric values go through Convert.ToInt32; for example, "-tx=100;"
                            // sets mTxPwr to 100.
                            mTxPwr = Convert.ToInt32(mTemp);
                            Console.WriteLine("TX Power: " + mTxPwr);
                            continue;
                        }//end if tx

                        if(mTemp == "-rx")
                        {
                            mMarker++;
                            mTemp ="";
                            while((mLChrs[mMarker] != ';')&&(mLChrs[mMarker] != '/'))
                            {
                                if(mLChrs[mMarker]==' '){}//ignore spaces
                                else{mTemp += mLChrs[mMarker];}
                                mMarker++;
                            }
                            mRxPwr = Convert.ToInt32(mTemp);
                            Console.WriteLine("RX Sensitivity: " + mRxPwr);
                            continue;
                        }//end if rx

                        if(mTemp =="-patt")
                        {
                            // As on the command line, -patt and -pfile set both the read mode and
                            // the pattern source.
                            mReadMode="-patt";
                            mMarker++;
                            mTemp ="";
                            while((mLChrs[mMarker] != ';')&&(mLChrs[mMarker] != '/')){
                                if(mLChrs[mMarker]==' '){}//ignore spaces
                                else{mTemp += mLChrs[mMarker];}
                                mMarker++;
                            }
                            mSinglePatt = mTemp;
                            Console.WriteLine("Pattern Filter: " + mSinglePatt);
                            continue;
                        }//end if patt

                        if(mTemp == "-pfile")
                        {
                            mReadMode = "-pfile";
                            mMarker++;
                            mTemp = "";
                            while ((mLChrs[mMarker] != ';') && (mLChrs[mMarker] != '/')) 
                            {
                                if(mLChrs[mMarker]==' '){}//ignore spaces
                                else{mTemp += mLChrs[mMarker];}
                                mMarker++;
                            }
                            mPattFile = mTemp;
                            Console.WriteLine("Pattern Filter (Config File): " + mPattFile);
                            continue;                            
                        }//end if pfile

                        // Keys without a value, such as -cont, -separator, -portnum, -timestamp,
                        // -count and -tagid, still need the '=', as in "-cont=" or "-portnum=;".
                        if(mTemp == "-cont")
                        {
                            mReadMode = "-cont";
                            mContinue = 1;
                            Console.WriteLine("Read Mode: Continuous");
                            continue;
                        }//end if cont

                        if (mTemp == "-loops")
                        {
                            mMarker++;
                            mTemp = "";
                            while ((mLChrs[mMarker] != ';') && (mLChrs[mMarker] != '/'))
                            {
                                if (mLChrs[mMarker] == ' ') { }//ignore spaces
                                else { mTemp += mLChrs[mMarker]; }
                                mMarker++;
                            }
                            mLoops = Convert.ToInt32(mTemp);
                            Console.WriteLine("Loops: " + mLoops);
                            continue;
                        }//end if loops

                        if (mTemp == "-separator")
                        {
                            // This key can only set the option to true, which is already its
                            // default.
                            mOutputSeparators = true;
                            Console.WriteLine("Output Separators: " + mOutputSeparators);
                            continue;
                        }

                        if (mTemp == "-portnum")
                        {
                            mOutputPortNum = true;
                            Console.WriteLine("Output antenna port number: " + mOutputPortNum);
                            continue;
                        }

                        if (mTemp == "-timestamp")
                        {
                            mOutputTimestamp = true;
                            Console.WriteLine("Output timestamp: " + mOutputTimestamp);
                            continue;
                        }

                        if (mTemp == "-count")
                        {
                            mOutputCount = true;
                            Console.WriteLine("Output tag seen count: " + mOutputCount);
                            continue;
                        }

                        if (mTemp == "-tagid")
                        {
                            mOutputTagID = true;
                            Console.WriteLine("Output tag ID: " + mOutputTagID);
                            continue;
                        }

                        // A -mapping value of "Y" turns mapping on and anything else turns it off.
                        // After "Y" and its terminator, the rest of the line minus its last
                        // character names the memory area, so "-mapping=Y;TID;" gives TID.
                        if (mTemp == "-mapping")
                        {
                            memarea v = new memarea();
                            mMarker++;
                            mTemp = "";
                            while ((mLChrs[mMarker] != ';') && (mLChrs[mMarker] != '/')){
                                if(mLChrs[mMarker]==' '){}//ignore spaces
                                else{mTemp += mLChrs[mMarker];}
                                mMarker++;
                            }
                            if (mTemp == "Y")
                            {
                                mMapping = true;
                                mTemp = "";
                                Console.WriteLine("Mapping ON");

                                // When the terminator is the last character there is no area name,
                                // and 'P' is used.
                                if (mMarker == (mLChrs.Length - 1))
                                    v.mem = 'P';
                                else
                                {
                                    mMarker++;
                                    while (mMarker < (mLChrs.Length - 1))
                                    {
                                        mTemp += mLChrs[mMarker];
                                        mMarker++;
                                    }
                                    // Names are matched without regard to case, and an unknown
                                    // name falls back to 'P'.
                                    switch (mTemp.ToUpper())
                                    {
                                        case "EPC": v.mem = 'P'; break;
                                        case "USER-RESERVED": v.mem = 'U'; break;
                                        case "RESERVED": v.mem = 'X'; break;
                                        case "TID": v.mem = 'T'; break;
                                        default: v.mem = 'P'; break;
                                    }
                                }
                                
                                Console.WriteLine("Memory Area: {0}", v.mem);                            
                                // Both values are zero before mapping. So for area 'T' the lookups
                                // keep them at zero and the results are startxw 9 and xbit -1; for
                                // 'P' they are startxw 0 and xbit -1.
                                v.StartWord = 0;
                                v.WordCount = 0;

                                v.mapping(ref startxw, ref starthx, ref xbit);
                                mem = v.mem;
                                // This break leaves the line loop, so settings lines after an
                                // enabled -mapping are not read.
                                break;
                            }
                            else
                            {
                                mMapping = false;
                                Console.WriteLine("Mapping OFF");
                                mTemp="";
                            }
                        }
                    }//end if not a comment line
                }//end loop
            }//end if settings
            //rest of file
            if (mIP == null) mIP = "127.0.0.1";
            // Port defaults to 1, alongside the loopback IP default above.
            if (mPort == null) mPort = "1";

            if (mOutFile == null)
            {
                DateTime dt = DateTime.Now;
                // Fields are not zero-padded, so month 1 with day 12 and month 11 with day 2 both
                // give the digits 112.
                mOutFile = "Scan-" + dt.Month + dt.Day + dt.Year + "-" + dt.Hour + dt.Minute + dt.Second + ".txt";
            }

            Reader mReader;
            // Port 5 is the wand port; every other port value selects the fixed reader.
            if (mPort != "5") //not a wand
            {
                mReader = new FixedReader();
            }
            else //wand reader port
            {
                mWandReaderLocal = true;
                mReader = new WandReader();
            }
            
            // SettingsInit must come first, because Read opens the form and starts the scan, and
            // the scan reads these options.
            mReader.SettingsInit(mTxPwr, mRxPwr, mOutputSeparators, mOutputPortNum, mOutputTimestamp, mOutputCount, mOutputTagID);
            // Read returns only after the form closes, so Main ends with the scan.
            mReader.Read(mIP, mPort, mOutFile, mContinue, mLoops, mSinglePatt, mPattFile);

            return;
        } //end main
        
        /// <summary>
        /// Lists the flag names that the fallback output-file branch must not take as a file name.
        /// </summary>
        public static bool isFlag(String s)
        {
            if (s.Equals("-ip") || s.Equals("-port")|| s.Equals("-out")|| s.Equals("-cont")||
                s.Equals("-loops")|| s.Equals("-patt")|| s.Equals("-pfile") || s.Equals("-pattfile") || s.Equals("-tx") || s.Equals("-rx") 
                || s.Equals("-settings"))
            {
                return true;
            }
            return false;
        }


     // end class
    }

    /// <summary>
    /// Holds a memory-area letter, a start word and a word count, and mapping turns them into bit
    /// offsets returned through its ref arguments.
    /// </summary>
    class memarea
    {
    
      public char mem;
      public int StartWord;
      public int WordCount;

      /// <summary>
      /// For area 'T', the word values first pass through getstartword and getwordcount. For every
      /// area, startxw is StartWord*16 and xbit is the last bit of the range, so StartWord 2 with
      /// WordCount 2 gives 32 and 63. starthx is then picked per area. The final statement copies
      /// starthx into startxw, so the caller receives starthx in both.
      /// </summary>
      public void mapping(ref int startxw, ref int starthx, ref int xbit)
      {
        if (mem == 'T')
        {
          StartWord = getstartword(StartWord);
          WordCount = getwordcount(WordCount);
        }
        Console.WriteLine("Start Word: {0}", StartWord);
        Console.WriteLine("Word Count: {0}", WordCount);
        Console.WriteLine();
        switch (mem)
        {
          case 'U':
            startxw = StartWord * 16;
            xbit = startxw + (WordCount * 16) - 1;

            // For 'U': 1 word gives starthx 0, 2 words give 1, and 4 or more words give 3. 0 or 3
            // words leave starthx as it was passed in.
            if (WordCount * 16 == 16)         //only grouping
            {
                                
              Console.WriteLine("Grouping");
              Console.WriteLine();
              starthx = 0;
            }
            else if (WordCount * 16 > 16 && WordCount * 16 <= 32)  //some patterns
            {
              Console.WriteLine("Some Patterns");
              Console.WriteLine();
              starthx = 1;
            }
            else if (WordCount * 16 >= 64)           //0's
            {
              Console.WriteLine("0's");
              Console.WriteLine();
              starthx = 3;
            }
            else
            {
                                        
              Console.WriteLine("Default:Grouping");
              Console.WriteLine();
              Console.WriteLine("{0} {1}", starthx, startxw);
            }
                        
            break;

          case 'X':
            startxw = StartWord * 16;
            xbit = startxw + (WordCount * 16) - 1;

            // For 'X', 1 word gives 3; otherwise the result depends on startxw modulo 4. With
            // StartWord 0 and WordCount 0, startxw is 0, so starthx is 4.
            if (WordCount * 16 == 16)
            {
              Console.WriteLine("0's");
              Console.WriteLine();
              starthx = 3;
            }
            else if (startxw % 4 != 0)
            {
              Console.WriteLine("Parity");
              Console.WriteLine();
              starthx = 2;
            }
            else
            {
              Console.WriteLine("KillPW<->AccessPW");
              Console.WriteLine();
              starthx = 4;
            }
            Console.WriteLine("StartXW: {0}", startxw);
            Console.WriteLine("xbit: {0}", xbit);
            Console.WriteLine("StartHX: {0}", starthx);
            Console.WriteLine();
            break;

          case 'T':
            startxw = StartWord * 16;
            xbit = startxw + (WordCount * 16) - 1;
            // Both branches give 9 for area 'T'.
            if (WordCount * 16 == 16)
            { starthx = 9; }
            else
            { starthx = 9; }
            break;

          // 'P' and any letter not listed use starthx 0.
          case 'P':
          default:
            startxw = StartWord * 16;
            xbit = startxw + (WordCount * 16) - 1;
            starthx = 0;
            break;
        }
        //important!!!
        startxw = starthx;
      }

      /// <summary>
      /// Maps start word 2 to 1 and 3 to 2; every other value is returned unchanged.
      /// </summary>
      int getstartword(int StartWord)
      {
        switch (StartWord)
        {
          case 0: break;
          case 2: StartWord = 1; break;
          case 3: StartWord = 2; break;
                    default: break;
        }
        return StartWord;
      }
      /// <summary>
      /// Returns its argument unchanged for every input.
      /// </summary>
      int getwordcount(int WordCount)
      {
        switch (WordCount)
        {
          case 0: break;
          case 2: WordCount = 2; break;
          default: break;
        }
        return WordCount;
      }
      
    }

}
