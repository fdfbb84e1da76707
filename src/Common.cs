using System;
using System.Net;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.Globalization;
using System.IO.Compression;

namespace PandaTVRecorder
{
	internal class Common
	{
		
		private static int OF_READWRITE = 2;

		private static int OF_SHARE_DENY_NONE = 64;

		private static readonly IntPtr HFILE_ERROR = new IntPtr(-1);

		[DllImport("kernel32.dll")]
		private static extern IntPtr _lopen(string lpPathName, int iReadWrite);

		[DllImport("kernel32.dll")]
		private static extern bool CloseHandle(IntPtr hObject);

		public static bool VerifyFileIsOpen(string strfilepath)
		{
			if (!File.Exists(strfilepath))
			{
				return false;
			}
			// A failed open (HFILE_ERROR) is reported as "in use", even if it failed for another
			// reason; a successful handle is closed at once.
			IntPtr handle = _lopen(strfilepath, OF_READWRITE | OF_SHARE_DENY_NONE);
			if (handle.Equals(HFILE_ERROR))
			{
				return true;
			}
			CloseHandle(handle);
			return false;
		}

		public static string DeUnicode(string s)
		{
			Regex regex=  new Regex("\\\\u([0-9a-fA-F]{4})", RegexOptions.Compiled);
			return regex.Replace(s, delegate(Match m)
			{
				short num = 0;
				string result;
				// Four hex digits always fit a short through two's complement, so "FFFF" gives -1,
				// which casts back to U+FFFF.
				if (!short.TryParse(m.Groups[1].Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out num))
				{
					result = m.Value;
				}
				else
				{
					result = ((char)num).ToString();
				}
				return result;
			});
		}

		public static string HttpGetConnectToServerFor(string serverUrl)
		{
			HttpWebResponse httpWebResponse = null;
			try
			{
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(serverUrl);
				httpWebRequest.ContentType = "application/json";
				httpWebRequest.Method = "GET";
				httpWebRequest.Timeout = 15000;
				httpWebRequest.ServicePoint.Expect100Continue = false;
				httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
				Stream stream = httpWebResponse.GetResponseStream();
				// Gzip is detected only from the Content-Encoding header, not from the body.
				if (httpWebResponse.ContentEncoding.ToLower().Contains("gzip"))
				{
					stream = new GZipStream(stream, CompressionMode.Decompress);
				}
				StreamReader streamReader = new StreamReader(stream, Encoding.UTF8);
				string result = streamReader.ReadToEnd();
				streamReader.Close();
				return result;
			}
			catch
			{
			}
			finally
			{
				httpWebResponse?.Close();
			}
			// Any exception returns an empty string, so callers cannot tell a failure from an
			// empty body.
			return string.Empty;
		}

		public static string GetSize(double size)
		{
			string result;
			// Each tier divides by 1024, so 1536 gives "1.50K" and 3145728 gives "3.00M".
			if (size < 1024.0)
			{
				result = size + "字节";
			}
			else
			{
				if (size < 1048576.0)
				{
					result = (size / 1024.0).ToString("0.00") + "K";
				}
				else
				{
					if (size < 1073741824.0)
					{
						result = (size / 1024.0 / 1024.0).ToString("0.00") + "M";
					}
					else
					{
						result = (size / 1024.0 / 1024.0 / 1024.0).ToString("0.00") + "G";
					}
				}
			}
			return result;
		}

		public static Stream HTTPGetFLV(string url)
		{
			HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
			httpWebRequest.ContentType = "application/json";
			httpWebRequest.Method = "GET";
			httpWebRequest.Timeout = 5000;
			httpWebRequest.KeepAlive = true;
			httpWebRequest.ServicePoint.Expect100Continue = false;
			// Failures throw to the caller here. The response is never closed, so the caller must
			// dispose the returned stream.
			HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
			Stream stream = httpWebResponse.GetResponseStream();
			if (httpWebResponse.ContentEncoding.ToLower().Contains("gzip"))
			{
				stream = new GZipStream(stream, CompressionMode.Decompress);
			}
			return stream;
		}
	}
}
