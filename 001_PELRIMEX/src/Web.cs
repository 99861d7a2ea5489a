using System.Net;

namespace PELRIMEX
{
	public static class Web
	{
		/// <summary>
		/// Asks the server for the file's headers only; any failure counts as missing.
		/// </summary>
		public static bool FileMissing(string url)
		{
			try
			{
				var r = WebRequest.Create(url);
				r.Method = "HEAD";
				using (r.GetResponse())
					return false;
			}
			catch (WebException)
			{
				return true;
			}
		}
	}
}
