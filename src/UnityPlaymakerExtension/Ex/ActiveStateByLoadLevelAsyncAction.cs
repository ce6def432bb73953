/*
 * PlayMaker action that starts an async scene load through SceneStateManager for a non-empty name
 * and finishes at once, without waiting for the load.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Ex")]
    public class ActiveStateByLoadLevelAsyncAction : FsmStateAction
    {
        [RequiredField]
        public FsmString targetStateName;

        public override void OnEnter()
        {
            if(!string.IsNullOrEmpty(targetStateName.Value))
            {
                Ex.SceneStateManager.Instance.ActiveStateByLoadLevelAsync(targetStateName.Value);
            }
            base.Finish();
        }
    }
}
