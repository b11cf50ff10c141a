// Stand-in for gong-wpf-dragdrop (drag-and-drop library, old API), not served here: a small working replacement.
using System;
using System.Collections;

namespace GongSolutions.Wpf.DragDrop.Utilities
{
    public static class TypeUtilities
    {
        /// <summary>
        /// The most derived class that every item is an instance of (object when there are none).
        /// </summary>
        public static Type GetCommonBaseClass(IEnumerable items)
        {
            Type result = null;
            foreach (object item in items)
            {
                Type type = item == null ? typeof(object) : item.GetType();
                if (result == null)
                {
                    result = type;
                }
                while (!result.IsAssignableFrom(type))
                {
                    result = result.BaseType;
                }
            }
            return result ?? typeof(object);
        }
    }
}
