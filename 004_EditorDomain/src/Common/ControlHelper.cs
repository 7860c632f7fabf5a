/*
 * WPF visual-tree search helpers. FindChild and GetVisualChild walk down depth-first from a
 * parent, FindVisualParent walks up from an element to the first ancestor of type T, and
 * GetElementUnderMouse starts that upward walk from the element the mouse is directly over. Each
 * catches exceptions, logs them and returns null, so callers see a single null result for "not
 * found" and "failed".
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Editor.Domain.Common
{
    /// <summary>
    /// 控件帮助类
    /// </summary>
    public class ControlHelper
    {
        /// <summary>
        /// 递归在父元素中查询某个类型的子元素
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent">父元素</param>
        /// <param name="childName">子元素名称，如果为空则忽略 Name 比较</param>
        /// <returns></returns>
        public static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            try
            {
                //如果父元素为 null，则返回 null
                if (parent == null) return null;

                // Stays null when no child matches, and that null is what the recursion passes
                // back up to the caller.
                T foundChild = null;

                //计算给定的 DependencyObject 中包含的子 XAML 视图元素数
                int childrenCount = VisualTreeHelper.GetChildrenCount(parent);

                // Depth-first: the whole subtree of a non-matching child is searched before the
                // next sibling, so the first match in visual order wins.
                for (int i = 0; i < childrenCount; i++)
                {
                    //获取 DependencyObject 与可视化树中指定位置的子级 
                    var child = VisualTreeHelper.GetChild(parent, i);

                    //如果子元素和指定的类型 T 不一样，调用递归
                    if (!(child is T))
                    {
                        // Recursion only enters children that are not of type T; a T child whose
                        // name differs is skipped together with its subtree.
                        foundChild = FindChild<T>(child, childName);

                        //如果找到就则跳出循环
                        if (foundChild != null) break;
                    }
                    else if (!string.IsNullOrEmpty(childName))
                    {
                        //如果子元素和指定的类型 T 一样
                        var frameworkElement = child as FrameworkElement;

                        //如果子元素的 Name 等于给定的 childName，并且子元素不等于空，则找到子元素，跳出当前循环
                        if (frameworkElement != null && frameworkElement.Name == childName)
                        {
                            // A T child that is not a FrameworkElement has no Name to compare, so
                            // it can never match when a name is given.
                            foundChild = (T)child;
                            break;
                        }
                    }
                    else
                    {
                        //如果为空则表示忽略名称，同类型直接找到
                        foundChild = (T)child;
                        break;
                    }
                }

                //返回找到的子元素
                return foundChild;
            }
            catch (Exception ex)
            {
                PrintManager.Print.Error("FindChild", ex);
                return null;
            }
        }

        /// <summary>
        /// 获取父对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="element"></param>
        /// <returns></returns>
        public static T FindVisualParent<T>(UIElement element) where T : UIElement
        {
            try
            {
                // The element itself is checked first, so a T passed in is returned unchanged; a
                // null element returns null without looping.
                UIElement parent = element;

                while (parent != null)
                {
                    T correctlyTyped = parent as T;
                    if (correctlyTyped != null)
                    {
                        return correctlyTyped;
                    }

                    // The walk ends, returning null, when the parent is null or is not a
                    // UIElement.
                    parent = VisualTreeHelper.GetParent(parent) as UIElement;
                }
            }
            catch (Exception ex)
            {
                PrintManager.Print.Error(ex);
            }

            return null;
        }
        /// <summary>
        /// 获取当前鼠标处的控件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T GetElementUnderMouse<T>() where T : UIElement
        {
            try
            {
                // When nothing is under the mouse, or the hit element is not a UIElement, the
                // as-cast gives null and so does the result.
                return FindVisualParent<T>(Mouse.DirectlyOver as UIElement);
            }
            catch (Exception ex)
            {
                PrintManager.Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 获取 Visual 子元素
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static T GetVisualChild<T>(DependencyObject parent) where T : Visual
        {
            try
            {
                T child = default(T);
                int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
                for (int i = 0; i < numVisuals; i++)
                {
                    // A child that is not a Visual makes this cast throw; the catch then turns the
                    // whole search into null.
                    Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                    child = v as T;
                    if (child == null)
                    {
                        // Same depth-first order as FindChild, but with no name filter: the first
                        // descendant of type T is returned.
                        child = GetVisualChild<T>(v);
                    }
                    if (child != null)
                    {
                        break;
                    }
                }

                return child;
            }
            catch (Exception ex)
            {
                PrintManager.Print.Error("GetVisualChild", ex);
                return null;
            }
        }
    }
}
