/*
 * One tile of the path. FloorGenerator calls Init with itself and a colour and links tiles through
 * nextFloor. The first collision greys the tile, and once a greyed tile leaves the camera view
 * Update removes it through DestroyEx. Colours go through a MaterialPropertyBlock so the shared
 * material is not changed, and OnEnable clears that block and the collided flag so a reused object
 * starts fresh.
 */
using UnityEngine;

public class Floor : Ex.MonoBehaviourEx
{
    #region Variable

    // Static
    private static Color collidedColor = new Color(
        0.8f,
        0.8f,
        0.8f);

    // Public
    [System.NonSerialized]
    public Floor nextFloor = null;

    // Private
    private FloorGenerator floorGenerator = null;
    private new Renderer renderer = null;
    private MaterialPropertyBlock materialProp = null;
    private bool isCollided = false;
    private int colorPropId = 0;

    #endregion

    #region API

    /// <summary>
    /// Needs Awake to have run first, since SetColor uses the renderer and property block created
    /// there.
    /// </summary>
    public void Init(
        FloorGenerator floorGenerator,
        Color color)
    {
        this.floorGenerator = floorGenerator;
        this.SetColor(color);
    }

    #endregion

    #region Private

    // Awake is called when the script instance is being loaded.
    private void Awake()
    {
        this.renderer = this.GetComponent<Renderer>();
        this.materialProp = new MaterialPropertyBlock();
        this.colorPropId = Shader.PropertyToID("_Color");
    }

    // Called when the object becomes enabled and active.
    private void OnEnable()
    {
        // Passing null removes any per-renderer colour, and CancelInvoke drops calls still pending
        // from an earlier use of the object.
        this.renderer.SetPropertyBlock(null);
        this.isCollided = false;
        this.CancelInvoke();
    }

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        if (this.isCollided
            && !this.floorGenerator.IsInCamera(this.transform.position))
        {
            this.DestroyEx();
        }
    }

    private void OnCollisionEnter(Collision other)
    {
        // Only the first contact recolours the tile.
        if (this.isCollided)
        {
            return;
        }

        this.isCollided = true;
        this.SetColor(Floor.collidedColor);
    }

    private void SetColor(Color color)
    {
        // Only RGB comes from the argument; alpha is taken from the shared material so its
        // transparency is kept.
        this.materialProp.SetColor(
            this.colorPropId,
            new Color(
                color.r,
                color.g,
                color.b,
                this.renderer.sharedMaterial.color.a));
        this.renderer.SetPropertyBlock(this.materialProp);
    }

    #endregion
}
