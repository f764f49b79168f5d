using System;
using System.Collections.Generic;
using System.IO; // Stream, StreamReader, TextReader
using System.Linq; // Select
using System.Text.RegularExpressions; // Regex

namespace Minotec.BenchmarkUtility.Monitoring {
/// <summary>
/// Reads the layout CsvWriter produces: one header row of key names, then one row per sample index.
/// Neither Reader nor Input is disposed here.
/// </summary>
public class CsvParser {

    #region Variables

    public readonly MonitoringData Data;
    public readonly Stream Input;
    public readonly StreamReader Reader;            
    private int lineNumber;

    #endregion // Variables

    public CsvParser(Stream input) {
        this.Input = input;
        this.Data = new MonitoringData();
        Reader = new StreamReader(input, CsvConstants.ENCODING);
    }

    public CsvParser Read() {
        // parse from input to Data

        string[] line0 = ReadAndSplitLine();
        // Empty input yields empty Data rather than an error.
        if (line0 == null) {
            return this;
        }
        List<SeriesKey> keys = line0
            .Select(keyName => SeriesKeyUtil.parseByName(keyName))
            .ToList();
        int sampleIndex = 0;
        string[] values;
        for (values = ReadAndSplitLine();
            values != null; values = ReadAndSplitLine()) {
            if (values != null) {
                // A row may be shorter than the header, since CsvWriter drops trailing empty
                // cells. Cell i always belongs to the key in column i.
                for (int i = 0; i < values.Length; ++i) {
                    SeriesKey key = keys[i];
                    string value = values[i];
                    Data.AddSample(sampleIndex, key, value);
                }
            }
            // Advances on every row, an empty one included, so the row count stays aligned with
            // the sample index CsvWriter wrote.
            ++sampleIndex;
        }
        return this;
    }

    private string[] ReadAndSplitLine() {
        string line = ReadLine();
        if (line == null) return null;
        return SplitLine(line, lineNumber);
    }

    private string ReadLine() {
        // Incremented before reading, so the number in error messages is 1-based.
        ++lineNumber;
        return Reader.ReadLine();
    }

    /// <summary>
    /// Split line at semicolons that are not inside quotes.
    /// 
    /// If the pieces begin and end with quotation mark, then it 
    /// removes those enclosing marks.
    /// 
    /// If the piece does not begin and end with quotation mark, then
    /// it is left as is.
    /// 
    /// If the piece begins with quotation mark but doesn't end with
    /// quotation mark, then an exception is thrown.
    /// </summary>
    public static string[] SplitLine(string line, int lineNumber) {
        // cleanup
        line = line.TrimEnd(CsvConstants.LINEFEED_CHARS);
        // invariant: line does not contain linefeeds
        if (line == null) {
            return null;
        }
        if (line.Length == 0) {
            return new string[0];
        }
        // A separator is inside quotes when an odd number of quotes follows it.
        string[] pieces = Regex.Split(line, CsvConstants.SEPARATOR + "(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)");

        // Remove quotes
        string[] values = pieces
            .Select(piece => RemoveQuotes(piece, lineNumber))
            .ToArray();
        return values;
    }

    public static string RemoveQuotes(string piece, int lineNumber) {
        if (piece == null) {
            return null;
        }
        if (piece.Length == 0) {
            // An empty cell reads as null, which MonitoringData treats as not stored.
            return null;
        }

        if (piece[0] == CsvConstants.QUOTE_CHAR) {
            if (piece[piece.Length - 1] != CsvConstants.QUOTE_CHAR) {
                throw new ArgumentException("Ending quote missing on a column on line "
                    + lineNumber);
            }
            // Example: "a""b" loses its outer quotes to become a""b. It splits at the doubled
            // quote into a and b and is joined back as a"b.
            piece = piece.Substring(1, piece.Length - 2);
            if (piece.Contains(CsvConstants.QUOTE_CHAR)) {
                // If quotes appear within quoted expression,
                // they are doubled to preserve the meaning.

                // That means that when reading:
                // 1) System.String.Split doesn't split at double quotes
                // 2) there should never be single quotes left

                string[] pieces =
                    piece.Split(CsvConstants.QUOTE_ESCAPED_STRINGS,
                        StringSplitOptions.None);

                // Quotes that are not inside doubled quotes cause
                // exception.
                foreach (string p in pieces) {
                    if (p.Contains("\"")) {
                        throw new ArgumentException(
                            "Quote incorrectly quoted on a column on line "
                            + lineNumber);
                    }
                }

                return string.Join(CsvConstants.QUOTE, pieces);
            }
            return piece;
        }

        if (piece.Contains(CsvConstants.QUOTE_CHAR)) {
            throw new ArgumentException(
                "Data contains quotes but whole column entry is not quoted on line "
                + lineNumber);
        }
        return piece;
    }

}

}
