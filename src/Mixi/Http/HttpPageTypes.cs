using System;

namespace Mixi.Http
{
	public delegate void DownloadCompleteHandler(string html, HttpPage request, HttpPageRequestType type);

	public delegate void HttpLogUpdateHandler(HttpPage page, string line);

	public enum HttpPageState
	{
		NOTYET,
		WAITRESPONSE,
		DOWNLOADING,
		COMPLETE,
		ERROR
	}

	/// <summary>
	/// Why a page is downloaded. The factory folders download for a sidebar update.
	/// </summary>
	public enum HttpPageRequestType
	{
		UPDATE
	}
}
