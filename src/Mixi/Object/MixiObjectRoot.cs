/*
 * Holds the sidebar's whole tree and moves it to and from an XML file. Init resets the tree to two
 * TAB children, each with one factory folder. Load reads a complete root from a file and copies
 * its children into this instance. Save writes this instance. FilePath names mixiobject.xml under
 * MixiBrowse.StartupPath.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using mixibrowse;

namespace Mixi.Object
{
	/// <summary>
	/// The root of the sidebar's tree. Its TAB children are the sidebar's tabs.
	/// </summary>
	public class MixiObjectRoot : MixiObjectComponent
	{
		public static readonly string FilePath = System.IO.Path.Combine(
			MixiBrowse.StartupPath, "mixiobject.xml");

		public MixiObjectRoot() : base("root", MixiObjectType.FOLDER)
		{
		}

		/// <summary>
		/// 初回起動時のツリー
		/// </summary>
		public void Init()
		{
			// Clearing first makes Init a reset, so calling it twice still gives exactly two tabs.
			Children.Clear();

			MixiObjectComponent tab = new MixiObjectComponent("日記", MixiObjectType.TAB);
			// Tests reach this diary folder as Children[0].Children[0] and the bbs folder as
			// Children[1].Children[0], so the order of the tabs and folders matters.
			tab.Children.Add(new MixiObjectFactoryFolder("マイミクシィ最新日記", "new_friend_diary.pl"));
			Children.Add(tab);

			tab = new MixiObjectComponent("コミュニティ", MixiObjectType.TAB);
			tab.Children.Add(new MixiObjectFactoryFolder("コミュニティ最新書き込み", "new_bbs.pl"));
			Children.Add(tab);
		}

		/// <summary>
		/// Throws when the file does not hold a tree.
		/// </summary>
		public void Load(string path)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(MixiObjectRoot));
			MixiObjectRoot loaded;
			XmlReaderSettings readerSettings = new XmlReaderSettings();
			// DTDs are refused and no resolver is set, so the file cannot pull in external
			// entities.
			readerSettings.DtdProcessing = DtdProcessing.Prohibit;
			readerSettings.XmlResolver = null;
			using (TextReader reader = new StreamReader(path))
			using (XmlReader xmlReader = XmlReader.Create(reader, readerSettings))
			{
				// Text that is not XML, or XML whose root element is not a MixiObjectRoot, throws
				// here. This happens before Children is cleared, so a bad file leaves the current
				// tree as it was.
				loaded = (MixiObjectRoot)serializer.Deserialize(xmlReader);
			}
			Children.Clear();
			// Only the children move across. Name and Type stay as this instance's constructor set
			// them.
			Children.AddRange(loaded.Children);
		}

		public void Save(string path)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(MixiObjectRoot));
			// StreamWriter replaces any existing file of that name.
			using (TextWriter writer = new StreamWriter(path))
			{
				serializer.Serialize(writer, this);
			}
		}
	}
}
