/*
 * Shared access point for sign-in, saved player data and leaderboards, built on Unity's Social API
 * with the Play Games platform. The instance is found in the scene or created on first use, kept
 * across scene loads, and activates Play Games. Each asynchronous call is wrapped in a coroutine
 * that polls a flag every frame until the callback clears it, so callers can yield on it. Only the
 * high score is persisted, as eight bytes in Base64 under a PlayerPrefs key named after
 * SocialUserData; the other SocialUserData fields live only in memory and carry a finished run
 * from GameManager to the menu states.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialManager : Ex.MonoBehaviourEx
{
    #region Variable

    /// <summary>
    /// Results of the last LoadScoresFromLeaderboardCoroutine, null after a failed load.
    /// </summary>
    private IScore localUserScore = null;
    private IScore[] userScores = null;
    private SocialUserData userData = new SocialUserData();

    #endregion

    #region API

    private static SocialManager instance = null;
    /// <summary>
    /// Init runs only when no cached reference exists and a new one is resolved.
    /// </summary>
    public static SocialManager Instance
    {
        get
        {
            if (instance != null)
            {
                return instance;
            }

            instance = FindObjectOfType<SocialManager>();
            if (instance == null)
            {
                instance = InstantiateEx<SocialManager>(typeof(SocialManager).Name, null, InstantiateFlag.None);
            }

            instance.Init();

            return instance;
        }
    }

    public bool IsAuthenticated
    {
        get
        {
            return Social.localUser.authenticated;
        }
    }

    public IScore LocalUserScore
    {
        get
        {
            return this.localUserScore;
        }
    }

    public IScore[] UserScores
    {
        get
        {
            return this.userScores;
        }
    }

    public SocialUserData UserData
    {
        get
        {
            return this.userData;
        }
    }

    /// <summary>
    /// Set by GameManager when a run ends, cleared by SaveUserDataCoroutine.
    /// </summary>
    public bool UserDataIsDirty
    {
        get;
        set;
    }

    /// <summary>
    /// Finishes when the callback arrives, whether sign-in succeeded or not; callers check
    /// IsAuthenticated afterwards.
    /// </summary>
    public IEnumerator AuthenticateCoroutine()
    {
        bool processing = true;

        Social.localUser.Authenticate((bool success) =>
        {
            processing = false;
        });

        while (processing)
        {
            yield return null;
        }
    }

    public IEnumerator LoadUserDataCoroutine(bool local)
    {
        if (local)
        {
            // A missing key returns an empty string and leaves the current data in place.
            var userDataString = PlayerPrefs.GetString(typeof(SocialUserData).Name);
            if (string.IsNullOrEmpty(userDataString))
            {
                yield break;
            }

            var userDataBytes = Convert.FromBase64String(userDataString);
            using (MemoryStream stream = new MemoryStream(userDataBytes))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    // Only an exact 8-byte payload is accepted and read as the high score; the
                    // fresh object replaces userData, so the in-memory fields go back to 0.
                    if (stream.Length == sizeof(long))
                    {
                        var loadedUserData = new SocialUserData();
                        loadedUserData.highScore = reader.ReadInt64();
                        this.userData = loadedUserData;
                    }
                }
            }
        }
        else
        {
            bool processing = true;

            processing = false;

            while (processing)
            {
                yield return null;
            }
        }
    }

    public IEnumerator SaveUserDataCoroutine(bool local)
    {
        // The flag is cleared before writing.
        this.UserDataIsDirty = false;

        if (local)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    // BinaryWriter writes the long as eight little-endian bytes, matching the
                    // length check in LoadUserDataCoroutine.
                    writer.Write(this.userData.highScore);
                    writer.Flush();

                    var userDataString = Convert.ToBase64String(stream.ToArray());
                    if (string.IsNullOrEmpty(userDataString))
                    {
                        yield break;
                    }

                    PlayerPrefs.SetString(typeof(SocialUserData).Name, userDataString);
                }
            }
        }
        else
        {
            bool processing = true;

            processing = false;

            while (processing)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Does nothing unless signed in; without an id the generic leaderboard UI opens, otherwise
    /// Play Games opens that board.
    /// </summary>
    public void ShowLeaderboard(string id = null)
    {
        if (!this.IsAuthenticated)
        {
            return;
        }

        if (string.IsNullOrEmpty(id))
        {
            Social.ShowLeaderboardUI();
        }
        else
        {
            PlayGamesPlatform.Instance.ShowLeaderboardUI(id);
        }
    }

    public IEnumerator LoadScoresFromLeaderboardCoroutine(string id, int count = 0)
    {
        if (!this.IsAuthenticated)
        {
            yield break;
        }

        bool processing = true;

        // With no count the leaderboard object's default load is used; otherwise a public,
        // all-time window of count entries centred on the player is requested. Either way a
        // failure sets both results to null.
        if (count <= 0)
        {
            var leaderboard = PlayGamesPlatform.Instance.CreateLeaderboard();
            leaderboard.id = id;
            leaderboard.LoadScores((success) =>
            {
                if (success)
                {
                    this.localUserScore = leaderboard.localUserScore;
                    this.userScores = leaderboard.scores;
                }
                else
                {
                    this.localUserScore = null;
                    this.userScores = null;
                }

                processing = false;
            });
        }
        else
        {
            PlayGamesPlatform.Instance.LoadScores(id, LeaderboardStart.PlayerCentered, count, LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, (data) =>
            {
                if (data.Valid)
                {
                    this.localUserScore = data.PlayerScore;
                    this.userScores = data.Scores;
                }
                else
                {
                    this.localUserScore = null;
                    this.userScores = null;
                }

                processing = false;
            });
        }

        while (processing)
        {
            yield return null;
        }
    }

    public IEnumerator ReportScoreToLeaderboardCoroutine(string id, long score)
    {
        if (!this.IsAuthenticated)
        {
            yield break;
        }

        bool processing = true;

        // The callback's result is not checked; the coroutine only waits for it.
        Social.ReportScore(score, id, (result) =>
        {
            processing = false;
        });

        while (processing)
        {
            yield return null;
        }
    }

    #endregion

    #region Private

    /// <summary>
    /// Called from Instance, so instance is already set here.
    /// </summary>
    private void Init()
    {
        DontDestroyOnLoad(instance);

        PlayGamesPlatform.Activate();
    }

    private void Update()
    {
    }

    #endregion
}

/// <summary>
/// The Serializable attribute covers only highScore; the other fields are in-memory only, and the
/// save and load methods above write highScore by hand.
/// </summary>
[Serializable]
public class SocialUserData
{
    [NonSerialized]
    public long score = 0;
    [NonSerialized]
    public long scoreCheck = 0;
    [NonSerialized]
    public long prevScore = 0;
    public long highScore = 0;
    [NonSerialized]
    public long prevHighScore = 0;
}
