// Stands in for the DSProjectData COM library (the disc-authoring project model): a disc project.
namespace DSProjectData
{
	public interface IDSProjectData
	{
		uint Options { get; set; }
		int TitleCount { get; }
		uint TargetType { get; set; }
		string TargetDrive { get; set; }
		string ImagePath { get; set; }
		DiscFormat DiscFormat { get; set; }
		TVStandard TVStandard { get; set; }
		string DisplayName { get; set; }
		string Label { get; set; }
		string VolumeName { get; set; }
		DiscSizeEnum DiscSize { get; set; }
		bool MenuLess { get; set; }
		int MenuCount { get; }
		CDSMenu GetMenu(int index);
		void RemoveMenu(int menuId);
		string ThemeSource { get; set; }
		object FindByID(int id);
		object GetTitle(int index);
	}
}
