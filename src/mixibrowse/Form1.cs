/*
 * Main browser window: a side bar docked on the left, a splitter, a browser pane filling the rest,
 * and a status bar below. Construction restores the window layout from the supplied Settings and
 * loads the shared MixiObjectRoot from its file, and closing writes the layout back and saves that
 * root. Menu items and the keys handled in ProcessCmdKey act on whichever browser
 * browserPane.GetCurBrowser() returns, mostly through ExecWB commands with null in/out arguments.
 * The side bar and browser pane are initialized only after the root has been loaded, so they can
 * reach it through this form.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;

using Mixi.Object;
using SHDocVw;

namespace mixibrowse {
	/// <summary>
	/// メイン画面
	/// </summary>
	public class Form1 : System.Windows.Forms.Form {
		/// <summary>
		/// Container for designer components; imageList is created with it, so Dispose releases the
		/// image list too.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.MenuItem menuItem12;
		private System.Windows.Forms.MenuItem menuItem13;
		private System.Windows.Forms.MenuItem menuMoveHome;
		private System.Windows.Forms.MenuItem menuExit ;
		private System.Windows.Forms.MenuItem menuShowSidebar;
		private System.Windows.Forms.MenuItem menuAbout;
		private System.Windows.Forms.MenuItem menuFocusSidebar;
		private System.Windows.Forms.MenuItem menuFocusBrowser,menuItem16;
		private System.Windows.Forms.MenuItem menuReload ;
		private System.Windows.Forms.MenuItem menuPause ;
		private System.Windows.Forms.MenuItem menuGoBack ;
		private System.Windows.Forms.MenuItem menuGoForward;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuCut;
		private System.Windows.Forms.MenuItem menuCopy;
		private System.Windows.Forms.MenuItem menuPaste;
		private System.Windows.Forms.MenuItem menuSelectAll ;
		private System.Windows.Forms.MenuItem menuItem15;
		private System.Windows.Forms.MenuItem menuItem17;
		private System.Windows.Forms.MenuItem menuFind ;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuSaveAs ;
		private System.Windows.Forms.MenuItem menuOpen;
		private System.Windows.Forms.MenuItem menuItem8, menuItem18;
		private System.Windows.Forms.MenuItem menuViewSource ;
		private System.Windows.Forms.MenuItem menuPrint ;
		private System.Windows.Forms.MenuItem menuProperty, menuItem10;
		private System.Windows.Forms.MenuItem menuInternetOption ;
		private System.Windows.Forms.MenuItem menuPrintPreview ;

		private System.Windows.Forms.MenuItem menuViewStatusBar ;
		private System.Windows.Forms.MenuItem menuItem11;
		private System.Windows.Forms.MenuItem menuFontLargest ;
		private System.Windows.Forms.MenuItem menuFontLarge ;
		private System.Windows.Forms.MenuItem menuFontMedium ;
		private System.Windows.Forms.MenuItem menuFontSmaller ;
		private System.Windows.Forms.MenuItem menuFontSmallest ;
		private System.Windows.Forms.MenuItem menuItem14 ;
		private System.Windows.Forms.MenuItem menuUpdateSideBar ;
		private System.Windows.Forms.MenuItem menuViewExplorerBarDisplay ;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.StatusBarPanel statusBarText;

		private BrowserPane browserPane ;
		private SideBar sideBar;
		private System.Windows.Forms.Splitter splitter1;
		private Settings settings;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuFavoriteAdd ;

		/// <summary>
		/// Shared object tree: built in LoadSettings, written in SaveSettings, exposed through
		/// MixiObjectRoot and handed to UpdateForm for side bar updates.
		/// </summary>
		private MixiObjectRoot root;
			
		/// <summary>
		/// The setter discards its value, so this property only hands out the designer's splitter.
		/// </summary>
		public System.Windows.Forms.Splitter Splitter {
			get { return splitter1; }
			set { }
		}

		public BrowserPane BrowserPane {
			get { return browserPane; }
			set { } 
		}

	    public System.Windows.Forms.StatusBar StatusBar {
			get { return statusBar1; }
		}

		public MixiObjectRoot MixiObjectRoot {
			get { return root; }
		}

		//===============================================================
		/// <summary>
		/// 初期化
		/// </summary>
		public Form1(Settings settings) {
			// Must run first: LoadSettings touches sideBar, statusBar1 and splitter1, which are
			// created here.
			InitializeComponent();
			this.settings = settings;

			// Runs before the Init calls so the window state is set and root exists when the side
			// bar and pane receive this form.
			LoadSettings();

			sideBar.Init(this);
			browserPane.Init(this);

			// Opens an empty page at startup rather than the home page.
			browserPane.GetCurBrowser().Navigate("about:blank");

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null)  {
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// 前回起動時の設定を再現する
		/// LoadSettings
		/// </summary>
		public void LoadSettings() {
	    	// Three cases: a saved maximized state; no saved size or a position off the working
	    	// area, which falls back to the default size centered; otherwise the saved location
	    	// and client size are restored exactly.
	    	if (settings.IsMaximized) {
	        	this.WindowState = FormWindowState.Maximized;
	    	} else if (settings.WindowSize.IsEmpty || IsOutOfScreen(settings.WindowLocation, settings.WindowSize)) {
				// 初回起動時もしくはアリエナイ数値が記録されているなら
	            this.Size = DefaultSize;
	            this.CenterToScreen();
	        } else {
	            this.StartPosition = FormStartPosition.Manual;
	            // The saved sizes are already in this screen's pixels, so the form does not scale
	            // them again for its font when it loads.
	            this.AutoScale = false;
	            this.Location = settings.WindowLocation;
	            this.ClientSize = settings.WindowSize;
	            // This branch is reached only when IsMaximized is false, so the state always
	            // becomes Normal here.
	            this.WindowState = (settings.IsMaximized) ? FormWindowState.Maximized : FormWindowState.Normal;
	        }

			// A width of -1 means none was saved, and the designer width of 240 is kept.
			if (settings.SideBarWidth != -1) {
	            sideBar.Width = settings.SideBarWidth;
			}

			// The splitter's visibility follows the same flag as the side bar, so a hidden side
			// bar leaves no stray splitter.
			this.statusBar1.Visible = settings.showStatusBar;
			sideBar.SetVisible(settings.showSideBar);
			this.splitter1.Visible = settings.showSideBar;

            // MixiObjectのロード
			MixiBrowse.Form = this;

			// If the file is missing, the root starts empty through Init. If loading throws, the
			// error is shown and Init runs instead, so root is initialized on every path.
			root = new MixiObjectRoot();
			if (! File.Exists(MixiObjectRoot.FilePath)) {
        		root.Init();
        	} else {
	        	try {
		        	root.Load(MixiObjectRoot.FilePath);
				} catch (Exception e) {
	        		MessageBox.Show(String.Format("MixiObjectの読み取りに失敗しました :\n{0}", e.Message), "エラー");
					root.Init();
				}
            }
		}



		/// <summary>
		/// 終了時の状態を記録する
		/// </summary>
		public void SaveSettings() {
	        // ClientSize is stored because LoadSettings restores ClientSize; storing the outer
	        // Size would make the window grow by its frame on each restart.
	        settings.WindowLocation = this.Location;
	        settings.WindowSize = this.ClientSize;
	        settings.IsMaximized = this.WindowState == FormWindowState.Maximized;
			settings.SideBarWidth = sideBar.Width;

			// A failed save is only reported, not rethrown, so the window still closes.
			try {
				root.Save(MixiObjectRoot.FilePath);
			} catch (Exception ex) {
				MessageBox.Show(ex.Message);
			}
		}



		/// <summary>
		/// 有効な表示外であるか
		/// </summary>
		bool IsOutOfScreen(Point location, Size size) {
		    // The window counts as visible if any part of it overlaps the box from 0,0 to the
		    // working area's width and height. Example: location (-500, 10) with size 400x300
		    // gives -500 + 400 = -100 < 0, so it is off screen and the default size is used.
		    Rectangle r = Screen.PrimaryScreen.WorkingArea;
		    bool notOutOfScreen =
		        location.X + size.Width >= 0 &&
		        location.Y + size.Height >= 0 &&
		        location.X <= r.Width &&
				location.Y <= r.Height;

		    return !notOutOfScreen;
		}



		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form1));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuOpen = new System.Windows.Forms.MenuItem();
			this.menuSaveAs = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.menuPrint = new System.Windows.Forms.MenuItem();
			this.menuPrintPreview = new System.Windows.Forms.MenuItem();
			this.menuProperty = new System.Windows.Forms.MenuItem();
			this.menuItem18 = new System.Windows.Forms.MenuItem();
			this.menuExit = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuCut = new System.Windows.Forms.MenuItem();
			this.menuCopy = new System.Windows.Forms.MenuItem();
			this.menuPaste = new System.Windows.Forms.MenuItem();
			this.menuItem17 = new System.Windows.Forms.MenuItem();
			this.menuSelectAll = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuFind = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuViewStatusBar = new System.Windows.Forms.MenuItem();
			this.menuShowSidebar = new System.Windows.Forms.MenuItem();
			this.menuViewExplorerBarDisplay = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.menuFocusSidebar = new System.Windows.Forms.MenuItem();
			this.menuFocusBrowser = new System.Windows.Forms.MenuItem();
			this.menuItem12 = new System.Windows.Forms.MenuItem();
			this.menuItem13 = new System.Windows.Forms.MenuItem();
			this.menuGoBack = new System.Windows.Forms.MenuItem();
			this.menuGoForward = new System.Windows.Forms.MenuItem();
			this.menuItem16 = new System.Windows.Forms.MenuItem();
			this.menuMoveHome = new System.Windows.Forms.MenuItem();
			this.menuPause = new System.Windows.Forms.MenuItem();
			this.menuReload = new System.Windows.Forms.MenuItem();
			this.menuUpdateSideBar = new System.Windows.Forms.MenuItem();
			this.menuItem14 = new System.Windows.Forms.MenuItem();
			this.menuItem11 = new System.Windows.Forms.MenuItem();
			this.menuFontLargest = new System.Windows.Forms.MenuItem();
			this.menuFontLarge = new System.Windows.Forms.MenuItem();
			this.menuFontMedium = new System.Windows.Forms.MenuItem();
			this.menuFontSmaller = new System.Windows.Forms.MenuItem();
			this.menuFontSmallest = new System.Windows.Forms.MenuItem();
			this.menuItem15 = new System.Windows.Forms.MenuItem();
			this.menuViewSource = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuFavoriteAdd = new System.Windows.Forms.MenuItem();
			this.menuItem10 = new System.Windows.Forms.MenuItem();
			this.menuInternetOption = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.menuAbout = new System.Windows.Forms.MenuItem();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.statusBarText = new System.Windows.Forms.StatusBarPanel();
			this.sideBar = new SideBar();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.browserPane = new BrowserPane();
			((System.ComponentModel.ISupportInitialize)(this.statusBarText)).BeginInit();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.menuItem4,
            this.menuItem3,
            this.menuItem2,
            this.menuItem10,
            this.menuItem7});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuOpen,
            this.menuSaveAs,
            this.menuItem8,
            this.menuPrint,
            this.menuPrintPreview,
            this.menuProperty,
            this.menuItem18,
            this.menuExit});
			this.menuItem1.Text = "ファイル(&F)";
			// 
			// menuOpen
			// 
			this.menuOpen.Index = 0;
			this.menuOpen.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
			this.menuOpen.Text = "開く(&O)";
			this.menuOpen.Visible = false;
			this.menuOpen.Click += new System.EventHandler(this.menuOpen_Click);
			// 
			// menuSaveAs
			// 
			this.menuSaveAs.Index = 1;
			this.menuSaveAs.Text = "名前をつけて保存(&A)...";
			this.menuSaveAs.Click += new System.EventHandler(this.menuSaveAs_Click);
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 2;
			this.menuItem8.Text = "-";
			// 
			// menuPrint
			// 
			this.menuPrint.Index = 3;
			this.menuPrint.Shortcut = System.Windows.Forms.Shortcut.CtrlP;
			this.menuPrint.Text = "印刷(&P)...";
			this.menuPrint.Click += new System.EventHandler(this.menuPrint_Click);
			// 
			// menuPrintPreview
			// 
			this.menuPrintPreview.Index = 4;
			this.menuPrintPreview.Text = "印刷プレビュー(&V)...";
			this.menuPrintPreview.Click += new System.EventHandler(this.menuPrintPreview_Click);
			// 
			// menuProperty
			// 
			this.menuProperty.Index = 5;
			this.menuProperty.Text = "プロパティ(&R)...";
			this.menuProperty.Click += new System.EventHandler(this.menuProperty_Click);
			// 
			// menuItem18
			// 
			this.menuItem18.Index = 6;
			this.menuItem18.Text = "-";
			// 
			// menuExit
			// 
			this.menuExit.Index = 7;
			this.menuExit.Text = "終了(&E)";
			this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 1;
			this.menuItem4.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuCut,
            this.menuCopy,
            this.menuPaste,
            this.menuItem17,
            this.menuSelectAll,
            this.menuItem5,
            this.menuFind});
			this.menuItem4.Text = "編集(&E)";
			// 
			// menuCut
			// 
			this.menuCut.Index = 0;
			this.menuCut.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
			this.menuCut.Text = "切り取り(&T)";
			this.menuCut.Click += new System.EventHandler(this.menuCut_Click);
			// 
			// menuCopy
			// 
			this.menuCopy.Index = 1;
			this.menuCopy.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
			this.menuCopy.Text = "コピー(&C)";
			this.menuCopy.Click += new System.EventHandler(this.menuCopy_Click);
			// 
			// menuPaste
			// 
			this.menuPaste.Index = 2;
			this.menuPaste.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
			this.menuPaste.Text = "貼り付け(&P)";
			this.menuPaste.Click += new System.EventHandler(this.menuPaste_Click);
			// 
			// menuItem17
			// 
			this.menuItem17.Index = 3;
			this.menuItem17.Text = "-";
			// 
			// menuSelectAll
			// 
			this.menuSelectAll.Index = 4;
			this.menuSelectAll.Shortcut = System.Windows.Forms.Shortcut.CtrlA;
			this.menuSelectAll.Text = "全て選択(&A)";
			this.menuSelectAll.Click += new System.EventHandler(this.menuSelectAll_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 5;
			this.menuItem5.Text = "-";
			// 
			// menuFind
			// 
			this.menuFind.Index = 6;
			this.menuFind.Shortcut = System.Windows.Forms.Shortcut.CtrlF;
			this.menuFind.Text = "このページを検索...(&F)";
			this.menuFind.Click += new System.EventHandler(this.menuFind_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 2;
			this.menuItem3.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuViewStatusBar,
            this.menuShowSidebar,
            this.menuItem6,
            this.menuItem9,
            this.menuItem12,
            this.menuItem13,
            this.menuPause,
            this.menuReload,
            this.menuUpdateSideBar,
            this.menuItem14,
            this.menuItem11,
            this.menuItem15,
            this.menuViewSource});
			this.menuItem3.Text = "表示(&V)";
			this.menuItem3.Popup += new System.EventHandler(this.menuView_Popup);
			// 
			// menuViewStatusBar
			// 
			this.menuViewStatusBar.Index = 0;
			this.menuViewStatusBar.Text = "ステータスバー(&B)";
			this.menuViewStatusBar.Click += new System.EventHandler(this.menuViewStatusBar_Click);
			// 
			// menuShowSidebar
			// 
			this.menuShowSidebar.Index = 1;
			this.menuShowSidebar.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuViewExplorerBarDisplay});
			this.menuShowSidebar.Text = "エクスプローラーバー(&E)";
			// 
			// menuViewExplorerBarDisplay
			// 
			this.menuViewExplorerBarDisplay.Index = 0;
			this.menuViewExplorerBarDisplay.Shortcut = System.Windows.Forms.Shortcut.CtrlI;
			this.menuViewExplorerBarDisplay.Text = "表示/非表示(&V)";
			this.menuViewExplorerBarDisplay.Click += new System.EventHandler(this.menuViewExplorerBarDisplay_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 2;
			this.menuItem6.Text = "-";
			// 
			// menuItem9
			// 
			this.menuItem9.Index = 3;
			this.menuItem9.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuFocusSidebar,
            this.menuFocusBrowser});
			this.menuItem9.Text = "フォーカス移動(&F)";
			// 
			// menuFocusSidebar
			// 
			this.menuFocusSidebar.Index = 0;
			this.menuFocusSidebar.Text = "サイドバーへ(&S)\tAlt+C";
			this.menuFocusSidebar.Click += new System.EventHandler(this.menuFocusSidebar_Click);
			// 
			// menuFocusBrowser
			// 
			this.menuFocusBrowser.Index = 1;
			this.menuFocusBrowser.Text = "画面へ(&X)\tAlt+X";
			this.menuFocusBrowser.Click += new System.EventHandler(this.menuFocusBrowser_Click);
			// 
			// menuItem12
			// 
			this.menuItem12.Index = 4;
			this.menuItem12.Text = "-";
			// 
			// menuItem13
			// 
			this.menuItem13.Index = 5;
			this.menuItem13.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuGoBack,
            this.menuGoForward,
            this.menuItem16,
            this.menuMoveHome});
			this.menuItem13.Text = "移動(&O)";
			// 
			// menuGoBack
			// 
			this.menuGoBack.Index = 0;
			this.menuGoBack.Text = "前へ戻る(&B)\tAlt+Left";
			this.menuGoBack.Click += new System.EventHandler(this.menuGoBack_Click);
			// 
			// menuGoForward
			// 
			this.menuGoForward.Index = 1;
			this.menuGoForward.Text = "次へ進む(&F)\tAlt+Right";
			this.menuGoForward.Click += new System.EventHandler(this.menuGoForward_Click);
			// 
			// menuItem16
			// 
			this.menuItem16.Index = 2;
			this.menuItem16.Text = "-";
			// 
			// menuMoveHome
			// 
			this.menuMoveHome.Index = 3;
			this.menuMoveHome.Text = "ホーム(&H)\tAlt+Home";
			this.menuMoveHome.Click += new System.EventHandler(this.menuMoveHome_Click);
			// 
			// menuPause
			// 
			this.menuPause.Index = 6;
			this.menuPause.Text = "中止(&P)\tEsc";
			this.menuPause.Click += new System.EventHandler(this.menuPause_Click);
			// 
			// menuReload
			// 
			this.menuReload.Index = 7;
			this.menuReload.Text = "更新(&R)\tF5, Ctrl+R";
			this.menuReload.Click += new System.EventHandler(this.menuReload_Click);
			// 
			// menuUpdateSideBar
			// 
			this.menuUpdateSideBar.Index = 8;
			this.menuUpdateSideBar.Shortcut = System.Windows.Forms.Shortcut.CtrlM;
			this.menuUpdateSideBar.Text = "サイドバー更新(&I)";
			this.menuUpdateSideBar.Click += new System.EventHandler(this.menuUpdateSideBar_Click);
			// 
			// menuItem14
			// 
			this.menuItem14.Index = 9;
			this.menuItem14.Text = "-";
			// 
			// menuItem11
			// 
			this.menuItem11.Index = 10;
			this.menuItem11.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuFontLargest,
            this.menuFontLarge,
            this.menuFontMedium,
            this.menuFontSmaller,
            this.menuFontSmallest});
			this.menuItem11.Text = "文字のサイズ(&X)";
			// 
			// menuFontLargest
			// 
			this.menuFontLargest.Index = 0;
			this.menuFontLargest.Text = "最大(&G)";
			this.menuFontLargest.Click += new System.EventHandler(this.menuFontLargest_Click);
			// 
			// menuFontLarge
			// 
			this.menuFontLarge.Index = 1;
			this.menuFontLarge.Text = "大(&L)";
			this.menuFontLarge.Click += new System.EventHandler(this.menuFontLarge_Click);
			// 
			// menuFontMedium
			// 
			this.menuFontMedium.Index = 2;
			this.menuFontMedium.Text = "中(&M)";
			this.menuFontMedium.Click += new System.EventHandler(this.menuFontMedium_Click);
			// 
			// menuFontSmaller
			// 
			this.menuFontSmaller.Index = 3;
			this.menuFontSmaller.Text = "小(&S)";
			this.menuFontSmaller.Click += new System.EventHandler(this.menuFontSmaller_Click);
			// 
			// menuFontSmallest
			// 
			this.menuFontSmallest.Index = 4;
			this.menuFontSmallest.Text = "最小(&A)";
			this.menuFontSmallest.Click += new System.EventHandler(this.menuFontSmallest_Click);
			// 
			// menuItem15
			// 
			this.menuItem15.Index = 11;
			this.menuItem15.Text = "-";
			// 
			// menuViewSource
			// 
			this.menuViewSource.Index = 12;
			this.menuViewSource.Text = "ソース(&C)";
			this.menuViewSource.Click += new System.EventHandler(this.menuViewSource_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 3;
			this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuFavoriteAdd});
			this.menuItem2.Text = "お気に入り(&A)";
			this.menuItem2.Visible = false;
			// 
			// menuFavoriteAdd
			// 
			this.menuFavoriteAdd.Index = 0;
			this.menuFavoriteAdd.Shortcut = System.Windows.Forms.Shortcut.CtrlD;
			this.menuFavoriteAdd.Text = "お気に入りに追加(&A)";
			// 
			// menuItem10
			// 
			this.menuItem10.Index = 4;
			this.menuItem10.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuInternetOption});
			this.menuItem10.Text = "ツール(&T)";
			// 
			// menuInternetOption
			// 
			this.menuInternetOption.Index = 0;
			this.menuInternetOption.Shortcut = System.Windows.Forms.Shortcut.ShiftF4;
			this.menuInternetOption.Text = "インターネットオプション(&O)";
			this.menuInternetOption.Click += new System.EventHandler(this.menuInternetOption_Click);
			// 
			// menuItem7
			// 
			this.menuItem7.Index = 5;
			this.menuItem7.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuAbout});
			this.menuItem7.Text = "ヘルプ(&H)";
			// 
			// menuAbout
			// 
			this.menuAbout.Index = 0;
			this.menuAbout.Text = "バージョン情報(&A)";
			this.menuAbout.Click += new System.EventHandler(this.menuAbout_Click);
			// 
			// imageList
			// 
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 421);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.statusBarText});
			this.statusBar1.ShowPanels = true;
			this.statusBar1.Size = new System.Drawing.Size(672, 20);
			this.statusBar1.TabIndex = 0;
			// 
			// statusBarText
			// 
			this.statusBarText.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.statusBarText.Width = 656;
			// 
			// sideBar
			// 
			this.sideBar.Dock = System.Windows.Forms.DockStyle.Left;
			this.sideBar.Location = new System.Drawing.Point(0, 0);
			this.sideBar.Name = "sideBar";
			this.sideBar.Size = new System.Drawing.Size(240, 421);
			this.sideBar.TabIndex = 17;
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(240, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 421);
			this.splitter1.TabIndex = 15;
			this.splitter1.TabStop = false;
			// 
			// browserPane
			// 
			this.browserPane.Dock = System.Windows.Forms.DockStyle.Fill;
			this.browserPane.Location = new System.Drawing.Point(243, 0);
			this.browserPane.Name = "browserPane";
			this.browserPane.Size = new System.Drawing.Size(429, 421);
			this.browserPane.TabIndex = 16;
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(672, 441);
			this.Controls.Add(this.browserPane);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.sideBar);
			this.Controls.Add(this.statusBar1);
			this.Menu = this.mainMenu1;
			this.Name = "Form1";
			this.Text = "mixiブラウザ";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.form_Closing);
			this.Load += new System.EventHandler(this.form_Load);
			((System.ComponentModel.ISupportInitialize)(this.statusBarText)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Empty handler; all startup work is done in the constructor.
		/// </summary>
		private void form_Load(object sender, EventArgs e) {
		}


		/// <summary>
		/// ショートカットキーの処理
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
			
			// Runs before the focused control, including the web browser, sees the key; returning
			// true consumes it. The keys listed after a tab in the menu texts are not real menu
			// shortcuts, so this switch is what makes them work. The handlers ignore their
			// EventArgs, so null is passed.
			switch (keyData) {
			case Keys.Escape:
				menuPause_Click(this, null);
				return true;
			case Keys.F5:
			case Keys.Control | Keys.R:
				menuReload_Click(this, null);
				return true;
			case Keys.Alt | Keys.Home:
				menuMoveHome_Click(this, null);
				return true;
			case Keys.Alt | Keys.C:
				menuFocusSidebar_Click(this, null);
				return true;
			case Keys.Alt | Keys.X:
				menuFocusBrowser_Click(this, null);
				return true;
			case Keys.Alt | Keys.Left:
				menuGoBack_Click(this, null); 
				return true;
			case Keys.Alt | Keys.Right:
				menuGoForward_Click(this, null); 
				return true;
			// Other keys go to the base class, which dispatches true menu shortcuts such as Ctrl+O
			// and Ctrl+P.
			default:
				return base.ProcessCmdKey(ref msg, keyData);
			}
		}



		/// <summary>
		/// ウィンドウを閉じようとしたとき
		/// </summary>
		private void form_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			// Cancel is never set, so closing always proceeds after the state is saved.
			SaveSettings();
		}
		
		/// <summary>
		/// ファイル - 開く
		/// </summary>
		private void menuOpen_Click(object sender, System.EventArgs e) {
			// Same shape as the other File and Edit handlers: return quietly when there is no
			// current browser, otherwise run an ExecWB command with default prompting and no
			// in/out data.
			MxWebBrowser wb = browserPane.GetCurBrowser();
			if (wb == null) return;
			object nothing = null;
			wb.ExecWB(OLECMDID.OLECMDID_OPEN, OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT, ref nothing, ref nothing);
		}

		/// <summary>
		/// ファイル - 名前をつけて保存
		/// </summary>
		private void menuSaveAs_Click(object sender, System.EventArgs e) {
			MxWebBrowser wb = browserPane.GetCurBrowser();
			if (wb == null) return;
			object nothing = null;
			wb.ExecWB(OLECMDID.OLECMDID_SAVEAS, OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT, ref nothing, ref nothing);
		}




		/// <summary>
		/// ファイル - 印刷
		/// </summary>
		private void menuPrint_Click(object sender, System.EventArgs e) {
			MxWebBrowser wb = browserPane.GetCurBrowser();
			if (wb == null) return;
			object nothing = null;
			wb.ExecWB(OLECMDID.OLECMDID_PRINT, OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT, ref nothing, ref nothing);
		}

		/// <summary>
		/// ファイル - 印刷プレビュー
		/// </summary>
		private void menuPrintPreview_Click(object sender, System.EventArgs e) {
			MxWebBrowser wb = browserPane.GetCurBrowser();
			if (wb == null) return;
			object nothing = null;
			wb.ExecWB(OLECMDID.OLECMDID_PRINTPREVIEW, OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT, ref nothing, ref nothing);
		}		

		/// <summary>
		/// ファイル - プロパティ
		/// </summary>
		private void menuProperty_Click(object sender, System.EventArgs e) {
			MxWebBrowser wb = browserPane.GetCurBrowser();
			if (wb == null) return;
			object nothing = null;
			wb.ExecWB(OLECMDID.OLECMDID_PROPERTIES, OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT, ref nothing, ref nothing);
		}		

		/// <summary>
		/// ファイル - 終了
		/// </summary>
		private void menuExit_Click(object sender, System.EventArgs e) {
			Close();
		}

		/// <summary>
		/// 編集 - 切り取り
		/// </summary>
		private void menuCut_Click(object sender, System.EventArgs e) {
			MxWebBrowser wb = browserPane.GetCurBrowser();
			if (wb == null) return;
			object nothing = null;
			wb.ExecWB(OLECMDID.OLECMDID_CUT, OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT, ref nothing, ref nothing);
		}

		/// <summary>
		/// 編集 - コピー
		/// </summary>
		private void menuCopy_Click(object sender, System.EventArgs e) {
			MxWebBrowser wb = browserPane.GetCurBrowser();
			if (wb == null) return;
			object nothing = null;
			wb.ExecWB(OLECMDID.OLECMDID_COPY, OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT, ref nothing, ref nothing);
		}

		/// <summary>
		/// 編集 - 貼り付け
		/// </summary>
		private void menuPaste_Click(object sender, System.EventArgs e) {
			MxWebBrowser wb = browserPane.GetCurBrowser();
			if (wb == null) return;
			object nothing = null;
			wb.ExecWB(OLECMDID.OLECMDID_PASTE, OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT, ref nothing, ref nothing);
		}


		/// <summary>
		/// 編集 - 全て選択
		/// </summary>
		private void menuSelectAll_Click(object sender, System.EventArgs e) {
			MxWebBrowser wb = browserPane.GetCurBrowser();
			if (wb == null) return;
			object nothing = null;
			wb.ExecWB(OLECMDID.OLECMDID_SELECTALL, OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT, ref nothing, ref nothing);
		}

		/// <summary>
		/// 編集 - 検索
		/// </summary>
		private void menuFind_Click(object sender, System.EventArgs e) {
			MxWebBrowser wb = browserPane.GetCurBrowser();
			if (wb == null) return;
			object nothing = null;
			// Calls the lower-level Exec with numeric command and option values instead of an
			// OLECMDID value; menuViewSource_Click does the same.
			wb.Exec(1u, 0u, ref nothing, ref nothing);
		}



		/// <summary>
		/// 表示メニューが出るとき
		/// </summary>
		private void menuView_Popup(object sender, System.EventArgs e) {
			// Refreshes check marks and Back/Forward availability each time the View menu opens;
			// with no current browser the items keep whatever state they had.
			MxWebBrowser wb = browserPane.GetCurBrowser();
			if (wb == null) return;
			menuViewStatusBar.Checked = settings.showStatusBar;
			menuViewExplorerBarDisplay.Checked = settings.showSideBar;
			menuGoBack.Enabled = wb.Backable;
			menuGoForward.Enabled = wb.Forwardable;
		}

		/// <summary>
		/// 表示 - サイドバー - 操作
		/// </summary>
		private void menuFocusSidebar_Click(object sender, System.EventArgs e) {
			// Focuses the side bar's active tree, which is what the Alt+C key does.
			sideBar.GetActiveTree().Focus();
		}

		/// <summary>
		/// 表示 - サイドバー - 閲覧
		/// </summary>
		private void menuFocusBrowser_Click(object sender, System.EventArgs e) {
			// Alt+X moves focus into the page's HTML.
			browserPane.GetCurBrowser().FocusToHtml();
		}

		public void SideBarChangeVisible() {
		}

		/// <summary>
		/// 表示 - ステータスバー
		/// </summary>
		private void menuViewStatusBar_Click(object sender, System.EventArgs e) {
			// Flips the stored flag and applies it at once, so the check mark shown by
			// menuView_Popup matches the bar.
			settings.showStatusBar = !settings.showStatusBar;
			statusBar1.Visible = settings.showStatusBar;
		}

		/// <summary>
		/// 表示 - エクスプローラーバー  - 表示/非表示
		/// </summary>
		private void menuViewExplorerBarDisplay_Click(object sender, System.EventArgs e) {
			// Passes the negated stored flag to SideBar.SetVisible; this handler itself writes
			// neither settings.showSideBar nor splitter1.
			sideBar.SetVisible(! settings.showSideBar);
		}



		/// <summary>
		/// 移動 - ホーム
		/// </summary>
		private void menuMoveHome_Click(object sender, System.EventArgs e) {
			// Home is a fixed address here, not read from the settings.
			browserPane.GetCurBrowser().Navigate("http://mixi.jp/");
		}

		/// <summary>
		/// 移動 - 前へ戻る
		/// </summary>
		private void menuGoBack_Click(object sender, System.EventArgs e) {
			MxWebBrowser wb = browserPane.GetCurBrowser();
			if (wb == null) return;
			wb.GoBack();
		}

		/// <summary>
		/// 移動 - 次へ進む
		/// </summary>
		private void menuGoForward_Click(object sender, System.EventArgs e) {
			MxWebBrowser wb = browserPane.GetCurBrowser();
			if (wb == null) return;
			wb.GoForward();
		}

		/// <summary>
		/// 移動 - 更新
		/// </summary>
		private void menuReload_Click(object sender, System.EventArgs e) {
			MxWebBrowser wb = browserPane.GetCurBrowser();
			if (wb == null) return;
			object nothing = null;
			// Refresh2 with a null level argument; F5 and Ctrl+R both arrive here through
			// ProcessCmdKey.
			wb.Refresh2(ref nothing);
		}

		/// <summary>
		/// 移動 - 中止
		/// </summary>
		private void menuPause_Click(object sender, System.EventArgs e) {
			MxWebBrowser wb = browserPane.GetCurBrowser();
			if (wb == null) return;
			// Esc arrives here through ProcessCmdKey and stops the current load.
			wb.Stop();
		}



		/// <summary>
		/// サイドバーを更新する
		/// </summary>
		private void menuUpdateSideBar_Click(object sender, System.EventArgs e) {
			// The modal UpdateForm works on the shared root. The side bar tabs are rebuilt only
			// after the dialog closes, so they show whatever it changed. The form is disposed
			// explicitly because ShowDialog does not dispose it.
			UpdateForm form = new UpdateForm(root); 
			form.ShowDialog(this);
			sideBar.UpdateTab();
			form.Dispose();
		}

		/// <summary>
		/// 表示 - 文字のサイズ
		/// </summary>
		private void SetFontSize(int size) {
			// Zoom levels run from 0 (smallest) to 4 (largest); the five font menu handlers below
			// map onto them. The level is boxed into an object because ExecWB takes it by
			// reference, and the command runs without prompting the user.
			MxWebBrowser wb = browserPane.GetCurBrowser();
			if (wb == null) return;
			object level = size;
			object nothing = null;
			wb.ExecWB(OLECMDID.OLECMDID_ZOOM, OLECMDEXECOPT.OLECMDEXECOPT_DONTPROMPTUSER, ref level, ref nothing);
		}

		private void menuFontLargest_Click(object sender, System.EventArgs e) {
			// Largest maps to 4; the handlers below count down to 0 for smallest.
			SetFontSize(4);
		}

		private void menuFontLarge_Click(object sender, System.EventArgs e) {
			SetFontSize(3);
		}

		private void menuFontMedium_Click(object sender, System.EventArgs e) {
			SetFontSize(2);
		}

		private void menuFontSmaller_Click(object sender, System.EventArgs e) {
			SetFontSize(1);
		}

		private void menuFontSmallest_Click(object sender, System.EventArgs e) {
			SetFontSize(0);
		}

		/// <summary>
		/// ソースを表示する
		/// </summary>
		private void menuViewSource_Click(object sender, System.EventArgs e) {
			MxWebBrowser wb = browserPane.GetCurBrowser();
			if (wb == null) return;
			object nothing = null;
			wb.Exec(2u, 0u, ref nothing, ref nothing);
		}



		/// <summary>
		/// ツール - インターネットオプション
		/// </summary>
		private void menuInternetOption_Click(object sender, System.EventArgs e) {
			// Starts the Internet Options control panel applet through the shell; it runs as a
			// separate process.
			System.Diagnostics.Process.Start("inetcpl.cpl");
		}

		/// <summary>
		/// ヘルプ - バージョン情報
		/// </summary>
		private void menuAbout_Click(object sender, System.EventArgs e) {
			// Modal dialog owned by this form, disposed after it closes, the same as the update
			// dialog.
			About form = new About();
			form.ShowDialog(this);
			form.Dispose();
		}




	}
}
