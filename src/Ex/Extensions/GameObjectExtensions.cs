/*
 * Sets a layer on an object and every descendant, including inactive ones.
 */
using UnityEngine;

namespace Ex
{
    public static class GameObjectExtension
    {
        public static void SetLayerRecursively(this GameObject go, int layer)
        {
            foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.layer = layer;
            }
        }
    }
}
