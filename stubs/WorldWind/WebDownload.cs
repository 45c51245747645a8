// Stands in for the World Wind globe engine's downloader (WebDownload). It downloads with the
// framework's own WebClient.
using System;
using System.IO;
using System.Net;

namespace WorldWind.Net
{
	public enum DownloadType
	{
		Unspecified
	}

	public delegate void DownloadCompleteHandler(WebDownload wd);

	public class WebDownload
	{
		public string Url;
		public DownloadType DownloadType;
		public DownloadCompleteHandler CompleteCallback;
		/// <summary>
		/// Why the last download failed; null after a success.
		/// </summary>
		public Exception Exception;

		public WebDownload(string url)
		{
			Url = url;
		}

		/// <summary>
		/// Downloads Url into the file, synchronously. A failure is kept in Exception, no file is
		/// written, CompleteCallback is called, and then the failure is thrown.
		/// </summary>
		public void DownloadFile(string destinationFile)
		{
			Exception = null;
			try
			{
				using (WebClient client = new WebClient())
				{
					byte[] data = client.DownloadData(Url);
					File.WriteAllBytes(destinationFile, data);
				}
			}
			catch (Exception caught)
			{
				Exception = caught;
			}
			if (CompleteCallback != null)
				CompleteCallback(this);
			if (Exception != null)
				throw Exception;
		}
	}
}
