/*
 * Checks the model tree: models added as children know their parent, lookups search down from a
 * model or up to a parent or the root, Shutdown reaches the children and fails when any child
 * refuses, and StringTranslator takes its text from the published IStringTranslator.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Xunit;

namespace Tests.AfWPFTools
{
    public class ModelTests
    {
        private class Leaf : Model
        {
        }

        private class Top : Model
        {
        }

        private class Refusing : Model
        {
            /// <summary>
            /// Refusing runs the base shutdown and then reports failure, and the root must return
            /// that failure as its own result.
            /// </summary>
            public override bool Shutdown()
            {
                base.Shutdown();
                return false;
            }
        }

        [Fact]
        public void NestedModelsAreFoundDownAndTheRootUp()
        {
            Model root = new Top();
            Model middle = new Model();
            Leaf leaf = new Leaf();
            root.AddNestedModel(middle);
            middle.AddNestedModel(leaf);

            // leaf's direct parent is the plain middle model, so finding Top means going up two
            // levels; the same lookup with false must give null, so that form is expected not to
            // go past the direct parent.
            Assert.Same(root, leaf.FindParentModel(typeof(Top)));
            Assert.Null(((IModel)leaf).FindParentModel(typeof(Top), false));

            // root's direct child is middle, so a lookup for Leaf with false finds nothing, while
            // the recursive lookup reaches leaf; FindModelFrom still returns leaf with false
            // because the starting model itself matches.
            Assert.Null(root.FindModel(typeof(Leaf), false));
            Assert.Same(leaf, root.FindModel(typeof(Leaf), true));
            Assert.Same(leaf, Model.FindModelFrom(leaf, typeof(Leaf), false));
            Assert.Same(root, leaf.FindRootModel());

            middle.RemoveNestedModel(leaf);
            Assert.Null(leaf.ParentModel);
        }

        [Fact]
        public void ShutdownTellsListenersAndReportsARefusingChild()
        {
            Model root = new Model();
            root.AddNestedModel(new Refusing());
            int told = 0;
            root.ShuttingDown += delegate { told++; };

            Assert.False(root.Shutdown());
            // ShuttingDown is raised once on the root even though a child refused.
            Assert.Equal(1, told);
        }

        private class Translator : IStringTranslator
        {
            public string Translate(string text, string keyPrefix)
            {
                // Only this one key is known and every other text comes back unchanged, which lets
                // the test tell a found key from an unknown one.
                return text == "BnName_OK" ? "OK" : text;
            }

            public string Translate(string text)
            {
                return Translate(text, string.Empty);
            }
        }

        [Fact]
        public void StringsComeFromThePublishedTranslator()
        {
            string text;
            Translator translator = new Translator();
            // Publishing makes this translator the one StringTranslator uses; the finally block
            // revokes it so it does not reach other tests.
            PublicInterface.Publish<IStringTranslator>(translator);
            try
            {
                Assert.Equal("OK", StringTranslator.BnName_OK);
                Assert.True(StringTranslator.TryGetString("BnName_OK", out text));
                // For an unknown key TryGetString returns false but still hands back the key
                // itself as the text.
                Assert.False(StringTranslator.TryGetString("Unknown.Key", out text));
                Assert.Equal("Unknown.Key", text);
            }
            finally
            {
                PublicInterface.Revoke<IStringTranslator>(translator);
            }
        }
    }
}
