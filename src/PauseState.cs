/*
 * Pause overlay that freezes game time while active, restores normal time on leaving, and returns
 * to the previous state on Escape or a tap.
 */
using UnityEngine;

public class PauseState : Ex.GameState
{
    #region API

    public override void OnStateActive()
    {
        Time.timeScale = 0f;
    }

    public override void OnStateDeactive()
    {
        Time.timeScale = 1f;
    }

    public override void OnStateUpdate()
    {
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetButtonDown("Fire1"))
        {
            this.ParentState.ActivePrevState();
        }
    }

    #endregion
}
