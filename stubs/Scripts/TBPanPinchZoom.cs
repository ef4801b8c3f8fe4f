// Small working replacement of the third-party TBPanPinchZoom script (the battle camera's pan, pinch and zoom), which can't be had; written from its callers.
// There is no touch input here, so the camera only moves when the game tells it to: TeleportTo
// centres it on a point, ShakeCamera jolts it for a moment and puts it back.
using UnityEngine;

public class TBPanPinchZoom : MonoBehaviour
{
    // Set while a screen-space panel is open, so that touches go to the panel and not the camera.
    public bool isUsingScreenSpaceUI;

    // How long a shake lasts (unscaled seconds, so it ends even when the game is paused) and how
    // far it moves the camera.
    private const float ShakeDuration = 0.3f;
    private const float ShakeAmount = 0.1f;

    // A fixed pattern, so that the shake doesn't draw from the game's Random sequence.
    private static readonly Vector3[] _shakePattern =
    {
        new Vector3(1f, 0.5f, 0f),
        new Vector3(-0.75f, -1f, 0f),
        new Vector3(0.5f, 1f, 0f),
        new Vector3(-1f, 0.25f, 0f),
        new Vector3(0.25f, -0.75f, 0f),
    };

    private float _shakeTimeLeft;
    private int _shakeStep;
    private Vector3 _shakeOffset;

    // Centres the camera on the point; the camera keeps its own depth.
    public void TeleportTo(Vector3 targetPosition)
    {
        transform.position = new Vector3(targetPosition.x, targetPosition.y, transform.position.z);
        _shakeOffset = Vector3.zero;
    }

    public void ShakeCamera()
    {
        _shakeTimeLeft = ShakeDuration;
    }

    private void Update()
    {
        if (_shakeTimeLeft <= 0f)
        {
            return;
        }
        _shakeTimeLeft -= Time.unscaledDeltaTime;
        Vector3 offset = Vector3.zero;
        if (_shakeTimeLeft > 0f)
        {
            offset = _shakePattern[_shakeStep % _shakePattern.Length] * ShakeAmount;
            _shakeStep++;
        }
        else
        {
            _shakeTimeLeft = 0f;
            _shakeStep = 0;
        }
        transform.position = transform.position - _shakeOffset + offset;
        _shakeOffset = offset;
    }

    private void OnDisable()
    {
        transform.position = transform.position - _shakeOffset;
        _shakeOffset = Vector3.zero;
        _shakeTimeLeft = 0f;
    }
}
