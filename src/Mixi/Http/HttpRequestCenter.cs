/*
 * Downloads pages over HTTP and hands the parts of each page that match a pattern to listeners.
 * HttpRequestCenter is a process-wide singleton. It gives out one HttpPage per URL and owns the
 * cookie container that every request shares, which it fills at construction with the session
 * cookie read from the Windows cookie store. HttpPage.Download runs the fetch on a worker thread
 * and waits for it. It then passes the body to each DownloadCompleteEvent in EventList whose
 * CompleteRange pattern matches. A page fetched less than a minute earlier is not fetched again
 * and raises no events.
 */
using System;
using System.Collections;
using Mixi;
using System.Net;
using System.Resources;
using System.Security.Permissions;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

using mixibrowse;

namespace Mixi.Http
{
    /// <summary>
    /// Pairs a regular expression with a handler. CompleteRange must be set before any of the
    /// matching methods is called, and each of them builds a new Regex from it on every call.
    /// </summary>
    public class DownloadCompleteEvent
    {
        private String completeRange;
        public string CompleteRange
        {
            get { return completeRange; }
            set { completeRange = value; }
        }

        public bool IsCompleted(string html)
        {
            Regex re = new Regex(completeRange);
            Match m = re.Match(html);
            return m.Success;
        }

        /// <summary>
        /// Returns the first match, or null when nothing matches. For the pattern
        /// "&lt;b&gt;.*?&lt;/b&gt;" and the html "a&lt;b&gt;x&lt;/b&gt;", it returns
        /// "&lt;b&gt;x&lt;/b&gt;".
        /// </summary>
        public string GetCompletedHtml(string html)
        {
            Regex re = new Regex(completeRange);
            Match m = re.Match(html);
            if(!m.Success)
                return null;
            else
                return (m.Value);
        }
        
        public event DownloadCompleteHandler DownloadComplete = null;

        /// <summary>
        /// The handler gets only the matched text, not the whole page. CallDownloadCompleteEvent
        /// checks IsCompleted before calling this, so the match has already succeeded here.
        /// </summary>
        public void DoCompleteEvent(string html, HttpPage request, HttpPageRequestType type)
        {
            Regex re = new Regex(completeRange);
            Match m = re.Match(html);
            DownloadComplete(m.Value, request, type);
        }
    }

    /// <summary>
    /// HTTPページオブジェクトです
    /// </summary>
    public class HttpPage
    {
        private string url;
        private string contents;
		/// <summary>
		/// MinValue makes the first Download always fetch, because the one-minute cache check can't
		/// pass against it.
		/// </summary>
		private DateTime lastUpdate = DateTime.MinValue;

        /// <summary>
        /// Moves through WAITRESPONSE and DOWNLOADING to COMPLETE or ERROR inside DownloadSync.
        /// Stop puts it back to NOTYET.
        /// </summary>
        private HttpPageState state;

        private Exception exception;
        private string log;

        private Thread thread = null;

		public HttpWebRequest Request
		{
			get { return request; }
			set { request = value; }
		}
		private HttpWebRequest request = null;

		public HttpWebResponse Response
		{
			get { return response; }
			set { response = value; }
		}
		private HttpWebResponse response = null;

        public ArrayList EventList
        {
            get { return eventList; }
            set { eventList = value; }
        }
		/// <summary>
		/// Holds listeners that are matched against each completed download. A listener that fires
		/// is removed from the copy made in Download, not from this list, so it stays here for
		/// later downloads.
		/// </summary>
		private ArrayList eventList;

//		empty contentsは接続中であることの知らせでもあるので、
//		読み込みが始まる前にこれを取っても空しか帰ってこない
		public String Contents
        {
            get { return contents; }
            set {}
        }

		public DateTime LastUpdate
        {
            get { return lastUpdate; }
            set {}
        }

		private bool logFlag = true;

		public bool LogFlag
        {
			get { return logFlag; }
			set { logFlag = value; }
        }

        public String Log
        {
            get { return log; }
        }

		public event HttpLogUpdateHandler LogUpdate = null;

		public HttpPage(String url)
		{
			this.url = url;

			this.state = HttpPageState.NOTYET;
			eventList = new ArrayList();
        }

        /// <summary>
        /// Does nothing when LogFlag is off. Otherwise it joins lines with CRLF and raises
        /// LogUpdate with only the new line.
        /// </summary>
        private void AppendLog(string line)
        {
			if(!logFlag) return;
			if(log != "") log = log + "\r\n";
            log = log + line;
            LogUpdate(this, line);
        }

		/// <summary>
		/// Runs on the worker thread. Failures are stored in exception and state instead of being
		/// thrown, so that Download can rethrow them on the caller's thread. The body is always
		/// decoded as EUC-JP, whatever the response declares.
		/// </summary>
		private void DownloadSync()
		{
			try
			{
				state = HttpPageState.WAITRESPONSE;
				response = null;
				AppendLog("サーバーからの応答を待っています...");
				request = (HttpWebRequest)WebRequest.Create(url);

				//とりあえず10秒
				request.Timeout = 10 * 1000;

				// Sharing the center's container sends the stored session cookie and keeps any
				// cookies the server sets for later requests.
				request.CookieContainer = HttpRequestCenter.Instance.CookieContainer;
				response =
					(HttpWebResponse)request.GetResponse();

				AppendLog("サーバーからの応答がありました");
				state = HttpPageState.DOWNLOADING;
				Encoding enc = Encoding.GetEncoding("EUC-JP");
				StreamReader sr = new StreamReader(response.GetResponseStream(), enc);

				AppendLog("ダウンロードを開始します");
				contents = sr.ReadToEnd();
				AppendLog("ダウンロード終了しました");
				state = HttpPageState.COMPLETE;
				lastUpdate = DateTime.Now;
			}
			catch(Exception e)
			{
				exception = e;
				state = HttpPageState.ERROR;
			}
			finally
			{
				// Closes the response whether the read succeeded or failed.
				if(response != null)
					response.Close();
			}
		}

