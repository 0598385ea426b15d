/*
 * Gathers, for one path group of an operator, the keyframes of each parameter the group depends on
 * and converts them into PathKeyframe data carrying the group's path type. The path graphs read
 * these bags when drawing. Merge lets an existing instance take over another instance's contents.
 */
using System;
using System.Collections.Generic;
using Braveren.TaltaNia;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    internal class PathBag
    {
        public PathBag()
        {
        }

        /// <summary>
        /// One PathDependentParameterBag is built per dependency parameter id, in the description's
        /// order. Each holds only the keyframes of that parameter whose PathID equals the group's
        /// ID, and a parameter with no such keyframes still gets an empty bag.
        /// </summary>
        public PathBag(IOperatorEditorPathGroupDescription iEPGD, IOperatorProperty iop)
        {
            _bags = new List<PathDependentParameterBag>();
            _duration = (double)iop.Duration;
            _iEPGD = iEPGD;
            foreach (int id in iEPGD.DependencyParameters)
            {
                PathDependentParameterBag ppBag = new PathDependentParameterBag();
                ppBag.ID = id;
                IParameter param = iop.GetParameter(id);
                foreach (Keyframe IKInfo in param.Keyframes)
                {
                    if (IKInfo.PathID == iEPGD.ID)
                    {
                        PathKeyframe ppKf = new PathKeyframe();
                        // The type is set again from each matching keyframe, so the last one read
                        // decides it.
                        _type = IKInfo.PathType;
                        ppKf.Type = IKInfo.PathType;
                        ppKf.Time = (double)IKInfo.key.Time;
                        // A value that is not a TypedParameterValue<double> becomes null.
                        ppKf.Value = (IKInfo.key.Value as TypedParameterValue<double>)?.Value;
                        ppKf.Direction = IKInfo.Direction;
                        // Anchors stay null when the keyframe has no anchor points.
                        if (IKInfo.AnchorPoints != null)
                        {
                            ppKf.Anchors = new List<PathKeyframeAnchor>();
                            foreach (ParameterPoint pp in IKInfo.AnchorPoints)
                            {
                                PathKeyframeAnchor ppKfa = new PathKeyframeAnchor();
                                ppKfa.Time = (double)pp.Time;
                                ppKfa.Value = (pp.Value as TypedParameterValue<double>)?.Value;
                                ppKf.Anchors.Add(ppKfa);
                            }
                        }
                        ppBag.Keyframes.Add(ppKf);
                    }
                }
                _bags.Add(ppBag);
            }
        }

        public void Merge(PathBag bag)
        {
            // A null bag leaves this one unchanged. Otherwise every field is replaced, and the
            // list of bags becomes shared with the other instance instead of being copied.
            if (bag == null) return;
            _type = bag._type;
            _iEPGD = bag._iEPGD;
            _duration = bag._duration;
            _bags = bag._bags;
        }

        public GroupPathType Type
        {
            get
            {
                return _type;
            }
        }

        public List<PathDependentParameterBag> Bags
        {
            get
            {
                return _bags;
            }
        }

        private IOperatorEditorPathGroupDescription _iEPGD;
        private double _duration; 
        private List<PathDependentParameterBag> _bags = new List<PathDependentParameterBag>();
        private GroupPathType _type;
    }
}
