/*
 * Exercises the update path against the MixiServer fixture. It covers the update dialog filling
 * the sidebar, repeated updates keeping visited and open states, failed and cancelled downloads,
 * and HttpPage's event matching and one-minute cache. server.Write sets what a session is served:
 * diary entries as title|nick|id and bbs entries as topic|community|comm_id|id, joined by
 * semicolons. Expire clears a page's cache time so the next download really fetches.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Mixi.Http;
using Mixi.Object;
using mixibrowse;
using Xunit;

public class UpdateTests : IClassFixture<MixiServer>
{
	readonly MixiServer server;

	public UpdateTests(MixiServer server)
	{
		this.server = server;
		// The update dialog's worker must leave its window to the window's own thread.
		Control.CheckForIllegalCrossThreadCalls = true;
	}

	/// <summary>
	/// Expire and the tests rely on this returning the same HttpPage object that Update uses for
	/// the same address.
	/// </summary>
	static HttpPage Page(string page) => HttpRequestCenter.Instance.GetHttpPage("http://mixi.jp/" + page);

	/// <summary>Lets the next download pass HttpPage's one-minute cache.</summary>
	static void Expire(string page) => Page(page).GetType().GetField("lastUpdate", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(Page(page), DateTime.MinValue);

	static MixiObjectFactoryFolder Folder(MixiObjectRoot root, int tab) => (MixiObjectFactoryFolder)((MixiObject)root.Children[tab]).Children[0];

	/// <summary>
	/// Flattens a tree to name=Url items joined by semicolons, with a component's children in
	/// brackets, for example 猫好き=view_community.pl?id=77[オフ会=view_bbs.pl?id=501&amp;comm_id=77].
	/// </summary>
	static string Names(ArrayList children)
	{
		var names = new ArrayList();
		foreach (MixiObject moc in children)
			names.Add(moc.Name + "=" + moc["Url"] + (moc.IsLeaf ? "" : "[" + Names(moc.Children) + "]"));
		return string.Join(";", names.ToArray());
	}

	[Fact]
	public void UpdateDialogFillsSidebarFromServerAndClosesItself()
	{
		// Two of the three bbs entries share comm_id 77, so they must end up under one community
		// node. The diary title holds <&> so HTML decoding is checked.
		server.Write(MixiServer.Session, "晩ご飯 <&>|たろう|1001", "オフ会|猫好き|77|501;本|読書会|90|502;写真|猫好き|77|503");
		Expire("new_friend_diary.pl");
		Expire("new_bbs.pl");
		var form = App.NewForm(new Settings());
		form.Show();
		var tabs = (TabControl)App.Get(App.Get(form, "sideBar"), "tabControl");
		string log = null;
		// The rebuild survives either tab's tree holding the focus; the second update, within a
		// minute, logs at once from the cache.
		for (int i = 1; i >= 0; i--)
		{
			tabs.SelectedIndex = i;
			tabs.TabPages[i].Controls[0].Focus();
			// The dialog's log is read only if the dialog is still open within 20 seconds.
			App.WhileModal<UpdateForm>(() => App.Click(form, "menuUpdateSideBar"), 20000,
				dialog => log = ((TextBox)App.Get(dialog, "textBox")).Text);
		}
		// log stays null because neither dialog stayed open long enough to be read: a successful
		// update closes the dialog by itself.
		Assert.Null(log);

		// Title and nick are joined as "title (nick)" and the entities are decoded back to <&>.
		// The owner_id part comes from the link the server serves.
		Assert.Equal("晩ご飯 <&> (たろう)=view_diary.pl?id=1001&owner_id=9", Names(Folder(form.MixiObjectRoot, 0).Children));
		Assert.Equal("猫好き=view_community.pl?id=77[オフ会=view_bbs.pl?id=501&comm_id=77;写真=view_bbs.pl?id=503&comm_id=77];" +
			"読書会=view_community.pl?id=90[本=view_bbs.pl?id=502&comm_id=90]", Names(Folder(form.MixiObjectRoot, 1).Children));
		// The tree view reflects the rebuilt model: the first child under the folder node is the
		// community.
		Assert.Equal("猫好き", ((TreeView)tabs.TabPages[1].Controls[0]).Nodes[0].Nodes[0].Text);
		// After the rebuild the active tree is tab 0's, the one focused on the last pass of the
		// loop.
		Assert.Same(tabs.TabPages[0].Controls[0], ((SideBar)App.Get(form, "sideBar")).GetActiveTree());
		form.Dispose();
	}

	[Fact]
	public void UpdateFollowsServerKeepingVisitedAndOpenStates()
	{
		var root = new MixiObjectRoot();
		root.Init();
		var folder = Folder(root, 1);
		var lines = new ArrayList();
		// Update passes HttpPage's log lines on through the folder's own LogUpdate event.
		folder.LogUpdate += line => lines.Add(line);
		server.Write(MixiServer.Session, "", "オフ会|猫好き|77|501");
		Expire("new_bbs.pl");
		folder.Update();
		Assert.Contains("ダウンロード終了しました", lines.ToArray());
		var community = (MixiObjectComponent)folder.Children[0];
		// Marking the community open and its entry visited means the next update must carry both
		// over by matching Url.
		community.Expanded = true;
		((MixiObject)community.Children[0]).Visited = true;

		// Topic 505 is new and comes first. Topic 501 keeps Visited because its Url matches the
		// old entry, while 505 starts unvisited.
		server.Write(MixiServer.Session, "", "新着|猫好き|77|505;オフ会|猫好き|77|501");
		Expire("new_bbs.pl");
		folder.Update();
		community = (MixiObjectComponent)folder.Children[0];
		Assert.True(community.Expanded);
		Assert.Equal("新着=view_bbs.pl?id=505&comm_id=77;オフ会=view_bbs.pl?id=501&comm_id=77", Names(community.Children));
		Assert.False(((MixiObject)community.Children[0]).Visited);
		Assert.True(((MixiObject)community.Children[1]).Visited);

		// Another session is not served the list table, so Update must leave the existing children
		// alone.
		server.Write("another-session", "", "別|別|1|1");
		Expire("new_bbs.pl");
		folder.Update();
		Assert.Equal("猫好き", ((MixiObject)folder.Children[0]).Name);
	}

	[Fact]
	public void FailedDownloadThrowsAndErrorStaysInDialog()
	{
		var root = new MixiObjectRoot();
		root.Children.Add(new MixiObjectComponent("tab", MixiObjectType.TAB));
		((MixiObject)root.Children[0]).Children.Add(new MixiObjectFactoryFolder("missing", "missing.pl"));
		// missing.pl is not served, so the download fails and Update lets the WebException out.
		Assert.Throws<WebException>(() => Folder(root, 0).Update());

		string log = null;
		// On error the dialog stays open. The log holds the error text, and the cancel button's
		// label changes to the close label, which the test reads last.
		App.WhileModal<UpdateForm>(() => new UpdateForm(root).ShowDialog(), 3000,
			dialog => log = ((TextBox)App.Get(dialog, "textBox")).Text + ((Button)App.Get(dialog, "buttonCancel")).Text);
		Assert.Contains("エラーが発生しました", log);
		Assert.EndsWith("閉じる", log);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ClosingDialogStopsUpdateWithoutError(bool cancelButton)
	{
		var root = new MixiObjectRoot();
		root.Children.Add(new MixiObjectComponent("tab", MixiObjectType.TAB));
		((MixiObject)root.Children[0]).Children.Add(new MixiObjectFactoryFolder("slow", "slow.pl?" + cancelButton));
		// A listener that is started but never answers is used as the proxy. It keeps the request
		// hanging, so the dialog can be closed mid-download.
		var silent = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
		silent.Start();
		var proxy = WebRequest.DefaultWebProxy;
		WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", ((IPEndPoint)silent.LocalEndpoint).Port);
		System.Threading.Thread worker = null;
		var dialog = new UpdateForm(root);
		try
		{
			App.WhileModal<UpdateForm>(() => dialog.ShowDialog(), 1000, d => {
				worker = (System.Threading.Thread)App.Get(d, "updateThread");
				if (cancelButton)
					((Button)App.Get(d, "buttonCancel")).PerformClick();
				else
					d.Close();
			});
			// Whether closed by the button or by Close, the worker thread must end within 3
			// seconds and log no error.
			Assert.True(worker.Join(3000));
			Assert.DoesNotContain("エラー", ((TextBox)App.Get(dialog, "textBox")).Text);
		}
		finally
		{
			// DefaultWebProxy is process-wide, so it is put back even when an assertion fails.
			WebRequest.DefaultWebProxy = proxy;
			silent.Stop();
		}
	}

	[Fact]
	public void PageFiresOnlyMatchingCompletionEventsAndCachesForAMinute()
	{
		server.Write(MixiServer.Session, "日記|たろう|1", "");
		// The query string makes a separate page, so this test's events and cache do not touch the
		// pages the other tests use.
		var page = Page("new_friend_diary.pl?rules");
		var fired = new ArrayList();
		// CompleteRange is a regex, and only a range found in the downloaded html fires. The
		// handler receives the matched text, so fired ends up holding just newFriendDiary.
		foreach (string range in new[] { "newFriendDiary", "newBbs" })
		{
			var complete = new DownloadCompleteEvent { CompleteRange = range };
			complete.DownloadComplete += (html, p, type) => fired.Add(html);
			page.EventList.Add(complete);
		}
		page.LogUpdate += (p, line) => { };
		page.Download(HttpPageRequestType.UPDATE);
		Assert.Equal(new object[] { "newFriendDiary" }, fired.ToArray());
		// Download leaves registered events in place, so removing them is up to the caller, as
		// Update does in its finally block.
		Assert.Equal(2, page.EventList.Count);

		// Within a minute the second Download uses the cache: no event fires again, and the cache
		// line is the log's last line.
		page.Download(HttpPageRequestType.UPDATE);
		Assert.Single(fired);
		Assert.Equal("前回ダウンロードしたキャッシュを利用します", page.Log.Substring(page.Log.LastIndexOf('\n') + 1));
	}
}
