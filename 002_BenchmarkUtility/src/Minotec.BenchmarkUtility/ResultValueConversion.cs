/*
 * Turns result text or XML element text into long or double values and formats numbers back into
 * strings that do not depend on the culture. Each parser comes in a nullable form that returns
 * null when the text cannot be read. Each also has an overload that returns a default value
 * supplied by the caller. Callers that want a default should use those overloads instead of
 * checking for null.
 */
using System;
using System.Xml.Linq;
using System.Globalization;

namespace Minotec.BenchmarkUtility
{
    public class ResultValueConversion
    {
        /// <summary>
        /// Uses the current culture's integer rules, so null, empty, fractional or out-of-range
        /// text returns null, for example "4.2" or "9223372036854775808".
        /// </summary>
        public static long? ParseToLong(string str)
        {
            long result;
            if( long.TryParse( str, out result ) )
            {
                return result;
            }
            else
            {
                return null;
            }
        }
        public static long ParseToLong( string str, long defaultValue )
        {
            var converted = ParseToLong( str );
            return converted != null ? converted.Value : defaultValue;
        }

        /// <summary>
        /// Parses with the invariant culture, so the dot is the decimal point and a comma is read
        /// as a group separator: "1,234.5" gives 1234.5 and "1.5e3" gives 1500.
        /// </summary>
        public static Double? ParseToDouble( string str )
        {
            Double result;
            if( Double.TryParse( str, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result ) )
            {
                return result;
            }
            else
            {
                return null;
            }
        }

        public static Double ParseToDouble( string str, Double defaultValue )
        {
            var converted = ParseToDouble( str );

            return converted != null ? converted.Value : defaultValue;
        }

        /// <summary>
        /// A null element gives defaultValue; otherwise the element's Value text goes through the
        /// same invariant parse.
        /// </summary>
        public static Double ParseToDouble( XElement element, Double defaultValue )
        {
            if( element != null )
            {
                return ParseToDouble( element.Value, defaultValue );
            }
            return defaultValue;
        }

        /// <summary>
        /// Always gives five decimals with a dot, for example 2.5 becomes "2.50000".
        /// </summary>
        public static string FormatStandardResult( Double value )
        {
            return value.ToString( "F5", CultureInfo.InvariantCulture );
        }

        /// <summary>
        /// Gives plain digits with no group separators, for example -1200 becomes "-1200".
        /// </summary>
        public static string FormatStandardResult( long value )
        {
            return value.ToString( "D", CultureInfo.InvariantCulture );
        }
    }
}
