/*
 * Flies this object through the static WaypointCam.waypoints in index order. Each frame it turns
 * toward the current waypoint and moves forward. Once it is within magnitudeMax of that waypoint,
 * it targets the next one and wraps back to the first after the last.
 */
using UnityEngine;

public class FlyCam : MonoBehaviour
{
    private int currentWaypoint = 0;
    public float rotateSpeed = 1;
    public float moveSpeed = 10;
	public float magnitudeMax = 10;

    void Update()
    {
        if (WaypointCam.waypoints.Length > 0)
        {
            // Measured in this object's local space, so the object's scale changes the distance
            // compared against magnitudeMax.
            Vector3 relative = transform.InverseTransformPoint(WaypointCam.waypoints[currentWaypoint].position);
            Vector3 target = WaypointCam.waypoints[currentWaypoint].position;
            Quaternion qRotation = Quaternion.LookRotation(target - transform.position);
            // Slerp by deltaTime times rotateSpeed eases the turn over several frames instead of
            // snapping to the target.
            transform.rotation = Quaternion.Slerp(transform.rotation, qRotation, Time.deltaTime * rotateSpeed);
            Vector3 forward = transform.TransformDirection(Vector3.forward);
            // Moves along the current facing, not straight at the target, so the path curves while
            // turning; at moveSpeed 10 a 0.02 s frame moves 0.2 units.
            transform.position += forward * moveSpeed * Time.deltaTime;

            if (relative.magnitude < magnitudeMax) 
            {
                currentWaypoint++;
                if (currentWaypoint >= WaypointCam.waypoints.Length)
                {
                    currentWaypoint = 0;
                }
            }
        }
    }
}
