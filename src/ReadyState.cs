/*
 * Between-runs state that shows the last run's score and the stored high score. Values are read
 * from SocialManager.UserData every frame, and an object's visibility is changed only when it
 * differs from what is wanted.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReadyState : Ex.GameState
{
    #region Variable

    public GameObject everyplayButtonObject;
    public Text scoreTitleText;
    public Text scoreText;
    public Text highScoreText;

    #endregion

    #region API

    public override void OnStateActive()
    {
        this.everyplayButtonObject.gameObject.SetActive(false);
    }

    public override void OnStateUpdate()
    {
        long score = SocialManager.Instance.UserData.score;
        // A score of 0, as before any run, hides both the title and the value.
        if (score != 0L)
        {
            if (!this.scoreTitleText.gameObject.activeSelf)
            {
                this.scoreTitleText.gameObject.SetActive(true);
            }
            if (!this.scoreText.gameObject.activeSelf)
            {
                this.scoreText.gameObject.SetActive(true);
            }
            this.scoreText.text = score.ToString();
        }
        else
        {
            if (this.scoreTitleText.gameObject.activeSelf)
            {
                this.scoreTitleText.gameObject.SetActive(false);
            }
            if (this.scoreText.gameObject.activeSelf)
            {
                this.scoreText.gameObject.SetActive(false);
            }
        }

        long highScore = SocialManager.Instance.UserData.highScore;
        this.highScoreText.text = highScore.ToString();
    }

    #endregion
}
