/*
 * Follows a target at the offset it had at Start, easing toward it each frame.
 */
using UnityEngine;

public class SampleCamera : Ex.MonoBehaviourEx
{
    public GameObject target;
    private Vector3 delta = Vector3.zero;

    private void Start()
    {
        this.delta = this.target.transform.position - this.transform.position;
    }

    private void Update()
    {
        // Moves min(1, dt times 2.5) of the remaining distance; at 60 fps that is about 4 percent
        // per frame.
        this.transform.position = Vector3.Lerp(this.transform.position, this.target.transform.position - this.delta, Mathf.Min(1f, Time.deltaTime * 2.5f));
    }
}
