using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// The view of a group tree model: its nodes as a tree, whose selection and expansion are the
    /// nodes' own.
    /// </summary>
    public partial class GroupTreeView : UserControlView
    {
        public GroupTreeView()
        {
            InitializeComponent();
        }

        public override string ViewName
        {
            get { return "GroupTreeView"; }
        }
    }
}
