/*
 * Each physics step, eases an orthographic camera toward a fixed zoom and toward the target's x
 * and y, keeping the camera's own z.
 */
using UnityEngine;
public class CameraFollowTarget : MonoBehaviour
{
    public GameObject target;
    [Range(0,1)]
    public float chaseSpeed;
    public float viewSize;
    private Camera myCam;

    private void Start()
    {
        myCam = GetComponent<Camera>();
    }
    private void FixedUpdate()
    {
        myCam.orthographicSize = Mathf.Lerp(myCam.orthographicSize, viewSize, 0.1f);
        // chaseSpeed is the share of the gap closed per step: 1 snaps to the target and 0 never
        // moves.
        transform.position = Vector3.Lerp(transform.position, new Vector3(target.transform.position.x, target.transform.position.y, transform.position.z), chaseSpeed);
    }
}
