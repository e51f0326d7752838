// Stands in for Unity's UnityEngine.WWW and WWWForm: real HTTP on a background thread. A URL whose
// host is not this machine (127.0.0.1 / localhost) goes to the GAME_SERVER base URL instead
// (default http://127.0.0.1:8650), path and query kept. So that runs repeat, Engine.Step waits
// (up to 30 s) for every request started in an earlier frame before running the scripts: a
// request is always done in the frame after it starts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	/// <summary>
	/// The constructor adds the request to s_Pending and runs Run on a pool thread. Finish marks
	/// the request done and signals m_Finished, and until then the result getters hand out empty
	/// values. WaitForEarlierRequests waits on requests from earlier frames under one shared
	/// 30-second deadline, then removes every finished request from the list.
	/// </summary>
	public class WWW : IDisposable
	{
		static readonly List<WWW> s_Pending = new List<WWW>();
		const int TimeoutMs = 30000;

		readonly int m_Frame;
		readonly ManualResetEvent m_Finished = new ManualResetEvent(false);
		volatile bool m_Done;
		string m_Error;
		byte[] m_Bytes = new byte[0];
		readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
		Texture2D m_Texture;

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_Frame = Engine.frame;
			Uri target = Target(url);
			if (target == null) { m_Error = "malformed URL: " + url; Finish(); return; }
			lock (s_Pending) s_Pending.Add(this);
			ThreadPool.QueueUserWorkItem(_ => Run(target, postData, headers));
		}

		static Uri Target(string url)
		{
			Uri u;
			if (url == null || !Uri.TryCreate(url, UriKind.Absolute, out u) || (u.Scheme != "http" && u.Scheme != "https")) return null;
			if (u.Host == "127.0.0.1" || u.Host == "localhost") return u;
			string server = Environment.GetEnvironmentVariable("GAME_SERVER");
			if (string.IsNullOrEmpty(server)) server = "http://127.0.0.1:8650";
			return new Uri(server.TrimEnd('/') + u.PathAndQuery);
		}

		void Run(Uri target, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				var req = (HttpWebRequest)WebRequest.Create(target);
				req.Proxy = null;
				req.ServicePoint.Expect100Continue = false;
				req.Timeout = req.ReadWriteTimeout = TimeoutMs;
				req.Method = postData != null ? "POST" : "GET";
				string contentType = "application/x-www-form-urlencoded";
				if (headers != null)
					foreach (var h in headers)
					{
						if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
						else try { req.Headers[h.Key] = h.Value; } catch (ArgumentException) { }
					}
				if (postData != null)
				{
					req.ContentType = contentType;
					req.ContentLength = postData.Length;
					using (var s = req.GetRequestStream()) s.Write(postData, 0, postData.Length);
				}
				using (var resp = (HttpWebResponse)req.GetResponse()) Read(resp);
				m_Error = null;
			}
			catch (WebException ex) when (ex.Response is HttpWebResponse)
			{
				var resp = (HttpWebResponse)ex.Response;
				Read(resp);
				m_Error = (int)resp.StatusCode + " " + resp.StatusDescription;
				resp.Close();
			}
			catch (Exception ex)
			{
				m_Error = ex.Message;
			}
			Finish();
		}

		void Read(HttpWebResponse resp)
		{
			m_Headers["STATUS"] = "HTTP/" + resp.ProtocolVersion + " " + (int)resp.StatusCode + " " + resp.StatusDescription;
			foreach (string k in resp.Headers.AllKeys) m_Headers[k.ToUpperInvariant()] = resp.Headers[k];
			using (var s = resp.GetResponseStream())
			using (var ms = new MemoryStream())
			{
				s.CopyTo(ms);
				m_Bytes = ms.ToArray();
			}
		}

		void Finish() { m_Done = true; m_Finished.Set(); }

		public bool isDone { get { return m_Done; } }
		/// <summary>
		/// Only ever 0 or 1 here, jumping to 1 at completion; Unity's progress rises as the bytes
		/// arrive.
		/// </summary>
		public float progress { get { return m_Done ? 1f : 0f; } }
		public string error { get { return m_Done ? m_Error : null; } }
		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
		public string text { get { return m_Done ? Encoding.UTF8.GetString(m_Bytes) : ""; } }
		public Dictionary<string, string> responseHeaders { get { return m_Done ? m_Headers : new Dictionary<string, string>(); } }

		// A blank texture; the size is read from a PNG header when the body is a PNG.
		public Texture2D texture
		{
			get
			{
				if (m_Texture != null) return m_Texture;
				byte[] b = bytes;
				int w = 8, h = 8;
				if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
				{
					w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
					h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
				}
				return m_Texture = new Texture2D(w, h);
			}
		}

		/// <summary>
		/// Only removes the request from the pending list, so the transfer keeps running and
		/// Engine.Step no longer waits for it; Unity's Dispose aborts the download.
		/// </summary>
		public void Dispose() { lock (s_Pending) s_Pending.Remove(this); }

		internal static void WaitForEarlierRequests(int frame)
		{
			WWW[] pending;
			lock (s_Pending) pending = s_Pending.ToArray();
			DateTime deadline = DateTime.UtcNow.AddMilliseconds(TimeoutMs);
			foreach (var w in pending)
			{
				if (w.m_Frame >= frame) continue;
				int left = (int)Math.Max(0, (deadline - DateTime.UtcNow).TotalMilliseconds);
				w.m_Finished.WaitOne(left);
			}
			lock (s_Pending) s_Pending.RemoveAll(w => w.m_Done);
		}

		internal static void Reset() { lock (s_Pending) s_Pending.Clear(); }
	}

	public class WWWForm
	{
		readonly StringBuilder m_Data = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			if (m_Data.Length > 0) m_Data.Append('&');
			m_Data.Append(Escape(fieldName)).Append('=').Append(Escape(value ?? ""));
		}
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		public byte[] data { get { return Encoding.ASCII.GetBytes(m_Data.ToString()); } }

		static string Escape(string s)
		{
			var sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s))
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*') sb.Append(c);
				else if (c == ' ') sb.Append('+');
				else sb.Append('%').Append(((int)b).ToString("X2"));
			}
			return sb.ToString();
		}
	}
}
