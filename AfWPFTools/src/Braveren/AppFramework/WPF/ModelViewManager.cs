using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Holds the registered view factories and creates, for a model, the view of the factory that
    /// ranks it highest.
    /// </summary>
    public static class ModelViewManager
    {
        private static readonly List<IViewFactory> s_Factories = new List<IViewFactory>();

        public static void RegisterView(IViewFactory factory)
        {
            lock (s_Factories)
            {
                if (!s_Factories.Contains(factory))
                {
                    s_Factories.Add(factory);
                }
            }
        }

        /// <summary>
        /// The view for the model when no particular kind is asked for: the empty hint.
        /// </summary>
        public static IView GetView(IModel model)
        {
            return GetView(model, new MvViewHint());
        }

        /// <summary>
        /// The first registered factory wins among equal rankings; null when none can show the
        /// model. The created view gets the model and the hint it was made for.
        /// </summary>
        public static IView GetView(IModel model, MvViewHint hint)
        {
            if (model == null)
            {
                return null;
            }
            IViewFactory best = null;
            MvRanking bestRanking = MvRanking.CantHandle;
            lock (s_Factories)
            {
                foreach (IViewFactory factory in s_Factories)
                {
                    MvRanking ranking = factory.GetRanking(model, hint);
                    if (ranking > bestRanking)
                    {
                        best = factory;
                        bestRanking = ranking;
                    }
                }
            }
            if (best == null)
            {
                return null;
            }
            IView view = best.Create(model, hint);
            if (view == null)
            {
                return null;
            }
            if (view.Model != model)
            {
                view.Model = model;
            }
            SetHint(view, hint);
            return view;
        }

        // Apart from GetView, so that choosing a factory needs no UI types loaded.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SetHint(IView view, MvViewHint hint)
        {
            View modelView = view as View;
            if (modelView != null)
            {
                modelView.MvViewHint = hint;
            }
        }
    }
}
