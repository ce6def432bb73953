/*
 * Base behaviour with creation, destruction and logging helpers. Each InstantiateEx variant makes
 * a GameObject and passes it through InitializeGameObject, which reparents it and applies the
 * chosen flags. DestroyEx hands pooled objects back to their pool and destroys anything else.
 */
using UnityEngine;
using System.Collections;
using System;

namespace Ex
{
    public class MonoBehaviourEx : MonoBehaviour
    {
        [Flags]
        public enum InstantiateFlag
        {
            None = 0,
            ResetTransform = 1 << 0,
            ForceActive = 1 << 1,
            SetLayerAsParent = 1 << 2,
            /// <summary>
            /// Basic sets all three bits, so every check in InitializeGameObject passes; None skips
            /// them all.
            /// </summary>
            Basic = ResetTransform | ForceActive | SetLayerAsParent
        }

        public IEnumerator WWWCoroutine(WWW www)
        {
            Log("www request : " + www.url);
            yield return www;
            // The error is null or empty when the request succeeded.
            Log("www response : " + www.error);
        }

        public static T InstantiateEx<T>(string name, Transform parent = null, InstantiateFlag flags = InstantiateFlag.None) where T : Component
        {
            // The GameObject constructor adds the component, which is then fetched back.
            return InitializeGameObject(new GameObject(name, typeof(T)), parent, flags).GetComponent<T>();
        }

        public static GameObject InstantiateEx(string name, Transform parent = null, InstantiateFlag flags = InstantiateFlag.None)
        {
            return InitializeGameObject(new GameObject(name), parent, flags);
        }

        public static GameObject InstantiateEx(GameObject go, Transform parent = null, InstantiateFlag flags = InstantiateFlag.None)
        {
            return InitializeGameObject((GameObject)Instantiate(go), parent, flags);
        }

        public static void DestroyEx(GameObject go)
        {
            var pooled = go.GetComponent<Ex.GameObjectPool.PooledObject>();
            if(pooled != null)
            {
                // Recycles by default, so the object is deactivated and kept idle rather than
                // destroyed.
                pooled.pool.DestroyAtPool(go);
            }
            else
            {
                // Deactivating first takes the object out of play at once, since Destroy only
                // takes effect at the end of the frame.
                go.SetActive(false);
                Destroy(go);
            }
        }

        public void DestroyEx()
        {
            DestroyEx(gameObject);
        }

        public void Log(System.Object message)
        {
            if (Debug.isDebugBuild) { Debug.Log(message); }
        }

        static GameObject InitializeGameObject(GameObject go, Transform parent, InstantiateFlag flags)
        {
            if (go != null)
            {
                if (go.transform.parent != parent)
                {
                    go.transform.parent = parent;
                }

                if ((flags & InstantiateFlag.ResetTransform) == InstantiateFlag.ResetTransform)
                {
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localRotation = Quaternion.identity;
                    go.transform.localScale = Vector3.one;
                }

                if ((flags & InstantiateFlag.ForceActive) == InstantiateFlag.ForceActive)
                {
                    go.SetActive(true);
                }

                // Layer copying needs a parent; with a null parent this flag does nothing.
                if (parent != null && (flags & InstantiateFlag.SetLayerAsParent) == InstantiateFlag.SetLayerAsParent)
                {
                    go.SetLayerRecursively(parent.gameObject.layer);
                }
            }
            return go;
        }
    }
}
