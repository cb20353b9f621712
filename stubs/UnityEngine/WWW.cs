// Part of the stand-in for the Unity engine: web requests. GET and POST are real HTTP requests through one
// shared HttpClient; the request starts in the constructor and isDone turns true once the whole response
// has been read (a coroutine that yields the WWW waits for that).
// Asset bundles: a Unity bundle can't be made here, so the stand-in's bundle is a plain zip archive of text files,
// each a text asset named after its file without the extension. LoadFromCacheOrDownload fetches it over HTTP like
// a GET and keeps it in the Cache folder of persistentDataPath under its URL and version, as Unity's cache does; a
// later call with the same URL and version loads that copy and downloads nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		private static readonly HttpClient s_pClient = new HttpClient();

		private readonly CancellationTokenSource m_pCancel = new CancellationTokenSource();
		private volatile bool m_bDone = false;
		private string m_sError = null;
		private byte[] m_aBytes = new byte[0];
		private Texture2D m_pTexture = null;
		private string m_sCacheFile = null;
		private Dictionary<string, byte[]> m_mapBundle = null;

		public string url { get; private set; }

		// GET.
		public WWW(string url)
		{
			this.url = url;
			_Send(() => new HttpRequestMessage(HttpMethod.Get, url));
		}

		// POST of the form's fields.
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			byte[] aData = form.data;
			string sContentType = (string)form.headers["Content-Type"];
			_Send(() =>
			{
				HttpRequestMessage pRequest = new HttpRequestMessage(HttpMethod.Post, url);
				pRequest.Content = new ByteArrayContent(aData);
				pRequest.Content.Headers.TryAddWithoutValidation("Content-Type", sContentType);
				return pRequest;
			});
		}

		private WWW()
		{
		}

		// The bundle of the URL at this version: the cached copy, or else downloaded and then cached.
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			WWW pWWW = new WWW();
			pWWW.url = url;
			pWWW.m_sCacheFile = Path.Combine(Application.persistentDataPath, "Cache", Uri.EscapeDataString(url) + "." + version);
			if (File.Exists(pWWW.m_sCacheFile))
			{
				pWWW.m_aBytes = File.ReadAllBytes(pWWW.m_sCacheFile);
				pWWW._ReadBundle();
				pWWW.m_bDone = true;
			}
			else
				pWWW._Send(() => new HttpRequestMessage(HttpMethod.Get, url));
			return pWWW;
		}

		public bool isDone { get { return m_bDone; } }

		// null on success; otherwise "<status code> <reason>" (as Unity, e.g. "404 Not Found") or the
		// message of the failure. Read it after isDone.
		public string error { get { return m_bDone ? m_sError : null; } }

		public byte[] bytes { get { return m_bDone ? m_aBytes : new byte[0]; } }

		// The body as UTF-8 text (a byte order mark is skipped).
		public string text
		{
			get
			{
				byte[] aBytes = bytes;
				int iStart = (aBytes.Length >= 3 && aBytes[0] == 0xEF && aBytes[1] == 0xBB && aBytes[2] == 0xBF) ? 3 : 0;
				return Encoding.UTF8.GetString(aBytes, iStart, aBytes.Length - iStart);
			}
		}

		// Images are not decoded: a blank placeholder texture.
		public Texture2D texture
		{
			get
			{
				if (m_pTexture == null)
					m_pTexture = new Texture2D();
				return m_pTexture;
			}
		}

		// The text assets of the archive (see LoadFromCacheOrDownload); null for any other request.
		public AssetBundle assetBundle { get { return m_bDone && m_mapBundle != null ? new AssetBundle(m_mapBundle) : null; } }

		// Stops a request still running.
		public void Dispose()
		{
			m_pCancel.Cancel();
		}

		// Form encoding as Unity does it: UTF-8, spaces as '+', other reserved characters as %XX.
		public static string EscapeURL(string s)
		{
			return WebUtility.UrlEncode(s);
		}

		public static string UnEscapeURL(string s)
		{
			return WebUtility.UrlDecode(s);
		}

		// The archive's files by name without extension (any case); data that is no archive throws.
		private void _ReadBundle()
		{
			Dictionary<string, byte[]> mapFiles = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
			using (ZipArchive pZip = new ZipArchive(new MemoryStream(m_aBytes)))
			{
				foreach (ZipArchiveEntry pEntry in pZip.Entries)
				{
					MemoryStream pData = new MemoryStream();
					using (Stream pStream = pEntry.Open())
						pStream.CopyTo(pData);
					mapFiles[Path.GetFileNameWithoutExtension(pEntry.Name)] = pData.ToArray();
				}
			}
			m_mapBundle = mapFiles;
		}

		// The request is built on the worker too, so a bad URL ends as an error, not an exception.
		private void _Send(Func<HttpRequestMessage> createRequest)
		{
			Task.Run(async () =>
			{
				try
				{
					using (HttpResponseMessage pResponse = await s_pClient.SendAsync(createRequest(), m_pCancel.Token))
					{
						m_aBytes = await pResponse.Content.ReadAsByteArrayAsync(m_pCancel.Token);
						if (!pResponse.IsSuccessStatusCode)
							m_sError = (int)pResponse.StatusCode + " " + pResponse.ReasonPhrase;
						else if (m_sCacheFile != null)
						{
							_ReadBundle();
							Directory.CreateDirectory(Path.GetDirectoryName(m_sCacheFile));
							File.WriteAllBytes(m_sCacheFile, m_aBytes);
						}
					}
				}
				catch (Exception e)
				{
					m_sError = e.Message;
				}
				m_bDone = true;
			});
		}
	}
}
