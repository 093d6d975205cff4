// Engine stand-in: WWW, for a file:// URL (the OBB expansion file). The load is done at once; error is null when the
// file exists, else says why.
using System.IO;

namespace UnityEngine
{
	public class WWW
	{
		public bool isDone { get { return true; } }
		public string error { get; private set; }

		WWW(string url)
		{
			if (!url.StartsWith("file://")) error = "unsupported URL " + url;
			else if (!File.Exists(url.Substring(7))) error = "Couldn't open file " + url.Substring(7);
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
	}
}
