using System.Windows;
using System.Windows.Media;

namespace Presentation.WPF.Extensions
{
    /// <summary>
    /// The search starts at the child's visual parent, so the child itself is never returned even
    /// when it is a T.
    /// </summary>
    public static class DependencyObjectExtensions
    {
        /// <summary>
        /// Finds parent of visual tree
        /// </summary>
        /// <typeparam name="T">type of objectto find</typeparam>
        /// <param name="child">dependance object to look into</param>
        /// <returns>found object or null</returns>
        public static T? FindParent<T>(this DependencyObject child)
            where T: DependencyObject
        {
            //get parent item
            DependencyObject? parentObject = VisualTreeHelper.GetParent(child);

            //we've reached the end of the tree
            if (parentObject == null) 
                return null;

            //check if the parent matches the type we're looking for
            if (parentObject is T parent)
                return parent;
            //use recursion to proceed with next level
            else
                return parentObject.FindParent<T>();
        }
    }
}
