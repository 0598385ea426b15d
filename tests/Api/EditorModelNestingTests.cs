/*
 * Checks that the root editor raises NestedModelAdded and NestedModelRemoved for an editor nested
 * two levels below it, and raises each only once even when the add and the remove are repeated.
 */
using System.Collections.Generic;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;
using Xunit;

namespace Tests.Api
{
    public class EditorModelNestingTests
    {
        [Fact]
        public void RootEditorHearsOfEditorsOpenedBelowIt()
        {
            EditorModel root = new EditorModel();
            EditorModel sub = new EditorModel();
            root.AddNestedModel(sub);
            List<IModel> added = new List<IModel>();
            List<IModel> removed = new List<IModel>();
            root.NestedModelAdded += m => added.Add(m);
            root.NestedModelRemoved += m => removed.Add(m);

            EditorModel subSub = new EditorModel();
            sub.AddNestedModel(subSub);
            // The second add and the second remove of the same editor must raise nothing more, and
            // sub must stay attached to root.
            sub.AddNestedModel(subSub);
            sub.RemoveNestedModel(subSub);
            sub.RemoveNestedModel(subSub);

            Assert.Equal(new IModel[] { subSub }, added);
            Assert.Equal(new IModel[] { subSub }, removed);
            Assert.Same(root, sub.ParentModel);
        }
    }
}
