/*
 * Tracks one chain of full-sized editors for a navigation strip: a single main document for the
 * root editor and a stack of sub-documents for editors nested on top of it. SetRootEditor resets
 * the chain and walks the root's nested models. After that, NestedModelAdded and
 * NestedModelRemoved from the root, and ShuttingDown from each tracked model, keep both
 * collections and their active and visible flags in step. The IsActive property pushes the line's
 * state to the topmost document. Activate just raises OnActivate for the owner of several lines.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Braveren.RenroTia.Api;
using Braveren.AppFramework.WPF;
using Braveren.AppFramework;
using System.Collections.ObjectModel;
using System.Windows;

namespace DesktopNS
{
    /// <summary>
    /// Class implements the special case of editor model editing (one main editor - nested subeditors)
    /// </summary>
    public class EditorLine : INotifyPropertyChanged
    {

        public event Action<EditorLine> OnActivate;
        /// <summary>
        /// Changed only through the Root property so the nested-model handlers move with it.
        /// </summary>
        IEditorModel _Root = null;
        
        bool _IsActive;
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        /// <summary>
        /// Public fields back the read-only properties; MainDocument holds zero or one item, the
        /// root editor.
        /// </summary>
        public ObservableCollection<EditorLineDocument> _MainDocument = new ObservableCollection<EditorLineDocument>();
        public ObservableCollection<EditorLineDocument> _SubDocuments = new ObservableCollection<EditorLineDocument>();
        public ObservableCollection<EditorLineDocument> MainDocument { get { return _MainDocument; } }

        public ObservableCollection<EditorLineDocument> SubDocuments { get { return _SubDocuments; } }

        /// <summary>
        /// Topmost editor in the chain: the last sub-document, else the main document, else null
        /// when the line is empty.
        /// </summary>
        public IEditorModel LastModalEditor
        {
            get
            {
                if (SubDocuments.Count > 0)
                {
                    return SubDocuments[SubDocuments.Count - 1].Model;
                }
                else
                {
                    if (MainDocument.Count > 0)
                    {
                        return MainDocument[0].Model;
                    }
                }
                return null;
            }

        }

        /// <summary>
        /// Only full-sized editors that are not sub-editors become documents; the main slot is
        /// filled first, later ones are pushed onto SubDocuments. Pushing deactivates the main
        /// document and deactivates and hides all older sub-documents, so only the newest stays
        /// visible. Example: Main M, Subs [A]; appending B shows B's second mark (Count was 1),
        /// deactivates M, and deactivates and hides A. Each added model's ShuttingDown is hooked.
        /// </summary>
        private void AppendEditor(IModel model)
        {
            if (model is IEditorModel && !(model is ISubEditorModel) && (model as IEditorModel).IsFullsized)
            {
                EditorLineDocument lineDoc = new EditorLineDocument();
                lineDoc.Model = model as IEditorModel;
                lineDoc.Model.ShuttingDown += new ModelShuttingDownEventHandler(Model_ShuttingDown);

                if (MainDocument.Count == 0)
                {
                    lineDoc.MarkVisible = System.Windows.Visibility.Collapsed;
                    MainDocument.Add(lineDoc);
                }
                else
                {
                    lineDoc.Mark2Visible = SubDocuments.Count > 0 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    MainDocument[0].IsActive = false;
                    SubDocuments.Add(lineDoc);

                    for (int i = 0; i < SubDocuments.Count - 1; i++)
                    {
                        SubDocuments[i].IsActive = false;
                        SubDocuments[i].IsVisible = false;
                    }
                }
            }

            // Recursion follows only the first nested non-sub editor, so a branching tree
            // contributes one path; this runs even when the model itself was not added.
            foreach (IModel nestedModel in model.NestedModels)
            {
                if (nestedModel is IEditorModel && !(nestedModel is ISubEditorModel))
                {
                    AppendEditor(nestedModel);
                    break;
                }
            }
        }

        /// <summary>
        /// Only editor models are checked; the type name goes to the desktop's leak check, and
        /// nothing happens without a registered IDesktop.
        /// </summary>
        public void StartMemLeaksDetection(object sender)
        {
            if (sender is IEditorModel)
            {
                IDesktop desktop = PublicInterface.Get<IDesktop>();
                if (desktop != null)
                    desktop.CheckFromMemoryLeaks(sender.GetType().Name);
            }
        }

        /// <summary>
        /// Unhooks itself first so each model is handled once. With two or more sub-documents, the
        /// one below the top becomes active; otherwise the main document becomes active unless it
        /// is the model shutting down. Example: Subs [A,B] with B closing leaves A active; Subs [A]
        /// with A closing leaves main active. The document entry itself is removed by
        /// OnNestedModelRemoved, not here.
        /// </summary>
        private void Model_ShuttingDown(object sender, ModelShuttingDownEventArgs e)
        {
            (sender as IModel).ShuttingDown -= new ModelShuttingDownEventHandler(Model_ShuttingDown);
            if (SubDocuments.Count > 1)
            {
                SubDocuments[SubDocuments.Count - 2].IsActive = true;
            }
            else
            {
                if (MainDocument.Count > 0)
                {
                    MainDocument[0].IsActive = MainDocument[0].Model == sender ? false : true;
                }

            }

            // The leak check runs only when developer tools are registered and developer mode is
            // on.
            IDeveloperTools devTools = PublicInterface.Get<IDeveloperTools>();
            if (devTools != null && devTools.Developermode)
            {
                StartMemLeaksDetection(sender);
            }

        }

        public IEditorModel Root
        {
            get { return _Root; }
            // Detaches both handlers from the old root before attaching them to the new one, so
            // only one root feeds this line; assigning null just detaches.
            set
            {
                if (_Root != null)
                {
                    _Root.NestedModelAdded -= OnNestedModelAdded;
                    _Root.NestedModelRemoved -= OnNestedModelRemoved;
                }
                _Root = value;
                if (_Root != null)
                {
                    _Root.NestedModelAdded += new NestedModelAddedEventHandler(OnNestedModelAdded);
                    _Root.NestedModelRemoved += new NestedModelRemovedEventHandler(OnNestedModelRemoved);
                }
            }
        }

        /// <summary>
        /// Detaches the old root, unhooks ShuttingDown from every tracked model and clears their
        /// references before clearing the collections, so old editors no longer change this line.
        /// The new root is attached only after AppendEditor has rebuilt the chain; passing null
        /// leaves an empty line with no root.
        /// </summary>
        public void SetRootEditor(Braveren.RenroTia.Api.IEditorModel model)
        {
            Root = null;

            if (MainDocument.Count > 0)
            {
                if (MainDocument[0].Model != null)
                    MainDocument[0].Model.ShuttingDown -= new ModelShuttingDownEventHandler(Model_ShuttingDown);
                MainDocument[0].Model = null;
                MainDocument.Clear();
            }

            for (int i = 0; i < SubDocuments.Count; i++)
            {
                if (SubDocuments[i].Model != null)
                    SubDocuments[i].Model.ShuttingDown -= new ModelShuttingDownEventHandler(Model_ShuttingDown);
                SubDocuments[i].Model = null;
            }

            SubDocuments.Clear();

            // Set up root document
            if (model != null)
            {
                AppendEditor(model);
            }

            Root = model;
        }

        /// <summary>
        /// The loop index 0 stands for the main document and 1..Count for SubDocuments[i-1], hence
        /// the &lt;= bound. A new editor is appended and made active only if it is not tracked yet
        /// and one of its ParentModel ancestors is a tracked document. Example: Main M, Subs [A]; a
        /// model whose parent is A becomes the new top.
        /// </summary>
        private void OnNestedModelAdded(IModel model)
        {
            if (model is IEditorModel && !(model is ISubEditorModel))
            {
                bool bExist = false;
                bool bChildModel = false;
                for (int i = 0; i <= SubDocuments.Count; i++)
                {
                    EditorLineDocument doc = (i == 0) ? MainDocument.Count > 0 ? MainDocument[0] : null : SubDocuments[i - 1];
                    if (doc == null)
                        continue;

                    if (doc.Model == model)
                    {
                        bExist = true;
                        break;
                    }
                    // Once an ancestor is found the parent walk is skipped, but the outer loop
                    // still checks later documents for the model itself.
                    if (!bChildModel)
                    {
                        // To not stop iteration if root editor is found
                        for (IModel checkModel = model.ParentModel; checkModel != null; checkModel = checkModel.ParentModel)
                        {
                            if (doc.Model == checkModel)
                            {
                                bChildModel = true;
                                break;
                            }
                        }
                    }
                }

                if (!bExist && bChildModel)
                {
                    AppendEditor(model);
                    (model as IEditorModel).IsActive = true;
                }
            }
        }

        /// <summary>
        /// Removing the root clears the main document and returns without touching SubDocuments.
        /// For a sub-editor, its document is removed; the new top is made visible again, and when
        /// more than one sub-document remains its second mark is shown.
        /// </summary>
        private void OnNestedModelRemoved(IModel model)
        {
            // Root editor closed
            if (MainDocument.Count > 0)
            {
                if (MainDocument[0].Model == model)
                {
                    MainDocument[0].Model = null;
                    MainDocument.Clear();
                    return;
                }
            }

            // Subeditors closed
            foreach (EditorLineDocument lineDoc in SubDocuments)
            {
                if (lineDoc.Model == model)
                {
                    lineDoc.Model = null;
                    SubDocuments.Remove(lineDoc);
                    if (SubDocuments.Count > 0)
                    {
                        if (SubDocuments.Count > 1)
                        {
                            SubDocuments[SubDocuments.Count - 1].Mark2Visible = System.Windows.Visibility.Visible;
                        }

                        SubDocuments[SubDocuments.Count - 1].IsVisible = true;
                    }
                    // Leaving right after Remove matters: continuing a foreach over a changed
                    // ObservableCollection throws.
                    break;
                }
            }
        }

        public bool IsActive
        {
            get { return _IsActive; }
            // Only real changes notify and propagate; the value goes to the top sub-document, or
            // to the main one when there are none, so lower levels keep their own state.
            set
            {
                if (_IsActive != value)
                {
                    _IsActive = value;
                    OnPropertyChanged("IsActive");

                    if (SubDocuments.Count > 0)
                    {
                        SubDocuments[SubDocuments.Count - 1].IsActive = value;
                    }
                    else
                    {
                        if (MainDocument.Count > 0)
                        {
                            MainDocument[0].IsActive = value;
                        }
                    }
                }
            }
        }

        public void Activate()
        {
            if (OnActivate != null)
            {
                OnActivate(this);
            }
        }

    }
}
