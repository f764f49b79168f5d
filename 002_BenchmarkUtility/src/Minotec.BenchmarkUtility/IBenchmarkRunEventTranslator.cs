namespace Minotec.BenchmarkUtility
{
    /// <summary>
    /// Used by the BenchmarkLog class (and possibly other classes) to convert a <see cref="BenchmarkRunEventArgs"/> object to a more readable description
    /// which can be logged or in any way displayed to the user. Not all <see cref="BenchmarkRunEventArgs"/> object may have meaningful translations,
    /// which can be signified with null return values
    /// </summary>
    public interface IBenchmarkRunEventTranslator
    {
        /// <summary>
        /// May return null for events without a meaningful description; callers must skip those
        /// instead of logging null.
        /// </summary>
        string Translate(BenchmarkRunEventArgs args);
    }
}
