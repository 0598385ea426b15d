/*
 * Model for a title's font attributes and the timeline values around them, with times held as
 * plain doubles rather than MTime. Font family and font size each come with a validity flag and a
 * default value. Bold, italic and underline are nullable, which gives them a third state beside
 * true and false, while strike-through is a plain bool. CommitTextCommand takes no arguments.
 */
using System.ComponentModel;
using System.Windows;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.Api
{
    public interface IFontAttributesModel : IModel, System.ComponentModel.INotifyPropertyChanged, IBaseTitleEditorModel
    {
        double RecIn { get; set; }

        double VisibleStartTime { get; set; }

        double VisibleTimespan { get; set; }

        double Position { get; set; }

        double Duration { get; set; }

        double FrameLength { get; set; }

        string DefaultFontFamily { get; }

        bool IsFontFamilyValid { get; }

        string FontFamily { get; }

        int DefaultFontSize { get; }

        bool IsFontSizeValid { get; }

        int FontSize { get; }

        bool? IsBold { get; }

        bool? IsItalic { get; }

        bool? IsUnderline { get; }

        bool IsStrikeThrough { get; }

        TextAlignTypes TextAlignType { get; }

        TextFlowTypes TextFlowType { get; }

        void CommitTextCommand();
    }
}
