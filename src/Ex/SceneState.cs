/*
 * Adds scene handling to GameState: on Awake a state registers itself by name with
 * SceneStateManager and, if it has no parent, becomes its child. An async scene load can then
 * activate the state registered under the scene's name.
 */
using System.Collections;

namespace Ex
{
    public class SceneState : GameState
    {
        public void ActiveStateByLoadLevelAsync(string name)
        {
            StartCoroutine(ActiveStateByLoadLevelAsyncCoroutine(name));
        }

        protected override void Awake()
        {
            base.Awake();

            // The manager skips this, so it never adds itself as its own child.
            if (GetComponent<SceneStateManager>() == null)
            {
                if(!string.IsNullOrEmpty(stateName))
                {
                    SceneStateManager.Instance.nameToState[stateName] = this;
                }

                if (ParentState == null)
                {
                    SceneStateManager.Instance.AddState(this);
                }
            }
        }

        IEnumerator ActiveStateByLoadLevelAsyncCoroutine(string name)
        {
            // The name serves both as the scene to load and as the state key, so the loaded
            // state's stateName must match the scene name.
            yield return UnityEngine.Application.LoadLevelAsync(name);

            SceneState loadedSceneState;
            if (SceneStateManager.Instance.nameToState.TryGetValue(name, out loadedSceneState))
            {
                ActiveState(loadedSceneState);
            }
        }
    }
}
