/*
 * Runs play each frame: reads taps, steers the CubeRoll along the path built by FloorGenerator,
 * keeps score and level, speeds the cube up per level, and handles death and pausing. A tap is
 * stored as a time and used when the cube is ready to roll, or it cuts short a roll that is less
 * than half done. Falling below deadY writes the score into SocialManager.UserData for the menu
 * states, rebuilds the world from its prefab and hands control to readyState. The score is held
 * twice, with scoreCheck kept at minus twice score, and is rebuilt from scoreCheck whenever the
 * two disagree.
 */
using UnityEngine;

public class GameManager : Ex.MonoBehaviourEx
{
    #region Variable

    // Enums
    private enum MovingDirection
    {
        Left,
        Right,
        Forward,
    }

    // Public
    public GameObject mainState;
    public float deadY = -2f;
    public Ex.GameState readyState;
    public Ex.GameState pauseState;
    public GameObject worldInstance = null;
    public GameObject worldPrefab = null;
    public UnityEngine.UI.Text scoreText;
    public UnityEngine.UI.Text levelText;
    public float speedIncreasePerLevel = 0.1f;
    public float maxSpeedIncreasePerLevel = 1f;
    public int scoreIncreasePerLevel = 1;
    public AudioSource audioSource;
    public AudioClip turnAudioClip;
    public AudioClip deadAudioClip;
    public AudioClip newScoreAudioClip;
    public AudioClip levelUpAudioClip;

    // Private
    private CubeRoll cubeRoll;
    /// <summary>
    /// Captured once from the cube's first speed, so level scaling always starts from the base
    /// value.
    /// </summary>
    private float defaultCubeRollSpeed = 0f;
    private FloorGenerator floorGenerator;
    private MovingDirection currentMovingDirection = MovingDirection.Forward;
    /// <summary>
    /// Floors landed on during this run; divided by floorCountPerColorChanging it gives the level.
    /// </summary>
    private int floorCount = 0;
    private Floor collidedFloor = null;
    /// <summary>
    /// Time of the last unhandled tap; 0 means none is waiting.
    /// </summary>
    private float touchedTime = 0f;
    private long score = 0L;
    private long scoreCheck = 0L;
    private int currentLevel = 0;

    #endregion

    #region Private

