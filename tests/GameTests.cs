using System;
using System.IO;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The scene "Game", loaded and driven as the example does.
public class GameTests : EngineTest
{
    static string Texts
    {
        get { return string.Join("|", UnityEngine.Object.FindObjectsOfType<Text>().Select(text => text.name + " " + text.text)); }
    }

    static long Best
    {
        get { return SocialManager.Instance.UserData.highScore; }
    }

    static Color ColorOf(Floor floor)
    {
        var block = new MaterialPropertyBlock();
        floor.GetComponent<Renderer>().GetPropertyBlock(block);
        return block.GetColor(Shader.PropertyToID("_Color"));
    }

    static void PlayUntil(string state)
    {
        Run("click play");
        StepUntil(() => ActiveStates().EndsWith(state));
    }

    [Fact]
    public void StartUpRequestsTheBannerSignsInAndShowsTheSavedBest()
    {
        PlayerPrefs.SetString("SocialUserData", Convert.ToBase64String(BitConverter.GetBytes(42L)));
        GameScene.Load();
        Run("wait 5");

        Assert.Contains("[ads] banner YOUR_AD_UNIT_ID at Bottom", output.ToString());
        Assert.True(SocialManager.Instance.IsAuthenticated);
        Assert.Equal("/Game/Ready/Idle", ActiveStates());
        Assert.Contains("Best 42", Texts);
    }

    [Fact]
    public void TapsTurnTheCubeAlongTheFloorsThatScoreAndLevelUp()
    {
        GameScene.Load();
        Run("wait 5", "click play");
        var generator = Find<FloorGenerator>();
        generator.floorCountPerColorChanging = 4;
        StepUntil(() => Find<CubeRoll>().collidedFloor != null);
        var origin = Find<CubeRoll>().collidedFloor.gameObject;
        Run("wait 5");
        Assert.True(Find<CubeRoll>().transform.position.z > 0.1f);
        Steer(8, true);
        Steer(6, false);

        var cube = Find<CubeRoll>();
        var grey = new Color(0.8f, 0.8f, 0.8f);
        Assert.Equal(grey, ColorOf(cube.collidedFloor));
        var floors = UnityEngine.Object.FindObjectsOfType<Floor>();
        Assert.All(floors.Where(floor => ColorOf(floor).Equals(grey)), floor => Assert.True(generator.IsInCamera(floor.transform.position)));
        Assert.False(origin.activeSelf && origin.transform.position.Equals(Vector3.zero));
        Assert.True(generator.IsInCamera(cube.collidedFloor.nextFloor.nextFloor.transform.position));

        // Four floors a level: 4 * 1 + 4 * 2 + 4 * 3 + 2 * 4.
        Assert.Contains("GameScore 32|Level LEVEL 4", Texts);
        Assert.Equal(3, output.ToString().Split("[audio] levelup").Length - 1);
        Assert.Contains("[audio] turn", output.ToString());
        Assert.Equal(270f * 1.3f, cube.anglePerSecond, 3);
    }

    [Fact]
    public void GameOverRecordsTheScoreRebuildsTheWorldAndComesBackToTheTitle()
    {
        GameScene.Load();
        Run("wait 5", "click play");
        var cube = Find<CubeRoll>();
        Steer(20, false);
        StepUntil(() => ActiveStates().EndsWith("SocialScore"));

        var best = Best;
        Assert.True(best >= 20);
        Assert.Contains("[audio] newscore", output.ToString());
        Assert.True(cube == null);
        Assert.Equal(best, BitConverter.ToInt64(Convert.FromBase64String(PlayerPrefs.GetString("SocialUserData"))));
        Assert.Equal(best, PlayGamesPlatform.Instance.Ranked(GameScene.LeaderboardId)[0].value);
        Run("wait 61", "tap");
        Assert.Equal("/Game/Ready/Idle", ActiveStates());
        Assert.Contains("ScoreTitle SCORE|Score " + best + "|BestTitle BEST|Best " + best, Texts);

        Run("click play", "wait 10");
        Assert.Single(UnityEngine.Object.FindObjectsOfType<CubeRoll>());
        Assert.Contains("GameScore 1", Texts);
        var before = output.ToString().Length;
        StepUntil(() => ActiveStates().EndsWith("Idle"));
        Assert.StartsWith("[audio] dead", output.ToString().Substring(before));
        Assert.Equal(best, Best);
    }

