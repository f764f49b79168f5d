/*
 * Writes MonitoringData to a stream as semicolon-separated UTF-8 text: first a header row of
 * quoted series names, then one row per sample index. Before anything is written, every key name
 * is parsed back through SeriesKeyUtil and must equal its key, so that a reader can rebuild the
 * same keys. Values are quoted only when they contain a quote or a separator, and trailing empty
 * cells are cut from each row.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Minotec.BenchmarkUtility.Monitoring {
/**
 * Class that knows how to write a CSV file to a Stream
 */
public class CsvWriter {

    #region Public variables

    public readonly MonitoringData Data;

    public readonly Stream Output;

    #endregion // Variables
    
    #region Constructors

    public CsvWriter(Stream output, MonitoringData data) {
        this.Output = output;
        this.Data = data;
    }
    #endregion // Constructor
        
    #region Methods

    public void Write() {
        KeySanityCheck();
        string separator = CsvConstants.SEPARATOR;
        string linefeed = CsvConstants.LINEFEED;
        string header = string.Join(separator,
                                   Data.Series.Values
                                   .Select(it => AddQuotes(it.Key.Name))
                                   .ToArray())
           + linefeed;
        Write(header);
        var valueCollection = Data.Series.Values;
        // The row count is the sample count of the longest series. With no series it is zero,
        // because Max would throw on an empty sequence.
        int count = valueCollection.Any() ? valueCollection.Max(series => series.Samples.Count) : 0;

        for (int sampleIndex = 0; sampleIndex < count; ++sampleIndex) {
            string[] values = Data.Series.Values
                                  .Select(series => AddQuotesIfNeeded(series.GetValue(sampleIndex)))
                                  .ToArray();
            // Only the leading cells up to the last non-empty one are joined. For example, values
            // {"1","",""} give a count of 1 and the line "1".
            string lineStr = string.Join(separator, values, 0, CountIncludingAllNonEmpty(values))
                + linefeed;
            Write(lineStr);
        }
    }

    /// <summary>
    /// Scans from the end and returns one past the index of the last non-null, non-empty value.
    /// When every value is empty it returns 1, so the row keeps a single cell.
    /// </summary>
    public static int CountIncludingAllNonEmpty(string[] values) {
        for (int i = values.Length; i > 0; --i) {
            int index = i - 1;
            string value = values[index];
            if (value != null && value.Length > 0) {
                return i;
            }
        }
        return 1;
    }

    /// <summary>
    /// Header names are always quoted, and any embedded quotes are doubled, so a"b is written as
    /// "a""b".
    /// </summary>
    public static string AddQuotes(string input) {
        if (input.Contains(CsvConstants.QUOTE)) {
            input = EscapeDoubleQuotes(input);
        }
        return CsvConstants.QUOTE + input + CsvConstants.QUOTE;
    }

    public static string AddQuotesIfNeeded(string input) {
        if (input == null) return "";
        if (input.Contains(CsvConstants.QUOTE)
            || input.Contains(CsvConstants.SEPARATOR)) {
            return CsvConstants.QUOTE + EscapeDoubleQuotes(input) + CsvConstants.QUOTE;
        } else return input;
    }

    public static string EscapeDoubleQuotes(string input) {
        return input.Replace(CsvConstants.QUOTE, CsvConstants.QUOTE_ESCAPED);
    }

    #endregion // public methods

    #region Helper methods

    /// <summary>
    /// Throws ArgumentException when a key name does not parse back to an equal key. This keeps
    /// headers out of the file that the parser would map to a different key.
    /// </summary>
    private void KeySanityCheck() {
        foreach (Series series in Data.Series.Values) {
            SeriesKey restored = SeriesKeyUtil.parseByName(series.Key.Name);
            if (restored == null || !restored.Equals(series.Key)) {
                throw new ArgumentException(
                        "MonitoringData contains key that does not have stable serialization: "
                        + series.Key + " " + series.Key.Name 
                        + " " + (restored != null ? restored.Name : "null"));
            }
        }
    }

    private void Write(string data) {
        Encoding encoding = CsvConstants.ENCODING;
        byte[] bytes = encoding.GetBytes(data);
        Output.Write(bytes, 0, bytes.Length);
    }

    #endregion
}

}
