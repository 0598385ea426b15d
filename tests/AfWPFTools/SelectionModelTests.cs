/*
 * Checks the selection model's contents and events: a bulk selection drops duplicates and ends
 * with a single ended event, selecting the only selected item again is a reselection, clearing
 * without notify is silent, removal by position works, and activation follows the current item.
 * Listen records each event by name so the tests can compare the sequences.
 */
using System;
using System.Collections.Generic;
using Braveren.AppFramework.WPF;
using Xunit;

namespace Tests.AfWPFTools
{
    public class SelectionModelTests
    {
        private static List<string> Listen(SelectionModel<uint> model)
        {
            List<string> events = new List<string>();
            model.SelectionChanged += delegate { events.Add("changed"); };
            model.SelectionChangeEnded += delegate { events.Add("ended"); };
            model.SingleItemReselected += delegate { events.Add("reselected"); };
            return events;
        }

        [Fact]
        public void AManyItemChangeEndsOnce()
        {
            SelectionModel<uint> model = new SelectionModel<uint>();
            List<string> events = Listen(model);

            // The repeated 4 must appear only once, with the items kept in the order given: 3, 4,
            // 5.
            model.SetSelectedItems(new uint[] { 3, 4, 4, 5 });

            Assert.Equal(new uint[] { 3, 4, 5 }, model.SelectedItems);
            Assert.Single(events.FindAll(e => e == "ended"));
            // ended must come after every changed event that the bulk change raised.
            Assert.Equal("ended", events[events.Count - 1]);
        }

        [Fact]
        public void SelectingTheOnlySelectedItemAgainIsAReselection()
        {
            SelectionModel<uint> model = new SelectionModel<uint>();
            // The first selection happens before Listen is called, so only events from the later
            // calls are recorded.
            model.SetSelectedItem(7);
            List<string> events = Listen(model);

            model.SetSelectedItem(7);
            Assert.Equal(new[] { "reselected" }, events);

            model.SetSelectedItem(8);
            Assert.Equal(new uint[] { 8 }, model.SelectedItems);
            Assert.Contains("ended", events);
        }

        [Fact]
        public void ClearingWithoutNotifyRaisesNothing()
        {
            SelectionModel<uint> model = new SelectionModel<uint>();
            model.AddItems(new uint[] { 1, 2 });
            List<string> events = Listen(model);

            model.ClearSelectedItems(false);

            Assert.Empty(model.SelectedItems);
            Assert.Empty(events);
        }

        [Fact]
        public void RemoveItemsAtRemovesThePositionsGiven()
        {
            SelectionModel<uint> model = new SelectionModel<uint>();
            model.AddItems(new uint[] { 10, 11, 12, 13 });

            // Positions 3 and 1 of 10, 11, 12, 13 are 13 and 11, which leaves 10, 12, so each
            // position refers to the list as it stood before the call.
            model.RemoveItemsAt(new List<int> { 3, 1 });

            Assert.Equal(new uint[] { 10, 12 }, model.SelectedItems);
        }

        [Fact]
        public void ActivationMarksTheCurrentItem()
        {
            SelectionModel<uint> model = new SelectionModel<uint>();
            model.SetCurrentItemActivate(5);
            Assert.True(model.IsCurrentItemActive);
            Assert.Equal(5u, model.ActiveItem);

            // Moving the current item to another value drops its activation.
            model.CurrentItem = 6;
            Assert.False(model.IsCurrentItemActive);

            // With HasCurrentItem off, CurrentItem must read 0.
            model.HasCurrentItem = false;
            Assert.Equal(0u, model.CurrentItem);
        }
    }
}
