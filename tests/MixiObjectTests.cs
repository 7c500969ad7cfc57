/*
 * Checks that the sidebar tree survives Save followed by Load, including nested folders and flags,
 * and that Load throws for files that do not hold a tree.
 */
using System;
using System.IO;
using Mixi.Object;
using Xunit;

public class MixiObjectTests
{
	[Fact]
	public void TreeSurvivesSaveAndLoad()
	{
		var root = new MixiObjectRoot();
		root.Init();
		var folder = (MixiObjectFactoryFolder)((MixiObject)root.Children[1]).Children[0];
		folder.MaxChildren = 5;
		var community = new MixiObjectComponent("猫好き", MixiObjectType.COMMUNITY) { Expanded = true };
		community["Url"] = "view_community.pl?id=77";
		// The name holds & and < so that the round trip also checks XML escaping of text.
		var bbs = new MixiObject("オフ会 & <会>", MixiObjectType.BBS) { Visited = true };
		bbs["Url"] = "view_bbs.pl?id=501&comm_id=77";
		community.Children.Add(bbs);
		folder.Children.Add(community);
		string path = Path.GetTempFileName();
		root.Save(path);

		var loaded = new MixiObjectRoot();
		// Loading into a fresh root means every match must come from the file, not from objects
		// shared with the saved root.
		loaded.Load(path);
		var tab = (MixiObject)loaded.Children[1];
		Assert.Equal(MixiObjectType.TAB, tab.Type);
		folder = (MixiObjectFactoryFolder)tab.Children[0];
		Assert.Equal(5, folder.MaxChildren);
		Assert.Equal("new_bbs.pl", folder["Page"]);
		community = (MixiObjectComponent)folder.Children[0];
		Assert.True(community.Expanded);
		bbs = (MixiObject)community.Children[0];
		Assert.Equal("オフ会 & <会>", bbs.Name);
		Assert.Equal("view_bbs.pl?id=501&comm_id=77", bbs["Url"]);
		// IsLeaf is checked because a plain MixiObject must come back as a leaf, not as a
		// component.
		Assert.True(bbs.Visited && bbs.IsLeaf);
	}

	[Theory]
	[InlineData("garbage")]
	[InlineData("<Settings><IsMaximized>false</IsMaximized></Settings>")]
	public void LoadingSomethingElseThrows(string text)
	{
		string path = Path.GetTempFileName();
		File.WriteAllText(path, text);
		Assert.ThrowsAny<Exception>(() => new MixiObjectRoot().Load(path));
	}
}
