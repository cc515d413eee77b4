using System;
using System.Text;

namespace Prinozo.Integration.Printer
{
    public class PrintCode
    {

        /// <summary>
        /// Each command is a fixed ESC/POS byte sequence wrapped in a string, so callers can
        /// concatenate commands with text before sending.
        /// </summary>
        public static readonly String resetPrinter = Encoding.UTF8.GetString(new byte[] { 27, 64 }, 0, 2);
        /// <summary>
        /// The kitchen sizes all use GS ! n; only the last byte differs, and it selects the width
        /// and height scale.
        /// </summary>
        public static readonly String setKitchenRegularSize = Encoding.UTF8.GetString(new byte[] { 29, 33, 1 }, 0, 3);
        public static readonly String setKitchenWideSize = Encoding.UTF8.GetString(new byte[] { 29, 33, 16 }, 0, 3);
        public static readonly String setKitchenSmallSize = Encoding.UTF8.GetString(new byte[] { 29, 33, 0 }, 0, 3);
        
        // Standard font sizes - different approach using character width/height multipliers
        // Bit 0-3: Height multiplier (0=normal, 1=double, 2=triple, etc.)
        // Bit 4-7: Width multiplier (0=normal, 1=double, 2=triple, etc.)
        public static readonly String setTinyTextSize = SetCharSize(0, 0);   // Normal width and height (1x1)
        /// <summary>
        /// The first argument is the width multiplier and goes in the high nibble. So (0, 1) gives
        /// normal width and double height.
        /// </summary>
        public static readonly String setSmallTextSize = SetCharSize(0, 1);  // Normal width, double height (1x2)
        public static readonly String setMediumTextSize = SetCharSize(1, 1); // Double width and height (2x2)
        /// <summary>
        /// (1, 2) builds the size byte (1 &lt;&lt; 4) | 2 = 0x12 = 18, which is double width and
        /// triple height.
        /// </summary>
        public static readonly String setLargeTextSize = SetCharSize(1, 2);  // Double width, triple height (2x3)
        public static readonly String setXLargeTextSize = SetCharSize(2, 2); // Triple width and height (3x3)
        public static readonly String setXXLargeTextSize = SetCharSize(2, 3); // Triple width, quad height (3x4)
        public static readonly String setXXXLargeTextSize = SetCharSize(3, 3); // Quad width and height (4x4)
        
        // Old command values kept for compatibility
        public static readonly String setCharSize1 = Encoding.UTF8.GetString(new byte[] { 29, 33, 0 }, 0, 3);
        /// <summary>
        /// These size bytes keep the same nibble layout as SetCharSize. For example, 17 = 0x11 is
        /// double width and double height.
        /// </summary>
        public static readonly String setCharSize2 = Encoding.UTF8.GetString(new byte[] { 29, 33, 16 }, 0, 3);
        public static readonly String setCharSize4 = Encoding.UTF8.GetString(new byte[] { 29, 33, 17 }, 0, 3);
        public static readonly String setCharSize8 = Encoding.UTF8.GetString(new byte[] { 29, 33, 52 }, 0, 3);
        public static readonly String setCharSize12 = Encoding.UTF8.GetString(new byte[] { 29, 33, 102 }, 0, 3);

        // ESC/POS command for setting the print line spacing. The width is specified by the
        // value entered at n in the ASCII parameter column. If you specify a spacing width value
        // that is smaller than the height of a character, no overlap between lines will occur.
        // The line spacing is set separately for standard and page modes.
        public static String setLineSpacing(int height)
        {
            // The height is cast straight to one char, so only values 0–255 fit in the single
            // parameter byte.
            return Encoding.Latin1.GetString(Encoding.Latin1.GetBytes(new char[] { (char)27, (char)51, (char)height }), 0, 3);
        }

        public static String setBarCodeHeight(int height)
        {
            // The barcode height takes one parameter byte and applies to barcodes sent after it,
            // so send it before the barcode command.
            return Encoding.Latin1.GetString(Encoding.Latin1.GetBytes(new char[] { (char)29, (char)104, (char)height }), 0, 3);
        }

