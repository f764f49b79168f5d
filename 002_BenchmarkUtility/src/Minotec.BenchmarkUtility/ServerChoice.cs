namespace Minotec.BenchmarkUtility
{
	/// <summary>
	/// The server the online interaction is directed to.
	/// </summary>
	public enum ServerChoice
	{
		/// <summary>
		/// Explicit values keep each choice's number fixed if members are reordered.
		/// </summary>
		Official = 0,
		Development = 1,
		Localhost = 2,
	}
}
