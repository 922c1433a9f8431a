using UnityEngine;

/// <summary>
/// Lets the player spin the selected unit's model by dragging across the render texture that
/// shows it. A horizontal drag turns the model about its up axis; on release the model keeps
/// spinning at the drag's speed, which dies away.
/// </summary>
public class RotateOnDrag : MonoBehaviour
{
    /// <summary>
    /// The model parent to turn; ScreenController sets it to the current unit's parent.
    /// </summary>
    public Transform TargetTransform;

    /// <summary>
    /// Degrees per second about each axis, kept after the drag ends.
    /// </summary>
    public Vector3 CurrentSpinSpeed;

    public float DegreesPerPixel = 0.5f;

    /// <summary>
    /// How fast the spin dies away: the share of the speed lost per second, at small time steps.
    /// </summary>
    public float SpinDamping = 3f;

    private bool dragging;

    // Sent by the UI camera when the texture is pressed or released.
    void OnPress(bool isPressed)
    {
        dragging = isPressed;
        if (isPressed)
        {
            CurrentSpinSpeed = Vector3.zero;
        }
    }

    // Sent by the UI camera with the pointer movement in pixels since the last frame.
    void OnDrag(Vector2 delta)
    {
        if (TargetTransform == null) return;

        float degrees = -delta.x * DegreesPerPixel;
        TargetTransform.Rotate(0f, degrees, 0f);
        if (Time.deltaTime > 0f)
        {
            CurrentSpinSpeed = new Vector3(0f, degrees / Time.deltaTime, 0f);
        }
    }

    void Update()
    {
        if (dragging || TargetTransform == null || CurrentSpinSpeed == Vector3.zero) return;

        TargetTransform.Rotate(CurrentSpinSpeed * Time.deltaTime);
        CurrentSpinSpeed = Vector3.Lerp(CurrentSpinSpeed, Vector3.zero, SpinDamping * Time.deltaTime);
    }
}