        public static readonly String leftAlign = new string(new char[] { (char)27, (char)97, (char)0 });
        public static readonly String centerAlign = new string(new char[] { (char)27, (char)97, (char)1 });
        public static readonly String rightAlign = new string(new char[] { (char)27, (char)97, (char)2 });
        /// <summary>
        /// These produce the same bytes as the plain alignment strings above. The Alt2 set uses the
        /// ASCII digits '0', '1' and '2' as the parameter instead.
        /// </summary>
        public static readonly String leftAlignAlt = Encoding.UTF8.GetString(new byte[] { 27, 97, 0 }, 0, 3);
        public static readonly String centerAlignAlt = Encoding.UTF8.GetString(new byte[] { 27, 97, 1 }, 0, 3);
        public static readonly String rightAlignAlt = Encoding.UTF8.GetString(new byte[] { 27, 97, 2 }, 0, 3);
        public static readonly String leftAlignAlt2 = Encoding.UTF8.GetString(new byte[] { 27, 97, 48 }, 0, 3);
        public static readonly String centerAlignAlt2 = Encoding.UTF8.GetString(new byte[] { 27, 97, 49 }, 0, 3);
        public static readonly String rightAlignAlt2 = Encoding.UTF8.GetString(new byte[] { 27, 97, 50 }, 0, 3);
        /// <summary>
        /// Underline and font selection take ASCII '0', '1' and '2' as parameters, while emphasis
        /// and double strike take 0 and 1.
        /// </summary>
        public static readonly String underlineModeOff = Encoding.UTF8.GetString(new byte[] { 27, 45, 48 }, 0, 3);
        public static readonly String underlineModeOn = Encoding.UTF8.GetString(new byte[] { 27, 45, 49 }, 0, 3);
        public static readonly String doubleStrikeModeOff = Encoding.UTF8.GetString(new byte[] { 27, 71, 0 }, 0, 3);
        public static readonly String doubleStrikeModeOn = Encoding.UTF8.GetString(new byte[] { 27, 71, 1 }, 0, 3);
        public static readonly String setFontA = Encoding.UTF8.GetString(new byte[] { 27, 77, 48 }, 0, 3);
        public static readonly String setFontB = Encoding.UTF8.GetString(new byte[] { 27, 77, 49 }, 0, 3);
        public static readonly String setFontC = Encoding.UTF8.GetString(new byte[] { 27, 77, 50 }, 0, 3);
        public static readonly String emphasizeModeOn = Encoding.UTF8.GetString(new byte[] { 27, 69, 1 }, 0, 3);
        public static readonly String emphasizeModeOFF = Encoding.UTF8.GetString(new byte[] { 27, 69, 0 }, 0, 3);
        public static readonly String reverseModeOn = Encoding.UTF8.GetString(new byte[] { 29, 66, 1 }, 0, 3);
        public static readonly String reverseModeOff = Encoding.UTF8.GetString(new byte[] { 29, 66, 0 }, 0, 3);
        public static readonly String lineFeed = Encoding.UTF8.GetString(new byte[] { 10 }, 0, 1);
        public static readonly string tearOff = $"{Encoding.Latin1.GetString(new byte[] { 27, 74, 175 }, 0, 3)}";
        /// <summary>
        /// This resets the printer before the cut, so any size, alignment or font mode set earlier
        /// is cleared.
        /// </summary>
        public static readonly string autoCut = Encoding.UTF8.GetString(new byte[] { 27, 64, 29, 86, 1 }, 0, 5);
        public static readonly String openCashDrawer1 = Encoding.UTF8.GetString(new byte[] { 27, 112, 0, 50, 50 }, 0, 5);
        public static readonly String openCashDrawer2 = Encoding.UTF8.GetString(new byte[] { 27, 112, 1, 50, 50 }, 0, 5);
        public static readonly String posxOpenCashDrawer = Encoding.UTF8.GetString(new byte[] { 16, 20, 0, 0, 0 }, 0, 5);
        public static readonly String soundBuzzerDirect = Encoding.UTF8.GetString(new byte[] { 16, 20, 3, 1, 000, 0, 1, 0 }, 0, 8);
        public static readonly String soundBuzzer = Encoding.UTF8.GetString(new byte[] { 27, 40, 65, 3, 0, 0, 97, 1, 1 }, 0, 9);
        public static readonly String setHRI1 = Encoding.UTF8.GetString(new byte[] { 29, 72, 1 }, 0, 3);
        public static readonly String setHRI2 = Encoding.UTF8.GetString(new byte[] { 29, 72, 2 }, 0, 3);
        public static readonly String posxClearScreen = Encoding.UTF8.GetString(new byte[] { 1, 26, 28, 4, 0 }, 0, 5);
        public static readonly String FeedLabelToPeelingPost = Encoding.UTF8.GetString(new byte[] { 28, 40, 76, 02, 00, 65, 48 }, 0, 7);
        public static readonly String FeedLabelToCuttingPost = Encoding.UTF8.GetString(new byte[] { 28, 40, 76, 02, 00, 66, 48 }, 0, 7);
        public static readonly String PrintImage = Encoding.UTF8.GetString(new byte[] { 29, 40, 76, 06, 00, 48, 69, 71, 49, 01, 01 }, 0, 11);
        /// <summary>
        /// This holds the same header as PrintImage, but as raw bytes, so it can go to a
        /// byte-oriented transport without any string conversion.
        /// </summary>
        public static readonly byte[] PrintImageBytes = new byte[] { 29, 40, 76, 06, 00, 48, 69, 71, 49, 01, 01 };