    private void Update()
    {
        // References are looked up again whenever they are null.
        if (this.floorGenerator == null)
        {
            this.floorGenerator = FindObjectOfType<FloorGenerator>();
        }
        if (this.cubeRoll == null)
        {
            this.cubeRoll = FindObjectOfType<CubeRoll>();
        }
        if (this.defaultCubeRollSpeed == 0f)
        {
            this.defaultCubeRollSpeed = this.cubeRoll.anglePerSecond;
        }

        // Death: the run's score moves into the shared user data, and prevScore and prevHighScore
        // let the menu states tell whether something improved.
        if (this.cubeRoll.transform.position.y < this.deadY)
        {
            SocialManager.Instance.UserDataIsDirty = true;
            SocialManager.Instance.UserData.prevScore = SocialManager.Instance.UserData.score;
            SocialManager.Instance.UserData.score = this.score;
            SocialManager.Instance.UserData.scoreCheck = this.scoreCheck;
            if (SocialManager.Instance.UserData.highScore < this.score)
            {
                SocialManager.Instance.UserData.prevHighScore = SocialManager.Instance.UserData.highScore;
                SocialManager.Instance.UserData.highScore = this.score;
                this.audioSource.PlayOneShot(this.newScoreAudioClip);
            }
            else
            {
                this.audioSource.PlayOneShot(this.deadAudioClip);
            }

            // The old world is destroyed and a fresh copy made under mainState, then the per-run
            // counters go back to their start values.
            DestroyEx(this.worldInstance);
            this.worldInstance = InstantiateEx(this.worldPrefab, this.mainState.transform, InstantiateFlag.None);
            this.floorCount = 0;
            this.currentMovingDirection = MovingDirection.Forward;
            this.touchedTime = 0f;
            this.score = 0L;
            this.scoreCheck = 0L;

            // Switches through readyState's parent, making readyState the active sibling.
            this.readyState.ParentState.ActiveState(this.readyState);
            return;
        }

        if (Input.GetButtonDown("Fire1"))
        {
            this.touchedTime = Time.time;
        }

        // A roll may start when the cube is grounded and idle, or, with a tap waiting, when the
        // current roll is under half done; in that case the roll is undone first so the turn
        // starts from the last square pose.
        if (this.cubeRoll.readyToRoll
            || ((this.touchedTime != 0f) && this.cubeRoll.isRoll && (this.cubeRoll.rollWeight < 0.5f)))
        {
            if (this.cubeRoll.isRoll)
            {
                this.cubeRoll.Unroll();
            }

            if (this.touchedTime != 0f)
            {
                this.audioSource.PlayOneShot(this.turnAudioClip);

                // Looks at the step from the tile the cube last hit to the tile after it: a dot
                // above 0.9 with -x or +x means the path goes left or right, anything else counts
                // as forward.
                Vector3 nextFloorPathNormal = (this.cubeRoll.collidedFloor.nextFloor.transform.position - this.cubeRoll.collidedFloor.transform.position).normalized;
                MovingDirection nextMovingDirection;
                {
                    if (0.9f < Vector3.Dot(-Vector3.right, nextFloorPathNormal))
                    {
                        nextMovingDirection = MovingDirection.Left;
                    }
                    else if (0.9f < Vector3.Dot(Vector3.right, nextFloorPathNormal))
                    {
                        nextMovingDirection = MovingDirection.Right;
                    }
                    else
                    {
                        nextMovingDirection = MovingDirection.Forward;
                    }
                }

                // A tap always changes heading. If the path keeps the current heading, left or
                // right becomes forward and forward becomes left; otherwise the cube takes the
                // path's direction, e.g. moving forward with the next tile to the right gives
                // Right.
                if (this.currentMovingDirection == nextMovingDirection)
                {
                    switch (this.currentMovingDirection)
                    {
                        case MovingDirection.Left:
                        case MovingDirection.Right:
                            this.currentMovingDirection = MovingDirection.Forward;
                            break;

                        case MovingDirection.Forward:
                            this.currentMovingDirection = MovingDirection.Left;
                            break;
                    }
                }
                else
                {
                    this.currentMovingDirection = nextMovingDirection;
                }

                this.touchedTime = 0f;
            }

            // Each heading maps to a Roll axis: forward rolls toward +z, left toward -x and right
            // toward +x, matching the generator's directions.
            switch (this.currentMovingDirection)
            {
                case MovingDirection.Left:
                    this.cubeRoll.Roll(Vector3.forward);
                    break;

                case MovingDirection.Right:
                    this.cubeRoll.Roll(-Vector3.forward);
                    break;

                case MovingDirection.Forward:
                    this.cubeRoll.Roll(Vector3.right);
                    break;
            }
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            this.Pause();
        }

        // Level from landings, using the same divisor as the tile colours.
        var currentFloorCountForLevel = this.floorCount / this.floorGenerator.floorCountPerColorChanging;
        // Keeps score and scoreCheck paired; when they disagree, score is rebuilt from scoreCheck,
        // e.g. scoreCheck -20 gives score 10.
        if (this.score * -2 != this.scoreCheck)
        {
            this.score = this.scoreCheck / -2;
        }

        // A change in the reference, including to null, counts as one landing. Each landing is
        // worth 1 plus the level times scoreIncreasePerLevel: at level 2 with the default of 1
        // that is 3 points, and scoreCheck drops by 6.
        if (this.collidedFloor != this.cubeRoll.collidedFloor)
        {
            this.collidedFloor = this.cubeRoll.collidedFloor;
            var collidedFloorScore = 1 + currentFloorCountForLevel * this.scoreIncreasePerLevel;
            this.score += collidedFloorScore;
            this.scoreCheck -= collidedFloorScore * 2;
            ++this.floorCount;
        }

        if (this.currentLevel != currentFloorCountForLevel)
        {
            this.currentLevel = currentFloorCountForLevel;
            // No sound at level 0; turning the text object off and on runs again whatever starts
            // when it is enabled.
            if (0 < this.currentLevel)
            {
                this.audioSource.PlayOneShot(this.levelUpAudioClip);

                this.levelText.gameObject.SetActive(false);
                this.levelText.gameObject.SetActive(true);
            }
        }
        // Speed is base times (1 + min(level times speedIncreasePerLevel,
        // maxSpeedIncreasePerLevel)); with the defaults, level 3 gives 1.3 times the base and the
        // factor stops at 2.
        this.cubeRoll.anglePerSecond = this.defaultCubeRollSpeed + (this.defaultCubeRollSpeed * Mathf.Min(currentFloorCountForLevel * this.speedIncreasePerLevel, this.maxSpeedIncreasePerLevel));

        this.scoreText.text = this.score.ToString();
        // Levels are shown counting from 1.
        this.levelText.text = "LEVEL " + (currentFloorCountForLevel + 1).ToString();
    }

    public void OnPauseButtonClicked()
    {
        this.Pause();
    }

    /// <summary>
    /// Going to the background pauses the game.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            this.Pause();
        }
    }

    private void Pause()
    {
        this.pauseState.ParentState.ActiveState(this.pauseState);
    }

    #endregion
}
