// Stand-in for the Unity engine: WWW (a file:// URL on this machine is read; an http(s) URL is answered with the file at its host
// and path, the query ignored, under the folder WEB_SERVERS_DIR that stands in for the web servers; any other URL fails "not
// available": there is no network).
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly byte[] data;
		Texture2D tex;

		public WWW(string url)
		{
			this.url = url;
			Uri uri = null;
			string servers = Environment.GetEnvironmentVariable("WEB_SERVERS_DIR"), path;
			if (url != null && Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile)
			{
				try { data = File.ReadAllBytes(uri.LocalPath); }
				catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException) { error = "Couldn't open file " + uri.LocalPath; }
			}
			else if (uri != null && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps) && !string.IsNullOrEmpty(servers)
				&& File.Exists(path = Path.Combine(servers, uri.Host, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/'))))
				data = File.ReadAllBytes(path);
			else error = "Cannot connect to destination host: not available (no network)";
		}

		public string url { get; }
		public string error { get; }
		public override bool keepWaiting => false;
		public string text => data != null ? Encoding.UTF8.GetString(data) : "";
		public Texture2D texture
		{
			get
			{
				if (tex == null && data != null) { tex = new Texture2D(2, 2); tex.LoadImage(data); }
				return tex;
			}
		}
		public void Dispose() { }
	}
}
