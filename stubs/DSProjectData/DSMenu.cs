// Stands in for the DSProjectData COM library (the disc-authoring project model): a menu: its elements in drawing order, its groups and its background settings.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DSProjectData
{
	public class DSMenu : CDSMenu, IDSEncodingParams
	{
		private readonly CDSProjectDataClass _project;

		public DSMenu(CDSProjectDataClass project, int id)
		{
			_project = project;
			ID = id;
			Elements = new List<DSMenuElement>();
			Groups = new List<GroupInfoNode>();
			AspectRatio = AspectRatio.H16x9;
			BackgroundCrop = new float[4];
			BackgroundVolume = 1.0;
			BackgroundAudioVolume = 1.0;
		}

		public CDSProjectDataClass Project
		{
			get { return _project; }
		}

		public int ID { get; private set; }
		public uint Tag { get; set; }
		public string Label { get; set; }
		public int TemplateID { get; set; }

		/// <summary>The slots of the menu's buttons, "x,y;x,y;..."; empty when the theme defines none.</summary>
		public string ButtonPosition { get; set; }

		/// <summary>For a chapter menu: the title whose chapters it shows.</summary>
		public DSTitle ChapterTitle { get; set; }
		public int BackgroundMute { get; set; }
		public int BackgroundAudioMute { get; set; }
		public int IsMenuBackgroundLoopPlay { get; set; }
		public AspectRatio AspectRatio { get; set; }
		public string Background { get; set; }
		public string BackgroundAudio { get; set; }
		public int BackgroundFadeInOut { get; set; }
		public int BackgroundFill { get; set; }
		public int BackgroundResizeFit { get; set; }
		public int BackgroundCropMode { get; set; }
		public float[] BackgroundCrop { get; set; }
		public double BackgroundVolume { get; set; }
		public double BackgroundAudioVolume { get; set; }
		public int BackgroundAudioFadeEnable { get; set; }
		public short LayoutRows { get; set; }
		public short LayoutColumns { get; set; }
		public int ContentStyle { get; set; }

		public List<DSMenuElement> Elements { get; internal set; }
		public List<GroupInfoNode> Groups { get; internal set; }

		public IEnumerable<DSMenuButton> Buttons
		{
			get { return Elements.OfType<DSMenuButton>(); }
		}

		public int ElementCount
		{
			get { return Elements.Count; }
		}

		public int ButtonCount
		{
			get { return Buttons.Count(); }
		}

		/// <summary>Index from 1.</summary>
		public IDSMenuElement GetMenuElement(int index)
		{
			return Elements[index - 1];
		}

		/// <summary>Index from 1.</summary>
		public object GetButton(int index)
		{
			return Buttons.ElementAt(index - 1);
		}

		public void MoveElementOrder(int from, int to)
		{
			DSMenuElement element = Elements[from];
			Elements.RemoveAt(from);
			Elements.Insert(Math.Min(to, Elements.Count), element);
		}

		/// <summary>A group id of -1 makes a new group. An element belongs to one group at most.</summary>
		public void AddtoGroup(int elementId, int groupId)
		{
			GroupInfoNode target = groupId == -1 ? null : Groups.FirstOrDefault(g => g.ID == groupId);
			if (target == null)
			{
				target = new GroupInfoNode(_project.NewID());
				Groups.Add(target);
			}
			foreach (GroupInfoNode group in Groups)
				group.Members.Remove(elementId);
			target.Members.Add(elementId);
			Groups.RemoveAll(g => g.Members.Count == 0);
		}

		public void RemoveGroup(int groupId)
		{
			Groups.RemoveAll(g => g.ID == groupId);
		}

		public void GetGroupIDByElementID(int elementId, out object group)
		{
			group = Groups.FirstOrDefault(g => g.Members.Contains(elementId));
		}

		public void GetGroupByGroupID(int groupId, out object group)
		{
			group = Groups.FirstOrDefault(g => g.ID == groupId);
		}

		public string GetButtonPosition()
		{
			return ButtonPosition ?? string.Empty;
		}

		public double GetMenuBackgroundAspectRatio()
		{
			return AspectRatio == AspectRatio.H16x9 ? 16.0 / 9.0 : 4.0 / 3.0;
		}

		public int GetMenuBackgroundFadeInOut()
		{
			return BackgroundFadeInOut;
		}

		public int IsMenuBackgroundFill()
		{
			return BackgroundFill;
		}

		/// <summary>No renderer here: no background thumbnail is drawn.</summary>
		public IntPtr ExtractBackgroundThumbnail(int width, int height)
		{
			return IntPtr.Zero;
		}

		internal DSMenu CopyState()
		{
			DSMenu copy = (DSMenu)MemberwiseClone();
			copy.Elements = Elements.Select(e => e.CopyState()).ToList();
			copy.Groups = Groups.Select(g => g.CopyState()).ToList();
			return copy;
		}

		public void RestoreState(DSMenu state)
		{
			Elements = state.Elements.Select(e => e.CopyState()).ToList();
			Groups = state.Groups.Select(g => g.CopyState()).ToList();
		}
	}
}
