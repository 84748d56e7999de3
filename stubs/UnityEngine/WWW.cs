// Stand-in for the Unity engine: UnityEngine.WWW (reads file:// URLs, plain paths, and http(s) URLs through System.Net.Http).
using System;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

		byte[] m_bytes = new byte[0];
		string m_error;

		// The whole answer is read here, so the request is done when the caller first looks.
		public WWW(string url)
		{
			try
			{
				if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
				{
					using (HttpResponseMessage r = client.GetAsync(url).GetAwaiter().GetResult())
					{
						byte[] body = r.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
						if (r.IsSuccessStatusCode) m_bytes = body;
						else m_error = (int)r.StatusCode + " " + r.ReasonPhrase;
					}
				}
				else
				{
					string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
					if (File.Exists(path)) m_bytes = File.ReadAllBytes(path);
					else m_error = "Couldn't open file " + path;
				}
			}
			catch (Exception e)
			{
				m_error = e.Message;
			}
		}

		public bool isDone { get { return true; } }
		public string error { get { return m_error; } }
		public int bytesDownloaded { get { return m_bytes.Length; } }

		public string text
		{
			get
			{
				using (StreamReader r = new StreamReader(new MemoryStream(m_bytes), Encoding.UTF8, true))
					return r.ReadToEnd();
			}
		}

		public void Dispose()
		{
		}
	}
}
