/*
 * Declares a command that saves and edits the sequence, taking a save path and a temporary XML
 * path.
 */
using Braveren.TaltaNia.Commands.Sequence;

namespace Braveren.TaltaNia.Commands.Sequence
{
	public interface ISequenceSaveToMultiCamXMLCommand : ISequenceSaveCommand, ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		void SetSavePath(string path);
		void SaveTempXml(string MCAMPath);
	}
}
