/*
 * Keyframe editing for title-clip attributes, with times held as plain doubles.
 * CanDeleteSelectedKeyframe, CanGroup and CanUnGroup report which commands currently apply.
 * GetSelectProperties, GetDragParameter, SyncDisplayKeyframe and ClearKeyframeSelect match
 * IMediaEditorKeyframeContentModel, except that SyncDisplayKeyframe here also takes recIn.
 * FillMediaClip takes a database object.
 */
using System.ComponentModel;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Model for editing attributes of a title clip
    /// </summary>
    public interface ILookAttributesModel : IModel, INotifyPropertyChanged, IBaseTitleEditorModel
    {
        bool IsKeyframeFeatureEnable { get; set; }

        double Position { get; set; }

        double RecIn { get; set; }

        double Duration { get; set; }

        double FrameLength { get; set; }

        bool CanDeleteSelectedKeyframe { get; }

        bool CanGroup { get; }

        bool CanUnGroup { get; }

        void FillMediaClip(IDbObject db);

        object GetSelectProperties();

        object GetDragParameter(double start, double time, double visibleStartTime, object panel);

        void SyncDisplayKeyframe(double shift, object p, double lockTime, double recIn);

        void ClearKeyframeSelect();
    }
}
