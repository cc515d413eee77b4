using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using SkiaSharp;

namespace Prinozo.Integration.Printer
{
    /// <summary>
    /// Turns text, QR, barcode and image lines into printer commands and sends them, then feeds and
    /// cuts the paper. It can also open the cash drawer.
    /// </summary>
    public class PrintService : IPrintService, IDisposable
    {
        public bool IsInitialzed { get; private set; } = false;
        private string _language = string.Empty;
        private bool _disposed = false;
        private PrinterType _printerType = PrinterType.Epson;
        private readonly IPrinterConnectionFactory _connectionFactory;

        private const int PRINTER_WIDTH_CHARS = 42; // Standard thermal printer width in characters

        public PrintService(IPrinterConnectionFactory? connectionFactory = null)
        {
            // With no factory supplied, a PrinterConnectionFactory is used.
            _connectionFactory = connectionFactory ?? new PrinterConnectionFactory();
        }

        public void Initialize(string language = "", PrinterType printerType = PrinterType.Epson)
        {
            _language = language;
            _printerType = printerType;
            // The language is compared case-insensitively, so "VI" also selects the Vietnamese
            // table.
            if (language.ToLower() == "vi")
            {
                PrintCode.setVietnameseCharTable();
            }
            IsInitialzed = true;
        }

        /// <summary>
        /// Epson printers get the printer's own alignment commands. Other types emulate center and
        /// right by padding with spaces. The fractional positions send the same absolute-position
        /// command for both types. A null or unknown align falls back to left.
        /// </summary>
        private string GetAlignment(string align, string text, PrinterType printerType)
        {
            if (printerType == PrinterType.Epson)
            {
                return align?.ToLower() switch
                {
                    "center" => PrintCode.centerAlign,
                    "right" => PrintCode.rightAlign,
                    "half" => PrintCode.SetAbsolutePosition(256),
                    "1/3" => PrintCode.SetAbsolutePosition(170),
                    "2/3" => PrintCode.SetAbsolutePosition(342),
                    _ => PrintCode.leftAlign
                };
            }
            else
            {
                return align?.ToLower() switch
                {
                    "center" => GetCenterPadding(text),
                    "right" => GetRightPadding(text),
                    "half" => PrintCode.SetAbsolutePosition(256),
                    "1/3" => PrintCode.SetAbsolutePosition(170),
                    "2/3" => PrintCode.SetAbsolutePosition(342),
                    _ => PrintCode.leftAlign
                };
            }
        }

        /// <summary>
        /// Assumes one character per column across PRINTER_WIDTH_CHARS. For 10 characters, (42 -
        /// 10) / 2 = 16 leading spaces. Text of 42 or more characters gets none.
        /// </summary>
        private string GetCenterPadding(string text)
        {
            if (string.IsNullOrEmpty(text))
                return PrintCode.leftAlign;

            int textLength = text.Length;
            int totalSpaces = PRINTER_WIDTH_CHARS - textLength;
            int leftSpaces = totalSpaces / 2;

            // Ensure we don't have negative spaces
            leftSpaces = Math.Max(0, leftSpaces);

            return PrintCode.leftAlign + new string(' ', leftSpaces);
        }

        /// <summary>
        /// For 10 characters, 42 - 10 = 32 leading spaces, so the text ends at the last column.
        /// </summary>
        private string GetRightPadding(string text)
        {
            if (string.IsNullOrEmpty(text))
                return PrintCode.leftAlign;

            int textLength = text.Length;
            int leftSpaces = PRINTER_WIDTH_CHARS - textLength;

            // Ensure we don't have negative spaces
            leftSpaces = Math.Max(0, leftSpaces);

            return PrintCode.leftAlign + new string(' ', leftSpaces);
        }

