/*
 * Finds a component on an ancestor, starting at the parent so that the calling object's own
 * components are skipped.
 */
using UnityEngine;

namespace Ex
{
    public static class ComponentExtension
    {
        public static T GetComponentInParentExcludeSelf<T>(this Component component) where T : Component
        {
            var parent = component.transform.parent;
            if (parent != null)
            {
                return parent.GetComponentInParent<T>();
            }
            return null;
        }
    }
}
