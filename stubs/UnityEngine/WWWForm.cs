// Part of the stand-in for the Unity engine: the fields of an HTTP POST. Text fields alone are sent
// url-encoded; with binary data the form is sent as multipart/form-data.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		private class Field
		{
			public string m_sName;
			public byte[] m_aData;
			public string m_sFileName;   // null for a text field
			public string m_sMimeType;
		}

		private readonly List<Field> m_lstFields = new List<Field>();
		private readonly string m_sBoundary = "----UnityFormBoundary" + System.Guid.NewGuid().ToString("N");
		private bool m_bMultipart = false;

		public void AddField(string fieldName, string value)
		{
			m_lstFields.Add(new Field { m_sName = fieldName, m_aData = Encoding.UTF8.GetBytes(value ?? string.Empty) });
		}

		/// <summary>
		/// When the file name or MIME type is null, PNG data gets a .dat name and
		/// application/octet-stream here. Unity recognizes PNG contents and gives them a .png name
		/// and image/png.
		/// </summary>
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			m_lstFields.Add(new Field
			{
				m_sName = fieldName,
				m_aData = contents ?? new byte[0],
				m_sFileName = fileName ?? fieldName + ".dat",
				m_sMimeType = mimeType ?? "application/octet-stream"
			});
			m_bMultipart = true;
		}

		// Request headers for the body: its Content-Type.
		public Hashtable headers
		{
			get
			{
				Hashtable pHeaders = new Hashtable();
				pHeaders["Content-Type"] = m_bMultipart ? "multipart/form-data; boundary=" + m_sBoundary : "application/x-www-form-urlencoded";
				return pHeaders;
			}
		}

		// The request body.
		public byte[] data
		{
			get { return m_bMultipart ? _MultipartBody() : _UrlEncodedBody(); }
		}

		private byte[] _UrlEncodedBody()
		{
			StringBuilder oBuilder = new StringBuilder();
			foreach (Field pField in m_lstFields)
			{
				if (oBuilder.Length > 0)
					oBuilder.Append('&');
				oBuilder.Append(WWW.EscapeURL(pField.m_sName)).Append('=').Append(WWW.EscapeURL(Encoding.UTF8.GetString(pField.m_aData)));
			}
			return Encoding.UTF8.GetBytes(oBuilder.ToString());
		}

		private byte[] _MultipartBody()
		{
			MemoryStream oStream = new MemoryStream();
			foreach (Field pField in m_lstFields)
			{
				StringBuilder oHeader = new StringBuilder();
				oHeader.Append("--").Append(m_sBoundary).Append("\r\n");
				oHeader.Append("Content-Disposition: form-data; name=\"").Append(pField.m_sName).Append('"');
				if (pField.m_sFileName != null)
					oHeader.Append("; filename=\"").Append(pField.m_sFileName).Append("\"\r\nContent-Type: ").Append(pField.m_sMimeType);
				else
					oHeader.Append("\r\nContent-Type: text/plain; charset=utf-8");
				oHeader.Append("\r\n\r\n");
				byte[] aHeader = Encoding.UTF8.GetBytes(oHeader.ToString());
				oStream.Write(aHeader, 0, aHeader.Length);
				oStream.Write(pField.m_aData, 0, pField.m_aData.Length);
				oStream.Write(Encoding.UTF8.GetBytes("\r\n"), 0, 2);
			}
			byte[] aEnd = Encoding.UTF8.GetBytes("--" + m_sBoundary + "--\r\n");
			oStream.Write(aEnd, 0, aEnd.Length);
			return oStream.ToArray();
		}
	}
}
