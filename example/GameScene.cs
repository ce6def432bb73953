/*
 * Builds the Game scene in code and drives it from typed commands. Load registers Build with
 * Engine under the name Game and then loads that name. Build makes a tree of GameState objects
 * through State, which appends each child to its parent's defaultChildStates. It then creates
 * labels, audio, the world and ranking-row prefabs, and stores them in fields of those states and
 * of the GameManager. Execute turns one line into engine steps, presses, clicks, pause messages or
 * rival scores. Click and Show look up their objects at the moment of the call, so they act on
 * whatever the loaded scene holds then.
 */
using System;
using System.Linq;
using Ex;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;

// Does the part of the scene file "Game": makes its objects and prefabs, sets their fields, wires its buttons.
public static class GameScene
{
    /// <summary>
    /// Board that the rival command fills with other players' scores; PutScore keeps each user's
    /// best score on it.
    /// </summary>
    public const string LeaderboardId = "YOUR_LEADERBOARD_ID";
    /// <summary>
    /// Passed to IdleState.OnStartButtonDown by the click link command.
    /// </summary>
    public const string StoreUrl = "market://details?id=com.cuberoll";

    public static void Load()
    {
        Engine.RegisterScene("Game", Build);
        Engine.LoadScene("Game");
    }

    public static void Build()
    {
        // Root state with no parent. Each later State call joins its parent's defaultChildStates
        // in call order: Game holds InitAds and Ready, Ready holds InitSocial, SocialScore, Idle
        // and Main, and Main holds Play and Pause.
        var game = State<SceneState>("Game", null);
        State<InitAdsState>("InitAds", game);
        var ready = State<ReadyState>("Ready", game);
        var initSocial = State<InitSocialState>("InitSocial", ready);
        var socialScore = State<SocialScoreState>("SocialScore", ready);
        var idle = State<IdleState>("Idle", ready);
        var main = State<GameState>("Main", ready);
        var play = State<GameState>("Play", main);
        var pause = State<PauseState>("Pause", main);

        // A single hidden Loading label at the scene root; InitSocial and Idle are both given this
        // same object.
        var loading = Label("Loading", null, "LOADING").gameObject;
        loading.SetActive(false);
        // The text is made a child of the animator's object, so hiding that object also hides the
        // text.
        var tapAgainToExit = Make<Animator>("TapAgainToExit", null);
        Label("TapAgainToExitText", tapAgainToExit.transform, "TAP AGAIN TO EXIT");
        tapAgainToExit.gameObject.SetActive(false);

        ready.everyplayButtonObject = new GameObject("EveryplayButton");
        // These labels hang under Idle; the Best label is also handed to InitSocial, so both
        // states hold the same Text.
        ready.scoreTitleText = Label("ScoreTitle", idle.transform, "SCORE");
        ready.scoreText = Label("Score", idle.transform, "0");
        Label("BestTitle", idle.transform, "BEST");
        ready.highScoreText = Label("Best", idle.transform, "0");

        initSocial.tapAgainToExitAnimator = tapAgainToExit;
        initSocial.loadingObject = loading;
        initSocial.highScoreText = ready.highScoreText;
        initSocial.newHighScoreTextColor = new Color(1f, 0.8f, 0f);

        idle.loadingObject = loading;
        idle.tapAgainToExitAnimator = tapAgainToExit;

        // Rows sits under Ranking, which sits under the SocialScore state's object.
        socialScore.canvas = new GameObject("Ranking");
        socialScore.canvas.transform.parent = socialScore.transform;
        socialScore.socialScoreItemGroup = new GameObject("Rows");
        socialScore.socialScoreItemGroup.transform.parent = socialScore.canvas.transform;
        socialScore.socialScoreItemPrefab = SocialScoreItemPrefab();

        var audio = Make<AudioSource>("Audio", null);
        // The manager lives on Play's object. Its ready state is InitSocial rather than Ready, and
        // its main state is Main's GameObject, not the state component.
        var manager = play.gameObject.AddComponent<GameManager>();
        manager.mainState = main.gameObject;
        manager.readyState = initSocial;
        manager.pauseState = pause;
        manager.worldPrefab = WorldPrefab();
        // The prefab stays in worldPrefab; InstantiateEx, with flag None, gives the instance that
        // is parented to Main.
        manager.worldInstance = InstantiateEx(manager.worldPrefab, main.transform);
        manager.scoreText = Label("GameScore", play.transform, "0");
        manager.levelText = Label("Level", play.transform, "LEVEL 1");
        manager.levelText.gameObject.SetActive(false);
        manager.audioSource = audio;
        manager.turnAudioClip = new AudioClip { name = "turn" };
        manager.deadAudioClip = new AudioClip { name = "dead" };
        manager.newScoreAudioClip = new AudioClip { name = "newscore" };
        manager.levelUpAudioClip = new AudioClip { name = "levelup" };

        var skybox = Make<SkyboxSetting>("Skybox", null);
        skybox.sunnyMaterial = new Material { name = "Sunny" };
        skybox.nightMaterial = new Material { name = "Night" };
    }

