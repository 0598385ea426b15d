/*
 * Walks a tree of ValuePropertyBag containers, whose items may be nested bags or keyframed
 * parameter properties. SelectGroup recursively selects keyframes whose group ID is in a given
 * set, then tells each affected property to refresh its selection status.
 * ModifyPropertyIsPasteStage recursively sets the paste-stage flag on parameter properties.
 * GetRootPropertyBag climbs Parent links to the top of a tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.Util
{
    public static class ValuePropertyHelper
    {
        public static void SelectGroup(ValuePropertyBag bag, int groupId)
        {
            // A null bag or a group ID of -1 selects nothing; otherwise the single ID is wrapped
            // in a one-item list.
            if (bag == null || groupId == -1)
            {
                return;
            }
            SelectGroup(bag, new List<int> { groupId });
        }

        public static void SelectGroup(ValuePropertyBag bag, List<int> groupIds)
        {
            if (bag == null || groupIds == null || groupIds.Count == 0)
            {
                return;
            }

            for (int i = 0; i < bag.Count; i++)
            {
                ValuePropertyBag subBag = bag[i] as ValuePropertyBag;
                // Nested bags are handled depth-first, before the current item is checked for
                // keyframes.
                if (subBag != null)
                {
                    SelectGroup(subBag, groupIds);
                }

                ExtendedParameterValueProperty valuePro = bag[i] as ExtendedParameterValueProperty;
                if (valuePro != null)
                {
                    // Properties with keyframes disabled or with no keyframes are skipped and get
                    // no notification.
                    if (valuePro.KeyframesEnabled && valuePro.Keyframes != null && valuePro.Keyframes.Count != 0)
                    {
                        // SelectSubItem is called with the index of each keyframe whose group ID
                        // is in the list; RefreshSelectStatus is then sent once per property, even
                        // if nothing matched.
                        for (int j = 0; j < valuePro.KeyframeCount; j++)
                        {
                            if (groupIds.Contains(valuePro.GetParameterPoint(j).GroupID))
                            {
                                valuePro.SelectSubItem(j);
                            }
                        }
                        ((ValuePropertyBase)valuePro).Notify("RefreshSelectStatus");
                    }
                    // Skips the title check for an item already handled as a parameter property.
                    continue;
                }

                ExtendedTitleParameterValueProperty titlePro = bag[i] as ExtendedTitleParameterValueProperty;
                if (titlePro != null && titlePro.KeyframesEnabled && titlePro.Keyframes != null && titlePro.Keyframes.Count != 0)
                {
                    for (int j = 0; j < titlePro.Keyframes.Count; j++)
                    {
                        if (groupIds.Contains(titlePro.Keyframes[j].GroupID))
                        {
                            titlePro.SelectSubItem(j);
                        }
                    }
                    ((ValuePropertyBase)titlePro).Notify("RefreshSelectStatus");
                }
            }
        }

        public static ValuePropertyBag GetRootPropertyBag(ValuePropertyBase bag)
        {
            // The bag argument must not be null; the result is null when the topmost ancestor is
            // not a ValuePropertyBag.
            while (bag.Parent != null)
            {
                bag = bag.Parent;
            }
            return bag as ValuePropertyBag;
        }

        public static void ModifyPropertyIsPasteStage(ValuePropertyBag bag, bool isPasteStage)
        {
            if (bag == null)
            {
                return;
            }

            for (int i = 0; i < bag.Count; i++)
            {
                ExtendedParameterValueProperty valuePro = bag[i] as ExtendedParameterValueProperty;
                if (valuePro != null)
                {
                    // Only this property type gets the ResetIsPasteStage notification; title
                    // properties just have the flag set.
                    valuePro.IsPasteStage = isPasteStage;
                    ((ValuePropertyBase)valuePro).NotifyChanged("ResetIsPasteStage");
                }
                else
                {
                    ExtendedTitleParameterValueProperty titlePro = bag[i] as ExtendedTitleParameterValueProperty;
                    if (titlePro != null)
                    {
                        titlePro.IsPasteStage = isPasteStage;
                    }
                }

                // Recursion carries the flag to every depth of nested bags.
                if (bag[i] is ValuePropertyBag)
                {
                    ModifyPropertyIsPasteStage(bag[i] as ValuePropertyBag, isPasteStage);
                }
            }
        }
    }
}