        /// <summary>
        /// The code set marker "{B" is prepended before the length is measured, so the length byte
        /// counts it. For example, "123" becomes "{B123" with a length byte of 5.
        /// </summary>
        public static string GetBarCode128BString(string codeData)
        {
            codeData = "{B" + codeData; //Subtype B
            var databytes = codeData.ToCharArray();
            var datalen = databytes.Length;
            // The length is a single char, so the data plus the two prefix characters must fit in
            // one parameter byte.
            var widthbyte = new char[] { (char)datalen };
            var startOfBarCode = new char[] { (char)29, (char)107, (char)73 };
            var newbyte = new char[startOfBarCode.Length + databytes.Length + 1];
            startOfBarCode.CopyTo(newbyte, 0);
            widthbyte.CopyTo(newbyte, 3);
            databytes.CopyTo(newbyte, 4);
            return Encoding.Latin1.GetString(Encoding.Latin1.GetBytes(newbyte), 0, newbyte.Length);
        }

        /// <summary>
        /// Height, width and HRI are set before the header. They have to come before the barcode
        /// bytes for them to take effect.
        /// </summary>
        public static string GetBarCode128BStringAlt(string codeData)
        {
            string header = Encoding.UTF8.GetString(new byte[] { 29, 107, 73 }, 0, 3);
            string heightcommand = Encoding.UTF8.GetString(new byte[] { 29, 104, 40 }, 0, 3);
            string widthcommand = Encoding.UTF8.GetString(new byte[] { 29, 119, 2 }, 0, 3);
            string HRICommand = Encoding.UTF8.GetString(new byte[] { 29, 72, 2 }, 0, 3);
            // Unlike GetBarCode128BString, no "{B" prefix is added, so the length counts only
            // codeData.
            byte barlen = (byte)codeData.ToCharArray().Length;
            string barlength = Encoding.Latin1.GetString(new byte[] { barlen }, 0, 1);

            string finalBarCode = heightcommand + widthcommand + HRICommand + header + barlength + codeData;
            return finalBarCode;
        }

        public static string GetBarCode128CString(string codeData)
        {
            //  Subtype C (MUST HAVE EVEN NUMBER OF DIGITS)
            codeData = "{C" + codeData;
            var databytes = codeData.ToCharArray();
            var datalen = databytes.Length;
            var widthbyte = new char[] { (char)datalen };
            var startOfBarCode = new char[] { (char)29, (char)107, (char)73 };
            var newbyte = new char[startOfBarCode.Length + databytes.Length + 1];
            startOfBarCode.CopyTo(newbyte, 0);
            widthbyte.CopyTo(newbyte, 3);
            databytes.CopyTo(newbyte, 4);
            return Encoding.Latin1.GetString(Encoding.Latin1.GetBytes(newbyte), 0, newbyte.Length);
        }

        /// <summary>
        /// The sequence follows a fixed order: store the data, then set error correction, module
        /// size and model, and finally print. The print step reads the data stored first.
        /// </summary>
        public static string GetQRCodeString(string codeContent)
        {
            string headcontent = codeContent;
            // The stored-data length includes the 3 bytes that follow the length field. For
            // example, "ABC" gives 6, which splits into low 6 and high 0.
            int contentlength = headcontent.Length + 3;
            byte len_low = (byte)(contentlength % 256);
            byte len_high = (byte)(contentlength / 256);
            string mystring1 = Encoding.Latin1.GetString(new byte[] { 29, 40, 107, len_low, len_high, 49, 80, 48 }, 0, 8);
            string mystring3 = Encoding.UTF8.GetString(new byte[] { 29, 40, 107, 3, 0, 49, 69, 48 }, 0, 8);
            // The last byte is the QR module size in dots, so raising it prints a larger code.
            string mystring4 = Encoding.UTF8.GetString(new byte[] { 29, 40, 107, 3, 0, 49, 67, 5 }, 0, 8);
            string mystring5 = Encoding.UTF8.GetString(new byte[] { 29, 40, 107, 4, 0, 49, 65, 50, 00 }, 0, 9);
            string mystring6 = Encoding.UTF8.GetString(new byte[] { 29, 40, 107, 3, 0, 49, 81, 48 }, 0, 8);
            return mystring1 + headcontent + mystring3 + mystring4 + mystring5 + mystring6;
        }

