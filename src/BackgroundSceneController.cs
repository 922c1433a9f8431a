/*
 * Moves the camera path that frames the selected unit over the 3D background and switches between
 * the 3D and 2D backgrounds. MoveToPoint pans along the path when the target waypoint is adjacent
 * and the 3D background is showing. Otherwise _JumpToUnit fades the 3D content out, jumps to the
 * screen's selected item, sets its model and fades back in. The path's camera draws into a high or
 * low resolution texture chosen by GlobalUIController.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BackgroundSceneController : MonoBehaviour 
{
    public CPC_CameraPath CameraPathController;
    public List<Transform> UnitPositions;
    public GameObject Background3D;
    public GameObject Background2D;
    public void MoveToPoint(int selectedItemIndex)
    {
        // For example, from waypoint 2 to 3 the camera pans, while from 2 to 5, or with the 3D
        // background hidden, it jumps.
        if (System.Math.Abs(CameraPathController.GetCurrentWayPoint()-selectedItemIndex) > 1 || (!Background3D.activeInHierarchy)) {
            // Stopping an earlier jump keeps two fades from overlapping.
            StopAllCoroutines();
            StartCoroutine(_JumpToUnit());
        } else {
            Singleton<GlobalUIController>.Instance.CurrentScreenController.SetScreen3DModel();
            CameraPathController.PathToWaypoint(selectedItemIndex, 1);
        }
    }

    IEnumerator _JumpToUnit()
    {
        Singleton<GlobalUIController>.Instance.ShowHide3DContent(false, -1, 0.25f);

        // Waiting one tween duration lets the jump happen while the content is hidden.
        yield return Yielders.WaitFor(Singleton<GlobalUIController>.Instance.TweenAlpha3DBackground.duration);

        // Uses the screen's SelectedItemIndex at this moment rather than the index passed to
        // MoveToPoint.
        CameraPathController.SetCurrentWayPoint(Singleton<GlobalUIController>.Instance.CurrentScreenController.SelectedItemIndex);
        Singleton<GlobalUIController>.Instance.CurrentScreenController.SetScreen3DModel();

        Singleton<GlobalUIController>.Instance.ShowHide3DContent(true, -1, -1);
    }

    public void Set3DBackground()
    {
        GlobalUIController guic = Singleton<GlobalUIController>.Instance;
        Background3D.SetActive(guic.Enable3DBackgrounds);
        Background2D.SetActive(!guic.Enable3DBackgrounds);

        // The render target is set again each time the background mode changes.
        SetRenderTexture();
    }

    public void SetRenderTexture()
    {
        GlobalUIController guic = Singleton<GlobalUIController>.Instance;
        Camera renderCam = CameraPathController.selectedCamera;
        renderCam.targetTexture = (guic.UseHiResRenderTexture) ? guic.HiResRenderTexture : guic.LoResRenderTexture;
    }
}
