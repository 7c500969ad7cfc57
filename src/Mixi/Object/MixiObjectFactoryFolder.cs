using System;
using System.Collections;
using System.Net;
using System.Text.RegularExpressions;

using Mixi.Http;

namespace Mixi.Object
{
	/// <summary>
	/// A folder whose children are made from a mixi list page, the page below http://mixi.jp/
	/// held in its "Page" value.
	/// </summary>
	public class MixiObjectFactoryFolder : MixiObjectComponent
	{
		// 0 or -1 means no limit on the children shown.
		public int MaxChildren = 0;

		public event LogUpdateHandler LogUpdate = null;

		public MixiObjectFactoryFolder()
		{
		}

		public MixiObjectFactoryFolder(string name, string page) : base(name, MixiObjectType.FOLDER)
		{
			this["Page"] = page;
		}

		/// <summary>
		/// Downloads the page and, when it holds the list, replaces the children with its entries.
		/// A page without the list, such as the login page, changes nothing. A failed download
		/// throws.
		/// </summary>
		public void Update()
		{
			HttpPage page = HttpRequestCenter.Instance.GetHttpPage("http://mixi.jp/" + this["Page"]);
			DownloadCompleteEvent complete = new DownloadCompleteEvent();
			complete.CompleteRange = (IsBbs ? "<table class=\"newBbs\">" : "<table class=\"newFriendDiary\">") + "[\\s\\S]*?</table>";
			complete.DownloadComplete += new DownloadCompleteHandler(page_DownloadComplete);
			HttpLogUpdateHandler lu = new HttpLogUpdateHandler(page_LogUpdate);

			page.EventList.Add(complete);
			page.LogUpdate += lu;
			try
			{
				page.Download(HttpPageRequestType.UPDATE);
			}
			finally
			{
				page.EventList.Remove(complete);
				page.LogUpdate -= lu;
			}
		}

		private bool IsBbs
		{
			get { return this["Page"] == "new_bbs.pl"; }
		}

		private void page_LogUpdate(HttpPage page, string line)
		{
			if(LogUpdate != null)
				LogUpdate(line);
		}

		/// <summary>
		/// Entries keep the visited state, and communities the open state, of the old children
		/// with the same Url.
		/// </summary>
		private void page_DownloadComplete(string html, HttpPage request, HttpPageRequestType type)
		{
			Hashtable old = new Hashtable();
			CollectByUrl(Children, old);
			ArrayList list = new ArrayList();

			if(IsBbs)
			{
				Hashtable communities = new Hashtable();
				foreach(Match m in Regex.Matches(html, "<a href=\"(?<url>view_bbs\\.pl\\?[^\"]*comm_id=(?<comm>\\d+)[^\"]*)\">(?<topic>[^<]*)</a> \\((?<community>[^<]*)\\)</td>"))
				{
					string comm = m.Groups["comm"].Value;
					MixiObjectComponent community = (MixiObjectComponent)communities[comm];
					if(community == null)
					{
						community = new MixiObjectComponent(WebUtility.HtmlDecode(m.Groups["community"].Value), MixiObjectType.COMMUNITY);
						community["Url"] = "view_community.pl?id=" + comm;
						MixiObjectComponent oldCommunity = old[community["Url"]] as MixiObjectComponent;
						if(oldCommunity != null)
							community.Expanded = oldCommunity.Expanded;
						communities[comm] = community;
						list.Add(community);
					}
					community.Children.Add(NewEntry(m.Groups["topic"].Value, MixiObjectType.BBS, m.Groups["url"].Value, old));
				}
			}
			else
			{
				foreach(Match m in Regex.Matches(html, "<a href=\"(?<url>view_diary\\.pl\\?[^\"]*)\">(?<title>[^<]*)</a> \\((?<nick>[^<]*)\\)</td>"))
				{
					list.Add(NewEntry(m.Groups["title"].Value + " (" + m.Groups["nick"].Value + ")", MixiObjectType.DIARY, m.Groups["url"].Value, old));
				}
			}

			Children.Clear();
			Children.AddRange(list);
		}

		private static MixiObject NewEntry(string name, MixiObjectType type, string url, Hashtable old)
		{
			MixiObject entry = new MixiObject(WebUtility.HtmlDecode(name), type);
			entry["Url"] = WebUtility.HtmlDecode(url);
			MixiObject oldEntry = (MixiObject)old[entry["Url"]];
			if(oldEntry != null)
				entry.Visited = oldEntry.Visited;
			return entry;
		}

		private static void CollectByUrl(ArrayList children, Hashtable table)
		{
			foreach(MixiObject moc in children)
			{
				if(moc["Url"] != null)
					table[moc["Url"]] = moc;
				CollectByUrl(moc.Children, table);
			}
		}
	}
}
