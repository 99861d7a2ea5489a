namespace PELRIMEX.Translate
{
	/// <summary>
	/// One text of the language files: its ID, the English source and its translation.
	/// </summary>
	public class Text
	{
		public int ID;
		public string From = Str.Empty;
		/// <summary>Empty while there is no translation.</summary>
		public string To = Str.Empty;
	}
}
