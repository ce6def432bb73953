/*
 * Fills one leaderboard row: the highlight and arrow show only when the rank changed, and a
 * smaller new rank counts as moving up.
 */
using UnityEngine;
using UnityEngine.UI;

public class SocialScoreItem : Ex.MonoBehaviourEx
{
    public GameObject coloredBackground;
    public Image arrow;
    public Sprite arrowUpSprite;
    public Sprite arrowDownSprite;
    public Text rank;
    public Text id;
    public Text score;

    public void Init(int beforeRank, int afterRank, string id, long score)
    {
        coloredBackground.gameObject.SetActive(beforeRank != afterRank);
        arrow.gameObject.SetActive(beforeRank != afterRank);
        // Example: going from rank 5 to rank 3 shows the up arrow.
        arrow.sprite = afterRank < beforeRank ? arrowUpSprite : arrowDownSprite;
        rank.text = afterRank.ToString();
        this.id.text = id;
        this.score.text = score.ToString();
    }
}
