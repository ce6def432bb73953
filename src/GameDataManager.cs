using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// Only holds score fields; nothing in this class reads or writes them.
/// </summary>
public class GameDataManager : Ex.MonoBehaviourEx
{
    #region Variable

    public int highScore = 0;
    public int newScore = 0;
    public int newScoreFake = 0;

    #endregion

    #region Private

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    #endregion
}
