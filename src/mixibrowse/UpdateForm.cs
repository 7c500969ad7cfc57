using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using Mixi.Object;

namespace mixibrowse
{
	/// <summary>
	/// Dialog that runs Update on every factory folder two levels below the root on a worker
	/// thread, showing each log line.
	/// </summary>
	public class UpdateForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.TextBox textBox;

		MixiObjectRoot root;
		Thread updateThread;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

        public UpdateForm(MixiObjectRoot root)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			this.root = root;
			updateThread = new System.Threading.Thread(new ThreadStart(ThreadProc));
		}

		/// <summary>
		/// The worker starts once the window exists, since LogUpdate invokes on it.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			updateThread.Start();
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

		protected void ThreadProc()
		{
			LogUpdateHandler lu = new LogUpdateHandler(LogUpdate);
			try
			{
				MixiObjectFactoryFolder factory;
				foreach(MixiObject tab in root.Children)
				{
					foreach(MixiObject child in tab.Children)
					{
						if(child is MixiObjectFactoryFolder)
						{
							factory = (MixiObjectFactoryFolder)child;
							try
							{
								// Detached in finally so a failing factory keeps no reference to
								// this form.
								factory.LogUpdate += lu;
								factory.Update();
							}
							finally
							{
								factory.LogUpdate -= lu;
							}
						}
					}
				}
				// Reached only when every update succeeded. On error the dialog stays open with
				// the message and stack trace, and the button changes to "close" either way. The
				// window is changed on its own thread only.
				BeginInvoke(new MethodInvoker(Close));
			}
			catch(ThreadAbortException)
			{
				// Closing the dialog aborted the update: nothing is written to it, and the abort
				// goes on at the end of this block, past the lines below.
			}
			catch(Exception e)
			{
				LogUpdate("\r\n■■■ エラーが発生しました ■■■\r\n" +
					e.Message + "\r\n\r\n■■■ 詳細情報 ■■■\r\n" + e.ToString());
			}
			BeginInvoke(new MethodInvoker(UpdateEnded));
		}

		/// <summary>
		/// Runs on the window's thread once the worker has ended without being aborted.
		/// </summary>
		private void UpdateEnded()
		{
			updateThread = null;
			buttonCancel.Text = "閉じる";
		}

		private delegate void LogUpdateDelegate(string line);

		private void LogUpdateDelegateImpl(string line)
		{
			textBox.Text = textBox.Text + line + "\r\n";
			textBox.Select(textBox.Text.Length, 0);
			textBox.ScrollToCaret();
		}

		/// <summary>
		/// Called on the worker thread. BeginInvoke queues the text update on the UI thread and
		/// returns without waiting.
		/// </summary>
		public void LogUpdate(string line)
		{
			LogUpdateDelegate d = new LogUpdateDelegate(LogUpdateDelegateImpl);
			BeginInvoke(d, new object[]{line});
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonCancel = new System.Windows.Forms.Button();
			this.textBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(8, 200);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "中断";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// textBox
			// 
			this.textBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.textBox.Location = new System.Drawing.Point(8, 8);
			this.textBox.Multiline = true;
			this.textBox.Name = "textBox";
			this.textBox.ReadOnly = true;
			this.textBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBox.Size = new System.Drawing.Size(392, 184);
			this.textBox.TabIndex = 1;
			this.textBox.Text = "";
			this.textBox.WordWrap = false;
			// 
			// UpdateForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(408, 229);
			this.Controls.Add(this.textBox);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UpdateForm";
			this.Text = "ページを取得しています";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Closes; closing aborts the worker if it is still running.
		/// </summary>
		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// However the dialog closes, the worker is stopped before the window goes, so it writes
		/// to no closed window.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			if(updateThread != null)
			{
				updateThread.Abort();
				updateThread = null;
			}
			base.OnClosing(e);
		}

	}
}
