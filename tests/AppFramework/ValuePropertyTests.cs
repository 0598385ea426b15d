/*
 * Exercises the value-property model. A bag relays each change once, with the property ID, and a
 * property resets to its default. A nested bag is saved as an XML value tree and merged by ID into
 * a fresh bag of the same shape. A list's selection is set through mapped values, and properties
 * are grouped into one lock by LockID.
 */
using System.Collections.Generic;
using Braveren.AppFramework;
using Xunit;

namespace Tests.AppFramework
{
    public class ValuePropertyTests
    {
        [Fact]
        public void ChangesAreNotifiedOnceAndPassedOnByTheBag()
        {
            List<string> changes = new List<string>();
            ValuePropertyDouble volume = new ValuePropertyDouble("Volume", "Audio volume", "", 0.0, 1.0, 1.0, true, true, false);
            ValuePropertyBag bag = new ValuePropertyBag("Audio", (sender, name) => changes.Add(sender.ID + "." + name));
            bag.AddProperty(volume);

            // The second assignment repeats the same value, and the expected list holds one entry,
            // so setting an unchanged value raises no notification.
            volume.Value = 0.5;
            volume.Value = 0.5;

            // The bag's callback joins the sender's ID and the changed member name, which gives
            // Volume.Value.
            Assert.Equal(new[] { "Volume.Value" }, changes);
            Assert.Same(volume, bag.GetProperty("Volume"));
            Assert.False(volume.IsDefault);
            volume.ResetValueToDefault();
            Assert.True(volume.IsDefault);
        }

        [Fact]
        public void ValueTreeIsMergedBackByID()
        {
            ValuePropertyBag saved = new ValuePropertyBag("Settings");
            saved.AddProperty(new ValuePropertyString("Folder", "Folder", "", "C:\\Video", true, true));
            ValuePropertyBag inner = new ValuePropertyBag("Inner");
            inner.AddProperty(new ValuePropertyBool("Loop", "", "", true, true, true));
            saved.AddProperty(inner);
            // The tree carries values only. The loaded bag below must already hold properties with
            // the same IDs, including the nested Inner bag, for the merge to find them.
            string tree = saved.XMLValueTree;

            ValuePropertyBag loaded = new ValuePropertyBag("Settings");
            loaded.AddProperty(new ValuePropertyString("Folder", "Folder", "", "", true, true));
            ValuePropertyBag loadedInner = new ValuePropertyBag("Inner");
            ValuePropertyBool loop = new ValuePropertyBool("Loop", "", "", false, true, true);
            loadedInner.AddProperty(loop);
            loaded.AddProperty(loadedInner);
            // The merge writes the saved folder over the empty one and true over Loop's false
            // default, finding Loop through the nested Inner bag by ID.
            loaded.XMLMerge(tree);

            Assert.Equal("C:\\Video", ((ValuePropertyString)loaded.GetProperty("Folder")).Value);
            Assert.True(loop.Value);
        }

        [Fact]
        public void MappedItemListSelectsByMappedValue()
        {
            ValuePropertyMappedItemList list = new ValuePropertyMappedItemList("Mode", "Mode", "", true, true, false, null, null);
            list.AddItem("Low");
            list.AddItem("High");
            // Mapping pairs item indexes with outside values: index 0 maps to 10 and index 1 to
            // 20, so setting 20 selects index 1.
            list.Mapping = new[] { 10, 20 };

            list.MappedSelectedItem = 20;
            Assert.Equal(1, list.SelectedItem);
            // 30 is not in the mapping, so the selection clears to -1, and reading the mapped
            // value back also gives -1.
            list.MappedSelectedItem = 30;
            Assert.Equal(-1, list.SelectedItem);
            Assert.Equal(-1, list.MappedSelectedItem);
        }

        [Fact]
        public void PropertiesOfOneLockIDAreLockedTogether()
        {
            ValuePropertyBag size = new ValuePropertyBag("Size");
            ValuePropertyDouble width = new ValuePropertyDouble("W", "", 1, 200, 100, 1.0);
            ValuePropertyDouble height = new ValuePropertyDouble("H", "", 1, 200, 50, 1.0);
            ValuePropertyDouble other = new ValuePropertyDouble("X", "", 1, 200, 50, 1.0);
            // Width and height share LockID 0. Other gets no LockID and is expected to stay
            // outside any lock.
            width.LockID = 0;
            // DefalutLock is set on one member only, yet the shared lock is expected to start
            // locked.
            width.DefalutLock = true;
            height.LockID = 0;
            size.AddProperty(width);
            size.AddProperty(height);
            size.AddProperty(other);

            // Locks are built from the properties the bag holds. Width and height end in one
            // shared lock, and the bag exposes that same lock.
            size.CreateLocks();

            Assert.Same(width.PropertyLocking, height.PropertyLocking);
            Assert.Same(width.PropertyLocking, size.PropertyLocking);
            Assert.Null(other.PropertyLocking);
            Assert.True(width.PropertyLocking.IsLocked);
            // 0.5 is the second member's 50 over the first's 100.
            Assert.Equal(0.5, width.PropertyLocking.lockRatio);
        }
    }
}
