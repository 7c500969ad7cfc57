// Stand-in for Internet Explorer's WebBrowser ActiveX control and its interop assemblies
// (AxSHDocVw, SHDocVw, mshtml), which no registry serves and Mono cannot host. It keeps the
// navigation history and raises the control's events, and shows as its text the current
// address and the last command it was given. It loads and renders no page.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SHDocVw
{
	public enum OLECMDID
	{
		OLECMDID_OPEN = 1,
		OLECMDID_SAVEAS = 4,
		OLECMDID_PRINT = 6,
		OLECMDID_PRINTPREVIEW = 7,
		OLECMDID_PROPERTIES = 10,
		OLECMDID_CUT = 11,
		OLECMDID_COPY = 12,
		OLECMDID_PASTE = 13,
		OLECMDID_SELECTALL = 17,
		OLECMDID_ZOOM = 19
	}

	public enum OLECMDEXECOPT
	{
		OLECMDEXECOPT_DODEFAULT = 0,
		OLECMDEXECOPT_PROMPTUSER = 1,
		OLECMDEXECOPT_DONTPROMPTUSER = 2,
		OLECMDEXECOPT_SHOWHELP = 3
	}
}

namespace mshtml
{
	public interface IHTMLWindow2
	{
		void focus();
	}

	public interface IHTMLDocument2
	{
		IHTMLWindow2 parentWindow { get; }
	}
}

namespace AxSHDocVw
{
	public class DWebBrowserEvents2_CommandStateChangeEvent
	{
		public int command;
		public bool enable;

		public DWebBrowserEvents2_CommandStateChangeEvent(int command, bool enable)
		{
			this.command = command;
			this.enable = enable;
		}
	}

	public delegate void DWebBrowserEvents2_CommandStateChangeEventHandler(object sender, DWebBrowserEvents2_CommandStateChangeEvent e);

	public class DWebBrowserEvents2_StatusTextChangeEvent
	{
		public string text;

		public DWebBrowserEvents2_StatusTextChangeEvent(string text)
		{
			this.text = text;
		}
	}

	public delegate void DWebBrowserEvents2_StatusTextChangeEventHandler(object sender, DWebBrowserEvents2_StatusTextChangeEvent e);

	public class AxWebBrowser : Control, ISupportInitialize
	{
		private ArrayList history = new ArrayList();
		private int current = -1;

		public event DWebBrowserEvents2_CommandStateChangeEventHandler CommandStateChange;
		public event DWebBrowserEvents2_StatusTextChangeEventHandler StatusTextChange;

		public AxWebBrowser()
		{
			SetStyle(ControlStyles.Selectable | ControlStyles.ResizeRedraw, true);
			BackColor = SystemColors.Window;
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		public object Document
		{
			// Each read builds a new wrapper around this control, not around a parsed page as in
			// the real control. Focusing its window just focuses the control.
			get { return new HtmlDocument(this); }
		}

		/// <summary>
		/// Only URL is read. Flags, target frame, post data and headers are ignored, and nothing is
		/// fetched or rendered. Entries after the current one are dropped first, so a new
		/// navigation ends the forward history.
		/// </summary>
		public void Navigate2(ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
		{
			history.RemoveRange(current + 1, history.Count - current - 1);
			history.Add((string)URL);
			GoTo(history.Count - 1);
		}

		public void GoBack()
		{
			if(current > 0)
				GoTo(current - 1);
		}

		public void GoForward()
		{
			if(current < history.Count - 1)
				GoTo(current + 1);
		}

		public void Refresh2(ref object level)
		{
			Command("Refresh2");
		}

		public void Stop()
		{
			Command("Stop");
		}

		public void ExecWB(SHDocVw.OLECMDID cmdID, SHDocVw.OLECMDEXECOPT cmdexecopt, ref object pvaIn, ref object pvaOut)
		{
			Command(String.Format("ExecWB {0} {1}", cmdID, pvaIn));
		}

		private void GoTo(int index)
		{
			current = index;
			if(StatusTextChange != null)
				StatusTextChange(this, new DWebBrowserEvents2_StatusTextChangeEvent((string)history[current]));
			if(CommandStateChange != null)
			{
				// Back (CSC_NAVIGATEBACK) and then forward (CSC_NAVIGATEFORWARD) states are raised
				// at once and synchronously, whereas the real control raises them as navigation
				// proceeds.
				CommandStateChange(this, new DWebBrowserEvents2_CommandStateChangeEvent(2, current > 0));
				CommandStateChange(this, new DWebBrowserEvents2_CommandStateChangeEvent(1, current < history.Count - 1));
			}
			Command("Navigate");
		}

		private void Command(string command)
		{
			Text = history[current] + "\r\n" + command;
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.DrawString(Text, Font, SystemBrushes.WindowText, ClientRectangle);
		}

		// The document also takes the commands that MxWebBrowser.Exec sends through
		// IOleCommandTarget, and shows them with their command group.
		private class HtmlDocument : mshtml.IHTMLDocument2, mshtml.IHTMLWindow2, IOleCommandTarget
		{
			private AxWebBrowser browser;

			public HtmlDocument(AxWebBrowser browser)
			{
				this.browser = browser;
			}

			public mshtml.IHTMLWindow2 parentWindow
			{
				get { return this; }
			}

			public void focus()
			{
				browser.Focus();
			}

			/// <summary>
			/// This leaves prgCmds and CmdText untouched, whereas a real command target fills in
			/// each command's supported and enabled flags.
			/// </summary>
			public void QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, ref OLECMDTEXT CmdText)
			{
			}

			public void Exec(ref Guid pguidCmdGroup, uint nCmdId, uint nCmdExecOpt, ref object pvaIn, ref object pvaOut)
			{
				browser.Command(String.Format("Exec {0} {1}", pguidCmdGroup, nCmdId));
			}
		}
	}
}
