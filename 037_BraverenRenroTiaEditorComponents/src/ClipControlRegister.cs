/*
 * Keeps a list of clip-control factories and answers by polling them: a control matches a view id
 * if any factory says so, and a new control comes from the factory with the highest non-None
 * ranking. A separate extender registration declares no dependencies, creates one register in Init
 * and publishes it as IClipControlRegister. CreateControl can only return a control once factories
 * have been registered.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    class ClipControlRegister : IClipControlRegister, IPublicInterface
    {
        public string Description { get { return "ClipControlRegister"; } }

        /// <summary>
        /// Duplicates are not checked, so a factory added twice is consulted twice.
        /// </summary>
        public void Register(IClipControlFactory factory)
        {
            _factoryList.Add(factory);
        }

        /// <summary>
        /// Stops at the first factory that claims the pair. With no factories registered, it
        /// returns false.
        /// </summary>
        public bool IsControlMatchViewId(object control, string viewId)
        {
            foreach (IClipControlFactory factory in _factoryList)
            {
                if (factory.IsControlMatchViewId(control, viewId))
                {
                    return true;
                }
            }
            return false;
        }

        public ITimelineClipControl CreateControl(String viewId)
        {
            MvRanking _ranking = MvRanking.None;
            IClipControlFactory _hitFactory = null;
            foreach (IClipControlFactory factory in _factoryList)
            {
                var ranking =factory.GetRanking(viewId);
                // Ties go to the factory registered last, since >= lets a later equal rank replace
                // an earlier one; a factory ranking None is never picked.
                if (ranking != MvRanking.None && ranking >= _ranking)
                {
                    _hitFactory = factory;
                    _ranking = ranking;
                }
            }
            // Null when no registered factory ranks above None for viewId.
            return _hitFactory?.Create();
        }

        /// <summary>
        /// Insertion order is kept, and it decides ties in CreateControl.
        /// </summary>
        readonly List<IClipControlFactory> _factoryList = new List<IClipControlFactory>();
    }

    class ClipControlRegisterRegister : ExtenderRegistration
    {
        static string[] dependon = new string[] { };
        static string[] publish = new string[] { "IClipControlRegister" };

        public override ExtenderRegistration.Error GetDependencies(out string[] depending, out string[] publishing)
        {
            depending = dependon;
            publishing = publish;
            return ExtenderRegistration.Error.EXTERR_NO_ERROR;
        }

        public override ExtenderRegistration.Error Init()
        {
            
            // The published register starts with an empty factory list.
            PublicInterface.Publish<IClipControlRegister>(new ClipControlRegister());
            return ExtenderRegistration.Error.EXTERR_NO_ERROR;

        }

    }
}