    // The world: the cube one unit above the origin, the camera looking down at the path, the floor generator and its pool.
    static GameObject WorldPrefab()
    {
        var world = new GameObject("World");
        var cube = Make<CubeRoll>("Cube", world.transform);
        cube.boxCollider = cube.gameObject.AddComponent<BoxCollider>();
        cube.gameObject.AddComponent<Rigidbody>();
        cube.transform.localPosition = new Vector3(0f, 1f, 0f);

        var camera = Make<Camera>("Camera", world.transform);
        // Nine units up and four back, pitched 60 degrees down; SampleCamera follows the cube.
        camera.transform.localPosition = new Vector3(0f, 9f, -4f);
        camera.transform.localRotation = Quaternion.Euler(60f, 0f, 0f);
        camera.gameObject.AddComponent<SampleCamera>().target = cube.gameObject;

        var generator = Make<FloorGenerator>("FloorGenerator", world.transform);
        generator.floorObjectPool = Make<GameObjectPool>("FloorPool", generator.transform);
        generator.mainCamera = camera;
        // Four floor colours; Show prints the first one as #F48C42.
        generator.floorColors = new[] { new Color(0.96f, 0.55f, 0.26f), new Color(0.3f, 0.69f, 0.31f), new Color(0.13f, 0.59f, 0.95f), new Color(0.91f, 0.12f, 0.39f) };
        // The floor template is its own root object, not a child of World, and it becomes a prefab
        // before World does.
        generator.floorPrefab = new GameObject("Floor", typeof(Floor), typeof(BoxCollider));
        generator.floorPrefab.AddComponent<Renderer>().sharedMaterial = new Material { name = "Floor" };
        Engine.MakePrefab(generator.floorPrefab);

        // World is marked as a prefab only after all its children exist.
        Engine.MakePrefab(world);
        return world;
    }

    /// <summary>
    /// Builds one ranking row as a root object and marks it as a prefab; SocialScoreState receives
    /// it as socialScoreItemPrefab.
    /// </summary>
    static GameObject SocialScoreItemPrefab()
    {
        var item = Make<SocialScoreItem>("SocialScoreItem", null);
        item.coloredBackground = new GameObject("ColoredBackground");
        item.coloredBackground.transform.parent = item.transform;
        item.arrow = Make<Image>("Arrow", item.transform);
        item.arrowUpSprite = new Sprite { name = "ArrowUp" };
        item.arrowDownSprite = new Sprite { name = "ArrowDown" };
        item.rank = Label("Rank", item.transform, "");
        item.id = Label("Id", item.transform, "");
        item.score = Label("Score", item.transform, "");
        Engine.MakePrefab(item.gameObject);
        return item.gameObject;
    }

    static GameObject InstantiateEx(GameObject prefab, Transform parent)
    {
        return MonoBehaviourEx.InstantiateEx(prefab, parent, MonoBehaviourEx.InstantiateFlag.None);
    }

    /// <summary>
    /// Sets stateName to the object's name and appends the state to the parent's
    /// defaultChildStates, so the order of calls sets the order of children. A null parent gives a
    /// root state that is added to no list.
    /// </summary>
    public static T State<T>(string name, GameState parent) where T : GameState
    {
        var state = Make<T>(name, parent?.transform);
        state.stateName = name;
        parent?.defaultChildStates.Add(state);
        return state;
    }

    /// <summary>
    /// The component type goes to the GameObject constructor, so GetComponent finds it straight
    /// after parenting.
    /// </summary>
    public static T Make<T>(string name, Transform parent) where T : Component
    {
        var go = new GameObject(name, typeof(T));
        go.transform.parent = parent;
        return go.GetComponent<T>();
    }

