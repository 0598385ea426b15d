/*
 * Shows a modal window that names and saves an effect composition model. RunDialog proposes a
 * default name, taken from the model's file name without folder or extensions, as hint text.
 * Ok_Click validates the typed name, asks before overwriting, and writes it to model.Name. Only
 * when the window closes with DialogResult true does RunDialog call model.Save with that name and
 * return its result.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.IO;

using Braveren.AppFramework.WPF;


namespace Braveren.RenroTia.EditorComponents.Util
{
	public partial class EffectCompositionSaveDialog : BraverenWindow
	{
		public EffectCompositionSaveDialog()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// A null model returns false without opening the window.
		/// </summary>
		public static bool RunDialog(EffectCompositionModel model)
		{
			if (model == null)
			{
				return false;
			}
			EffectCompositionSaveDialog dlg = new EffectCompositionSaveDialog();
			dlg.Owner = Application.Current.MainWindow;
			dlg.DataContext = model;

			// Figure out a default file name:
			string sDefaultName = model.PrepareFileName("", false);
			// Cuts the name at its first dot after the first character, so "Glow.fx.xml" becomes
			// "Glow.fx" and then "Glow"; a name whose only dot is its first character is kept
			// whole.
			sDefaultName = System.IO.Path.GetFileNameWithoutExtension(sDefaultName);
			if (sDefaultName.IndexOf('.') > 0)
			{
				// No extension!
				sDefaultName = sDefaultName.Remove(sDefaultName.IndexOf('.'));
			}
			dlg.tbName.InfoText = sDefaultName;

			bool? bRes = dlg.ShowDialog();
			// A cancelled or closed window returns false without saving.
			return (bRes.HasValue && bRes.Value) ? model.Save(model.Name) : false;

		}

		private void Ok_Click(object sender, RoutedEventArgs e)
		{
			EffectCompositionModel model = this.DataContext as EffectCompositionModel;
			if (model != null)
			{
				char[] invalidNameChars = System.IO.Path.GetInvalidFileNameChars();
				// The character check runs only for names with non-whitespace text.
				if (!string.IsNullOrWhiteSpace(tbName.Text) && invalidNameChars != null && tbName.Text.IndexOfAny(invalidNameChars) != -1)
				{
					string sTitle = "Error";
					// Each title and message is read from application resources when present and
					// falls back to the built-in English text otherwise.
					if (Application.Current.Resources.Contains("Braveren.RenroTia.EditorComponents.Util.EffectCompostion.Error"))
					{
						sTitle = Application.Current.Resources["Braveren.RenroTia.EditorComponents.Util.EffectCompostion.Error"] as string;
					}

					string sMesg = "The name of an Effect Collection may not contain the following characers: {0}";
					if (Application.Current.Resources.Contains("Braveren.RenroTia.EditorComponents.Util.EffectCompostion.InvalidName"))
					{
						sMesg = Application.Current.Resources["Braveren.RenroTia.EditorComponents.Util.EffectCompostion.InvalidName"] as string;
					}
					StringBuilder sb = new StringBuilder();
					foreach (char c in invalidNameChars)
					{
						// Lists only characters above the space, which leaves out control
						// characters that could not be displayed in the message.
						if (c > ' ')
						{
							sb.Append(c);
							sb.Append(" ");
						}
					}
					sMesg = string.Format(sMesg, sb.ToString());

					Braveren.AppFramework.WPF.BraverenMessageBox.Show(sMesg, sTitle, MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}

				if (model.NameExists(tbName.Text))
				{
					string sTitle = "Warning";
					if (Application.Current.Resources.Contains("Braveren.RenroTia.EditorComponents.Util.EffectCompostion.Warning"))
					{
						sTitle = Application.Current.Resources["Braveren.RenroTia.EditorComponents.Util.EffectCompostion.Warning"] as string;
					}

					string sMesg = "The Effect Collection {0} already exists. Do you want to overwrite it?";
					if (Application.Current.Resources.Contains("Braveren.RenroTia.EditorComponents.Util.EffectCompostion.FileExists"))
					{
						sMesg = Application.Current.Resources["Braveren.RenroTia.EditorComponents.Util.EffectCompostion.FileExists"] as string;
					}
					
					sMesg = String.Format(sMesg, tbName.Text);

					// The prompt defaults to No, and answering No keeps the dialog open so the
					// name can be changed.
					if (Braveren.AppFramework.WPF.BraverenMessageBox.Show(sMesg, sTitle, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.No)
					{
						return;
					}
				}
				model.Name = tbName.Text;
			}
			// Setting DialogResult closes the modal window and makes ShowDialog return true.
			this.DialogResult = true;
		}

		private void Cancel_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
		}
	}
}
