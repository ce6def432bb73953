// Stand-in for Google Play Games: sign-in of one local player, and leaderboards kept in memory (a report keeps the best).
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }
            /// <summary>
            /// The id is fixed as "player" here, unlike Play Games, which gives each signed-in
            /// account its own player ID.
            /// </summary>
            public string id { get { return "player"; } }

            public void Authenticate(Action<bool> callback)
            {
                // The callback runs at once with the result set by RefuseSignIn, whereas Play
                // Games completes sign-in later.
                authenticated = !RefuseSignIn;
                callback(authenticated);
            }
        }

        class Score : IScore
        {
            public string userID { get; set; }
            public long value { get; set; }
            public int rank { get; set; }
        }

        class Leaderboard : ILeaderboard
        {
            public string id { get; set; }
            public IScore localUserScore { get; private set; }
            public IScore[] scores { get; private set; }

            public void LoadScores(Action<bool> callback)
            {
                var success = Instance.user.authenticated && id != null;
                scores = success ? Instance.Ranked(id) : null;
                localUserScore = scores?.FirstOrDefault(score => score.userID == Instance.user.id);
                callback(success);
            }
        }

        readonly LocalUser user = new LocalUser();
        readonly Dictionary<string, Dictionary<string, long>> boards = new Dictionary<string, Dictionary<string, long>>();

        public static PlayGamesPlatform Instance { get; private set; } = new PlayGamesPlatform();

        // A switch for tests: sign-in is refused while it is set.
        public static bool RefuseSignIn;

        public ILocalUser localUser { get { return user; } }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        internal static void Reset()
        {
            Instance = new PlayGamesPlatform();
            RefuseSignIn = false;
        }

        // Other players' scores are the server's data: the host puts them in.
        public void PutScore(string board, string userID, long score)
        {
            if (!boards.TryGetValue(board, out var scores))
            {
                boards[board] = scores = new Dictionary<string, long>();
            }
            scores[userID] = Math.Max(score, scores.TryGetValue(userID, out var best) ? best : long.MinValue);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (user.authenticated)
            {
                PutScore(board, user.id, score);
            }
            callback(user.authenticated);
        }

        public IScore[] Ranked(string board)
        {
            return (boards.TryGetValue(board, out var scores) ? scores : new Dictionary<string, long>())
                .OrderByDescending(pair => pair.Value)
                .Select((pair, index) => (IScore)new Score { userID = pair.Key, value = pair.Value, rank = index + 1 })
                .ToArray();
        }

        public void ShowLeaderboardUI()
        {
            foreach (var board in boards.Keys.ToList())
            {
                ShowLeaderboardUI(board);
            }
        }

        /// <summary>
        /// Prints the ranking to the console; the real call opens the Play Games leaderboard screen
        /// instead.
        /// </summary>
        public void ShowLeaderboardUI(string board)
        {
            foreach (var score in Ranked(board))
            {
                Console.WriteLine("[leaderboard] " + board + " #" + score.rank + " " + score.userID + " " + score.value);
            }
        }

        public ILeaderboard CreateLeaderboard()
        {
            return new Leaderboard();
        }

        // Up to count rows around the player.
        public void LoadScores(string board, LeaderboardStart start, int rowCount, LeaderboardCollection collection, LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            var rows = Ranked(board);
            var mine = Array.FindIndex(rows, score => score.userID == user.id);
            var first = Math.Max(0, Math.Min(mine - rowCount / 2, rows.Length - rowCount));
            callback(new LeaderboardScoreData
            {
                Valid = user.authenticated,
                PlayerScore = mine < 0 ? null : rows[mine],
                Scores = rows.Skip(first).Take(rowCount).ToArray(),
            });
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardStart
    {
        PlayerCentered,
    }

    public enum LeaderboardCollection
    {
        Public,
    }

    public enum LeaderboardTimeSpan
    {
        AllTime,
    }

    public class LeaderboardScoreData
    {
        public bool Valid { get; internal set; }
        public IScore PlayerScore { get; internal set; }
        public IScore[] Scores { get; internal set; }
    }
}
