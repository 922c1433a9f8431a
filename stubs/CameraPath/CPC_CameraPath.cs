// Stands in for the camera-path plug-in's CPC_CameraPath: the camera path of a background. It keeps the current waypoint;
// SetCurrentWayPoint jumps there at once, PathToWaypoint(index, time) moves there over `time` seconds of frames (the
// current waypoint becomes the target when the move ends; a new call replaces a move under way). selectedCamera is the
// path's camera (a serialized field, so a scene or prefab fills it). No camera is moved: there is nothing to draw.
using UnityEngine;

public class CPC_CameraPath : MonoBehaviour
{
    public Camera selectedCamera;

    private int currentWaypoint;
    private int targetWaypoint;
    private float moveTimeLeft;
    private bool moving;

    public int GetCurrentWayPoint()
    {
        return currentWaypoint;
    }

    public void SetCurrentWayPoint(int index)
    {
        moving = false;
        currentWaypoint = index;
        targetWaypoint = index;
    }

    public void PathToWaypoint(int index, float time)
    {
        targetWaypoint = index;
        moveTimeLeft = time;
        moving = true;
        if (time <= 0f) Arrive();
    }

    void Update()
    {
        if (!moving) return;
        moveTimeLeft -= Time.deltaTime;
        if (moveTimeLeft <= 0f) Arrive();
    }

    private void Arrive()
    {
        moving = false;
        currentWaypoint = targetWaypoint;
    }
}
