/*
 * Drives the main form through its sidebar, menus and keys. It checks what reaches the stub
 * browser, the status bar and the saved settings. App.Browser gives the stub's text, which is the
 * current address, a CR LF, then the last command, so the command tests compare against that exact
 * string.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mixi.Object;
using mixibrowse;
using Xunit;

public class WindowTests
{
	static MixiObject Diary(string name, string url)
	{
		var diary = new MixiObject(name, MixiObjectType.DIARY);
		diary["Url"] = url;
		return diary;
	}

	/// <summary>
	/// Init places the diary folder as the first child of tab 0.
	/// </summary>
	static MixiObjectFactoryFolder DiaryFolder(Form1 form) =>
		(MixiObjectFactoryFolder)((MixiObject)form.MixiObjectRoot.Children[0]).Children[0];

	[Fact]
	public void SidebarOpensDiaryInBrowserAndKeepsVisitedAndOpenStates()
	{
		var form = App.NewForm(new Settings());
		var folder = DiaryFolder(form);
		var diary = Diary("題名 (ニックネーム)", "view_diary.pl?id=1&owner_id=2");
		folder.Children.Add(diary);
		form.Show();
		var sideBar = (SideBar)App.Get(form, "sideBar");
		var tabs = ((TabControl)App.Get(sideBar, "tabControl")).TabPages;
		Assert.Equal(new[] { "日記", "コミュニティ" }, new[] { tabs[0].Text, tabs[1].Text });
		Assert.Equal("コミュニティ最新書き込み", ((TreeView)tabs[1].Controls[0]).Nodes[0].Text);

		TreeNode folderNode = sideBar.GetActiveTree().Nodes[0];
		Assert.Equal("マイミクシィ最新日記", folderNode.Text);
		sideBar.tree_NodeClicked(folderNode);
		Assert.True(folder.Expanded);
		sideBar.tree_NodeClicked(folderNode.Nodes[0]);
		Assert.StartsWith("http://mixi.jp/view_diary.pl?id=1&owner_id=2", App.Browser(form));
		Assert.True(diary.Visited);
		Assert.Equal(SystemColors.GrayText, folderNode.Nodes[0].ForeColor);
		sideBar.tree_NodeClicked(folderNode);
		Assert.False(folder.Expanded);
		// The folder is left expanded before closing so the next form can show whether that state
		// was kept.
		sideBar.tree_NodeClicked(folderNode);
		form.Close();

		form = App.NewForm(new Settings(), false);
		form.Show();
		folderNode = ((SideBar)App.Get(form, "sideBar")).GetActiveTree().Nodes[0];
		// The reopened form shows the folder expanded and the entry grey, so both states outlive
		// the first form.
		Assert.True(folderNode.IsExpanded);
		Assert.Equal(SystemColors.GrayText, folderNode.Nodes[0].ForeColor);
		form.Close();
	}

	[Fact]
	public void SidebarDropsFactoryItemsAndShowsAtMostMaxChildren()
	{
		var form = App.NewForm(new Settings());
		var folder = DiaryFolder(form);
		// The limit is applied before FACTORY items are dropped. With MaxChildren 2 the first two
		// children are the factory item and a, the factory item is removed, and only a is shown.
		folder.Children.Add(new MixiObject("factory", MixiObjectType.FACTORY));
		folder.Children.Add(Diary("a", "view_diary.pl?id=1"));
		folder.Children.Add(Diary("b", "view_diary.pl?id=2"));
		var sideBar = (SideBar)App.Get(form, "sideBar");

		folder.MaxChildren = 2;
		sideBar.UpdateTab();
		var nodes = sideBar.GetActiveTree().Nodes[0].Nodes;
		Assert.Equal("a", Assert.Single(nodes.Cast<TreeNode>()).Text);

		// -1 means no limit, so both diaries show and only the factory item is dropped.
		folder.MaxChildren = -1;
		sideBar.UpdateTab();
		Assert.Equal(2, sideBar.GetActiveTree().Nodes[0].Nodes.Count);
		form.Dispose();
	}

	[Fact]
	public void NavigationReachesBrowserAndStatusBarAndEnablesBackAndForward()
	{
		var form = App.NewForm(new Settings());
		App.Key(form, Keys.Alt | Keys.Home);
		Assert.StartsWith("http://mixi.jp/\r\n", App.Browser(form));
		Assert.Equal("http://mixi.jp/", form.StatusBar.Panels[0].Text);
		form.BrowserPane.GetCurBrowser().Navigate("http://mixi.jp/view_diary.pl?id=1");

		// Raising OnPopup on menuItem3 is what refreshes menuGoBack and menuGoForward here. After
		// one further navigation, back is possible and forward is not.
		App.Call(App.Get(form, "menuItem3"), "OnPopup", EventArgs.Empty);
		Assert.True(((MenuItem)App.Get(form, "menuGoBack")).Enabled);
		Assert.False(((MenuItem)App.Get(form, "menuGoForward")).Enabled);
		App.Key(form, Keys.Alt | Keys.Left);
		Assert.StartsWith("http://mixi.jp/\r\n", App.Browser(form));
		// Forwardable turns true after going back, driven by the stub's forward state event.
		Assert.True(form.BrowserPane.GetCurBrowser().Forwardable);
		App.Key(form, Keys.Alt | Keys.Right);
		Assert.StartsWith("http://mixi.jp/view_diary.pl?id=1", App.Browser(form));
		form.Dispose();
	}

	[Theory]
	[InlineData(Keys.F5, null, "Refresh2")]
	[InlineData(Keys.Control | Keys.R, null, "Refresh2")]
	[InlineData(Keys.Escape, null, "Stop")]
	[InlineData(Keys.None, "menuSelectAll", "ExecWB OLECMDID_SELECTALL ")]
	[InlineData(Keys.None, "menuCopy", "ExecWB OLECMDID_COPY ")]
	[InlineData(Keys.None, "menuPrint", "ExecWB OLECMDID_PRINT ")]
	[InlineData(Keys.None, "menuFontLargest", "ExecWB OLECMDID_ZOOM 4")]
	[InlineData(Keys.None, "menuFontSmallest", "ExecWB OLECMDID_ZOOM 0")]
	[InlineData(Keys.None, "menuFind", "Exec ed016940-bd5b-11cf-ba4e-00c04fd70816 1")]
	[InlineData(Keys.None, "menuViewSource", "Exec ed016940-bd5b-11cf-ba4e-00c04fd70816 2")]
	public void CommandsReachBrowser(Keys keys, string menu, string command)
	{
		var form = App.NewForm(new Settings());
		if (menu == null)
			App.Key(form, keys);
		else
			App.Click(form, menu);
		// The form starts at about:blank, and each key or menu must leave exactly this as the
		// stub's last command. Zoom runs from 0 for smallest to 4 for largest. Find and view
		// source go through IOleCommandTarget.Exec with command ids 1 and 2 of the group shown.
		Assert.Equal("about:blank\r\n" + command, App.Browser(form));
		form.Dispose();
	}

	[Fact]
	public void FocusMovesBetweenSidebarAndPage()
	{
		var form = App.NewForm(new Settings());
		form.Show();
		form.Activate();
		// Alt+C focuses the active sidebar tree and Alt+X the browser. DoEvents lets the focus
		// change be processed before it is checked.
		App.Key(form, Keys.Alt | Keys.C);
		Application.DoEvents();
		Assert.True(((SideBar)App.Get(form, "sideBar")).GetActiveTree().Focused);
		App.Key(form, Keys.Alt | Keys.X);
		Application.DoEvents();
		Assert.True(form.BrowserPane.GetCurBrowser().Focused);
		form.Dispose();
	}

	[Fact]
	public void AboutShowsVersion()
	{
		var form = App.NewForm(new Settings());
		string text = null;
		// The About box is modal, so its version label is read while it is open.
		App.WhileModal<About>(() => App.Click(form, "menuAbout"), 300,
			about => text = ((Label)App.Get(about, "labelVersion")).Text);
		Assert.Contains(MixiBrowse.VersionText, text);
		form.Dispose();
	}

	[Fact]
	public void InternetOptionsOpensAppletFoundOnPath()
	{
		// Putting App.Stubs first in PATH makes the applet resolve there. The test passes if the
		// menu click does not throw.
		Environment.SetEnvironmentVariable("PATH", App.Stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
		var form = App.NewForm(new Settings());
		App.Click(form, "menuInternetOption");
		form.Dispose();
	}

	[Fact]
	public void WindowLayoutIsKeptBetweenRuns()
	{
		var settings = new Settings();
		var form = App.NewForm(settings);
		var sideBar = (SideBar)App.Get(form, "sideBar");
		// A fresh Settings gives a sidebar 240 pixels wide.
		Assert.Equal(240, sideBar.Width);
		form.Location = new Point(40, 30);
		form.ClientSize = new Size(500, 400);
		sideBar.Width = 180;
		// These clicks hide the status bar and the sidebar. Closing the form stores the layout in
		// settings, and Serialise then writes it to the file.
		App.Click(form, "menuViewStatusBar");
		App.Click(form, "menuViewExplorerBarDisplay");
		form.Close();
		form.Dispose();
		string path = Path.GetTempFileName();
		settings.Serialise(path);

		form = App.NewForm(Settings.Deserialise(path), false);
		sideBar = (SideBar)App.Get(form, "sideBar");
		form.Show();
		Assert.Equal(new Point(40, 30), form.Location);
		Assert.Equal(new Size(500, 400), form.ClientSize);
		Assert.Equal(180, sideBar.Width);
		// After reloading, the sidebar, its splitter and the status bar all stay hidden.
		Assert.False(sideBar.Visible || form.Splitter.Visible || form.StatusBar.Visible);
		App.Click(form, "menuViewExplorerBarDisplay");
		Assert.True(MixiBrowse.Settings.showSideBar && form.Splitter.Visible);
		// The sidebar's own close button clears showSideBar and hides the splitter, as the menu
		// item does.
		App.Call(App.Get(sideBar, "buttonClose"), "PerformClick");
		Assert.False(MixiBrowse.Settings.showSideBar || form.Splitter.Visible);
		form.Dispose();

		form = App.NewForm(new Settings { IsMaximized = true });
		Assert.Equal(FormWindowState.Maximized, form.WindowState);
		form.Dispose();
		// A requested 400x300 window at X -5000 comes back as 300x300, with its X pulled back to
		// zero or more.
		form = App.NewForm(new Settings { WindowLocation = new Point(-5000, 10), WindowSize = new Size(400, 300) });
		Assert.Equal(new Size(300, 300), form.Size);
		Assert.True(form.Location.X >= 0);
		form.Dispose();
	}
}
