/*
 * Moves a cube by tipping it 90 degrees over one of its bottom edges, driven from outside through
 * Roll and Unroll. Roll records the starting pose, a pivot edge and an axis. FixedUpdate then
 * rebuilds the pose from that saved start each physics step at a growing angle until 90 degrees is
 * reached, and at that point makes the rigidbody non-kinematic again. Landing on anything makes
 * the body kinematic and records the Floor that was hit, which callers read through collidedFloor.
 * readyToRoll, isRoll and rollWeight expose state so a caller can decide when to start or abort a
 * roll.
 */
using UnityEngine;

public class CubeRoll : Ex.MonoBehaviourEx
{
    #region Variable

    // Constants
    private const float maxRollAngle = 90f;

    // Public
    public float anglePerSecond = 270f;
    public BoxCollider boxCollider;
    [System.NonSerialized]
    public Floor collidedFloor;

    // Private
    private bool roll = false;
    /// <summary>
    /// Pose saved at the start of a roll; FixedUpdate and Unroll both rebuild the transform from
    /// it.
    /// </summary>
    private Vector3 originalPosition = Vector3.zero;
    private Quaternion originalRotation = Quaternion.identity;
    private Vector3 rollCenter = Vector3.zero;
    private Vector3 rollAxis = Vector3.zero;
    private float rollAngle = 0f;
    private Rigidbody rigidbody = null;

    #endregion

    #region API

    /// <summary>
    /// True when no roll is running and, if a collider is set, a downward ray from the centre hits
    /// something within half the collider height plus 0.1; with no ground under the cube it stays
    /// false.
    /// </summary>
    public bool readyToRoll
    {
        get
        {
            if (boxCollider != null)
            {
                if (!Physics.Raycast(transform.position, -Vector3.up, boxCollider.size.y / 2f + 0.1f))
                {
                    return false;
                }
            }

            return !roll;
        }
    }
    /// <summary>
    /// Progress of the current roll from 0 to 1; e.g. 45 of 90 degrees gives 0.5.
    /// </summary>
    public float rollWeight
    {
        get
        {
            return this.rollAngle / CubeRoll.maxRollAngle;
        }
    }
    public bool isRoll
    {
        get
        {
            return this.roll;
        }
    }

    #endregion

    #region Private

    // Awake is called when the script instance is being loaded.
    private void Awake()
    {
        this.rigidbody = this.GetComponent<Rigidbody>();
    }

    // Use this for initialization
    private void Start()
    {
    }

    // FixedUpdate is called every fixed framerate frame.
    private void FixedUpdate()
    {
        if (this.roll)
        {
            // Inside FixedUpdate Time.deltaTime is the fixed step, so at 270 degrees per second
            // and a 0.02 s step the angle grows by 5.4 per step and passes 90 on the 17th step.
            this.rollAngle += Time.deltaTime * this.anglePerSecond;
            if (CubeRoll.maxRollAngle < this.rollAngle)
            {
                // Clamp so the cube lands exactly square, then hand the body back to the physics
                // engine.
                this.rollAngle = CubeRoll.maxRollAngle;
                this.roll = false;
                this.rigidbody.isKinematic = false;
            }

            // Rebuilding from the saved pose and rotating by the total angle, not by the step,
            // keeps rounding errors from adding up across steps.
            this.transform.position = this.originalPosition;
            this.transform.rotation = this.originalRotation;
            this.transform.RotateAround(this.rollCenter, this.rollAxis, this.rollAngle);
        }
    }

    public void Roll(Vector3 axis)
    {
        // Ignored when the axis has no horizontal part, while a roll is running, or without a
        // collider.
        if ((axis.x == 0f && axis.z == 0f) || this.roll || boxCollider == null)
        {
            return;
        }

        // The sign of x is checked before z, so an axis with both set rolls along x only. Each
        // branch puts the pivot on the collider's bottom edge on the side the cube tips toward:
        // positive x pivots on the +z edge, positive z on the -x edge.
        if (0f < axis.x)
        {
            this.rollCenter = this.transform.position
                + this.boxCollider.center
                + new Vector3(0f, this.boxCollider.size.y / -2f, this.boxCollider.size.z / 2f);
            this.rollAxis = Vector3.right;
        }
        else if (axis.x < 0f)
        {
            this.rollCenter = this.transform.position
                + this.boxCollider.center
                + new Vector3(0f, this.boxCollider.size.y / -2f, this.boxCollider.size.z / -2f);
            this.rollAxis = Vector3.left;
        }
        else if (0f < axis.z)
        {
            this.rollCenter = this.transform.position
                + this.boxCollider.center
                + new Vector3(this.boxCollider.size.x / -2f, this.boxCollider.size.y / -2f, 0f);
            this.rollAxis = Vector3.forward;
        }
        else if (axis.z < 0f)
        {
            this.rollCenter = this.transform.position
                + this.boxCollider.center
                + new Vector3(this.boxCollider.size.x / 2f, this.boxCollider.size.y / -2f, 0f);
            this.rollAxis = Vector3.back;
        }

        // The pose is saved after the pivot is chosen, and rollAngle restarts at 0 so FixedUpdate
        // begins from the flat pose.
        this.roll = true;
        this.originalPosition = this.transform.position;
        this.originalRotation = this.transform.rotation;
        this.rollAngle = 0f;
    }

    /// <summary>
    /// Aborts a roll by snapping back to the saved start pose and re-enabling physics.
    /// </summary>
    public void Unroll()
    {
        this.transform.position = this.originalPosition;
        this.transform.rotation = this.originalRotation;
        this.roll = false;
        this.rigidbody.isKinematic = false;
    }

    private void OnCollisionEnter(Collision other)
    {
        // Freezes the body on any contact so the next roll is driven only by FixedUpdate;
        // collidedFloor becomes null when the other object has no Floor.
        this.rigidbody.isKinematic = true;

        this.collidedFloor = other.gameObject.GetComponent<Floor>();
    }

    #endregion
}
