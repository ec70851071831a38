/*
 * A small HTTP client that keeps one cookie store across calls. Cookies set by a response to
 * Request, such as a form post, are sent again on later DownloadHtml and DownloadFile calls on the
 * same instance. Each method builds a fresh HttpWebRequest.
 */
using System;
using System.Net;
using System.Text;
using System.IO;

namespace Down
{
	/// <summary>
	/// SRWebClient 模拟浏览器访问指定的网页
	/// </summary>
	public class SRWebClient
	{
		/// <summary>
		/// One container per instance; separate SRWebClient objects do not share cookies.
		/// </summary>
		private CookieContainer  cookie;
		/// <summary>
		/// SRWebClient 的构造函数
		/// </summary>
		public SRWebClient()
		{
			cookie = new CookieContainer();
		}

		/// <summary>
		/// 下载指定URL的HTML内容并返回HTML
		/// </summary>
		/// <param name="URL">指定的URL</param>
		/// <returns>返回下载的HTML内容</returns>
		public string DownloadHtml(string URL)
		{
			HttpWebRequest Request = WebRequest.Create(URL) as HttpWebRequest;
			Request.CookieContainer = cookie;
			// Redirects are not followed, so the body of a 3xx reply is itself returned, and any
			// cookies it sets are kept.
			Request.AllowAutoRedirect = false;
			WebResponse Response = Request.GetResponse();
			string Html="";
			Stream resStream=Response.GetResponseStream();
			// Decodes with Encoding.Default, the system code page on .NET Framework, whatever
			// charset the server declares.
			StreamReader sr=new StreamReader(resStream,Encoding.Default);
			try
			{
				Html = sr.ReadToEnd();
			}
			catch(Exception e)
			{
				// Callers see a plain Exception that carries only the original message.
				throw new Exception(e.Message);
			}
			finally
			{
				Response.Close();
				sr.Close();
			}
			return Html;
		}

		/// <summary>
		/// 下载一个文件并保存到指定的文件路径
		/// </summary>
		/// <param name="FileURL">要下载的文件的URL</param>
		/// <param name="FileSavePath">文件保存的路径</param>
		/// <returns>文件的大小(long)</returns>
		public long DownloadFile(string FileURL,string FileSavePath)
		{
            long length = 0;

			HttpWebRequest Request = WebRequest.Create(FileURL) as HttpWebRequest;
			Request.CookieContainer = cookie;
			Request.AllowAutoRedirect = true;
			HttpWebResponse Response = Request.GetResponse() as HttpWebResponse;
			Stream ResponseStream=Response.GetResponseStream();
			try
			{
				// ContentLength is -1 when the server sends no length, so the value returned is
				// the header value and not the number of bytes written.
				length = Response.ContentLength;
				int BufferSize=512;
				byte[] readBuffer=new byte[BufferSize];
				int realSize=0;
				realSize=ResponseStream.Read(readBuffer,0,BufferSize);
				// The file is created only after the first read succeeds, and File.Create
				// overwrites any existing file at that path.
				FileStream SaveFileStream=File.Create(FileSavePath);
				try
				{
					while(realSize>0)
					{
						SaveFileStream.Write(readBuffer,0,realSize);
						realSize=ResponseStream.Read(readBuffer,0,BufferSize);
					}
				}
				finally
				{
					SaveFileStream.Close();
				}
			}
			catch(Exception e)
			{
				throw new Exception(e.Message);
			}
			finally
			{
				Response.Close();
				ResponseStream.Close();
			}
			return length;
		}

		/// <summary>
		/// 传送请求数据
		/// </summary>
		/// <param name="RequestPageURL">要传送数据的URL</param>
		/// <param name="Data">传送数据的对象</param>
		public void Request(string RequestPageURL,RequestData Data)
		{
			string URL=RequestPageURL;
			HttpWebRequest Request = WebRequest.Create(URL) as HttpWebRequest;
			HttpWebResponse Response;
			string req=Data.GetData();
			Request.Referer = RequestPageURL;
			Request.AllowAutoRedirect = false; 
			Request.UserAgent="Mozilla/4.0 (compatible; MSIE 6.01; Windows NT 5.0)";
			Request.CookieContainer=cookie;
			Uri myUri =  new Uri(URL);
			// A non-empty body makes this a form-encoded POST. Empty data, the RequestData
			// default, sends a plain GET.
			if(req.Length>0)
			{
				Request.ContentType = "application/x-www-form-urlencoded";
				Request.Method = "POST";
				byte[] ReqBytes = Encoding.Default.GetBytes(req);
				Request.ContentLength = ReqBytes.Length;
				Stream ReqStream = Request.GetRequestStream();
				ReqStream.Write(ReqBytes, 0, ReqBytes.Length);
				ReqStream.Close();
			}
			Response = Request.GetResponse() as HttpWebResponse;
			// The body is discarded. The call matters only for the cookies it stores and for
			// GetResponse throwing on error statuses.
			Response.Close();
		}
	}
}
