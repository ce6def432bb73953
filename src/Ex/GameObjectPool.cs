/*
 * Pools instantiated copies of source prefabs, keeping per-prefab lists of in-use and idle
 * objects. InstantiateAtPool reuses an idle copy when one exists; otherwise it clones the prefab
 * under the pool's transform and tags the clone with a PooledObject recording its pool and prefab.
 * DestroyAtPool uses that tag to find the right list, then either deactivates the object and parks
 * it as idle, or destroys it. Those two methods keep the total and idle counts in step, and the
 * used count is derived from them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ex
{
    public class GameObjectPool : MonoBehaviourEx
    {
        public class PooledObject : MonoBehaviourEx
        {
            public GameObjectPool pool;
            public GameObject sourceGameObject;

            void OnDestroy()
            {
                // If the object is destroyed while still listed as used, this drops it from that
                // list and lowers the total; if DestroyAtPool already removed it, the lookup fails
                // and nothing changes.
                pool.DestroyAtPool(gameObject, false);
            }
        }

        int numTotalObjects = 0;
        int numUnusedObjects = 0;

        /// <summary>
        /// Both maps are keyed by the source prefab; the pool methods move each clone between its
        /// prefab's used and idle lists.
        /// </summary>
        Dictionary<GameObject, List<GameObject>> unusedObjectPool = new Dictionary<GameObject, List<GameObject>>();
        Dictionary<GameObject, List<GameObject>> usedObjectPool = new Dictionary<GameObject, List<GameObject>>();

        public int NumTotalObjects { get { return numTotalObjects; } }
        public int NumUnusedObjects { get { return numUnusedObjects; } }
        public int NumUsedObjects { get { return numTotalObjects - numUnusedObjects; } }
        public IEnumerable<GameObject> UsedObjects
        {
            get
            {
                foreach (var typeObjects in usedObjectPool.Values)
                {
                    foreach (var obj in typeObjects)
                    {
                        yield return obj;
                    }
                }
            }
        }

        public GameObject InstantiateAtPool(GameObject sourceGameObject)
        {
            if (!unusedObjectPool.ContainsKey(sourceGameObject))
            {
                unusedObjectPool.Add(sourceGameObject, new List<GameObject>());
            }
            if (!usedObjectPool.ContainsKey(sourceGameObject))
            {
                usedObjectPool.Add(sourceGameObject, new List<GameObject>());
            }

            var unusedPool = unusedObjectPool[sourceGameObject];
            var usedPool = usedObjectPool[sourceGameObject];
            // The most recently returned idle copy is reused first, taken from the list's end so
            // nothing shifts.
            if (0 < unusedPool.Count)
            {
                var processObj = unusedPool[unusedPool.Count - 1];
                unusedPool.RemoveAt(unusedPool.Count - 1);
                usedPool.Add(processObj);

                processObj.SetActive(true);
                numUnusedObjects--;

                return processObj;
            }
            else
            {
                var newObj = Instantiate(sourceGameObject) as GameObject;
                newObj.transform.parent = transform;

                var pooledObject = newObj.AddComponent<PooledObject>();
                pooledObject.pool = this;
                pooledObject.sourceGameObject = sourceGameObject;

                usedPool.Add(newObj);
                numTotalObjects++;

                return newObj;
            }
        }

        public void DestroyAtPool(GameObject instantiatedObject, bool recycle = true)
        {
            var pooledObject = instantiatedObject.GetComponent<PooledObject>();
            if(pooledObject != null)
            {
                List<GameObject> usedPool;
                if(usedObjectPool.TryGetValue(pooledObject.sourceGameObject, out usedPool))
                {
                    var index = usedPool.IndexOf(instantiatedObject);
                    if(0 <= index)
                    {
                        // Swap-with-last removal changes the order of used objects: removing A
                        // from [A, B, C] leaves [C, B].
                        usedPool[index] = usedPool[usedPool.Count - 1];
                        usedPool.RemoveAt(usedPool.Count - 1);

                        if (recycle)
                        {
                            instantiatedObject.SetActive(false);

                            if (!unusedObjectPool.ContainsKey(pooledObject.sourceGameObject))
                            {
                                unusedObjectPool.Add(pooledObject.sourceGameObject, new List<GameObject>());
                            }

                            unusedObjectPool[pooledObject.sourceGameObject].Add(instantiatedObject);
                            numUnusedObjects++;
                        }
                        else
                        {
                            // Only the total falls, since a used object was never counted as idle.
                            Destroy(instantiatedObject);
                            numTotalObjects--;
                        }
                    }
                }
            }
        }

        public void DestroyAllAtPool(bool recycle = true)
        {
            foreach(var used in usedObjectPool)
            {
                // Each call removes the list's last entry, so the loop ends when the list is
                // empty; recycled objects go into the other map, leaving the enumerated dictionary
                // unchanged.
                while(0 < used.Value.Count)
                {
                    DestroyAtPool(used.Value[used.Value.Count - 1], recycle);
                }
            }
        }
    }
}
