/*
 * User control holding one MxWebBrowser, which is docked to fill it. After construction, Init must
 * be called with the main form to route the browser's status text to that form's status bar.
 * GetCurBrowser always hands back that same browser.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace mixibrowse
{
	/// <summary>
	/// Pane holding the browser, which fills it.
	/// </summary>
	public class BrowserPane : System.Windows.Forms.UserControl
	{
		private MxWebBrowser browser;
		private System.ComponentModel.Container components = null;

		private Form1 form;

		public BrowserPane()
		{
			// この呼び出しは、Windows.Forms フォーム デザイナで必要です。
			InitializeComponent();
		}

		/// <summary>
		/// The browser's status text is shown in the form's status bar.
		/// </summary>
		public void Init(Form1 form)
		{
			this.form = form;
			// Subscribing here rather than in the constructor means no status change is forwarded
			// before Init. It also means the handler never runs while form is still null.
			browser.StatusTextChange += new AxSHDocVw.DWebBrowserEvents2_StatusTextChangeEventHandler(browser_StatusTextChange);
		}

		public MxWebBrowser GetCurBrowser()
		{
			return browser;
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region コンポーネント デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.browser = new MxWebBrowser();
			((System.ComponentModel.ISupportInitialize)(this.browser)).BeginInit();
			this.SuspendLayout();
			// 
			// browser
			// 
			this.browser.Dock = System.Windows.Forms.DockStyle.Fill;
			this.browser.Location = new System.Drawing.Point(0, 0);
			this.browser.Name = "browser";
			this.browser.Size = new System.Drawing.Size(429, 421);
			this.browser.TabIndex = 0;
			// 
			// BrowserPane
			// 
			this.Controls.Add(this.browser);
			this.Name = "BrowserPane";
			this.Size = new System.Drawing.Size(429, 421);
			((System.ComponentModel.ISupportInitialize)(this.browser)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void browser_StatusTextChange(object sender, AxSHDocVw.DWebBrowserEvents2_StatusTextChangeEvent e)
		{
			// Only panel 0 is written, so the form's status bar needs at least one panel.
			form.StatusBar.Panels[0].Text = e.text;
		}
	}
}
