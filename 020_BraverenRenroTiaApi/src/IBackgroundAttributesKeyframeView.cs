/*
 * View contract for background keyframes: set the keyframe type, select by rectangle, and refresh
 * from a list of group indexes.
 */
using Braveren.AppFramework.WPF;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Braveren.RenroTia.Api
{
    public interface IBackgroundAttributesKeyframeView : IView, INotifyPropertyChanged
    {
        void SetBackgroundKeyframeType(BackgroundKeyframeType type);

        void SelectKeyframe(Rect rec, ref List<int> selectGroups);

        void RefreshByGroupList(ref List<int> selectGroups);
    }
}
