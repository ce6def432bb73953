/*
 * PlayMaker action that makes the target state its parent's active child, ignores states without a
 * parent, and finishes at once.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Ex")]
    public class ActiveStateAction : FsmStateAction
    {
        [ObjectType(typeof(Ex.GameState))]
        [RequiredField]
        public FsmObject targetState;

        public override void OnEnter()
        {
            var state = (targetState.Value as Ex.GameState);
            if (state != null && state.ParentState != null)
            {
                state.ParentState.ActiveState(state);
            }
            base.Finish();
        }
    }
}
