/*
 * Pairs elements through two attached string properties. An element marked with KeyframeSource and
 * one marked with KeyframeDetail match when the strings are equal and both hold the same
 * DataContext object. Whichever side is marked first waits in a static pending list, with a
 * DataContextChanged handler that retries the match. When a partner arrives, or a context change
 * makes the two match, both leave the lists and BindElement gives the source to the detail if the
 * detail is a KeyframeSyncContent. The lists are shared by every element in the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using System.Windows.Controls;
using Braveren.RenroTia.EditorComponents.TitleEditorComponents;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public class KeyframeSyncService
    {
        static KeyframeSyncService()
        {
            KeyframeSourceProperty = DependencyProperty.RegisterAttached(
                "KeyframeSource",
                typeof(string),
                typeof(KeyframeSyncService),
                new FrameworkPropertyMetadata(OnKeyframeSourceChanged));

            KeyframeDetailProperty = DependencyProperty.RegisterAttached(
                "KeyframeDetail",
                typeof(string),
                typeof(KeyframeSyncService),
                new FrameworkPropertyMetadata(OnKeyframeDetailChanged));

            // The pending lists are created once, at type initialization, and live for the whole
            // process.
            _bindingDetailList = new List<FrameworkElement>();
            _bindingSourceList = new List<FrameworkElement>();
        }

        public static readonly DependencyProperty KeyframeSourceProperty;
        public static readonly DependencyProperty KeyframeDetailProperty;

        /// <summary>
        /// Elements still waiting for a partner. Each listed element keeps a DataContextChanged
        /// subscription to the matching handler below until it is paired.
        /// </summary>
        private static List<FrameworkElement> _bindingDetailList;
        private static List<FrameworkElement> _bindingSourceList;

        
        public static void SetKeyframeSource(UIElement element, Object value)
        {
            element.SetValue(KeyframeSourceProperty, value);
        }

        
        public static String GetKeyframeSource(UIElement element)
        {
            return (String)element.GetValue(KeyframeSourceProperty);
        }

        
        public static void SetKeyframeDetail(UIElement element, Object value)
        {
            element.SetValue(KeyframeDetailProperty, value);
        }

        
        public static String GetKeyframeDetail(UIElement element)
        {
            return (String)element.GetValue(KeyframeDetailProperty);
        }

        /// <summary>
        /// Call back of the Keyframe Source DependecyProperty
        /// </summary>
        public static void OnKeyframeSourceChanged(DependencyObject d,
                                              DependencyPropertyChangedEventArgs e)
        {
            if (!(d is FrameworkElement fe)) return;

            // Example: a source marked "A" and a pending detail marked "A" that share the same
            // DataContext object pair up. With the same string but different DataContext
            // instances, both stay pending.
            FrameworkElement detail = _bindingDetailList.FirstOrDefault(item => item.DataContext == fe.DataContext && GetKeyframeSource(fe) == GetKeyframeDetail(item));

            if (detail != null)
            {
                detail.DataContextChanged -= DetailDataContextChanged;
                _bindingDetailList.Remove(detail);
                BindElement(fe, detail);
            }
            else
            {
                // With no partner yet, the source waits here, and SourceDataContextChanged retries
                // the match when its context changes.
                fe.DataContextChanged += SourceDataContextChanged;
                _bindingSourceList.Add(fe);
            }
        }

        /// <summary>
        /// Call back of the SourceDataContextChanged, removes an element from the DetailList and calls the BindElement() method
        /// </summary>
        static void SourceDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is FrameworkElement fe)) return;

            // The handler runs after the change, so the match uses the element's new DataContext.
            FrameworkElement detail = _bindingDetailList.FirstOrDefault(item => item.DataContext == fe.DataContext && GetKeyframeSource(fe) == GetKeyframeDetail(item));

            if (detail != null)
            {
                detail.DataContextChanged -= DetailDataContextChanged;
                _bindingDetailList.Remove(detail);
                // Both handlers are removed once the pair is made, so a later context change never
                // pairs either element again.
                fe.DataContextChanged -= SourceDataContextChanged;
                _bindingSourceList.Remove(fe);
                BindElement(fe, detail);
            }
        }

        /// <summary>
        /// Call back of the DetailDataContextChanged, removes an element from the SourceList and calls the BindElement() method
        /// </summary>
        static void DetailDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is FrameworkElement fe)) return;

            // This mirrors SourceDataContextChanged from the detail side: a pending detail whose
            // new context matches a pending source is paired and both leave their lists.
            FrameworkElement source = _bindingSourceList.FirstOrDefault(item => item.DataContext == fe.DataContext && GetKeyframeDetail(fe) == GetKeyframeSource(item));

            if (source != null)
            {
                source.DataContextChanged -= SourceDataContextChanged;
                _bindingSourceList.Remove(source);
                fe.DataContextChanged -= DetailDataContextChanged;
                _bindingDetailList.Remove(fe);
                BindElement(source, fe);
            }
        }

        /// <summary>
        /// Call back of the Keyframe Detail DependecyProperty
        /// </summary>
        public static void OnKeyframeDetailChanged(DependencyObject d,
                                              DependencyPropertyChangedEventArgs e)
        {
            if (!(d is FrameworkElement fe)) return;

            // The match rule is the same as on the source side; an unmatched detail waits in
            // _bindingDetailList.
            FrameworkElement source = _bindingSourceList.FirstOrDefault(item => item.DataContext == fe.DataContext && GetKeyframeDetail(fe) == GetKeyframeSource(item));

            if (source != null)
            {
                source.DataContextChanged -= SourceDataContextChanged;
                _bindingSourceList.Remove(source);

                BindElement(source, fe);
            }
            else
            {
                fe.DataContextChanged += DetailDataContextChanged;
                _bindingDetailList.Add(fe);
            }
        }

        /// <summary>
        /// Only a KeyframeSyncContent detail receives the source. A detail of any other type is
        /// still removed from the pending list but is never bound.
        /// </summary>
        private static void BindElement(FrameworkElement s, FrameworkElement d)
        {
            if (!(d is KeyframeSyncContent kf)) return;
            
            kf.SetSource(s);
        }
    }


}
