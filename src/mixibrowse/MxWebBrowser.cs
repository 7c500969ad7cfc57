/*
 * Declares the COM command-target interface and its structs so that the hosted browser control's
 * document can run commands. MxWebBrowser adds to that control a one-argument Navigate, flags for
 * whether back and forward are available, and focusing of the page. The two flags change only when
 * the control raises CommandStateChange.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

/// <summary>
/// COM declaration of IOleCommandTarget.
/// </summary>
[ComImport()]
[Guid("b722bccb-4e68-101b-a2bc-00aa00404770")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IOleCommandTarget
{
	void QueryStatus(ref System.Guid pguidCmdGroup, uint cCmds,
	                 [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=1)]
	                 OLECMD[] prgCmds, ref OLECMDTEXT CmdText);
	void Exec(ref Guid pguidCmdGroup, uint nCmdId, uint nCmdExecOpt,
			  ref object pvaIn,
	          ref object pvaOut);
}

[StructLayout(LayoutKind.Sequential)]
public struct OLECMD
{
	public uint cmdID;
	public uint cmdf;
}

[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
public struct OLECMDTEXT
{
	public uint cmdtextf;
	public uint cwActual;
	public uint cwBuf;
	/// <summary>
	/// SizeConst=1 marshals room for a single character of command text.
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst=1)]
	public string rgwz;
}

namespace mixibrowse
{
public class MxWebBrowser : AxSHDocVw.AxWebBrowser
{
	// CGID_WebBrowser, the command group of Find (1) and View Source (2), which Exec passes.
	private Guid CGID_WebBrowser = new System.Guid("ED016940-BD5B-11cf-BA4E-00C04FD70816");

	/// <summary>
	/// Both flags start false and change only in OnCommandStateChange. The empty setters ignore
	/// writes.
	/// </summary>
	private bool backable = false;
	private bool forwardable = false;

	public MxWebBrowser()
	{
		CommandStateChange += new AxSHDocVw.DWebBrowserEvents2_CommandStateChangeEventHandler(OnCommandStateChange);
	}
	
	public bool Backable
	{
		get { return backable; }
		set {}
	}

	public bool Forwardable
	{
		get { return forwardable; }
		set {}
	}

	private void OnCommandStateChange(object sender,
	                    AxSHDocVw.DWebBrowserEvents2_CommandStateChangeEvent e)
	{
		switch(e.command)
		{
		// Command 1 reports the forward state and command 2 the back state. Any other id is
		// ignored.
		case 1://forward
			forwardable = e.enable;
			break;
		case 2://backward
			backable = e.enable;
			break;
		}
	}

	public void Navigate(string url)
	{
		// Navigate2 takes each argument by ref as an object, so each one is held in a local. The
		// null locals leave flags, target frame, post data and headers unset.
		Object url_ = url;
		Object flags = null;
		Object targetFrameName = null , postData = null , headers = null;
		Navigate2(ref url_, ref flags , ref targetFrameName , ref postData , ref headers);	
	}

	public bool FocusToHtml()
	{
		try
		{
			// Any failure, including a document that isn't loaded yet or isn't HTML, returns false
			// instead of throwing.
			mshtml.IHTMLDocument2 doc = (mshtml.IHTMLDocument2)this.Document;
			mshtml.IHTMLWindow2 wnd = doc.parentWindow;
			wnd.focus();
		}
		catch(Exception)
		{
			return false;
		}
		return true;
	}

	public void Exec(uint nCmdId, uint nCmdExecOpt, ref object pvaIn, ref object pvaOut)
	{
		// The cast throws when no document is loaded or the document lacks the interface.
		IOleCommandTarget oct = (IOleCommandTarget) this.Document;
			oct.Exec(ref CGID_WebBrowser,
			         nCmdId, nCmdExecOpt, ref pvaIn, ref pvaOut);
	}
}

} // end of namespace mixibrowse
