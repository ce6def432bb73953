/*
 * Exercises the Ex library, its PlayMaker actions and SocialManager from the outside, using the
 * EngineTest harness to register or build scenes, step frames and capture log output in `output`.
 * Each test first sets up objects, often inside Engine.Build, then calls Engine.Step so deferred
 * engine work such as level loads, destruction and Update has run before the assertions. Several
 * checks read only the captured log text or the objects left alive after a step.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Ex;
using GooglePlayGames;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The Ex library, the PlayMaker actions and SocialManager, through their public calls.
public class LibraryTests : EngineTest
{
    /// <summary>
    /// Builds a SceneState with no parent and adds one GameState under it for each child name, in
    /// the given order.
    /// </summary>
    static SceneState SceneRoot(string name, params string[] children)
    {
        var root = GameScene.State<SceneState>(name, null);
        foreach (var child in children)
        {
            GameScene.State<GameState>(child, root);
        }
        return root;
    }

    static T Make<T>(string name) where T : Component
    {
        return GameScene.Make<T>(name, null);
    }

    [Fact]
    public void SceneStatesRegisterAndLoadingALevelActivatesItsState()
    {
        // Title's setup also makes a plain GameObject, so the test can tell scene objects apart
        // from state objects when the level changes.
        GameObject leftover = null;
        Engine.RegisterScene("Title", () =>
        {
            SceneRoot("Title");
            leftover = new GameObject("Leftover");
        });
        Engine.RegisterScene("Stage", () => SceneRoot("Stage"));
        Engine.LoadScene("Title");
        Engine.Step();
        var manager = SceneStateManager.Instance;
        var title = manager.nameToState["Title"];
        // Each registered scene root state is parented to the SceneStateManager itself, and
        // loading Title makes that state the active one.
        Assert.Same(manager, title.ParentState);
        Assert.Same(title, manager.ActivatedState);

        manager.ActiveStateByLoadLevelAsync("Stage");
        Engine.Step(2);
        // After Stage loads, the leftover object is destroyed but the Title state object still
        // exists, so state objects outlive a level change and ordinary scene objects do not.
        Assert.True(leftover == null);
        Assert.True(title != null);
        Assert.Same(manager.nameToState["Stage"], manager.ActivatedState);
    }

    [Fact]
    public void PlayMakerActionsActivateAStateOrLoadALevel()
    {
        Engine.RegisterScene("Title", () => SceneRoot("Title", "Menu", "Options"));
        Engine.RegisterScene("Stage", () => SceneRoot("Stage"));
        Engine.LoadScene("Title");
        Engine.Step();
        var title = SceneStateManager.Instance.nameToState["Title"];
        var options = title.GetState("Options");

        var activate = new ActiveStateAction { targetState = new HutongGames.PlayMaker.FsmObject { Value = options } };
        activate.OnEnter();
        Assert.True(activate.Finished);
        Assert.Same(options, title.ActivatedState);

        // With an empty target name, the action still reports finished and Title stays active, so
        // an empty name causes no level change.
        var load = new ActiveStateByLoadLevelAsyncAction { targetStateName = new HutongGames.PlayMaker.FsmString { Value = "" } };
        load.OnEnter();
        Engine.Step(2);
        Assert.True(load.Finished);
        Assert.Same(title, SceneStateManager.Instance.ActivatedState);

        // The same action object is reused with a real name, and this time it loads Stage and
        // activates Stage's state.
        load.targetStateName.Value = "Stage";
        load.OnEnter();
        Engine.Step(2);
        Assert.Same(SceneStateManager.Instance.nameToState["Stage"], SceneStateManager.Instance.ActivatedState);
    }

    [Fact]
    public void GameStateManagerIsOneInstanceFoundOrMadeAndKeptAcrossLoads()
    {
        // With no manager in the scene, Instance makes one named "GameStateManager", and later
        // calls return that same object.
        var made = GameStateManager.Instance;
        Assert.Equal("GameStateManager", made.name);
        Assert.Same(made, GameStateManager.Instance);

        // After Reset, a manager already placed in the scene is found rather than made, and it
        // survives an asynchronous load of an empty scene.
        Engine.Reset();
        GameStateManager found = null;
        Engine.RegisterScene("Next", () => { });
        Engine.Build(() => found = Make<GameStateManager>("Found"));
        Engine.Step();
        Assert.Same(found, GameStateManager.Instance);
        Application.LoadLevelAsync("Next");
        Engine.Step();
        Assert.True(found != null);
        Assert.Same(found, GameStateManager.Instance);
    }

    [Fact]
    public void InstantiateExMakesObjectsByNameTypeAndPrefabWithEachFlag()
    {
        GameObject parent = null, prefab = null;
        Engine.Build(() =>
        {
            parent = new GameObject("Parent") { layer = 5 };
            parent.transform.position = new Vector3(1f, 2f, 3f);
            var cube = Make<CubeRoll>("Prefab");
            cube.anglePerSecond = 90f;
            cube.boxCollider = cube.gameObject.AddComponent<BoxCollider>();
            cube.collidedFloor = Make<Floor>("Outside");
            cube.collidedFloor.gameObject.SetActive(false);
            new GameObject("Child").transform.parent = cube.transform;
            prefab = cube.gameObject;
            prefab.transform.position = new Vector3(4f, 5f, 6f);
            prefab.SetActive(false);
            Engine.MakePrefab(prefab);
        });

        // SetLayerAsParent gives the new object the parent's layer, 5.
        var named = MonoBehaviourEx.InstantiateEx("Named", parent.transform, MonoBehaviourEx.InstantiateFlag.SetLayerAsParent);
        Assert.Equal(("Named", parent.transform, 5), (named.name, named.transform.parent, named.layer));
        var typed = MonoBehaviourEx.InstantiateEx<GameDataManager>("Typed");
        Assert.Equal("Typed", typed.name);

        // With the Basic flag, the copy is active although the prefab is inactive, and its local
        // position is zero. Layer 5 reaches both the copy and its Child. The serialized angle is
        // copied, the BoxCollider reference points at the copy's own collider, and the reference
        // to Outside, which is not part of the prefab, comes back null.
        var copy = MonoBehaviourEx.InstantiateEx(prefab, parent.transform, MonoBehaviourEx.InstantiateFlag.Basic).GetComponent<CubeRoll>();
        Assert.True(copy.gameObject.activeSelf);
        Assert.Equal(Vector3.zero, copy.transform.localPosition);
        Assert.Equal(new[] { 5, 5 }, copy.gameObject.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject.layer));
        Assert.Equal(90f, copy.anglePerSecond);
        Assert.Same(copy.GetComponent<BoxCollider>(), copy.boxCollider);
        Assert.Null(copy.collidedFloor);

        // With no parent or flags, the copy keeps the prefab's inactive state and its world
        // position (4, 5, 6).
        var plain = MonoBehaviourEx.InstantiateEx(prefab);
        Assert.Equal((false, new Vector3(4f, 5f, 6f)), (plain.activeSelf, plain.transform.position));

        // DestroyEx deactivates the object at once, and the object is actually gone only after the
        // next step.
        MonoBehaviourEx.DestroyEx(named);
        Assert.False(named.activeSelf);
        Engine.Step();
        Assert.True(named == null);

        // Log writes only while Debug.isDebugBuild is true, so only the first message reaches the
        // output.
        typed.Log("in a debug build");
        Debug.isDebugBuild = false;
        typed.Log("in a release build");
        Assert.Contains("in a debug build", output.ToString());
        Assert.DoesNotContain("in a release build", output.ToString());
    }

    [Fact]
    public void WWWCoroutineLogsTheRequestAndTheAnswersError()
    {
        // Binding to port 0 lets the OS pick a free loopback port; the listener is then stopped so
        // HttpListener can take that port.
        var port = new TcpListener(IPAddress.Loopback, 0);
        port.Start();
        var url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
        port.Stop();
        var server = new HttpListener();
        server.Prefixes.Add(url);
        server.Start();
        // The server answers a single request by closing its response.
        Task.Run(() => server.GetContext().Response.Close());

        var behaviour = Make<MonoBehaviourEx>("Web");
        // On the first pass the server answers the request. The server is closed at the end of
        // that pass, so the second request cannot connect. Each pass expects its own error text
        // after the logged request URL.
        foreach (var error in new[] { "\n", "Connection refused" })
        {
            var www = new WWW(url);
            behaviour.StartCoroutine(behaviour.WWWCoroutine(www));
            // Waits up to ten seconds for the request to finish, then steps a frame so the
            // coroutine can resume and write its log lines.
            Assert.True(SpinWait.SpinUntil(() => www.isDone, 10000));
            Engine.Step();
            Assert.Contains("www request : " + url + "\nwww response : " + error, output.ToString());
            server.Close();
        }
    }

    [Fact]
    public void ExtensionsReachInactiveChildrenAndSkipTheObjectItself()
    {
        var root = Make<Camera>("Root");
        var child = Make<Camera>("Child");
        child.transform.parent = root.transform;
        var grandchild = new GameObject("Grandchild");
        grandchild.transform.parent = child.transform;
        // The middle object is inactive, which shows that SetLayerRecursively still reaches the
        // grandchild under it. GetComponentInParentExcludeSelf skips the child's own Camera and
        // finds the root's Camera. The root has no parent, so its lookup returns null.
        child.gameObject.SetActive(false);

        root.gameObject.SetLayerRecursively(3);
        Assert.Equal(3, grandchild.layer);
        Assert.Same(root, child.GetComponentInParentExcludeSelf<Camera>());
        Assert.Null(root.GetComponentInParentExcludeSelf<Camera>());
    }

    [Fact]
    public void RectTransformFollowsItsObjectsScreenPoint()
    {
        var canvas = Make<RectTransform>("Canvas");
        canvas.sizeDelta = new Vector2(1080f, 1920f);
        var target = new GameObject("Target").transform;
        target.position = new Vector3(0f, 0f, 10f);
        var follower = Make<RectTransformToObject>("Follower");
        follower.canvasRectTransform = canvas;
        follower.rectTransform = follower.gameObject.AddComponent<RectTransform>();
        follower.uiCamera = Make<Camera>("Camera");
        follower.followObject = target;

        // A target straight ahead of the camera at depth 10 maps to the canvas centre, giving (0,
        // 0).
        Engine.Step();
        Assert.Equal((0f, 0f), (follower.rectTransform.anchoredPosition.x, follower.rectTransform.anchoredPosition.y));
        // Raising the target by 10·tan(30°) puts it on the top edge of the camera's default 60°
        // vertical view, so y becomes half of the 1920 canvas height, which is 960.
        target.position = new Vector3(0f, 10f * (float)Math.Tan(Math.PI / 6.0), 10f);
        Engine.Step();
        Assert.Equal(960f, follower.rectTransform.anchoredPosition.y, 2);
    }

    [Fact]
    public void SimpleConsoleWritesLogsTogglesItsPanelAndKeepsTheViewAtTheEnd()
    {
        Engine.Build(() =>
        {
            var prefab = Make<SimpleConsole>("SimpleConsole");
            prefab.scrollRect = prefab.gameObject.AddComponent<ScrollRect>();
            prefab.textWidget = prefab.gameObject.AddComponent<Text>();
            prefab.panel = new GameObject("Panel");
            prefab.panel.transform.parent = prefab.transform;
            Engine.MakePrefab(prefab.gameObject);
            Engine.RegisterResource("SimpleConsole", prefab.gameObject);
        });
        // Instance instantiates the registered SimpleConsole resource. Find returns that same
        // object, and a second Instance call returns it too.
        var console = SimpleConsole.Instance;
        Assert.Same(console, Find<SimpleConsole>());
        Assert.Same(console, SimpleConsole.Instance);
        // The panel starts hidden, and the show button turns it on.
        Assert.False(console.panel.activeSelf);
        console.OnShowButtonClick();
        Assert.True(console.panel.activeSelf);

        // Debug.Log output is routed into the console text.
        Debug.Log("logged");
        // At 0.5 the view is away from the bottom, so writing leaves the scroll position alone. At
        // 0.05 the view is near the bottom, so writing snaps it to 0.
        console.scrollRect.verticalNormalizedPosition = 0.5f;
        console.WriteLine("kept");
        Assert.Equal(0.5f, console.scrollRect.verticalNormalizedPosition);
        console.scrollRect.verticalNormalizedPosition = 0.05f;
        console.Write("at ");
        console.WriteLine("end");
        Assert.Equal(0f, console.scrollRect.verticalNormalizedPosition);
        // Write adds no line break and WriteLine does, so "at " and "end" join into one line.
        Assert.Equal("logged\nkept\nat end\n", console.textWidget.text);
    }

    [Fact]
    public void TextBlockManagerShowsAPooledTextOverTheWorldPosition()
    {
        Engine.Build(() =>
        {
            var manager = Make<TextBlockManager>("TextBlocks");
            manager.textBlockObjectPool = Make<GameObjectPool>("Pool");
            manager.canvasRectTransform = Make<RectTransform>("Canvas");
            manager.canvasRectTransform.sizeDelta = new Vector2(1080f, 1920f);
            manager.uiCamera = Make<Camera>("Camera");
            var block = Make<TextBlock>("TextBlock");
            block.text = block.gameObject.AddComponent<Text>();
            manager.textBlockPrefab = block.gameObject;
            Engine.MakePrefab(block.gameObject);
        });
        // Show takes one object from the pool and sets its text. The world point (0, 0, 10),
        // straight ahead of the camera, lands at the canvas centre.
        TextBlockManager.Instance.Show("+1", new Vector3(0f, 0f, 10f));

        var shown = Find<TextBlock>();
        Assert.Equal("+1", shown.text.text);
        Assert.Equal((0f, 0f), (shown.text.rectTransform.anchoredPosition.x, shown.text.rectTransform.anchoredPosition.y));
        Assert.Equal(1, TextBlockManager.Instance.textBlockObjectPool.NumUsedObjects);
    }

    [Fact]
    public void EnumUtilsGivesValuesOfTheEnumAndStepsWithAWrap()
    {
        // Three hundred random draws over the seven DayOfWeek values are expected to hit all
        // seven.
        Assert.Equal(7, Enumerable.Range(0, 300).Select(i => EnumUtils.RandomEnum<DayOfWeek>()).Distinct().Count());
        Assert.Equal(DayOfWeek.Monday, EnumUtils.NextEnum(DayOfWeek.Sunday));
        // NextEnum wraps from Saturday, the last declared value, back to Sunday.
        Assert.Equal(DayOfWeek.Sunday, EnumUtils.NextEnum(DayOfWeek.Saturday));
    }

    [Fact]
    public void LoadingScoresWithNoCountLoadsTheWholeBoardOfTheId()
    {
        var manager = SocialManager.Instance;
        manager.StartCoroutine(manager.AuthenticateCoroutine());
        // Scores are placed on the fake platform, and the authenticated local user, reported as
        // "player", adds 8 to "board"; the "other" board must not appear in the load.
        PlayGamesPlatform.Instance.PutScore("board", "ann", 9);
        PlayGamesPlatform.Instance.PutScore("board", "bob", 7);
        PlayGamesPlatform.Instance.PutScore("other", "zed", 99);
        manager.StartCoroutine(manager.ReportScoreToLeaderboardCoroutine("board", 8));

        manager.StartCoroutine(manager.LoadScoresFromLeaderboardCoroutine("board"));
        // Only "board" is loaded, ordered by score 9, 8, 7, so the local player's rank is 2.
        Assert.Equal(new[] { "ann", "player", "bob" }, manager.UserScores.Select(score => score.userID));
        Assert.Equal(2, manager.LocalUserScore.rank);
    }
}
