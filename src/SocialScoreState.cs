/*
 * After a run, shows a small leaderboard excerpt when the player's rank has improved. Scores are
 * loaded only after a new high score; otherwise the results of an earlier load, possibly null, are
 * used. The best rank seen is kept in the BeforeRank pref, and items for up to userCount entries
 * are built from a prefab, with the player's entry given both the old and new rank. With no
 * improvement the state passes on at once; leaving it destroys the items and resets the prev
 * values in UserData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class SocialScoreState : Ex.GameState
{
    #region Variable

    public GameObject canvas;
    public GameObject socialScoreItemGroup;
    public GameObject socialScoreItemPrefab;
    public int userCount = 5;
    private List<SocialScoreItem> socialScoreItems = new List<SocialScoreItem>();

    #endregion

    #region API

    public override void OnStateActive()
    {
        this.StartCoroutine(OnStateActiveCoroutine());
    }
    private IEnumerator OnStateActiveCoroutine()
    {
        // Hidden until an improvement is confirmed.
        this.canvas.SetActive(false);

        if (SocialManager.Instance.UserData.prevHighScore < SocialManager.Instance.UserData.highScore)
        {
            yield return this.StartCoroutine(SocialManager.Instance.LoadScoresFromLeaderboardCoroutine("YOUR_LEADERBOARD_ID", this.userCount));
        }

        var localUserScore = SocialManager.Instance.LocalUserScore;
        var userScores = SocialManager.Instance.UserScores;

        // A missing or zero pref becomes int.MaxValue, so any real rank counts as an improvement.
        var beforeRank = PlayerPrefs.GetInt("BeforeRank");
        if (beforeRank <= 0)
        {
            beforeRank = int.MaxValue;
        }

        if (localUserScore != null)
        {
            Log("BeforeRank : " + beforeRank.ToString());
            Log("LocalUserRank : " + localUserScore.rank.ToString());
        }

        // Lower rank numbers are better; e.g. saved rank 12 and current rank 9 shows the panel and
        // stores 9.
        if ((localUserScore != null)
            && (userScores != null)
            && (localUserScore.rank < beforeRank))
        {
            PlayerPrefs.SetInt("BeforeRank", localUserScore.rank);

            this.canvas.SetActive(true);

            // Stops early when fewer entries came back than userCount.
            for (int i = 0; i < this.userCount; ++i)
            {
                if (userScores.Length <= i)
                {
                    break;
                }

                var socialScoreItem = Ex.MonoBehaviourEx.InstantiateEx(this.socialScoreItemPrefab, this.socialScoreItemGroup.transform, Ex.MonoBehaviourEx.InstantiateFlag.None).GetComponent<SocialScoreItem>();
                var userScore = userScores[i];
                // The player's own item starts from the previous rank; the others get their rank
                // twice.
                if (userScore.userID == localUserScore.userID)
                {
                    socialScoreItem.Init(beforeRank, userScore.rank, userScore.userID, userScore.value);
                }
                else
                {
                    socialScoreItem.Init(userScore.rank, userScore.rank, userScore.userID, userScore.value);
                }
                this.socialScoreItems.Add(socialScoreItem);
            }
        }
        else
        {
            this.ParentState.ActiveNextState();
        }
    }

    public override void OnStateUpdate()
    {
        // Taps in the first second after activation are ignored.
        if (Input.GetButtonDown("Fire1") && (1f < this.TimeSinceActive))
        {
            this.ParentState.ActiveNextState();
        }
    }

    public override void OnStateDeactive()
    {
        foreach (var item in this.socialScoreItems)
        {
            item.DestroyEx();
        }
        this.socialScoreItems.Clear();

        // Setting both prev values to long.MaxValue makes every prev-below-current check false
        // until GameManager writes new values on the next death, so the same result is not saved,
        // reported or shown again.
        SocialManager.Instance.UserData.prevScore = long.MaxValue;
        SocialManager.Instance.UserData.prevHighScore = long.MaxValue;
    }

    #endregion
}
