using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Mixi.Object;
using mixibrowse;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Reaches the program's private parts as the program itself joins them.</summary>
static class App
{
	/// <summary>
	/// Covers public and private, instance and static, so one lookup finds any member.
	/// </summary>
	const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

	/// <summary>
	/// Goes four levels up from the test binary folder to the stubs folder.
	/// </summary>
	public static readonly string Stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs"));

	public static object Get(object o, string field) => o.GetType().GetField(field, Any).GetValue(o);

	/// <summary>A main window as Main makes it; fresh starts from no tree file.</summary>
	public static Form1 NewForm(Settings settings, bool fresh = true)
	{
		// The field is static, so SetValue takes null as its target.
		typeof(MixiBrowse).GetField("settings", Any).SetValue(null, settings);
		// With no tree file, the window builds its tree from scratch.
		if (fresh)
			File.Delete(MixiObjectRoot.FilePath);
		return new Form1(settings);
	}

	public static void Click(Form1 form, string menu) => ((MenuItem)Get(form, menu)).PerformClick();

	public static object Call(object o, string method, params object[] args) => o.GetType().GetMethod(method, Any).Invoke(o, args);

	/// <summary>
	/// An empty Message is enough here because only the keys argument picks the shortcut.
	/// </summary>
	public static void Key(Form1 form, Keys keys) => Call(form, "ProcessCmdKey", new Message(), keys);

	public static string Browser(Form1 form) => form.BrowserPane.GetCurBrowser().Text;

	/// <summary>Runs a modal action; after the wait, passes the open dialog of type T to check, then closes it.</summary>
	public static void WhileModal<T>(Action modal, int wait, Action<T> check) where T : Form
	{
		// The Windows Forms timer ticks on the UI thread, whose message loop the modal dialog
		// keeps running, so the check runs while modal() is blocked; closing the dialog lets it
		// return.
		var timer = new System.Windows.Forms.Timer { Interval = wait };
		timer.Tick += (s, e) => {
			timer.Stop();
			foreach (Form f in Application.OpenForms)
				if (f is T) { check((T)f); f.Close(); return; }
		};
		timer.Start();
		modal();
		// Covers the case where modal() returns before the first tick.
		timer.Stop();
	}
}

/// <summary>The stand-in mixi server on a free port, with the cookie store holding its session and another cookie.</summary>
public class MixiServer : IDisposable
{
	public const string Session = "test-session";
	readonly string data = Path.GetTempFileName();
	readonly Process process;

	public MixiServer()
	{
		string cookies = Path.GetTempFileName();
		File.WriteAllText(cookies, "http://mixi.jp/ BF_SESSION=" + Session + "\nhttp://mixi.jp/ lang=ja\n");
		Environment.SetEnvironmentVariable("MIXI_COOKIES", cookies);
		// The server starts under the test session, with empty diary and board lists.
		Write(Session, "", "");
		// Port 0 makes the system pick a free port; the listener is stopped so the server can bind
		// it.
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		process = Process.Start(new ProcessStartInfo("python3", $"\"{App.Stubs}/mixi_server.py\" {port} \"{data}\"") { UseShellExecute = false, RedirectStandardError = true });
		// Reading and discarding stderr keeps the redirected pipe from filling.
		process.ErrorDataReceived += (s, e) => { };
		process.BeginErrorReadLine();
		// Polls for up to about ten seconds, 100 tries at 100 ms, until the server accepts.
		for (int i = 0; i < 100; i++)
		{
			try { new TcpClient("127.0.0.1", port).Close(); break; }
			catch (SocketException) { Thread.Sleep(100); }
		}
		WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", port);
	}

	/// <summary>Diary rows "title|nickname|id", board rows "topic|community|comm_id|id", ';' between rows.</summary>
	public void Write(string session, string diary, string bbs)
	{
		// Example: diary "A|B|3" becomes one object with id 3, title A and nickname B.
		string rows(string list, Func<string[], string> row) =>
			string.Join(",", Array.ConvertAll(list.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries), r => row(r.Split('|'))));
		File.WriteAllText(data, "{\"session\": \"" + session + "\", \"diary\": [" +
			rows(diary, r => $"{{\"date\": \"12月14日\", \"id\": {r[2]}, \"owner_id\": 9, \"title\": \"{r[0]}\", \"nickname\": \"{r[1]}\"}}") + "], \"bbs\": [" +
			rows(bbs, r => $"{{\"date\": \"12月14日\", \"id\": {r[3]}, \"comm_id\": {r[2]}, \"topic\": \"{r[0]}\", \"community\": \"{r[1]}\"}}") + "]}");
	}

	public void Dispose()
	{
		process.Kill();
	}
}
