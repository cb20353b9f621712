/*
 * Completes a finished CWebRequest. It ends the async operation or calls GetResponse, then reads
 * the whole body as text. It stores cookies with CWebRequestManager when there was no error and
 * parses the body into a CJsonValue. On a protocol error the server's error response is still
 * read, so error text and a body can both be present.
 */
using System.Net;
using System.IO;

public class CWebResponse
{
	public CWebResponse(CWebRequest orgRequest)
	{
		// Returning early leaves m_orgRequest null, so sCustomInfos is null and json stays empty.
		if (orgRequest == null || !orgRequest.isDone) { return; }

		m_orgRequest = orgRequest;
		var request  = m_orgRequest.nativeRequest;

		try
		{
			if (m_orgRequest.asyncResult != null)
			{
				// Blocks until the response is available if the async operation has not finished.
				m_response = request.EndGetResponse(m_orgRequest.asyncResult) as HttpWebResponse;
			}
			else
			{
				m_response = request.GetResponse() as HttpWebResponse;
			}
		}
		catch (WebException e)
		{
			// Only a ProtocolError carries the server's response, such as a 404 or 500 status.
			// Timeouts and connection failures leave m_response null.
			if (e.Status == WebExceptionStatus.ProtocolError)
			{
				m_response = e.Response as HttpWebResponse;
			}

			m_sError = e.Message;
		}

		if (m_response != null)
		{
			// Server response string
			using (var sr = new StreamReader(m_response.GetResponseStream()))
			{
				m_sJSON = sr.ReadToEnd();
			}

			// Cookies are saved only for error-free responses, so an error body is read but its
			// cookies are not kept.
			if (string.IsNullOrEmpty(m_sError) && m_response.Cookies != null)
			{
				CWebRequestManager.SetCookies(m_orgRequest.sURL, m_response.Cookies);
			}

			m_jsonValue = new CJsonValue(m_sJSON);
		}
	}

	public CWebRequest orgRequest  { get { return m_orgRequest; } }
	public HttpWebResponse nativeResponse { get { return m_response;  } }
	public string json
	{
		get
		{
			return m_sJSON;
		}
	}

	public CJsonValue jsonValue { get { return m_jsonValue;  } }
	/// <summary>
	/// A protocol-error response is non-null but not OK, so IsOK is false for it.
	/// </summary>
	public bool       IsOK      { get { return m_response != null && m_response.StatusCode == HttpStatusCode.OK; } }
	public string     error     { get { return m_sError; } }

	public string[]	  sCustomInfos { get { return (m_orgRequest != null) ? m_orgRequest.sCustomInfos : null; } }

	~CWebResponse()
	{
		if (m_response != null)
		{
			// Note: You must close the HttpWebResponse object manually. .NET will is
			//       suffer connection pool issue after 19 transactions that prevent
			//       your app sending any request to server anymore!
			m_response.Close();
		}
	}

	private CWebRequest m_orgRequest = null;
	private HttpWebResponse m_response = null;
	private string m_sJSON = string.Empty;
	/// <summary>
	/// Starts as an empty CJsonValue, so jsonValue is never null even when no response arrived.
	/// </summary>
	private CJsonValue m_jsonValue = new CJsonValue();
	private string m_sError = string.Empty;
}
