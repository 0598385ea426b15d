/*
 * TreeBuilder is tested on path nodes: repeated adds of one path are counted as references, a
 * sorted tree inserts by name without regard to case, and an unsorted tree appends a project bin
 * node.
 */
using Braveren.RenroTia.EditorComponents.Util;
using Xunit;

namespace Tests.EditorBase
{
    public class TreeBuilderTests
    {
        public TreeBuilderTests()
        {
            // A new node's display name asks the Windows shell for the special folders; under Mono
            // that first lookup fails once and leaves the folder list empty. Names are not tested here.
            try { new TreeBuilder<TreeNode>().AddNode("warm"); } catch (System.DllNotFoundException) { }
        }

        [Fact]
        public void APathStaysUntilEveryReferenceIsRemoved()
        {
            TreeBuilder<TreeNode> tree = new TreeBuilder<TreeNode>();
            tree.AddNode("bin/a.mp4");
            tree.AddNode("bin/a.mp4");
            tree.AddNode("bin/b.mp4");

            tree.RemoveNode("bin/a.mp4");
            // The lookup ignores case, and one removal out of two adds leaves the path in the
            // tree.
            Assert.Equal(3, tree.FindNode("BIN/A.MP4").Count);

            tree.RemoveNode("bin/a.mp4");
            // The second removal drops a.mp4, while the bin folder stays because b.mp4 is still in
            // it.
            Assert.Null(tree.FindNode("bin/a.mp4"));
            Assert.NotNull(tree.FindNode("bin/b.mp4"));

            tree.RemoveNode("bin/b.mp4");
            // Removing the last file also removes its now empty folder, leaving the root with no
            // children.
            Assert.Empty(tree.RootNode.Children);
        }

        [Fact]
        public void ASortedTreeInsertsByNameIgnoringCase()
        {
            TreeBuilder<TreeNode> tree = new TreeBuilder<TreeNode>();
            tree.IsSorted = true;
            tree.AddNode("c");
            tree.AddNode("A");
            tree.AddNode("b");

            Assert.Equal(new[] { "A", "b", "c" }, System.Linq.Enumerable.Select(tree.RootNode.Children, n => n.Name));
            // On this sorted tree, inserting at a chosen node throws an exception of exactly the
            // type Exception, as Assert.Throws checks the exact type.
            Assert.Throws<System.Exception>(() => tree.InsertNodeInstance("d", new TreeNode(), tree.RootNode.Children[0], true));
        }

        [Fact]
        public void AnUnsortedTreeAppendsAProjectBin()
        {
            TreeBuilder<TreeNode> tree = new TreeBuilder<TreeNode>();
            TreeNode bin = new TreeNode();
            tree.AddProjrctBinNodeInstance("Holiday", bin);

            // The node instance given is the one placed under the root, not a copy.
            Assert.Same(bin, Assert.Single(tree.RootNode.Children));
        }
    }
}
