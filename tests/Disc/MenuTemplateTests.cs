/*
 * Each test saves a theme with two tagged menus to a temporary .dmsd file, loads it as a template
 * into a new CDVDProjectDataMgr, and edits the main menu. Order lists the element IDs in the order
 * GetAllElements returns them, and the z-order test reads that list from back to front. The tests
 * cover text placement, deletion of locked texts, z-order moves of groups, undo blocks and
 * numbered menu titles.
 */
using System.Collections.Generic;
using System.IO;
using DSProjectData;
using MyDVDProjectDataMgr;
using Xunit;

namespace Tests.Disc
{
	/// <summary>
	/// The menu editor's data rules as CDVDProjectDataMgr applies them to a theme it loads.
	/// </summary>
	public class MenuTemplateTests
	{
		private static CDVDProjectDataMgr LoadTheme()
		{
			CDSProjectDataClass theme = new CDSProjectDataClass();
			theme.AddMenu().Tag = 0x04;
			theme.AddMenu().Tag = 0x08;
			string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".dmsd");
			ProjectFile.Save(theme, path);
			CDVDProjectDataMgr mgr = new CDVDProjectDataMgr();
			Assert.True(mgr.LoadTemplate(path));
			// The file is deleted right after loading, so the manager does not read it again.
			File.Delete(path);
			// Texts are added to the current menu, so the mode is set before any test adds one.
			mgr.CurrentMenuMode = MenuMode.MainMenu;
			return mgr;
		}

		private static List<int> Order(CDVDProjectDataMgr mgr)
		{
			List<IDSMenuElement> elements = new List<IDSMenuElement>();
			mgr.GetAllElements(elements);
			return elements.ConvertAll(e => e.ID);
		}

		[Fact]
		public void NewTextsAreOffsetByHowManyStandAloneTextsThereAre()
		{
			CDVDProjectDataMgr mgr = LoadTheme();
			IDSMenuText first = mgr.AddText("one");
			IDSMenuText second = mgr.AddText("two");
			float x1, y1, x2, y2;
			first.GetPosition(out x1, out y1);
			second.GetPosition(out x2, out y2);
			// The offset grows with each stand-alone text: the first text sits at x -0.03 and the
			// second at y -0.10. A new text has no style selected (-1).
			Assert.Equal(-0.03f, x1, 4);
			Assert.Equal(-0.10f, y2, 4);
			Assert.Equal(-1, second.SelectedStyleId);
			List<IDSMenuText> texts = new List<IDSMenuText>();
			Assert.Equal(2u, mgr.GetAllTexts(texts));
		}

		[Fact]
		public void DeleteTextKeepsTextsThatAreNotEditable()
		{
			CDVDProjectDataMgr mgr = LoadTheme();
			IDSMenuText locked = mgr.AddText("locked");
			IDSMenuText free = mgr.AddText("free");
			locked.IsEditable = 0;
			// DeleteText is given both texts but removes only the editable one.
			mgr.DeleteText(new List<IDSMenuText> { locked, free });
			Assert.Equal(new List<int> { locked.ID }, Order(mgr));
		}

		[Fact]
		public void ZOrderMovesAGroupAsOneBlock()
		{
			CDVDProjectDataMgr mgr = LoadTheme();
			int a = mgr.AddText("a").ID, b = mgr.AddText("b").ID, c = mgr.AddText("c").ID, d = mgr.AddText("d").ID;
			List<int> groups = new List<int>();
			mgr.Group(new List<int> { a, c }, groups);
			// Grouping a and c moves a next to c, behind d, so the block takes c's place: a, b, c,
			// d becomes b, a, c, d.
			Assert.Equal(new List<int> { b, a, c, d }, Order(mgr));
			mgr.SetElementZOrder(groups[0], MyDVDProjectDataMgr.Order.BringForward);
			// BringForward moves the whole block one place, past d, and does not split it.
			Assert.Equal(new List<int> { b, d, a, c }, Order(mgr));
			mgr.SetElementZOrder(b, MyDVDProjectDataMgr.Order.BringtoFront);
			Assert.Equal(new List<int> { d, a, c, b }, Order(mgr));
			mgr.SetElementZOrder(groups[0], MyDVDProjectDataMgr.Order.BringtoBack);
			// BringtoBack moves the block to the start while keeping a before c.
			Assert.Equal(new List<int> { a, c, d, b }, Order(mgr));
		}

		[Fact]
		public void OnlyCommittedUndoBlocksCountAsEdits()
		{
			CDVDProjectDataMgr mgr = LoadTheme();
			// A block with an empty name is refused, and a second BeginUndo is refused while a
			// block is open.
			Assert.False(mgr.BeginUndo(string.Empty));
			Assert.True(mgr.BeginUndo("add"));
			Assert.False(mgr.BeginUndo("nested"));
			mgr.AddText("kept");
			Assert.True(mgr.EndUndo(true));
			Assert.True(mgr.BeginUndo("add"));
			mgr.AddText("dropped");
			// EndUndo(false) discards the block together with its added text, so only the
			// committed block counts toward ModifyCount and one element remains.
			Assert.True(mgr.EndUndo(false));
			Assert.Equal(1, mgr.ModifyCount);
			Assert.Single(Order(mgr));
			// Undo removes the kept text, sets ModifyCount back to 0 and makes redo available.
			mgr.Undo();
			Assert.Equal(0, mgr.ModifyCount);
			Assert.Empty(Order(mgr));
			Assert.True(mgr.IsRedoEnable);
		}

		[Fact]
		public void RootMenuTitlesAreNumberedFromTheirCommandIndex()
		{
			CDVDProjectDataMgr mgr = LoadTheme();
			IDSMenuText title = mgr.AddText("x");
			IDSMenuText plain = mgr.AddText("y");
			title.Tag = (uint)DVDTitleAuthor.Utility.TextTag.TextTagMenuTitle;
			title.CommandIndex = 2;
			// Only texts tagged as menu titles are rewritten, with {0} replaced by CommandIndex +
			// 1: index 2 gives "Title 3".
			mgr.SetRootMenuTitleText(mgr.CurrentMenu, "Title {0}");
			Assert.Equal("Title 3", title.String);
			Assert.Equal("y", plain.String);
		}
	}
}
