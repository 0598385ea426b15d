/*
 * Holds the bindable state of one node in the DVD menu tree: its title, thumbnails, type icon,
 * selection and expansion flags, parent link and child list. A node starts as a placeholder, and
 * setting DSMenuNodeType to any type other than UnKnownNode or IntroNode marks it as holding data,
 * which makes NodeTitle return the stored title instead of a localized default. Turning
 * HasBeenSetData back off resets the thumbnail to one shared placeholder image. Assigning
 * NodeTitle while EditNodeTitleMode is on forwards the new name to DVDProjectManager.Inst
 * according to node type, while SetNodeTitleWithoutUpdateDVDData changes only the displayed text.
 */
using System.Collections.Generic;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Media.Imaging;
using System;
using System.Windows;
using System.Windows.Resources;
using Cyrofen.MyDVDApp.Models.DVDProject;
using Cyrofen.MyDVDApp.Utility;
using Cyrofen.MyDVDApp.Interfaces;
using Cyrofen.MyDVDApp.ViewModels;
using Cyrofen.MyDVDApp.Models;

namespace Cyrofen.MyDVDApp.Models
{
    // The information represented by the DVD Tree Nodes.
    public sealed class UEDVDMenuTreeItemData : BindableBase
    {

        #region "Constructions"
        /// <summary>
        /// Builds a node with no parent and an empty stored title.
        /// </summary>
        public UEDVDMenuTreeItemData()
            : this(null, String.Empty) { }

        public UEDVDMenuTreeItemData(UEDVDMenuTreeItemData parentNode, string strNodeTitle)
        {
            // EditNodeTitleMode is still false here, so this assignment only stores the title and
            // never calls the project manager.
            NodeTitle = strNodeTitle;
            SubMenus = new ObservableCollection<UEDVDMenuTreeItemData>();
            ParentNode = parentNode;
            // Setting the type runs its setter, which sets HasBeenSetData to false and so assigns
            // the placeholder thumbnail and the type icon.
            this.DSMenuNodeType = UEDVDMenuTreeNodeType.UnKnownNode;
            // Zero is the value MenuDataHasBeenSet reads as "no project data attached".
            this.DSMenuNodeData = 0;
            // Runs after the type assignment, so it replaces the placeholder thumbnail set through
            // HasBeenSetData and a new node starts with no thumbnail.
            this.NodeThumbnail = null;
            HasBeenSetData = false;
            _bIsExpand = true;
            this.NodeThumbnailFilePath = string.Empty;
        }
        #endregion "Constructions"

        #region "Common Properties"

        string _NodeTitle;
        public string NodeTitle
        {
            // A placeholder node shows DefaultNodeTitle whatever text was stored, so a stored
            // title only becomes visible once the node type marks it as holding data.
            get { return HasBeenSetData ? _NodeTitle : DefaultNodeTitle ; }
            set 
            {
                // The title is stored and announced before the project rename, so the shown text
                // changes even when the rename reports failure.
                SetProperty(ref _NodeTitle, value);
                // Only an edit-mode assignment reaches the project; for every type except
                // RootNode, DSMenuNodeData is passed as the identifier of the item being renamed.
                if (EditNodeTitleMode)
                {
                    bool isNodeTitleSet = false;
                    if (DSMenuNodeType == UEDVDMenuTreeNodeType.RootNode)
                    {
                        isNodeTitleSet = DVDProjectManager.Inst.RenameRootMenuNodeTitle(value);
                    }
                    else if (DSMenuNodeType == UEDVDMenuTreeNodeType.TitleNavigationNode)
                    {
                        isNodeTitleSet = DVDProjectManager.Inst.RenameChapterTitleNodeDisplayName(this.DSMenuNodeData, value);
                    }
                    else if(DSMenuNodeType == UEDVDMenuTreeNodeType.ChapterMenuNode)
                    {
                        isNodeTitleSet = DVDProjectManager.Inst.RenameChapterMenuNodeDisplayName(this.DSMenuNodeData, value);
                    }
                    else
                    {
                        // Every remaining type, including UnKnownNode and IntroNode, goes through
                        // the general project-node rename.
                        isNodeTitleSet = DVDProjectManager.Inst.RenameProjectNodeTitle(this.DSMenuNodeData, value);
                    }
                    // The project is marked changed only when the manager reports that the rename
                    // took effect.
                    if (isNodeTitleSet)
                    {
                        DVDProjectManager.Inst.SetProjectChanged();

                    }
                }
                // Edit mode ends after any assignment, so each edit session forwards at most one
                // rename.
                EditNodeTitleMode = false;
            }
        }

        bool _bIsSelected;
        public bool IsSelected
        {
            get { return _bIsSelected; }
            set { SetProperty(ref _bIsSelected, value); }
        }

        bool _bIsExpand;
        public bool IsExpand
        {
            get { return _bIsExpand; }
            set { SetProperty(ref _bIsExpand, value); }
        }



