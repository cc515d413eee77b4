namespace Prinozo.Integration.Printer
{
    /// <summary>
    /// Class is to serialize the print data JSON received from WebAPP
    /// </summary>
    public class PrintData
    {
        public PrintData()
        {
            // The list starts empty, not null, so a JSON payload without "lines" still
            // deserializes to an object that can be iterated.
            this.lines = new System.Collections.Generic.List<PrintLine>();
        }
        public System.Collections.Generic.List<PrintLine> lines { get; set; }

    }

    /// <summary>
    /// Represents an individual component in the PrintData Class
    /// </summary>
    /// <example >{"text": "DC #1*sasas10","size": "small","type": "text","align": "left"}</example>
    public class PrintLine
    {
        /// <summary>
        /// This line holds only a newline, and callers can insert it between lines to force a line
        /// break.
        /// </summary>
        public static PrintLine CarriageReturn() =>
            new PrintLine
            {
                text = "\n",
                align = "left",
                type = "text",
                size = "small"
            };

        /// <summary>
        /// All four properties default to empty strings, so a missing JSON field never leaves them
        /// null.
        /// </summary>
        public string text { get; set; } = string.Empty;

        public string size { get; set; } = string.Empty;

        public string type { get; set; } = string.Empty;

        public string align { get; set; } = string.Empty;
    }
}