    static Text Label(string name, Transform parent, string text)
    {
        var label = Make<Text>(name, parent);
        label.text = text;
        return label;
    }

    #region Commands

    public static void Execute(string line)
    {
        // RemoveEmptyEntries drops repeated spaces, so "  wait   3 " gives wait and 3. A blank
        // line gives no words and hits the null case.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case null:
                break;
            case "wait":
                // A missing N throws IndexOutOfRangeException and a non-number throws
                // FormatException; neither is caught here.
                Engine.Step(int.Parse(words[1]));
                break;
            case "tap":
                // A tap is the Fire1 input followed by one engine step.
                Engine.Press("Fire1");
                Engine.Step();
                break;
            case "esc":
                // KeyCode.Escape.ToString() is "Escape", which is the input name pressed here.
                Engine.Press(KeyCode.Escape.ToString());
                Engine.Step();
                break;
            case "click":
                // With no button name this passes null, and Click reports that no such button is
                // on screen.
                Click(words.ElementAtOrDefault(1));
                break;
            case "background":
            case "foreground":
                // background sends a pause of true, and foreground sends false.
                Engine.SendApplicationPause(words[0] == "background");
                break;
            case "rival":
                // A lower score than one already held is ignored, so rival bob 50 followed by
                // rival bob 30 leaves 50.
                PlayGamesPlatform.Instance.PutScore(LeaderboardId, words[1], long.Parse(words[2]));
                break;
            case "show":
                Show();
                break;
            default:
                Console.WriteLine("commands: wait N, tap, esc, click play|leaderboard|link|pause, background, foreground, rival NAME N, show");
                break;
        }
    }

    static void Click(string button)
    {
        // Both objects are looked up on every call. A button whose owner is not found falls
        // through to the message at the end.
        var idle = UnityEngine.Object.FindObjectOfType<IdleState>();
        var manager = UnityEngine.Object.FindObjectOfType<GameManager>();
        if (button == "play" && idle != null)
        {
            idle.OnPlayButtonDown();
        }
        else if (button == "leaderboard" && idle != null)
        {
            idle.OnLeaderboardButtonDown();
        }
        else if (button == "link" && idle != null)
        {
            idle.OnStartButtonDown(StoreUrl);
        }
        else if (button == "pause" && manager != null)
        {
            manager.OnPauseButtonClicked();
        }
        else
        {
            Console.WriteLine("no button " + button + " on screen");
        }
    }

    // The screen as text: the active states, the visible texts, the cube and the next floors with their colours.
    static void Show()
    {
        // The manager is read as a GameState, and its ActivatedState chain is followed down. The
        // manager's own name is left out, so a chain of Game then Ready prints "Game > Ready".
        // Without a manager the line is just "states: ".
        var state = (GameState)UnityEngine.Object.FindObjectOfType<SceneStateManager>();
        var states = "";
        while ((state = state?.ActivatedState) != null)
        {
            states += (states.Length == 0 ? "" : " > ") + state.name;
        }
        Console.WriteLine("states: " + states);
        Console.WriteLine("texts: " + string.Join(" | ", UnityEngine.Object.FindObjectsOfType<Text>().Select(text => text.name + " " + text.text)));

        var cube = UnityEngine.Object.FindObjectOfType<CubeRoll>();
        // Without a cube, only the states and texts are printed.
        if (cube == null)
        {
            return;
        }
        Console.WriteLine("cube: " + cube.transform.position);
        var floors = "";
        var block = new MaterialPropertyBlock();
        // Walks from cube.collidedFloor along nextFloor. The length check runs before each append,
        // so the text can pass 200 characters by one entry.
        for (var floor = cube.collidedFloor; floor != null && floors.Length < 200; floor = floor.nextFloor)
        {
            floor.GetComponent<Renderer>().GetPropertyBlock(block);
            var color = block.GetColor(Shader.PropertyToID("_Color"));
            // Each channel is scaled by 255 and truncated, so (0.96, 0.55, 0.26) becomes 244, 140,
            // 66 and prints as #F48C42.
            floors += string.Format("({0}, {1}) #{2:X2}{3:X2}{4:X2}  ", floor.transform.position.x, floor.transform.position.z, (int)(color.r * 255), (int)(color.g * 255), (int)(color.b * 255));
        }
        Console.WriteLine("floors from the cube's: " + floors);
    }

    #endregion
}
