/*
 * Gives a manager object that lives across scene loads: the instance is cached, found in the
 * scene, or built on a new GameObject, then marked DontDestroyOnLoad. As a SceneState that is not
 * a SceneStateManager, its Awake attaches it under the scene state manager.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ex
{
    public sealed class GameStateManager : SceneState
    {
        static GameStateManager instance;
        public List<GameState> rootStates = new List<GameState>();

        static readonly string gameStateManagerGameObjectName = "GameStateManager";
        public static GameStateManager Instance
        {
            get
            {
                if (instance != null) { return instance; }

                instance = FindObjectOfType<GameStateManager>();
                if (instance == null)
                {
                    instance = InstantiateEx<GameStateManager>(gameStateManagerGameObjectName);
                }
                DontDestroyOnLoad(instance.gameObject);

                return instance;
            }
        }

        public List<GameState> RootStates = null;
    }
}
