namespace UiCore.Code
{
	/// <summary>
	/// A named benchmark setting and its value as text.
	/// </summary>
	public interface ISetting
	{
		string Name();

		/// <summary>
		/// The value comes back already rendered as a string.
		/// </summary>
		string TextValue();
	}
}
