/*
 * Holds the separator, line ending, quote and escaped-quote strings and the UTF-8 encoding that
 * the CSV reader and writer share, plus char and array forms derived from those strings.
 */
using System.Text;

namespace Minotec.BenchmarkUtility.Monitoring {
/**
 * Constants for CSV files.
 */
public class CsvConstants {

    #region Constants
	
    /// <summary>
    /// These static readonly fields read the const strings declared below. Const values are fixed
    /// at compile time, so the declaration order does not matter here.
    /// </summary>
    public static readonly char[] LINEFEED_CHARS = LINEFEED.ToCharArray();
    public static readonly char[] SEPARATOR_CHARS = SEPARATOR.ToCharArray();

    public static readonly char SEPARATOR_CHAR = SEPARATOR[0];
    public static readonly char QUOTE_CHAR = QUOTE[0];

    // We need to have an array of escape strings for string.Split
    public static readonly string[] QUOTE_ESCAPED_STRINGS = {QUOTE_ESCAPED};

    public static readonly Encoding ENCODING = Encoding.UTF8;

    public const string SEPARATOR = ";";

    public const string LINEFEED = "\r\n";

    public const string QUOTE = "\"";
    public const string QUOTE_ESCAPED = "\"\"";

    #endregion // Constants

}

}