        /// <summary>
        /// A null or unrecognised size falls back to tiny.
        /// </summary>
        private static string GetTextSize(string size)
        {
            return size?.ToLower() switch
            {
                "tiny" => PrintCode.setTinyTextSize,
                "small" => PrintCode.setSmallTextSize,
                "medium" => PrintCode.setMediumTextSize,
                "large" => PrintCode.setLargeTextSize,
                "xlarge" => PrintCode.setXLargeTextSize,
                "xxlarge" => PrintCode.setXXLargeTextSize,
                "xxxlarge" => PrintCode.setXXXLargeTextSize,
                _ => PrintCode.setTinyTextSize
            };
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /*
        Chức năng này sử dụng để kích hoạt mở khay đựng tiền:
        1. IpAddress là địa chỉ của máy in
        2. port là cổng nối của máy in mặc định là 9100
        3. timeoutMs là thời gian timeout để gửi tín hiệu đến máy in nếu quá thời gian thì sẽ ngưng
        */
        public async Task<int> OpenCashDrawerAsync(string IpAddress, int port = 9100, int timeoutMs = 5000)
        {
            var config = new PrinterConnectionConfig
            {
                ConnectionType = ConnectionType.Network,
                DeviceIdentifier = IpAddress,
                Port = port
            };

            return await OpenCashDrawerAsync(config, timeoutMs);
        }

        /*
        Chức năng này sử dụng để kích hoạt máy in:
        1. printData chứa cấu trúc của dữ liệu in, trong phần này chứa luôn cả kích thước pixel, media hình ảnh...
        2. IpAddress là địa chỉ của máy in
        3. port là cổng nối của máy in mặc định là 9100
        4. timeoutMs là thời gian timeout để gửi tín hiệu đến máy in nếu quá thời gian thì sẽ ngưng
        */
        public async Task<int> PrintAsync(PrintData printData, string IpAddress, int port = 9100, int timeoutMs = 5000)
        {
            var config = new PrinterConnectionConfig
            {
                ConnectionType = ConnectionType.Network,
                DeviceIdentifier = IpAddress,
                Port = port
            };

            return await PrintAsync(printData, config, timeoutMs);
        }

        /// <summary>
        /// Print with custom connection configuration
        /// </summary>
        /// <param name="printData">Print data</param>
        /// <param name="config">Connection configuration</param>
        /// <param name="timeoutMs">Timeout in milliseconds</param>
        /// <returns>Number of successful print operations</returns>
        public async Task<int> PrintAsync(PrintData printData, PrinterConnectionConfig config, int timeoutMs = 5000)
        {
            var connection = _connectionFactory.CreateConnection(config);

            try
            {
                return await PrintAsync(printData, connection, timeoutMs);
            }
            finally
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Print using an existing connection
        /// </summary>
        /// <param name="printData">Print data</param>
        /// <param name="connection">Printer connection</param>
        /// <param name="timeoutMs">Timeout in milliseconds</param>
        /// <returns>Number of successful print operations</returns>
        public async Task<int> PrintAsync(PrintData printData, IPrinterConnection connection, int timeoutMs = 5000)
        {
            // Empty data is rejected before any connection attempt.
            if (printData == null || !printData.lines.Any())
                throw new ArgumentException("Print data cannot be empty", nameof(printData));

            if (!connection.IsConnected)
            {
                await connection.ConnectAsync(timeoutMs);
            }

            int successCount = 0;
            var stream = await connection.GetStreamAsync();
            // leaveOpen keeps the connection's stream usable after the writer is disposed.
            var writer = new StreamWriter(stream, Encoding.Latin1, -1, leaveOpen: true);

            try
            {
                await writer.WriteAsync(PrintCode.resetPrinter);

                // The table is selected after the reset on every job, so it applies whatever the
                // reset restores.
                if (_language.ToLower() == "vi")
                {
                    await writer.WriteAsync(PrintCode.setVietnameseCharTable());
                }

                // Alignment and size are sent before every line, whatever its type. Each line
                // therefore starts from its own settings.
                foreach (var line in printData.lines)
                {
                    // A failure on any line ends the whole job, and the feeds and cut below are
                    // not sent. Image failures are handled inside PrintImageFromBase64Async and do
                    // not reach this point.
                    try
                    {
                        // call the alignment function
                        await writer.WriteAsync(GetAlignment(line.align, line.text, _printerType));
                        await writer.WriteAsync(GetTextSize(line.size));

                        switch (line.type?.ToLower())
                        {
                            case "qr":
                                await writer.WriteAsync(PrintCode.GetQRCodeString(line.text));
                                break;
                            case "barcode":
                                if (_printerType == PrinterType.Epson)
                                {
                                    await writer.WriteAsync(PrintCode.GetBarCode128BString(line.text));
                                }
                                else
                                {
                                    await writer.WriteAsync(PrintCode.GetBarCode128BStringAlt(line.text));
                                }
                                break;
                            case "image":
                                await PrintImageFromBase64Async(writer, line.text);
                                break;
                            default:
                                await writer.WriteAsync(line.text);
                                break;
                        }

                        successCount++;
                    }
                    catch (Exception ex)
                    {
                        throw new Exception($"Error printing to {connection.DeviceIdentifier}", ex);
                    }
                }

                // The final feeds and cut come after all lines. Flushing is required because the
                // writer buffers output.
                await writer.WriteAsync(PrintCode.lineFeed);
                await writer.WriteAsync(PrintCode.lineFeed);
                await writer.WriteAsync(PrintCode.lineFeed);
                await writer.WriteAsync(PrintCode.autoCut);
                await writer.FlushAsync();
                // On return this equals the number of lines, because any failing line throws.
                return successCount;
            }
            finally
            {
                writer.Dispose();
            }
        }

        /// <summary>
        /// Open cash drawer with custom connection configuration
        /// </summary>
        /// <param name="config">Connection configuration</param>
        /// <param name="timeoutMs">Timeout in milliseconds</param>
        /// <returns>1 if successful, 0 if failed</returns>
        public async Task<int> OpenCashDrawerAsync(PrinterConnectionConfig config, int timeoutMs = 5000)
        {
            var connection = _connectionFactory.CreateConnection(config);

            try
            {
                return await OpenCashDrawerAsync(connection, timeoutMs);
            }
            finally
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Open cash drawer using an existing connection
        /// </summary>
        /// <param name="connection">Printer connection</param>
        /// <param name="timeoutMs">Timeout in milliseconds</param>
        /// <returns>1 if successful, 0 if failed</returns>
        public async Task<int> OpenCashDrawerAsync(IPrinterConnection connection, int timeoutMs = 5000)
        {
            if (!connection.IsConnected)
            {
                await connection.ConnectAsync(timeoutMs);
            }

            var stream = await connection.GetStreamAsync();
            var writer = new StreamWriter(stream, Encoding.Latin1, -1, leaveOpen: true);

            try
            {
                await writer.WriteAsync(PrintCode.openCashDrawer1);
                await writer.FlushAsync();

                return 1;
            }
            finally
            {
                writer.Dispose();
            }
        }

        /// <summary>
        /// Empty or undecodable images print nothing. Any exception prints a placeholder line
        /// instead, so one bad image never aborts the job.
        /// </summary>
        private async Task PrintImageFromBase64Async(StreamWriter writer, string base64ImageData)
        {
            try
            {
                // Extract base64 data from data URL if present
                string base64Data = ExtractBase64Data(base64ImageData);

                if (string.IsNullOrEmpty(base64Data))
                    return;

                // Convert base64 to byte array
                byte[] imageBytes = Convert.FromBase64String(base64Data);

                // Convert image to thermal printer compatible format
                byte[] thermalImageBytes = ConvertToThermalBitmap(imageBytes);

                if (thermalImageBytes?.Length > 0)
                {
                    // Print the image
                    await writer.FlushAsync(); // Flush any pending text
                    // Raw bytes go straight to the base stream. The flush above makes sure earlier
                    // buffered text reaches the printer before the image.
                    await writer.BaseStream.WriteAsync(thermalImageBytes, 0, thermalImageBytes.Length);
                    await writer.WriteAsync(PrintCode.lineFeed);
                    await writer.FlushAsync();
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine($"Error printing image: {ex.Message}");
                // Fallback: print placeholder text
                await writer.WriteAsync("Signature:_______________________");
                await writer.WriteAsync(PrintCode.lineFeed);
            }
        }

        /// <summary>
        /// Strips a "data:image/...," prefix. If nothing follows the comma, the whole string is
        /// returned unchanged.
        /// </summary>
        private static string ExtractBase64Data(string imageData)
        {
            if (string.IsNullOrEmpty(imageData))
                return string.Empty;

            // Handle data URL format: data:image/png;base64,iVBORw0KGgo...
            if (imageData.StartsWith("data:image/"))
            {
                var commaIndex = imageData.IndexOf(",");
                if (commaIndex > 0 && commaIndex < imageData.Length - 1)
                {
                    return imageData.Substring(commaIndex + 1);
                }
            }

            // Assume it's already base64
            return imageData;
        }

        /// <summary>
        /// Returns an empty array on any failure, which the caller treats as nothing to print.
        /// </summary>
        private static byte[] ConvertToThermalBitmap(byte[] imageBytes)
        {
            try
            {
                // Load image from bytes
                using var originalBitmap = SKBitmap.Decode(imageBytes);
                if (originalBitmap == null)
                {
                    System.Console.WriteLine("Failed to decode image bytes");
                    return new byte[0];
                }

                // Resize image to fit printer width (384 pixels max)
                var (targetWidth, targetHeight) = CalculateImageDimensions(
                    originalBitmap.Width, originalBitmap.Height, 384, 200);

                // Resize the bitmap
                var resized = originalBitmap.Resize(
                    new SKImageInfo(targetWidth, targetHeight, SKColorType.Gray8), SKFilterQuality.High);

                if (resized == null)
                {
                    System.Console.WriteLine("Failed to resize image");
                    return new byte[0];
                }

                // Convert to thermal printer format
                return SkiaBitmapToThermalBytes(resized);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine($"Error converting image to thermal format: {ex.Message}");
                return new byte[0];
            }
        }

        /// <summary>
        /// Scales down to fit both limits, keeping the aspect ratio, and never enlarges. For
        /// 1536x400 within 384x200, the ratios are 0.25 and 0.5, so min 0.25 gives 384x100. Results
        /// are truncated, not rounded.
        /// </summary>
        private static (int width, int height) CalculateImageDimensions(
            int originalWidth, int originalHeight, int maxWidth, int maxHeight)
        {
            if (originalWidth <= maxWidth && originalHeight <= maxHeight)
            {
                return (originalWidth, originalHeight);
            }

            var widthRatio = (double)maxWidth / originalWidth;
            var heightRatio = (double)maxHeight / originalHeight;
            var ratio = Math.Min(widthRatio, heightRatio);

            var newWidth = (int)(originalWidth * ratio);
            var newHeight = (int)(originalHeight * ratio);

            return (newWidth, newHeight);
        }

        /// <summary>
        /// Takes ownership of the bitmap and disposes it. Callers must not use it afterwards.
        /// </summary>
        private static byte[] SkiaBitmapToThermalBytes(SKBitmap bitmap)
        {
            int width = bitmap.Width;
            int height = bitmap.Height;

            // Calculate bytes per row (round up to byte boundary)
            int bytesPerRow = (width + 7) / 8;

            List<byte> imageData = new List<byte>();

            // GS v 0 command for raster bitmap printing
            imageData.Add(0x1D); // GS
            imageData.Add(0x76); // v
            imageData.Add(0x30); // 0
            imageData.Add(0x00); // m = 0 (normal mode)

            // Width (low byte, high byte)
            imageData.Add((byte)(bytesPerRow & 0xFF));
            imageData.Add((byte)((bytesPerRow >> 8) & 0xFF));

            // Height (low byte, high byte)
            imageData.Add((byte)(height & 0xFF));
            // Height is little-endian: 200 becomes 0xC8, 0x00.
            imageData.Add((byte)((height >> 8) & 0xFF));

            // Convert bitmap pixels to thermal printer format
            for (int y = 0; y < height; y++)
            {
                for (int byteIndex = 0; byteIndex < bytesPerRow; byteIndex++)
                {
                    byte data = 0;

                    // Process 8 pixels per byte
                    for (int bit = 0; bit < 8; bit++)
                    {
                        int x = byteIndex * 8 + bit;
                        if (x < width)
                        {
                            // Get pixel color
                            var pixel = bitmap.GetPixel(x, y);

                            // Convert to grayscale and then to binary (black/white)
                            double brightness = (pixel.Red * 0.299 + pixel.Green * 0.587 + pixel.Blue * 0.114) / 255.0;

                            // If pixel is dark (< 0.5), set bit to 1 (print black)
                            if (brightness < 0.5)
                            {
                                // The most significant bit is the leftmost pixel of the 8.
                                data |= (byte)(0x80 >> bit);
                            }
                        }
                    }

                    imageData.Add(data);
                }
            }

            // Cleanup
            bitmap.Dispose();
            return imageData.ToArray();
        }
    }
}