        public string NodeThumbnailFilePath { get; set; }

        ImageSource _NodeThumbnail;
        public ImageSource NodeThumbnail
        {
            get { return _NodeThumbnail; }
            set
            {
                SetProperty(ref _NodeThumbnail, value);
            }
        }

        // The video aspect ratio of the thumbnail. The value should be width/height of the thumbnail.
        double _VideoAspectRatio;
        /// <summary>
        /// The setter skips SetProperty, so bindings are not told when the ratio changes.
        /// </summary>
        public double VideoAspectRatio
        {
            get { return _VideoAspectRatio; }
            set
            {
                _VideoAspectRatio = value;
            }
        }

        ImageSource _ContentThumbnail;
        public ImageSource ContentThumbnail
        {
            get { return _ContentThumbnail; }
            set
            {
                SetProperty(ref _ContentThumbnail, value);
            }
        }

        ObservableCollection<UEDVDMenuTreeItemData> _SubMenus;
        public ObservableCollection<UEDVDMenuTreeItemData> SubMenus
        {
            get { return _SubMenus; }
            set
            {
                SetProperty(ref _SubMenus, value);
            }
        }

        public UEDVDMenuTreeItemData ParentNode { get; set; }

        // Add a child item to a node. The node maybe removed from its parent first.
        public UEDVDMenuTreeItemData AddSubItem(UEDVDMenuTreeItemData subNode)
        {
            // A null argument is returned as is and nothing is added.
            if (subNode != null)
            {
                if (subNode.ParentNode != null)
                {
                    // When the node already belongs to this parent it is not removed first, so
                    // adding it again leaves two entries for it in SubMenus.
                    if (subNode.ParentNode != this)
                    {
                        // Taking the node out of its old parent's list keeps it in only one
                        // SubMenus when it moves.
                        subNode.ParentNode.SubMenus.Remove(subNode);

                        subNode.ParentNode = this;
                    }
                }

                subNode.ParentNode = this;
                SubMenus.Add(subNode);
            }
            return subNode;
        }

        /// <summary>
        /// Identifier handed to the project manager's rename methods; MenuDataHasBeenSet treats 0
        /// as unset.
        /// </summary>
        public int DSMenuNodeData { get; set; }





        UEDVDMenuTreeNodeType _DSMenuNodeType;
        public UEDVDMenuTreeNodeType DSMenuNodeType
        {
            get { return _DSMenuNodeType; }
            set 
            {
                SetProperty(ref _DSMenuNodeType, value);
                // Only UnKnownNode and IntroNode count as placeholders; for example setting
                // MenuNode makes HasBeenSetData true, so NodeTitle switches to the stored title.
                switch (value)
                {
                    case UEDVDMenuTreeNodeType.UnKnownNode:
                        HasBeenSetData = false;
                        break;
                    case UEDVDMenuTreeNodeType.IntroNode:
                        HasBeenSetData = false;
                        break;
                    default:
                        HasBeenSetData = true;
                        break;
                }
                // NodeTypeIcon has a plain private setter, so the change must be announced by hand
                // for the icon to refresh.
                NodeTypeIcon = GetNodeTypeIcon();
                OnPropertyChanged("NodeTypeIcon");
            }
        }

        bool _bHasBeenSetData;
        public bool HasBeenSetData
        {
            get
            {
                return _bHasBeenSetData;
            }
            set
            {
                _bHasBeenSetData = value;
                // Only a change to false resets the thumbnail; setting true keeps whatever
                // thumbnail is there.
                if (!value)
                {
                    this.NodeThumbnail = GetDefaultNodeThumbnail();
                }
                OnPropertyChanged("HasBeenSetData");
            }
        }

        string _DefaultNodeTitle = null;
        public string DefaultNodeTitle
        {
            get
            {
                // The title is looked up once and cached, so it reflects the node type at the
                // first read; with no IApplicationController it stays null and the lookup is
                // retried on the next read.
                if (string.IsNullOrEmpty(_DefaultNodeTitle))
                {               
                    IApplicationController appController = System.Windows.Application.Current as IApplicationController;
                    if (appController != null)
                    {
                        if (DSMenuNodeType == UEDVDMenuTreeNodeType.IntroNode)
                        {
                            _DefaultNodeTitle = appController.GetStringResource("Drag_Intro_Video_Label");
                        }
                        else
                        {
                            _DefaultNodeTitle = appController.GetStringResource("TreeNode_DragContentHere_Label");
                        }
                    }
                }
                return _DefaultNodeTitle;
            }
        }

        /// <summary>
        /// Starts false so titles assigned during construction or loading are not sent to the
        /// project.
        /// </summary>
        bool _EditNodeTitleMode = false;
        public bool EditNodeTitleMode
        {
            get { return _EditNodeTitleMode; }
            set { SetProperty(ref _EditNodeTitleMode, value); }
        }

        public ImageSource NodeTypeIcon { get; private set; }

