/*
 * Builds a tree of states on GameObjects in which each state has at most one active child.
 * AddState moves a state under this one and parks it inactive. ActiveState leaves the current
 * child, activates the new one, and then activates that one's first child, so activation runs down
 * to a leaf. Only a root's Update and LateUpdate do work: they walk the tree and skip inactive
 * GameObjects, so the per-frame hooks reach just the active path. The virtual On... methods are
 * the hooks subclasses override.
 */
using System;
using System.Collections.Generic;

namespace Ex
{
    [UnityEngine.DisallowMultipleComponent]
    public class GameState : MonoBehaviourEx
    {
        public int stateId;
        public string stateName;
        /// <summary>
        /// States in this list are attached in Awake; RemoveState and RemoveAllStates also drop
        /// them from it.
        /// </summary>
        public List<GameState> defaultChildStates;
        /// <summary>
        /// When set, leaving this state through a sibling's ActiveState, ActiveNextState or
        /// ActivePrevState destroys it; plain deactivation, as in removal or reparenting, ignores
        /// the flag.
        /// </summary>
        public bool destroyWhenDeactive = false;

        GameState parentState;
        List<GameState> childStates;
        GameState activatedState;

        /// <summary>
        /// Reset on every activation so the first-update hooks fire again each time.
        /// </summary>
        bool preUpdateFirst;
        bool postUpdateFirst;

        float timeSinceActive;
        float realtimeSinceActive;
        float activatedTime;
        float activatedRealtime;
        int activatedCount;

        public GameState ParentState { get { return parentState; } }
        public GameState ActivatedState { get { return activatedState; } }
        /// <summary>
        /// Follows active children down to the deepest one, or returns null if none is active;
        /// root→A→B gives B.
        /// </summary>
        public GameState ActivatedLeafState
        {
            get
            {
                var state = activatedState;
                while (state != null && state.activatedState != null)
                {
                    state = state.activatedState;
                }
                return state;
            }
        }
        public float TimeSinceActive { get { return timeSinceActive; } }
        public float RealtimeSinceActive { get { return realtimeSinceActive; } }
        public int ActivatedCount { get { return activatedCount; } }

        public GameState()
        {
            childStates = new List<GameState>();
            defaultChildStates = new List<GameState>();
        }

        public virtual void OnStateAdd() { }
        public virtual void OnStateActive() { }
        public virtual void OnStatePreUpdateFirst() { }
        public virtual void OnStateUpdate() { }
        public virtual void OnStateLateUpdate() { }
        public virtual void OnStatePostUpdateFirst() { }
        public virtual void OnStateDeactive() { }
        public virtual void OnStateRemove() { }

        public GameState AddState(GameState state)
        {
            // Re-adding a child of this state changes nothing. A state taken from another parent
            // is first deactivated there if it was that parent's active child.
            if (state == null || state.parentState == this)
            {
                return state;
            }

            if (state.parentState != null)
            {
                if(state.parentState.activatedState == state)
                {
                    state.parentState.DeactiveState();
                }
                state.parentState.childStates.Remove(state);
            }

            state.parentState = this;
            if (state.transform.parent != transform)
            {
                state.transform.parent = transform;
            }

            childStates.Add(state);
            state.OnStateAdd();
            // Children start inactive until ActiveState selects one.
            state.gameObject.SetActive(false);

            return state;
        }

        public void RemoveState(int stateId)
        {
            RemoveState(GetState(stateId));
        }

        public void RemoveState(string stateName)
        {
            RemoveState(GetState(stateName));
        }

        public void RemoveState(GameState state)
        {
            // Only direct children are removed. Deactivation runs first so that OnStateDeactive
            // precedes OnStateRemove, and Unity defers Destroy to the end of the frame.
            if (state != null && state.parentState == this)
            {
                if(state == activatedState)
                {
                    DeactiveState();
                }

                state.OnStateRemove();
                UnityEngine.GameObject.Destroy(state.gameObject);
                defaultChildStates.Remove(state);
                childStates.Remove(state);
            }
        }

        public void RemoveAllStates()
        {
            DeactiveState();

            foreach (var state in childStates)
            {
                state.OnStateRemove();
                UnityEngine.GameObject.Destroy(state.gameObject);
            }
            defaultChildStates.Clear();
            childStates.Clear();
        }

        public GameState GetState(int stateId)
        {
            return childStates.Find(state => state.stateId == stateId);
        }

        public GameState GetState(string stateName)
        {
            return childStates.Find(state => state.stateName == stateName);
        }

        public GameState GetState<T>() where T : GameState
        {
            // Exact type match only; subclasses of T are not found.
            return childStates.Find(state => state.GetType() == typeof(T));
        }

        public GameState ActiveState(int stateId)
        {
            return ActiveState(GetState(stateId));
        }

        public GameState ActiveState(string stateName)
        {
            return ActiveState(GetState(stateName));
        }

