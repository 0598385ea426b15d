// Stands in for the DSProjectData COM library (the disc-authoring project model): the project: its menus and titles, the ids it hands out, and its undo history (a copy of every menu per committed step).
using System;
using System.Collections.Generic;
using System.Linq;

namespace DSProjectData
{
	public class CDSProjectDataClass : CDSProjectData, IDSEncodingParams
	{
		private int _lastID;
		private List<DSMenu> _undoStart;
		private readonly Stack<List<DSMenu>> _undo = new Stack<List<DSMenu>>();
		private readonly Stack<List<DSMenu>> _redo = new Stack<List<DSMenu>>();

		public CDSProjectDataClass()
		{
			Menus = new List<DSMenu>();
			Titles = new List<DSTitle>();
			AspectRatio = AspectRatio.H16x9;
		}

		public uint Options { get; set; }

		public AspectRatio AspectRatio { get; set; }
		public uint TargetType { get; set; }
		public string TargetDrive { get; set; }
		public string ImagePath { get; set; }
		public DiscFormat DiscFormat { get; set; }
		public TVStandard TVStandard { get; set; }
		public string DisplayName { get; set; }
		public string Label { get; set; }
		public string VolumeName { get; set; }
		public DiscSizeEnum DiscSize { get; set; }
		public bool MenuLess { get; set; }

		public int MenuCount
		{
			get { return Menus.Count; }
		}

		/// <summary>Index from 1.</summary>
		public CDSMenu GetMenu(int index)
		{
			return Menus[index - 1];
		}
		public string ThemeSource { get; set; }

		public List<DSMenu> Menus { get; private set; }

		public List<DSTitle> Titles { get; private set; }

		/// <summary>Raised when a title is added or removed (the engine's size estimate follows it).</summary>
		public event Action TitlesChanged;

		public int TitleCount
		{
			get { return Titles.Count; }
		}

		/// <summary>Index from 0.</summary>
		public object GetTitle(int index)
		{
			return Titles[index];
		}

		public void RemoveMenu(int menuId)
		{
			Menus.RemoveAll(m => m.ID == menuId);
		}

		public DSTitle AddTitle(string source, int? id = null)
		{
			DSTitle title = new DSTitle(TakeID(id), source);
			Titles.Add(title);
			if (TitlesChanged != null)
				TitlesChanged();
			return title;
		}

		public void RemoveTitle(int titleId)
		{
			if (Titles.RemoveAll(t => t.ID == titleId) > 0 && TitlesChanged != null)
				TitlesChanged();
		}

		public int NewID()
		{
			return ++_lastID;
		}

		/// <summary>Keeps an id read back from a file, or hands out a new one.</summary>
		public int TakeID(int? id)
		{
			if (id == null)
				return NewID();
			_lastID = System.Math.Max(_lastID, id.Value);
			return id.Value;
		}

		public DSMenu AddMenu(int? id = null)
		{
			DSMenu menu = new DSMenu(this, TakeID(id));
			Menus.Add(menu);
			return menu;
		}

		public object FindByID(int id)
		{
			DSTitle title = Titles.FirstOrDefault(t => t.ID == id);
			if (title != null)
				return title;
			foreach (DSMenu menu in Menus)
			{
				if (menu.ID == id)
					return menu;
				foreach (DSMenuElement element in menu.Elements)
				{
					if (element.ID == id)
						return element;
					DSMenuButton button = element as DSMenuButton;
					if (button != null)
					{
						if (button.BindText != null && button.BindText.ID == id)
							return button.BindText;
						DSMenuOverlay overlay = button.Overlays.FirstOrDefault(o => o.ID == id);
						if (overlay != null)
							return overlay;
					}
				}
			}
			return null;
		}

		public bool UndoEnable
		{
			get { return _undo.Count > 0; }
		}

		public bool RedoEnable
		{
			get { return _redo.Count > 0; }
		}

		public void BeginUndo(string description)
		{
			_undoStart = Snapshot();
		}

		public void EndUndo(int commit)
		{
			if (_undoStart == null)
				return;
			if (commit != 0)
			{
				_undo.Push(_undoStart);
				_redo.Clear();
			}
			else
			{
				Restore(_undoStart);
			}
			_undoStart = null;
		}

		public void UndoOperation()
		{
			if (_undo.Count == 0)
				return;
			_redo.Push(Snapshot());
			Restore(_undo.Pop());
		}

		public void RedoOperation()
		{
			if (_redo.Count == 0)
				return;
			_undo.Push(Snapshot());
			Restore(_redo.Pop());
		}

		public void Clear()
		{
			Menus.Clear();
			Titles.Clear();
			_undo.Clear();
			_redo.Clear();
			_undoStart = null;
		}

		private List<DSMenu> Snapshot()
		{
			return Menus.Select(m => m.CopyState()).ToList();
		}

		private void Restore(List<DSMenu> state)
		{
			foreach (DSMenu saved in state)
			{
				DSMenu menu = Menus.FirstOrDefault(m => m.ID == saved.ID);
				if (menu != null)
					menu.RestoreState(saved);
			}
		}
	}
}