    [Fact]
    public void PauseStopsTimeAndResumingGoesBackToTheWorldAsItWas()
    {
        GameScene.Load();
        Run("wait 5", "click play", "wait 30");
        var cube = Find<CubeRoll>().transform;
        foreach (var pause in new[] { "click pause", "esc", "background" })
        {
            Run(pause, "wait 1");
            var at = cube.position;
            var texts = Texts;
            Run("wait 60", "foreground");
            Assert.Equal("/Game/Ready/Main/Pause", ActiveStates());
            Assert.Equal((at, texts), (cube.position, Texts));
            Run(pause == "esc" ? "esc" : "tap");
            Assert.Equal("/Game/Ready/Main/Play", ActiveStates());
            Run("wait 20");
            Assert.NotEqual(at, cube.position);
        }
    }

    [Fact]
    public void EscapeTwiceOnTheTitleQuitsAndTheLinkOpensTheStore()
    {
        GameScene.Load();
        Run("wait 5", "esc");
        Assert.Contains("TAP AGAIN TO EXIT", Texts);
        Run("wait 70", "esc");
        Assert.False(Engine.QuitRequested);
        Run("wait 30", "esc");
        Assert.True(Engine.QuitRequested);
        Run("click link");
        Assert.Contains("[quit]\n[url] " + GameScene.StoreUrl, output.ToString());
    }

    [Fact]
    public void CameraFollowsTheCubeAndTheSkyboxFollowsTheHour()
    {
        GameScene.Load();
        Run("wait 5");
        Assert.Equal(8 <= DateTime.Now.Hour && DateTime.Now.Hour < 18 ? "Sunny" : "Night", RenderSettings.skybox.name);

        Run("click play", "wait 1");
        var camera = Find<Camera>().transform;
        var cube = Find<CubeRoll>().transform;
        var start = cube.position;
        var offset = camera.position - start;
        Steer(8, false);
        Assert.True((cube.position - start).magnitude > 3f);
        Assert.True((camera.position - cube.position - offset).magnitude < 2f);
    }

    [Fact]
    public void BestSurvivesARestart()
    {
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
        Engine.PlayerPrefsFile = file;
        GameScene.Load();
        Run("wait 5");
        PlayUntil("SocialScore");
        var best = Best;

        Engine.Reset();
        Engine.PlayerPrefsFile = file;
        GameScene.Load();
        Run("wait 5");
        File.Delete(file);
        Assert.Contains("Best " + best, Texts);
    }

    [Fact]
    public void RefusedSignInGoesOnToTheTitleAndIsNotTriedAgainOnItsOwn()
    {
        PlayGamesPlatform.RefuseSignIn = true;
        GameScene.Load();
        Run("wait 5");
        Assert.Equal("/Game/Ready/Idle", ActiveStates());
        Assert.Equal(0, PlayerPrefs.GetInt("AutoAuthenticated", 1));

        PlayGamesPlatform.RefuseSignIn = false;
        PlayUntil("Idle");
        Assert.False(SocialManager.Instance.IsAuthenticated);
        Assert.Empty(PlayGamesPlatform.Instance.Ranked(GameScene.LeaderboardId));
    }

    [Fact]
    public void LeaderboardButtonSignsInReportsTheLastScoreAndShowsTheBoard()
    {
        PlayGamesPlatform.RefuseSignIn = true;
        GameScene.Load();
        Run("wait 5", "rival ann 1000");
        PlayUntil("Idle");
        PlayGamesPlatform.RefuseSignIn = false;

        Run("click leaderboard");
        Assert.Contains("Loading LOADING", Texts);
        Run("wait 3");
        Assert.DoesNotContain("Loading", Texts);
        Assert.EndsWith("[leaderboard] YOUR_LEADERBOARD_ID #1 ann 1000\n[leaderboard] YOUR_LEADERBOARD_ID #2 player " + Best, output.ToString().Trim());
    }

    [Fact]
    public void RankScreenShowsRowsAroundThePlayerWhenTheRankRises()
    {
        GameScene.Load();
        Run("rival ann 1000", "rival bob 0", "wait 5");
        PlayUntil("SocialScore");
        StepUntil(() => UnityEngine.Object.FindObjectsOfType<SocialScoreItem>().Length > 0);

        var rows = UnityEngine.Object.FindObjectsOfType<SocialScoreItem>();
        Assert.Equal(new[] { "1 ann 1000", "2 player " + Best, "3 bob 0" }, rows.Select(row => row.rank.text + " " + row.id.text + " " + row.score.text));
        Assert.Equal(new[] { false, true, false }, rows.Select(row => row.arrow.gameObject.activeSelf && row.coloredBackground.activeSelf));
        Assert.Equal("ArrowUp", rows[1].arrow.sprite.name);
        Assert.Equal(2, PlayerPrefs.GetInt("BeforeRank"));

        Run("tap");
        Assert.EndsWith("SocialScore", ActiveStates());
        Run("wait 60", "tap");
        Assert.EndsWith("Idle", ActiveStates());
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<SocialScoreItem>());

        PlayUntil("Idle");
    }
}
