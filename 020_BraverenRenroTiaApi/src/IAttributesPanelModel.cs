/*
 * Delegates for the attributes panel, and its model contract, which adds a keyframe feature flag,
 * a current source ID setter and a call to clear the expand cache to the base title editor model.
 */
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using System.Collections.Generic;
using System.ComponentModel;

namespace Braveren.RenroTia.Api
{
    public delegate bool GetFirstProjectBinHandler(ref string name);

    public delegate void GetMarkInMarkOutEventHandler(out MarkInMarkOutStruct param);

    public delegate List<object> GetTimelineKeyframeControlsHandler();

    public interface IAttributesPanelModel : IModel, INotifyPropertyChanged, IBaseTitleEditorModel
    {
        bool IsKeyframeFeatureEnable { get; set; }

        void SetCurrentSourceID(ID id);

        void ClearExpandCache();
    }
}
