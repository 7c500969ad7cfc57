/*
 * Shows the object tree as one tab per TAB-type child of the root, with each tab holding a
 * TreeView built recursively from that tab's children. Init must give the control its owning form
 * before the control loads, because Load reads the form's root and builds the tabs. Clicking or
 * pressing Enter on a DIARY or BBS entry opens it in the current browser and marks it visited. Any
 * other node toggles open and closed, and its open state is written back to the object so that a
 * rebuild keeps it. The mouse and key handlers read from activeTree, which is reset whenever the
 * selected tab changes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Mixi.Object;
using Mixi.Http;
using System.Resources;

namespace mixibrowse
{
	public class SideBar : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.ImageList imageList;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Set by Init and again in Load. UpdateTab reads it, so it must be set before any rebuild.
		/// </summary>
		private MixiObjectRoot root;

		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button buttonClose;

		private Form1 form;

		public SideBar()
		{
			// この呼び出しは、Windows.Forms フォーム デザイナで必要です。
			InitializeComponent();
		}

		public void Init(Form1 form)
		{
			this.form = form;
			root = form.MixiObjectRoot;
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
			components = new System.ComponentModel.Container();
			ResourceManager resources = new System.Resources.ResourceManager(typeof(SideBar));
			this.tabControl = new System.Windows.Forms.TabControl();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.panel1 = new System.Windows.Forms.Panel();
			this.buttonClose = new System.Windows.Forms.Button();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl
			// 
			this.tabControl.Alignment = System.Windows.Forms.TabAlignment.Left;
			this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.tabControl.Location = new System.Drawing.Point(0, 24);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(240, 368);
			this.tabControl.TabIndex = 1;
			this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tab_SelectedIndexChanged);
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.Control;
			this.panel1.Controls.Add(this.buttonClose);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(240, 22);
			this.panel1.TabIndex = 1;
			this.panel1.Resize += new System.EventHandler(this.panel_Resize);
			this.panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.panel_Paint);
			// 
			// buttonClose
			// 
			this.buttonClose.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.buttonClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonClose.Location = new System.Drawing.Point(220, 3);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(16, 16);
			this.buttonClose.TabIndex = 0;
			this.buttonClose.TabStop = false;
			this.buttonClose.Text = "×";
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// SideBar
			// 
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.tabControl);
			this.Name = "SideBar";
			this.Size = new System.Drawing.Size(240, 392);
			this.Load += new System.EventHandler(this.sideBar_Load);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		/// <summary>
		/// Finds the selected tab's first TreeView when called. Returns null when no tab is
		/// selected or the tab holds no tree.
		/// </summary>
		public TreeView GetActiveTree()
		{
			TabPage tab = tabControl.SelectedTab;
			if(tab == null)
				return null;
			foreach(Control c in tab.Controls)
			{
				if(c is TreeView)
					return (TreeView)c;
			}
			return null;
		}
		
		
		public void UpdateTab()
		{
			// Rebuilds everything from the root, so clearing first keeps repeated calls from
			// duplicating tabs. No tab is selected first: under Mono, clearing fails while a selected
			// tab holds the focus.
			tabControl.SelectedIndex = -1;
			// The old pages and their trees are disposed, which also takes them off the control.
			while(tabControl.TabPages.Count > 0)
				tabControl.TabPages[0].Dispose();
			tabControl.TabPages.Clear();
			// Counts only the tabs actually added, so names and tab indexes stay consecutive even
			// when non-TAB children are skipped.
			int nTab = 0;

			TabPage tab;
			TreeView tree;

			foreach(MixiObject tabObject in root.Children)
			{
				if(tabObject.Type != MixiObjectType.TAB)
					continue;

				tab = new System.Windows.Forms.TabPage(tabObject.Name);
				tab.Location = new System.Drawing.Point(4, 4);
				tab.Name = "tabPage" + nTab.ToString();
				tab.Size = new System.Drawing.Size(232, 343);
				tab.TabIndex = nTab;
				
				tree = new System.Windows.Forms.TreeView();
				tree.Dock = System.Windows.Forms.DockStyle.Fill;
				tree.FullRowSelect = true;
				tree.HideSelection = false;
				tree.HotTracking = true;
				tree.ImageList = imageList;
				tree.Name = "tree" + nTab.ToString();
				tree.ShowLines = false;
				tree.ShowPlusMinus = false;
				tree.ShowRootLines = false;
				tree.Size = new System.Drawing.Size(232, 343);
				tree.TabIndex = nTab;
				
				tree.KeyDown +=new KeyEventHandler(tree_KeyDown);
				tree.MouseDown += new MouseEventHandler(tree_MouseDown);
				tree.AfterExpand +=new TreeViewEventHandler(tree_AfterExpand);
				tree.AfterCollapse +=new TreeViewEventHandler(tree_AfterCollapse);

				tab.Controls.Add(tree);
				tabControl.TabPages.Add(tab);

				foreach(Object obj in tabObject.Children)
				{
					UpdateTree(obj, tree.Nodes);
				}
			}
			// Reads the selected tab again after the rebuild, so activeTree points at a tree that
			// exists now rather than a disposed one.
			tab_SelectedIndexChanged(this, null);

		}

		/// <summary>
		/// Non-MixiObject values and FACTORY entries add no node, so their subtrees are left out.
		/// Types with no case in the switch keep the tree's default image.
		/// </summary>
		private void UpdateTree(Object obj, TreeNodeCollection addedNodes)
		{
			if(!(obj is MixiObject))
				return;
			MixiObject moc = (MixiObject)obj;

			TreeNode node = new TreeNode(moc.Name);
			node.Tag = moc;
			node.ForeColor = (moc.Visited ? SystemColors.GrayText : SystemColors.WindowText);

			switch(moc.Type)
			{
			case MixiObjectType.FACTORY:
				return;
			case MixiObjectType.COMMUNITY:
				node.ImageIndex = 3;
				node.SelectedImageIndex = 3;
				break;
			case MixiObjectType.DIARY:
				node.ImageIndex = 2;
				node.SelectedImageIndex = 2;
				break;
			case MixiObjectType.BBS:
				node.ImageIndex = 2;
				node.SelectedImageIndex = 2;
				break;
			case MixiObjectType.FOLDER:
				node.ImageIndex = 0;
				node.SelectedImageIndex = 0;
				break;
			}
			addedNodes.Add(node);

			if(!moc.IsLeaf)
			{
				MixiObjectComponent component = (MixiObjectComponent)moc;
				// maxChildren caps how many children are walked, and -1 and 0 both mean no cap.
				// With MaxChildren 5 and 8 children, the loop stops after the fifth. A child that
				// added no node is counted too, because i grows either way.
				int maxChildren = -1;
				if(component is MixiObjectFactoryFolder)
					maxChildren = ((MixiObjectFactoryFolder)component).MaxChildren;
				if(maxChildren == -1 || maxChildren == 0)
					maxChildren = -1;

				int i = 0;
				foreach(Object child in component.Children)
				{
					UpdateTree(child, node.Nodes);
					i++;
					if(maxChildren != -1 &&  i >= maxChildren)
						break;
				}
				// Expanding after the children are added restores the open state saved by
				// tree_AfterExpand.
				if(component.Expanded)
					node.Expand();
			}
		}
	

		public void tree_NodeClicked(TreeNode selectedNode)
		{
			if(selectedNode == null || selectedNode.Tag == null || (!(selectedNode.Tag is MixiObject)))
				return;
			MixiObject moc = (MixiObject)selectedNode.Tag;
	
			if(moc.Type == MixiObjectType.DIARY ||
				moc.Type == MixiObjectType.BBS)
			{
				// The object's Url value is appended to the site root as it is.
				form.BrowserPane.GetCurBrowser().Navigate("http://mixi.jp/" + moc["Url"]);

				// Setting Visited on the object keeps the grey colour after a rebuild, because
				// UpdateTree picks the colour from it.
				moc.Visited = true;
				selectedNode.ForeColor = SystemColors.GrayText;
			}
			else
			{
				if(selectedNode.IsExpanded)
					selectedNode.Collapse();
				else
					selectedNode.Expand();
			}
		}

		private void SetFolderIcon(TreeViewEventArgs e)
		{
			// Index 1 is the opened-folder image and 0 the closed one. A community keeps its own.
			if(((MixiObject)e.Node.Tag).Type == MixiObjectType.COMMUNITY)
				return;
			e.Node.ImageIndex = e.Node.SelectedImageIndex =
				(e.Action == TreeViewAction.Expand ? 1 : 0);
		}
		
		/// <summary>
		/// Reads the node under the pointer from activeTree, not from sender. A press on empty
		/// space gives null, which tree_NodeClicked ignores.
		/// </summary>
		private void tree_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			TreeNode selectedNode = this.activeTree.GetNodeAt(e.X, e.Y);
			this.tree_NodeClicked(selectedNode);
		}
		
		private void tree_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Enter)
			{
				TreeNode selectedNode = activeTree.SelectedNode;
				tree_NodeClicked(selectedNode);
			}
		}
		
		/// <summary>
		/// Keeps Expanded on the object in step with the tree, and UpdateTree reads it on the next
		/// rebuild.
		/// </summary>
		private void tree_AfterExpand(object sender, TreeViewEventArgs e)
		{
			this.SetFolderIcon(e);
			if(e.Node.Tag is MixiObjectComponent)
				((MixiObjectComponent)e.Node.Tag).Expanded = true;
		}
		
		private void tree_AfterCollapse(object sender, TreeViewEventArgs e)
		{
			this.SetFolderIcon(e);
			if(e.Node.Tag is MixiObjectComponent)
				((MixiObjectComponent)e.Node.Tag).Expanded = false;
		}

		private void sideBar_Load(object sender, System.EventArgs e)
		{
			try
			{
				root = form.MixiObjectRoot;
				UpdateTab();
			}
			catch(Exception e2)
			{
				MessageBox.Show(e2.Message);
			}
		}

		private void panel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			System.Drawing.Graphics g = e.Graphics;
			ControlPaint.DrawBorder3D(g, 0, 0, panel1.Width, panel1.Height, Border3DStyle.Sunken);
		}

		/// <summary>
		/// Paint draws the border across the panel's full size, so a resize must repaint it.
		/// </summary>
		private void panel_Resize(object sender, System.EventArgs e)
		{
			panel1.Invalidate();
		}

		/// <summary>
		/// Hides the bar when it is showing, since showSideBar is true at that point.
		/// </summary>
		private void buttonClose_Click(object sender, System.EventArgs e)
		{
			this.SetVisible(!MixiBrowse.Settings.showSideBar);
		}

		/// <summary>
		/// Storing the flag in Settings gets it saved on exit. The parent must be a Form1, and its
		/// splitter is shown or hidden together with the bar.
		/// </summary>
		public void SetVisible(bool visible)
		{
			MixiBrowse.Settings.showSideBar = visible;
			this.Visible = visible;
			((Form1)this.Parent).Splitter.Visible = visible;
		}
		
		private TabPage activeTab;
		private TreeView activeTree;

		/// <summary>
		/// Leaves activeTree null when no tab is selected or the selected tab holds no tree.
		/// </summary>
		private void tab_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			activeTab = this.tabControl.SelectedTab;
			activeTree = null;
			if(activeTab == null)
				return;

			foreach(Control c in activeTab.Controls)
			{
				if(c is TreeView)
				{
					activeTree = (TreeView)c;
					return;
				}
			}
		}
	}
}