        /// <summary>
        /// Blocks the caller until the worker ends, so events fire and errors are rethrown on the
        /// calling thread.
        /// </summary>
        public void Download(HttpPageRequestType type)
        {
			// Throws while a download is in WAITRESPONSE or DOWNLOADING.
			if(state != HttpPageState.NOTYET && state != HttpPageState.ERROR && state != HttpPageState.COMPLETE)
			{
				throw new Exception("現在ダウンロード中です");
			}

			// A page asked for again 30 seconds after it completed is served from contents, and no
			// events are raised.
			if(DateTime.Now - lastUpdate < TimeSpan.FromMinutes(1.0))
			{
				AppendLog("前回ダウンロードしたキャッシュを利用します");
				return;
			}

			// The log is cleared only when a real fetch happens. A cache hit appends to the
			// previous log.
			log = "";

			thread = new Thread(new ThreadStart(DownloadSync));
			thread.Start();
			while(thread.IsAlive)
			{
				Thread.Sleep(0);
			}
			thread = null;

			if(state == HttpPageState.COMPLETE)
			{
				// ダウンロード終了
				
				ArrayList eventList = (ArrayList)this.eventList.Clone();
				CallDownloadCompleteEvent(eventList, type);
			}
			else if(state == HttpPageState.ERROR)
			{
				throw exception;
			}
		}

		/// <summary>
		/// Loops over an array snapshot, so removing entries from the list inside the loop is
		/// allowed. Entries that aren't DownloadCompleteEvent are skipped.
		/// </summary>
		private void CallDownloadCompleteEvent(ArrayList completeEventList, HttpPageRequestType type)
		{
			foreach(object obj in completeEventList.ToArray())
			{
				if(obj is DownloadCompleteEvent)
				{
					DownloadCompleteEvent comp = (DownloadCompleteEvent)obj;
					if(comp.IsCompleted(contents))
					{
						comp.DoCompleteEvent(contents, this, type);
						completeEventList.Remove(obj);
					}
				}
			}
		}

		// 戻り値はキャンセルしたかどうか
		public bool Stop()
		{
			// Returns false when no download is running. Otherwise it waits up to one second for
			// the aborted worker and clears contents, so the page reads as not downloaded.
			if(thread != null && thread.IsAlive)
			{
				//なんかAbortだとメモリリークが起こるらしいのでjoinするように修正

				thread.Abort();
				thread.Join(1000);
				
				contents = "";
				state = HttpPageState.NOTYET;

				return true;
			}
			return false;
		}
    }


	/// <summary>
	/// Keeps one HttpPage per URL for the life of the process. Download state, cache time and
	/// listeners are therefore shared by every caller that asks for the same URL.
	/// </summary>
	public class HttpRequestCenter
	{
		public static readonly HttpRequestCenter Instance = new HttpRequestCenter();

        [System.Runtime.InteropServices.DllImport("wininet.dll", EntryPoint="InternetGetCookie")]
        private static extern bool InternetGetCookie(string url, string name, System.Text.StringBuilder data, ref uint size);
        public CookieContainer CookieContainer
        {
            get { return cookieContainer; }
        }

        private Hashtable pageTable;
		private CookieContainer cookieContainer;

		#region Constructor

		private HttpRequestCenter()
		{
			pageTable = new Hashtable();
            cookieContainer = new CookieContainer();
            GetCookie();
		}

		#endregion

        #region method

        public HttpPage GetHttpPage(string url)
        {
            // Keys are compared as exact strings, so URLs that differ only in case or a trailing
            // slash get separate pages.
            if (pageTable.Contains(url))
            {
                return (HttpPage)pageTable[url];
            }
            else
            {
                HttpPage page = new HttpPage(url);
                pageTable[url] = page;
                return page;
            }
        }

		#endregion

		#region private method

        // mixi関連のクッキーを探し出して cookieContainer に入れる
        private void GetCookie()
        {
            // 256 characters is only the starting buffer size. If the store has no matching
            // cookie, strCookie won't start with the name, and the container stays empty.
            uint cookieDataSize = 256;
            System.Text.StringBuilder cookieData = new System.Text.StringBuilder((int)cookieDataSize);

            InternetGetCookie("http://mixi.jp/", "BF_SESSION", cookieData, ref cookieDataSize);

            string strCookie = cookieData.ToString();

            if (strCookie.StartsWith("BF_SESSION="))
            {
                // The store answers every cookie of the site, "BF_SESSION=<session id>; <name>=<value>",
                // so the session id ends at the first ';'. The cookie gets path=/; domain=mixi.jp.
                Cookie cookie = new Cookie("BF_SESSION",
                    strCookie.Substring("BF_SESSION=".Length).Split(';')[0], "/", "mixi.jp");
                cookieContainer.Add(cookie);
            }
        }
		#endregion
		
	}

}