        public static string LoadImageDataToPrinterBufffer(byte[] imagebytes)
        {
            // This is a fixed 16-byte graphics header. Its size and dimension fields are constants
            // and do not change with imagebytes.Length.
            byte[] header = Encoding.Latin1.GetBytes(new char[] { (char)29, (char)40, (char)76, (char)139, (char)007, (char)048, (char)067, (char)048, (char)71, (char)049, (char)001, (char)128, (char)000, (char)120, (char)000, (char)049 });
            byte[] finalbytes = new byte[header.Length + imagebytes.Length + 1];
            header.CopyTo(finalbytes, 0);
            imagebytes.CopyTo(finalbytes, header.Length);
            return Encoding.Latin1.GetString(finalbytes, 0, finalbytes.Length);
        }
        
        /// <summary>
        /// Loads image data to printer buffer returning raw bytes instead of a string
        /// </summary>
        /// <param name="imagebytes">The image data bytes</param>
        /// <returns>Byte array containing the printer command and image data</returns>
        public static byte[] LoadImageDataToPrinterBuffferBytes(byte[] imagebytes)
        {
            byte[] header = new byte[] {
                0x1D, 0x28, 0x4C, 0x8B, 0x07, 0x30, 0x43, 0x30,
                0x47, 0x31, 0x01, 0x80, 0x00, 0x78, 0x00, 0x31
            };
            
            // The array is sized exactly as header plus image data, with no extra trailing byte.
            byte[] finalbytes = new byte[header.Length + imagebytes.Length];
            header.CopyTo(finalbytes, 0);
            imagebytes.CopyTo(finalbytes, header.Length);
            return finalbytes;
        }

        /// <summary>
        /// Sets the character size for printing
        /// </summary>
        /// <param name="widthMultiplier">Width multiplier, 0=normal, 1=double width, 2=triple width, 3=quadruple width</param>
        /// <param name="heightMultiplier">Height multiplier, 0=normal, 1=double height, 2=triple height, 3=quadruple height</param>
        /// <returns>Command string</returns>
        private static string SetCharSize(byte widthMultiplier, byte heightMultiplier)
        {
            // Create the command byte with width in high nibble and height in low nibble
            byte sizeCommand = (byte)((widthMultiplier << 4) | heightMultiplier);
            
            // Create the command string GS ! n
            byte[] sizeCmd = new byte[] { 0x1D, 0x21, sizeCommand };
            return Encoding.UTF8.GetString(sizeCmd, 0, 3);
        }

        /// <summary>
        /// Sets the relative horizontal print position. The current position moves in the positive
        /// x-axis direction by [nL + (nH x 256) dots (or may be rounded when converted to motion
        /// units. You can specify the movement amount in the nL and nH parameters.
        /// </summary>
        /// <param name="dots">Number of dots to shift the position</param>
        /// <returns>Command string</returns>
        public static string SetRelativePosition(int dots)
        {
            // The dot count is split little-endian into nL and nH. For example, 300 becomes nL=44
            // and nH=1, because 44 + 1×256 = 300.
            byte nL = (byte)(dots % 256);
            byte nH = (byte)(dots / 256);
            byte[] command = new byte[] { 0x1B, 0x5C, nL, nH };
            return Encoding.Latin1.GetString(command, 0, 4);
        }

        /// <summary>
        /// Sets the absolute print position for the printer in the line currently being
        /// processed. Specifies the starting position of the next character to be printed,
        /// based upon how many dots the position is from the beginning of that line.
        /// </summary>
        /// <param name="dots">Dots to shift the position</param>
        /// <returns>Command String</returns>
        public static string SetAbsolutePosition(int dots)
        {
            // This uses the same low/high split as SetRelativePosition, but the position is
            // measured from the start of the line, not the current position.
            byte nL = (byte)(dots % 256);
            byte nH = (byte)(dots / 256);
            byte[] command = new byte[] { 0x1B, 0x24, nL, nH };
            return Encoding.Latin1.GetString(command, 0, 4);
        }


        public static string setVietnameseCharTable()
        {

            // The reset comes first so that modes set earlier do not carry over into the code
            // table setup that follows.
            string CodeTableCharSet = PrintCode.resetPrinter;
            string Command_ESCt = Encoding.UTF8.GetString(new byte[] { 0x1b, 0x74, 0x0E }, 0, 3);


            string CodeTableDecimalControl = Encoding.UTF8.GetString(new byte[] { 0x1b, 0x52, 0x0E }, 0, 3);
            string CodeTableDecimalCommand = Encoding.UTF8.GetString(new byte[] { 0x1b, 0x4d, 0x01 }, 0, 3);
            string CodeTableBarcodeCommand = Encoding.UTF8.GetString(new byte[] { 0x1c, 0x28, 0x43, 0x02, 0x00, 0x30, 0x32 }, 0, 7);

            // The order matters. Reset comes first; otherwise it would undo the table selections
            // sent after it.
            return CodeTableCharSet + Command_ESCt + CodeTableDecimalControl + CodeTableDecimalCommand + CodeTableBarcodeCommand;
        }


    }
}
