namespace Braveren.RenroTia.Api
{
    using System.Windows.Input;

    /// <summary>
    /// This inferface defines title editor model
    /// </summary>
    public interface ITitleEditorModel
    {
        // Title editor type
        TitleEditorType TitleEditorType { get;set;}

        /// <summary>
        /// Gets the command which opens a nested editor based on the item selected in browser.
        /// </summary>
        ICommand OpenNestedEditorCommand { get;}
    }

    /// <summary>
    /// This interface defines a title editor parent element
    /// </summary>
    public interface ITitleEditorParent
    {
        /// <summary>
        /// Gets a reference to the ITitleEditorKeyframeModel interface
        /// </summary>
        ITitleEditorKeyframeModel TitleEditorKeyframeModel { get;}

        /// <summary>
        /// Indicate to OSI to open inspector asset picker certain mode and with given picker context.
        /// </summary>
        /// <param name="mode">the picker type</param>
        void RequireOpenAssetPicker(AssetPickerType type);

        /// <summary>
        /// Indicate to OSI to open inspector asset picker certain mode and send motion file path.
        /// </summary>
        /// <param name="path">Custom motion path</param>
        void RequireOpenMotionPicker(string path);
    }
}
