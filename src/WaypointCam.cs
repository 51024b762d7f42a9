/*
 * Collects this object's transforms into the static waypoints array that FlyCam reads, and draws
 * each one as a pair of gizmo spheres in the editor.
 */
using UnityEngine;

public class WaypointCam : MonoBehaviour
{
    public static Transform[] waypoints;
    public Color WaypointsColor = new Color(1,0,0,1);
    public bool draw = true;

    void Awake()
    {
        // GetComponentsInChildren includes this object's own transform, so the parent itself
        // becomes waypoint 0.
        waypoints = gameObject.GetComponentsInChildren<Transform>();
    }

    void OnDrawGizmos()
    {
        if (draw)
        {
            // Rebuilt on every gizmo draw, so waypoints added or moved in the editor show up
            // immediately.
            waypoints = gameObject.GetComponentsInChildren<Transform>();
            foreach (Transform waypoint in waypoints)
            {
                Gizmos.color = WaypointsColor;
                Gizmos.DrawSphere(waypoint.position, 1f);
                Gizmos.color = WaypointsColor;
                Gizmos.DrawWireSphere(waypoint.position, 6f);
            }
        }
    }
}
