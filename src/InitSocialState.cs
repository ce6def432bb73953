/*
 * Startup and return-to-menu state that handles sign-in and saved data while a loading indicator
 * shows. Automatic sign-in is tried only while the AutoAuthenticated pref is 1, the default; one
 * failure sets it to 0 so later activations skip it. The first activation loads saved data. Later
 * ones, when GameManager has marked the data dirty, highlight and save a new high score and report
 * an improved, consistent score, and the state then advances.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;

public class InitSocialState : Ex.GameState
{
    #region Variable

    public Animator tapAgainToExitAnimator;
    public GameObject loadingObject;
    public Text highScoreText;
    public Color newHighScoreTextColor;
    private Color defaultHighScoreColor;
    bool socialUserDataLoaded = false;

    #endregion

    #region API

    /// <summary>
    /// Keeps the starting text colour so it can be restored when no new high score was set.
    /// </summary>
    public override void OnStateAdd()
    {
        this.defaultHighScoreColor = this.highScoreText.color;
    }

    public override void OnStateActive()
    {
        this.tapAgainToExitAnimator.gameObject.SetActive(false);
        this.loadingObject.gameObject.SetActive(true);
        this.StartCoroutine(OnStateActiveCoroutine());
    }
    private IEnumerator OnStateActiveCoroutine()
    {
        if (!SocialManager.Instance.IsAuthenticated && PlayerPrefs.GetInt("AutoAuthenticated", 1) == 1)
        {
            yield return this.StartCoroutine(SocialManager.Instance.AuthenticateCoroutine());
            if (!SocialManager.Instance.IsAuthenticated)
            {
                PlayerPrefs.SetInt("AutoAuthenticated", 0);
            }
        }

        // Loading runs once per instance; on later activations only a finished run flagged dirty
        // is processed.
        if (!socialUserDataLoaded)
        {
            yield return this.StartCoroutine(SocialManager.Instance.LoadUserDataCoroutine(true));
            socialUserDataLoaded = true;
        }
        else if (SocialManager.Instance.UserDataIsDirty)
        {
            // prevHighScore below highScore means the last run set a new high; SocialScoreState
            // sets prevHighScore to long.MaxValue on exit, so this is not repeated.
            if (SocialManager.Instance.UserData.prevHighScore < SocialManager.Instance.UserData.highScore)
            {
                this.highScoreText.color = this.newHighScoreTextColor;
                yield return this.StartCoroutine(SocialManager.Instance.SaveUserDataCoroutine(true));
            }
            else
            {
                this.highScoreText.color = this.defaultHighScoreColor;
            }

            // Reported only when signed in, better than the previous run's score and matching the
            // -2 pairing.
            if (SocialManager.Instance.IsAuthenticated
                && (SocialManager.Instance.UserData.prevScore < SocialManager.Instance.UserData.score)
                && SocialManager.Instance.UserData.score == SocialManager.Instance.UserData.scoreCheck / -2L)
            {
                yield return this.StartCoroutine(SocialManager.Instance.ReportScoreToLeaderboardCoroutine("YOUR_LEADERBOARD_ID", SocialManager.Instance.UserData.score));
            }
        }

        this.ParentState.ActiveNextState();
    }

    #endregion
}