        public string ThemeFilePath { get; set; }

        public int ChapterOrder { get; set; }
        #endregion "Common Properties"

        #region "Methods"

        /// <summary>
        /// One image shared by every node, loaded on the first call and reused after.
        /// </summary>
        static ImageSource _defaultThumb = null;
        public static ImageSource GetDefaultNodeThumbnail()
        {
            if ( _defaultThumb == null)
            {
                // The bitmap is cached before the resource lookup, so if the resource is not found
                // an uninitialized BitmapImage stays cached and is returned on every later call.
                _defaultThumb = new BitmapImage();
                StreamResourceInfo strRes = Application.GetResourceStream(new Uri("/Assets/treenode_ph.png", UriKind.RelativeOrAbsolute));
                if (strRes != null)
                {
                    // The resource bytes are read straight into the buffer of a MemoryStream of
                    // the same length, which becomes the bitmap's source, and the resource stream
                    // is closed afterwards.
                    MemoryStream ms = new MemoryStream();
                    ms.SetLength(strRes.Stream.Length);
                    strRes.Stream.Read(ms.GetBuffer(), 0, (int)(strRes.Stream.Length));
                    ms.Flush();
                    (_defaultThumb as BitmapImage).BeginInit();
                    (_defaultThumb as BitmapImage).StreamSource = ms;
                    (_defaultThumb as BitmapImage).EndInit();

                    // A frozen Freezable cannot be changed and can be read from any thread, which
                    // suits an image shared by every node.
                    if (_defaultThumb.CanFreeze && !_defaultThumb.IsFrozen)
                    {
                        _defaultThumb.Freeze();
                    }
                    strRes.Stream.Close();
                }
            }
            return _defaultThumb;
           
        }

        /// <summary>
        /// Loads a new, unfrozen bitmap on each call; ChapterNode and TitleNode share one icon, and
        /// any type without a case, such as UnKnownNode, gets null.
        /// </summary>
        ImageSource GetNodeTypeIcon()
        {
            ImageSource iso = null;
            String str = "";
            switch(DSMenuNodeType)
            {
                case UEDVDMenuTreeNodeType.IntroNode:
                    str = "/Assets/treeicon_intro.png";
                    break;
                case UEDVDMenuTreeNodeType.RootNode:
                    str = "/Assets/treeicon_root.png";
                    break;
                case UEDVDMenuTreeNodeType.MenuNode:
                    str="/Assets/treeicon_menut.png";
                    break;
                case UEDVDMenuTreeNodeType.NavigationNode:
                    str ="/Assets/treeicon_nav.png";
                    break;
                case UEDVDMenuTreeNodeType.ChapterMenuNode:
                   str ="/Assets/treeicon_chaptermenu.png";
                    break;
                case UEDVDMenuTreeNodeType.ChapterNode:
                case UEDVDMenuTreeNodeType.TitleNode:
                    str="/Assets/treeicon_titlet.png";
                    break;
            }
            if (!string.IsNullOrEmpty(str))
            {
                iso = new BitmapImage();
                StreamResourceInfo strRes = Application.GetResourceStream(new Uri(str, UriKind.RelativeOrAbsolute));
                if (strRes != null)
                {
                    MemoryStream ms = new MemoryStream();
                    ms.SetLength(strRes.Stream.Length);
                    strRes.Stream.Read(ms.GetBuffer(), 0, (int)(strRes.Stream.Length));
                    ms.Flush();
                    (iso as BitmapImage).BeginInit();
                    (iso as BitmapImage).StreamSource = ms;
                    (iso as BitmapImage).EndInit();
                    strRes.Stream.Close();
                }
            }
            return iso;
        }
        /// <summary>
        /// Counts only direct children marked as holding data; together with
        /// CountOfPlaceHolderNodes it adds up to SubMenus.Count.
        /// </summary>
        public int CountOfDVDItems()
        {
            int count = 0;
            foreach (UEDVDMenuTreeItemData itemData in SubMenus)
            {
               if (itemData.HasBeenSetData)
               {
                   count++;
               }
            }
            return count;
        }

        public int CountOfPlaceHolderNodes()
        {
            int count = 0;
            foreach (UEDVDMenuTreeItemData itemData in SubMenus)
            {
                if (!itemData.HasBeenSetData)
                {
                    count++;
                }
            }
            return count;
        }

        public void SetNodeTitleWithoutUpdateDVDData(string strTitle)
        {
            // Sets the field through SetProperty under the NodeTitle name, skipping the setter, so
            // no rename is forwarded and EditNodeTitleMode is left as it is.
            SetProperty(ref _NodeTitle, strTitle, "NodeTitle");
        }

        public bool MenuDataHasBeenSet()
        {
            // Depends only on DSMenuNodeData, not on HasBeenSetData, so the two checks can
            // disagree.
            return (DSMenuNodeData != 0);
        }
        #endregion "Methods"
    }
}
