/*
 * Starts the application: it allows only one running instance, loads window settings from an XML
 * file beside the executable, runs the main form, and saves the settings when the form closes. A
 * second launch finds the named mutex already held, brings the first instance's window to the
 * front, and exits without touching the settings file. Settings is a plain XmlSerializer type
 * whose public fields are the stored values.
 */
using System;
using Mixi;
using System.Resources;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Drawing;
using System.Xml;
using System.Xml.Serialization;
using Mixi.Http;
using Mixi.Object;

namespace mixibrowse
{
	/// <summary>
	/// とりあえずここだけ
	/// </summary>
	public class MixiBrowse
	{
		private static Form1 form;

		public static Version Version {
			get
			{
				return Assembly.GetAssembly(typeof(MixiBrowse)).GetName().Version;
			} 
		}

		public static String VersionText {
			get
			{
				string versionText = string.Format("{0}.{1}.{2}", 
					Version.Major, Version.Minor, Version.Build);
				return versionText;
			} 
		}

		internal static Form1 Form
		{
			get { return form; }
			set { form = value; }
		}

		private static Settings settings;
		public static Settings Settings
		{
			get { return settings; }
		}

		[STAThread]
		static void Main(string[] args) 
		{
			// Any startup error, such as an unreadable settings file, is shown in a message box
			// and ends the program before a window opens.
			try
			{
				bool newmutex;
				// The mutex is named after the product, so every instance of the program contends
				// for it. The first instance owns it until Application.Run returns.
				mutex = new System.Threading.Mutex(true, Application.ProductName, out newmutex);
				if(!newmutex)
				{
					mutex = null;
					System.Diagnostics.Process prevProc = GetPrevProcess();
					if(prevProc != null)
						SetForegroundWindow(prevProc.MainWindowHandle);
					return;
				}

				// A missing file is treated as a first run, so the defaults from the field
				// initializers are used.
				if(File.Exists(mixibrowse.Settings.FilePath))
					settings = mixibrowse.Settings.Deserialise(mixibrowse.Settings.FilePath);
				else
					settings = new Settings();
			}
			catch(Exception e)
			{
				MessageBox.Show(e.ToString(), "起動エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			form = new mixibrowse.Form1(settings);
			Application.Run(form);

			if(mutex != null)
				mutex.ReleaseMutex();

			// Saved after the form closes, so changes made while the program ran, such as the side
			// bar flag, reach the file.
			settings.Serialise(mixibrowse.Settings.FilePath);
		}

		[System.Runtime.InteropServices.DllImport("User32.dll")]
		private static extern int SetForegroundWindow(IntPtr hWnd);
		
		private static System.Threading.Mutex mutex = null;

		/// <summary>
		/// Returns the first other process with the same name, or null. When it returns null, the
		/// foreground call is skipped.
		/// </summary>
		static System.Diagnostics.Process GetPrevProcess()
		{
			System.Diagnostics.Process curProc = System.Diagnostics.Process.GetCurrentProcess();
			System.Diagnostics.Process[] ps =
				System.Diagnostics.Process.GetProcessesByName(curProc.ProcessName);
			foreach(System.Diagnostics.Process p in ps)
			{
				if(curProc.Id != p.Id)
				{
					return p;
				}
			}
			return null;
		}

        public static readonly string StartupPath =
			Application.StartupPath;
	}

	public class Settings
	{
		public static readonly string FilePath = System.IO.Path.Combine(
			Application.StartupPath , "mixibrowse.xml");

		/// <summary>
		/// XmlSerializer writes these public fields. A field missing from the file keeps the value
		/// given here.
		/// </summary>
		public bool IsMaximized = false;
		public Point WindowLocation = Point.Empty;
		public Size WindowSize = Size.Empty;
		public int SideBarWidth = -1;
		public bool showStatusBar = true;
		public bool showSideBar = true;

		public Settings()
		{
		}


		public void Serialise(string path)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(Settings));
			using (TextWriter writer = new StreamWriter(path))
			{
				serializer.Serialize(writer, this);
			}
		}

		public static Settings Deserialise(string path)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(Settings));
			Settings settings;
			XmlReaderSettings readerSettings = new XmlReaderSettings();
			// DTDs are refused and no resolver is set, so reading the file fetches nothing else.
			readerSettings.DtdProcessing = DtdProcessing.Prohibit;
			readerSettings.XmlResolver = null;
			using (TextReader reader = new StreamReader(path))
			using (XmlReader xmlReader = XmlReader.Create(reader, readerSettings))
			{
				settings = (Settings)serializer.Deserialize(xmlReader);
			}
			return settings;
		}
	}
}
