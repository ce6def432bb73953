/*
 * Root scene state holding the name-to-state map that SceneState.Awake fills; a later registration
 * under the same name replaces an earlier one. Instance is cached, found, or created, then kept
 * across scene loads.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ex
{
    public sealed class SceneStateManager : SceneState
    {
        public Dictionary<string, SceneState> nameToState = new Dictionary<string, SceneState>();

        static SceneStateManager instance;
        static readonly string sceneStateManagerGameObjectName = "SceneStateManager";
        public static SceneStateManager Instance
        {
            get
            {
                if (instance != null) { return instance; }

                instance = FindObjectOfType<SceneStateManager>();
                if (instance == null)
                {
                    instance = InstantiateEx<SceneStateManager>(sceneStateManagerGameObjectName);
                }
                DontDestroyOnLoad(instance.gameObject);

                return instance;
            }
        }
    }
}
