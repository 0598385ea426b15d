/*
 * Implements the settings control panel. A registration hook publishes one ControlPanel and wires
 * up its command and view factory. Other components call Register to add their setting models
 * under a category and a subcategory, and a command opens those models in a modal dialog. Register
 * stores each model twice on ControlPanelMainModel: as a nested model that apply and cancel walk,
 * and as an entry in the sorted category list that the views read. The view factory gives the main
 * model a ControlPanelMainView and each InspectorControlPanelModel an InspectorView. Init must run
 * before the command can execute, because the command checks that IControlPanel has been
 * published.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.ControlPanelComponents
{
    /// <summary>
    /// Plugs the control panel into the framework's extender start-up; it depends on nothing and
    /// publishes the IControlPanel interface.
    /// </summary>
    public class ControlPanelRegistration : ExtenderRegistration
    {
        private static string[] dependon = new string[] { };
        private static string[] publish = new string[] { "IControlPanel" };

        public override Braveren.AppFramework.ExtenderRegistration.Error GetDependencies(out string[] depending, out string[] publishing)
        {
            depending = ControlPanelRegistration.dependon;
            publishing = ControlPanelRegistration.publish;
            return Braveren.AppFramework.ExtenderRegistration.Error.Ok;
        }

        public override Braveren.AppFramework.ExtenderRegistration.Error Init()
        {
            // The factory is registered here so that both the dialog's main view and the views of
            // registered inspector models can be resolved through it.
            ModelViewManager.RegisterView(new ControlPanelViewFactory());

            // Publishing the singleton is what makes ShowControlPanelCanExec return true, and
            // other components reach Register through this interface.
            PublicInterface.Publish<IControlPanel>(ControlPanel.Instance);
            ResourceDictionary DefDic = new ResourceDictionary { Source = new Uri("pack://application:,,,/X_ControlPanel;Component/ControlPanelViewCommands.xaml") };
            // The command list is loaded from the assembly's XAML resource and bound to the static
            // members of ControlPanelCommands, then registered so the application can invoke it.
            CommandRegistry.AddCommands(DefDic["ControlPanelViewCommands"] as ViewCommandList, typeof(ControlPanelCommands));
            CommandRegistry.RegisterCommandList(DefDic["ControlPanelViewCommands"] as ViewCommandList);

            ResourceDictionary k_linkedTooltipResDict = new ResourceDictionary();
            k_linkedTooltipResDict.Source = new Uri("pack://application:,,,/X_ControlPanel;Component/Resources.xaml", UriKind.Absolute);
            // Merging into the application resources makes these resources resolvable from any
            // window, including the modal dialog that the command opens.
            Application.Current.Resources.MergedDictionaries.Add(k_linkedTooltipResDict);
            return Braveren.AppFramework.ExtenderRegistration.Error.Ok;
        }

        public override Braveren.AppFramework.ExtenderRegistration.Error ShutDown()
        {
            return base.ShutDown();
        }
    }

    /// <summary>
    /// A single shared registry of setting pages; the private constructor and the static instance
    /// mean every caller works on the same ControlPanelMainModel.
    /// </summary>
    public sealed class ControlPanel : IControlPanel
    {
        /// <summary>
        /// Priorities of the panel's groups for Register: lower values are listed first. The
        /// system preference pages share the priority the error handler's page registers with.
        /// </summary>
        public static class SortType
        {
            public const int SystemPreferences = 100;
        }

        private ControlPanelMainModel _model = new ControlPanelMainModel();
        public ControlPanelMainModel Model { get { return _model; } }

        ControlPanel()
        {
        }


        private static readonly ControlPanel _instance = new ControlPanel();
        public static ControlPanel Instance
        {
            get { return _instance; }
        }

        public string Description
        {
            get { return StringTranslator.GetString("ControlPanel Title"); }
        }

        /// <summary>
        /// Adds the model to the nested models, which ApplyChanges and CancelChanges walk, and
        /// files it under category and subCategory. The priority only takes effect the first time a
        /// category name is seen. Exceptions are written to the debug log and not rethrown, so the
        /// caller gets true either way.
        /// </summary>
        public bool Register(int priority, string category, string subCategory, int prioWithinSubcategory, IModel model, string header, ILinkedToolTip linkedTooltipholder = null)
        {
            try
            {
                Model.AddNestedModel(model);
                Model.AddCategory(priority, category, subCategory, prioWithinSubcategory, model, header, linkedTooltipholder);
            }
            catch (Exception e)
            {
                ResDebug.wPrintf(10, 6, string.Format("ControlPanel::Register(priority: {0}, category: {1}, subCategory: {2}) EXCEPTION {3}\n", priority, category, subCategory, e));
            }

            return true;
        }

        /// <summary>
        /// An entry is removed only when both prioWithinSubcategory and the model reference match.
        /// A subCategory that was never registered under an existing category throws inside
        /// RemoveCategory, and the exception ends up in the debug log.
        /// </summary>
        public bool Unregister(int priority, string category, string subCategory, int prioWithinSubcategory, IModel model)
        {
            try
            {
                Model.RemoveCategory(priority, category, subCategory, prioWithinSubcategory, model);
            }
            catch (Exception e)
            {
                ResDebug.wPrintf(10, 6, string.Format("ControlPanel::Unregister(priority: {0}, category: {1}, subCategory: {2}) EXCEPTION {3}\n", priority, category, subCategory, e));
            }

            return true;
        }
    }

    /// <summary>
    /// Holds the command that opens the control panel dialog; the static constructor creates it
    /// once.
    /// </summary>
    public class ControlPanelCommands
    {
        static ModelCommand _showControlPanelCmd;
        static ControlPanelCommands()
        {
            _showControlPanelCmd = new ModelCommand(ShowControlPanelExec, ShowControlPanelCanExec);
        }

        public static ModelCommand ShowControlPanel
        {
            get { return _showControlPanelCmd; }
        }

        private static bool ShowControlPanelCanExec(object param)
        {
            // The command is enabled only after Init has published the panel.
            return PublicInterface.Get<IControlPanel>() != null;
        }

        private static void ShowControlPanelExec(object param)
        {
            // The view is requested for the singleton's model. When param is a category name, it
            // is passed on so that this category is the one shown.
            ControlPanelMainView pcv = ModelViewManager.GetView(ControlPanel.Instance.Model) as ControlPanelMainView;
            // SwitchTo runs before the dialog loads and records the category; the control's Loaded
            // handler then rebuilds the buttons and selects that category.
            pcv.SwitchTo(param as string);
            // Width and Height in the initializer are assigned after the constructor runs, so the
            // window opens at 800 by 605.
            var view = new ViewDlgWindow(pcv, StringTranslator.GetString("ControlPanel Title"), ViewDlgWindowButtons.Ok, new Size(700, 400), ViewDlgWindowDefaultButton.First)
            {
                Width = 800,
                Height = 605,
            };
            Help.SetTopic(view, "F1Help_ControlPanel");
            Help.SetHelpCaption(view, view.Title);
            // ShowDialog blocks until the window closes.
            view.ShowDialog();
        }

        private static void CheckReStart()
        {
            if (JalreVia.IsNeedRestartPinnacle)
            {
              IDesktop desktop = PublicInterface.Get<IDesktop>();
              desktop.CloseDesktop();
            }
        }
    }

    /// <summary>
    /// The model behind the dialog keeps the categories sorted for display and passes apply and
    /// cancel on to each nested model that implements IApplyCancel.
    /// </summary>
    public class ControlPanelMainModel : Model, IApplyCancel
    {
        public enum Error
        {
            Ok = 0,
            CantSaveSettings,
            CantResetSettings
        }

        public ControlPanelMainModel()
        {
            _categoriesMap = new List<Category>();
        }

        private List<Category> _categoriesMap;
        public List<Category> Categories
        {
            get { return _categoriesMap; }
        }

        /// <summary>
        /// Setting Status raises a Status change, which ControlPanelMainView routes to ShowError
        /// instead of rebuilding its view.
        /// </summary>
        private Error _status = Error.Ok;
        public Error Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged("Status");
            }
        }

        /// <summary>
        /// One registered model inside a subcategory. Entries sort in ascending Priority, and equal
        /// priorities have no guaranteed order because List.Sort is not stable.
        /// </summary>
        public class SubCategoryEntry : IComparable<SubCategoryEntry>
        {
            private int _priority;
            private IModel _model;

            public int Priority
            {
                get { return _priority; }
                set { _priority = value; }
            }

            public IModel Model
            {
                get { return _model; }
                set { _model = value; }
            }

            /// <summary>
            /// Order within Subcategory. Compare 2 values
            /// </summary>
            public int CompareTo(SubCategoryEntry other)
            {
                return _priority.CompareTo(other.Priority);
            }

            public SubCategoryEntry(int priority, IModel model)
            {
                _priority = priority;
                _model = model;
            }
        }

        /// <summary>
        /// Equality uses only Name, which is how AddCategory and RemoveCategory find an existing
        /// category from a throwaway instance. Ordering uses Priority first and Name second.
        /// </summary>
        public class Category : IEquatable<Category>, IComparable<Category>
        {
            public Category()
            {
                SubCategories = new SortedList<string, List<SubCategoryEntry>>();
            }

            public int Priority { get; set; }
            public string Name { get; set; }
            public string Header { get; set; }
            public ILinkedToolTip LinkedTooltipHolder { get; set; }
            public SortedList<string, List<SubCategoryEntry>> SubCategories { get; set; }
            public bool Equals(Category other)
            {
                return Name == other.Name;
            }

            public int CompareTo(Category other)
            {
                if (Priority != other.Priority)
                {
                    return Priority.CompareTo(other.Priority);
                }
                // Example: (100, "Video") sorts after (10, "Zoom") but before (100, "Zoom").
                return Name.CompareTo(other.Name);
            }
        }

        /// <summary>
        /// A new category takes its priority, header and tooltip from the first call. Later calls
        /// with the same name reuse it and ignore their own priority, header and tooltip. Example:
        /// Register(100, "A", ...) followed by Register(5, "A", ...) leaves A sorted at 100.
        /// </summary>
        public void AddCategory(int priority, string category, string subCategory, int prioWithinSubcategory, IModel model, string header, ILinkedToolTip linkedTooltipholder = null)
        {
            var cat = new Category { Name = category };
            // Contains and IndexOf go through Equals, so only the name has to match.
            if (_categoriesMap.Contains(cat))
            {
                var index = _categoriesMap.IndexOf(cat);
                cat = _categoriesMap[index];
            }
            else
            {
                cat = new Category { Name = category, Priority = priority, Header = header, LinkedTooltipHolder = linkedTooltipholder };
                _categoriesMap.Add(cat);
                // Sorting after each insert keeps Categories in display order, which the button
                // column and the choice of the first category rely on.
                _categoriesMap.Sort();
            }

            // SortedList keeps subcategory names in key order, and that is the order in which
            // their sections appear.
            if (!cat.SubCategories.ContainsKey(subCategory))
            {
                cat.SubCategories.Add(subCategory, new List<SubCategoryEntry>());
            }

            cat.SubCategories[subCategory].Add(new SubCategoryEntry(prioWithinSubcategory, model));
            cat.SubCategories[subCategory].Sort();

            // Any property name other than Status makes the main view hand Categories to the
            // control again.
            OnPropertyChanged("Category");
        }

        public void RemoveCategory(int priority, string category, string subCategory, int prioWithinSubcategory, IModel model)
        {
            var cat = new Category { Name = category };
            if (!_categoriesMap.Contains(cat))
            {
                // An unknown category is ignored and nothing is raised.
                return;
            }

            var i = _categoriesMap.IndexOf(cat);
            cat = _categoriesMap[i];

            for (var j = 0; j < cat.SubCategories[subCategory].Count; ++j)
            {
                if (cat.SubCategories[subCategory][j].Priority == prioWithinSubcategory && cat.SubCategories[subCategory][j].Model == model)
                {
                    cat.SubCategories[subCategory].Remove(cat.SubCategories[subCategory][j]);
                }
            }

            // Dropping the empty subcategory, and then the empty category, keeps empty sections
            // and buttons from being drawn.
            if (cat.SubCategories[subCategory].Count == 0)
            {
                cat.SubCategories.Remove(subCategory);
            }

            if (cat.SubCategories.Count == 0)
            {
                _categoriesMap.Remove(cat);
            }

            OnPropertyChanged("Category");
        }

        #region IApplyCancel

        /// <summary>
        /// Stops at the first nested model whose ApplyChanges fails: Status becomes
        /// CantSaveSettings, the remaining models are not applied, and false is returned. Nested
        /// models without IApplyCancel are skipped.
        /// </summary>
        public bool ApplyChanges()
        {
            foreach (var model in NestedModels)
            {
                var applyCancel = model as IApplyCancel;
                if (applyCancel != null)
                {
                    if (!applyCancel.ApplyChanges())
                    {
                        Status = Error.CantSaveSettings;
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Cancels the nested models in order; at the first failure it sets Status to
        /// CantResetSettings and leaves the remaining models uncancelled.
        /// </summary>
        public bool CancelChanges()
        {
            foreach (var model in NestedModels)
            {
                var applyCancel = model as IApplyCancel;
                if (applyCancel != null)
                {
                    if (!applyCancel.CancelChanges())
                    {
                        Status = Error.CantResetSettings;
                        break;
                    }
                }
            }
            return true;
        }

        #endregion
    }

    // ************************************************************
    // *************** VIEW CLASSES *******************************
    // ************************************************************

    #region View class

    #region ControlPanelViewFactory

    public class ControlPanelViewFactory : IViewFactory
    {
        /// <summary>
        /// Any model that is not an InspectorControlPanelModel gets the main view; GetRanking
        /// limits this factory to the two model families.
        /// </summary>
        public IView Create(IModel model, MvViewHint hint)
        {
            if (typeof(InspectorControlPanelModel).IsAssignableFrom(model.GetType()))
            {
                return new InspectorView();
            }
            else
            {
              return new ControlPanelMainView();
            }
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // IsAssignableFrom accepts subclasses, so every concrete inspector model qualifies.
            if (typeof(ControlPanelMainModel).IsAssignableFrom(model.GetType()) ||
                typeof(InspectorControlPanelModel).IsAssignableFrom(model.GetType()))
            {
                return MvRanking.Highest;
            }
            return MvRanking.Unable;
        }
    }

    #endregion

    #endregion
}
