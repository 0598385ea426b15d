// Stands in for the menu editor ActiveX control's Windows Forms wrapper (AxDVDMenuEditor): the engine's menu renderer and editor. Here it is an empty control that shows which menu it was asked to show.
using System;
using System.Windows.Forms;

namespace AxDVDMenuEditor
{
	public class AxCDSMenuEditCtrl : Control
	{
		public event EventHandler OnEnterTextEditMode;
		public event EventHandler OnExitTextEditMode;

		public uint ViewedMenuID { get; private set; }

		public void Initialize(int parentWindow, object projectData, object graphManager, object menuSelection, object objectSelection)
		{
		}

		public void Activate(int selectionType)
		{
		}

		public void DeInitialize()
		{
		}

		public void ViewMenu(uint menuId)
		{
			ViewedMenuID = menuId;
			Text = menuId.ToString();
		}

		public void PlayGraph()
		{
		}

		public void PauseGraph()
		{
		}

		public void SetMute(int mute)
		{
		}

		/// <summary>No text editor runs inside this control.</summary>
		public object GetTextEditorAgent()
		{
			return null;
		}
	}
}