        public GameState ActiveState<T>() where T : GameState
        {
            return ActiveState(GetState<T>());
        }

        public GameState ActiveState(GameState state)
        {
            // Reselecting the active child keeps its timers and count unchanged.
            if (state == null || state == activatedState)
            {
                return state;
            }

            if(state.parentState != this)
            {
                AddState(state);
            }

            // These timestamps are the base that UpdateRecursively subtracts from each frame.
            state.activatedTime = UnityEngine.Time.time;
            state.activatedRealtime = UnityEngine.Time.realtimeSinceStartup;
            state.timeSinceActive = 0f;
            state.realtimeSinceActive = 0f;
            state.activatedCount++;

            if (activatedState != null)
            {
                DeactiveOrRemoveState();
            }

            activatedState = state;
            activatedState.preUpdateFirst = false;
            activatedState.postUpdateFirst = false;

            activatedState.gameObject.SetActive(true);
            activatedState.OnStateActive();

            // Activation cascades: the new state selects its first child, which selects its own,
            // down to a leaf.
            if (0 < activatedState.childStates.Count)
            {
                activatedState.ActiveState(activatedState.childStates[0]);
            }
            
            return activatedState;
        }

        public GameState ActiveSiblingState<T>() where T : GameState
        {
            return ParentState != null ? ParentState.ActiveState<T>() : null;
        }

        public GameState ActiveNextState()
        {
            if(childStates.Count == 0) { return null; }

            if(activatedState == null)
            {
                return ActiveState(childStates[0]);
            }
            else
            {
                // Children [A, B, C] with B active: idx 2 activates C. With C active, idx 3 is out
                // of range, so C is left and null is returned.
                var idx = childStates.IndexOf(activatedState) + 1;
                if(idx < childStates.Count)
                {
                    return ActiveState(childStates[idx]);
                }
            }
            DeactiveOrRemoveState();
            return null;
        }

        public GameState ActivePrevState()
        {
            if (childStates.Count == 0) { return null; }

            if (activatedState == null)
            {
                return ActiveState(childStates[childStates.Count - 1]);
            }
            else
            {
                var idx = childStates.IndexOf(activatedState) - 1;
                if (0 <= idx)
                {
                    return ActiveState(childStates[idx]);
                }
            }
            DeactiveOrRemoveState();
            return null;
        }

        void DeactiveState()
        {
            // Recursion deactivates the deepest active descendant first, so children get
            // OnStateDeactive before their parent.
            if(activatedState != null)
            {
                activatedState.DeactiveState();
                activatedState.OnStateDeactive();
                activatedState.gameObject.SetActive(false);
                activatedState = null;
            }
        }

        void DeactiveOrRemoveState()
        {
            // Callers must have an active child here, since activatedState is read without a null
            // check.
            if(activatedState.destroyWhenDeactive)
            {
                RemoveState(activatedState);
            }
            else
            {
                DeactiveState();
            }
        }

        protected virtual void Awake()
        {
            // Awake attaches the serialized defaults, reparenting their transforms under this
            // state.
            foreach (var state in defaultChildStates)
            {
                AddState(state);
            }
        }

        protected virtual void OnEnable()
        {
        }

        // Use this for initialization
        protected virtual void Start()
        {
            // Only a root starts activation; other states are activated by their parent.
            if (ParentState == null && 0 < childStates.Count)
            {
                ActiveState(childStates[0]);
            }
        }

        // Update is called once per frame
        protected virtual void Update()
        {
            // Recursive cal by children for native execution order
            if(parentState == null)
            {
                UpdateRecursively();
            }
        }

        protected virtual void LateUpdate()
        {
            // Recursive cal by children for native execution order
            if (parentState == null)
            {
                LateUpdateRecursively();
            }
        }

        protected virtual void OnDestroy()
        {

        }

        void UpdateRecursively()
        {
            // A state that is not its parent's active child is inactive, so its subtree is
            // skipped.
            if (gameObject.activeSelf == false) { return; }

            // Activated at time 10.0 and now at 12.5 gives 2.5.
            timeSinceActive = UnityEngine.Time.time - activatedTime;
            realtimeSinceActive = UnityEngine.Time.realtimeSinceStartup - activatedRealtime;

            if (!preUpdateFirst)
            {
                preUpdateFirst = true;
                OnStatePreUpdateFirst();
            }

            OnStateUpdate();

            // ToArray copies the list so hooks may add or remove children without breaking the
            // loop.
            foreach (var child in childStates.ToArray())
            {
                child.UpdateRecursively();
            }
        }

        void LateUpdateRecursively()
        {
            if (gameObject.activeSelf == false) { return; }

            OnStateLateUpdate();

            // Here the first-time hook runs after OnStateLateUpdate, not before it.
            if (!postUpdateFirst)
            {
                postUpdateFirst = true;
                OnStatePostUpdateFirst();
            }

            foreach (var child in childStates.ToArray())
            {
                child.LateUpdateRecursively();
            }
        }
    }
}
