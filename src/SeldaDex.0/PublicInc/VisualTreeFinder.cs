/*
 * Static helpers that search the visual tree below an element through VisualTreeHelper. They can
 * find the first element of a generic type breadth-first, collect every element of a generic type
 * depth-first, find an exact runtime type depth-first, follow the first-child chain, or look up a
 * named visual state group. The single-result searches return null when nothing matches, and the
 * collecting search returns an empty list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace SeldaDex._0.PublicInc
{
    /// <summary> 
    /// 在可视树中查找的基类
    /// </summary>
    public class VisualTreeFinder
    {
        /// <summary>
        /// 查找UIElement在可视树中的子元素
        /// </summary>
        /// <typeparam name="T">子元素的类型</typeparam>
        public static T FindChildOfType<T>(DependencyObject root) where T : class
        {
            // The search is breadth-first and the root itself is never tested, so the first match
            // at the shallowest level wins. The children of each parent are checked from the last
            // index to the first, so among siblings the later one is found first.
            var queue = new Queue<DependencyObject>();
            queue.Enqueue(root);
            while (queue.Count > 0)
            {
                DependencyObject current = queue.Dequeue();
                for (int i = VisualTreeHelper.GetChildrenCount(current) - 1; 0 <= i; i--)
                {
                    var child = VisualTreeHelper.GetChild(current, i);
                    var typedChild = child as T;
                    if (typedChild != null)
                    {
                        return typedChild;
                    }
                    queue.Enqueue(child);
                }
            }
            return null;
        }
        /// <summary>
        /// parent is converted with as, so anything that is not a DependencyObject reaches the
        /// helper as null.
        /// </summary>
        public static List<T> GetVisualChildCollection<T>(object parent) where T : UIElement
        {
            List<T> visualCollection = new List<T>();
            GetVisualChildCollection(parent as DependencyObject, visualCollection);
            return visualCollection;
        }
        /// <summary>
        /// The walk is depth-first in child order. A matching element is collected but not searched
        /// further, so matches nested inside another match are not included.
        /// </summary>
        private static void GetVisualChildCollection<T>(DependencyObject parent, List<T> visualCollection) where T : UIElement
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T)
                {
                    visualCollection.Add(child as T);
                }
                else if (child != null)
                {
                    GetVisualChildCollection(child, visualCollection);
                }
            }
        }

        /// <summary>
        /// 递归方式查找指定节点
        /// </summary>
        public static UIElement FindElementRecursive(DependencyObject parent, Type targetType)
        {
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            UIElement result = null;

            if (childrenCount > 0)
            {
                for (int i = 0; i < childrenCount; i++)
                {
                    object child = VisualTreeHelper.GetChild(parent, i);
                    // The type test is exact, so an instance of a subclass of targetType does not
                    // match.
                    if (child.GetType() == targetType)
                    {
                        return child as UIElement;
                    }
                    // Every child is searched in turn, whether or not it is a FrameworkElement.
                    result = FindElementRecursive(VisualTreeHelper.GetChild(parent, i), targetType);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            // This is reached only when no child or descendant matched, so it returns null.
            return result;
        }
        /// <summary>
        /// 查找VisualState
        /// </summary>
        public static VisualStateGroup FindVisualState(FrameworkElement element, string name)
        {
            if (element == null)
                return null;

            // Only the groups declared on element itself are searched, and names are compared with
            // ordinal, case-sensitive equality.
            IList groups = VisualStateManager.GetVisualStateGroups(element);
            foreach (VisualStateGroup group in groups)
                if (group.Name == name)
                    return group;

            return null;
        }

        /// <summary>
        /// 查找控件的简单("Simple")子代
        /// </summary>
        /// <typeparam name="T">子代的类型</typeparam>
        /// <param name="element">要查找子代的元素</param>
        /// <returns>子代的实例或查找失败的情况则为 null</returns>
        public static T FindSimpleVisualChild<T>(DependencyObject element) where T : class
        {
            while (element != null)
            {
                // The starting element is tested before any of its children.
                if (element is T)
                    return (T)(object)element;

                // Each step descends through child index 0 only; a leaf ends the search.
                element = VisualTreeHelper.GetChildrenCount(element) > 0 ? VisualTreeHelper.GetChild(element, 0) : null;
            }

            return null;
        }
    }
}
