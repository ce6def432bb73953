/*
 * Title-screen state that handles the play, leaderboard and link buttons as well as Escape. Escape
 * works as press-twice-to-quit, using the tap-again animator's progress. The leaderboard button
 * runs a coroutine that signs in when needed, submits the last stored score if it is positive and
 * consistent, then opens the leaderboard, with loadingObject shown meanwhile.
 */
using UnityEngine;
using UnityEngine.UI;

public class IdleState : Ex.GameState
{
    #region Variable

    public GameObject loadingObject;
    public Animator tapAgainToExitAnimator;

    #endregion

    #region API

    public override void OnStateActive()
    {
        this.loadingObject.gameObject.SetActive(false);
    }

    public override void OnStateUpdate()
    {
        // An Escape before the prompt animation starts or after it ends restarts the prompt; a
        // second Escape while it is still playing quits.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            var normalizedTime = this.tapAgainToExitAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;
            if ((normalizedTime == 0f) || (1f <= normalizedTime))
            {
                this.tapAgainToExitAnimator.gameObject.SetActive(false);
                this.tapAgainToExitAnimator.gameObject.SetActive(true);
            }
            else
            {
                Application.Quit();
            }
        }
    }

    public void OnPlayButtonDown()
    {
        // Ignored unless this state's object is active.
        if (this.gameObject.activeSelf)
        {
            this.ParentState.ActiveNextState();
        }
    }

    public void OnLeaderboardButtonDown()
    {
        this.StartCoroutine(this.ShowLeaderboardCoroutine());
    }

    public void OnStartButtonDown(string url)
    {
        Application.OpenURL(url);
    }

    private System.Collections.IEnumerator ShowLeaderboardCoroutine()
    {
        this.loadingObject.gameObject.SetActive(true);

        if (!SocialManager.Instance.IsAuthenticated)
        {
            yield return this.StartCoroutine(SocialManager.Instance.AuthenticateCoroutine());
        }

        if (SocialManager.Instance.IsAuthenticated)
        {
            // Reports only when score equals scoreCheck divided by -2, the pairing GameManager
            // keeps.
            if (0L < SocialManager.Instance.UserData.score
                && SocialManager.Instance.UserData.score == SocialManager.Instance.UserData.scoreCheck / -2)
            {
                yield return this.StartCoroutine(SocialManager.Instance.ReportScoreToLeaderboardCoroutine("YOUR_LEADERBOARD_ID", SocialManager.Instance.UserData.score));
            }
            // Opened after any report has completed; skipped entirely if sign-in failed.
            SocialManager.Instance.ShowLeaderboard("YOUR_LEADERBOARD_ID");
        }

        this.loadingObject.gameObject.SetActive(false);
    }

    #endregion
}
