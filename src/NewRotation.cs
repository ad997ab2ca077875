/*
 * Turns this object's transform from mouse or single-finger drags and zooms Camera with a
 * two-finger pinch. The input handlers only write the shared pointer, lastPointer, rotating,
 * touchInd and rotateEnd fields. Update turns the gap between pointer and lastPointer into
 * pitchTarget and yawTarget, drifts yaw by itself after an idle spell, and eases the applied
 * angles toward the targets each frame. touchControl and mouseControl are public dispatchers for
 * the same handlers; Update does its own touch dispatch.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class NewRotation : MonoBehaviour
{
    private float pitch;

    private bool rotating;

    private int rotateEnd;

    private int touchInd;

    private Quaternion oldQuat;

    private Vector2 pointer;

    private Vector2 lastPointer;

    public Camera Camera;

    public GameObject m_carModel;

    public float minYaw;

    private float m_percent;

    private float sensivity = 0.4f;

    private float easing = 0.03f;

    private int maxPitchUp = 22;

    private int maxPitchDown = 20;

    private int weight = 1;

    /// <summary>
    /// pitchS and yawS are added only when angles are written to the transform; pitch and yaw
    /// themselves stay without them.
    /// </summary>
    private float pitchS = 20f;

    private float pitchTarget = -20f;

    private float yawS = 10f;

    private float yaw = 15f;

    private float yawTarget = -100f;

    public bool boolFlagAutoRot = true;

    public float smoothTime = 0.1f;

    public float m_sideFOV = 30f;

    public float m_frontBackFOV = 20f;

    public float maxYaw = 90f;

    private void Start()
    {
        oldQuat = default(Quaternion);
        rotating = false;
        pointer = new Vector2(0f, 0f);
        lastPointer = new Vector2(0f, 0f);
        // This start pose has no pitchS or yawS offset; the first easing step in Update adds them.
        base.gameObject.transform.eulerAngles = new Vector3(pitch, yaw, 0f);
        // A rotateEnd of 0 makes the idle time huge, so auto-rotation runs from the start until
        // the first drag ends.
        rotateEnd = 0;
        // -1 means that no finger is being tracked.
        touchInd = -1;
    }

    private void onMouseDown()
    {
        rotating = true;
        pointer.x = Input.mousePosition.x;
        pointer.y = Input.mousePosition.y;
        lastPointer.x = pointer.x;
        lastPointer.y = pointer.y;
    }

    private void onMouseMove()
    {
        pointer.x = Input.mousePosition.x;
        pointer.y = Input.mousePosition.y;
    }

    /// <summary>
    /// Whole seconds from the Unix epoch tick count on the local clock, truncated to int; only
    /// differences between two of these values are used.
    /// </summary>
    private int getNowTimestamp()
    {
        return (int)ConvertToTimestamp(DateTime.Now);
    }

    private void onMouseUp()
    {
        rotating = false;
        rotateEnd = getNowTimestamp();
    }

    private long ConvertToTimestamp(DateTime value)
    {
        return (value.Ticks - 621355968000000000L) / 10000000;
    }

    public void onTouchStart()
    {
        if (Input.touchCount <= 1)
        {
            rotating = true;
            // A second start while a finger is tracked keeps the first finger, though rotating is
            // still set.
            if (touchInd != -1 || Input.touches.Length == 0)
            {
                return;
            }

            Touch touch = Input.touches[0];
            touchInd = touch.fingerId;
            pointer.x = touch.position.x;
            pointer.y = touch.position.y;
            lastPointer.x = pointer.x;
            lastPointer.y = pointer.y;
        }
    }

    public void onTouchMove()
    {
        if (Input.touchCount > 1)
        {
            return;
        }

        // Follows only the finger recorded in onTouchStart; other touches are ignored.
        for (int i = 0; i < Input.touches.Length; i++)
        {
            Touch touch = Input.touches[i];
            if (touch.fingerId == touchInd)
            {
                pointer.x = touch.position.x;
                pointer.y = touch.position.y;
                break;
            }
        }
    }

    public void onTouchEnd()
    {
        rotating = false;
        rotateEnd = getNowTimestamp();
        touchInd = -1;
    }

    public void touchControl()
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                onTouchStart();
            }
        }

        for (int j = 0; j < Input.touchCount; j++)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                onTouchEnd();
            }
        }

        for (int k = 0; k < Input.touchCount; k++)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                onTouchMove();
            }
        }
    }

    public void mouseControl()
    {
        // Mouse input over a UI element is ignored entirely, so a press that starts on UI never
        // begins a drag.
        if (!EventSystem.current.IsPointerOverGameObject())
        {
            if (Input.GetMouseButtonDown(0))
            {
                onMouseDown();
            }

            if (Input.GetMouseButtonUp(0))
            {
                onMouseUp();
            }

            if (Input.GetAxis("Mouse X") != 0f || Input.GetAxis("Mouse Y") != 0f)
            {
                onMouseMove();
            }
        }
    }

    private void Update()
    {
        // Touch handling is skipped while pointer 0 is over UI, but the rotation step below still
        // runs.
        if (!EventSystem.current.IsPointerOverGameObject(0))
        {
            // distanceDiff is positive when the fingers move closer, which widens the view.
            // Example: fingers 300 px apart last frame and 250 px now give 50, so fieldOfView
            // grows by 5 (clamped to 15..80) or orthographicSize grows by 0.5 (floor 0.1).
            if (Input.touchCount == 2)
            {
                Touch touchZero = Input.GetTouch(0);
                Touch touchOne = Input.GetTouch(1);
                Vector2 touchZeroPrev = touchZero.position - touchZero.deltaPosition;
                Vector2 touchOnePrev = touchOne.position - touchOne.deltaPosition;
                float prevDistance = (touchZeroPrev - touchOnePrev).magnitude;
                float currentDistance = (touchZero.position - touchOne.position).magnitude;
                float distanceDiff = prevDistance - currentDistance;
                if (Camera.orthographic)
                {
                    Camera.orthographicSize += distanceDiff * 0.01f;
                    Camera.orthographicSize = Mathf.Max(Camera.orthographicSize, 0.1f);
                }
                else
                {
                    Camera.fieldOfView += distanceDiff * 0.1f;
                    Camera.fieldOfView = Mathf.Clamp(Camera.fieldOfView, 15f, 80f);
                }
            }

            for (int i = 0; i < Input.touchCount; i++)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began && !EventSystem.current.IsPointerOverGameObject(0))
                {
                    onTouchStart();
                }
            }

            for (int j = 0; j < Input.touchCount; j++)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Ended && !EventSystem.current.IsPointerOverGameObject(0))
                {
                    onTouchEnd();
                }
            }

            for (int k = 0; k < Input.touchCount; k++)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Moved && !EventSystem.current.IsPointerOverGameObject(0))
                {
                    onTouchMove();
                }
            }
        }

        if (!base.enabled)
        {
            return;
        }

        // Drag deltas are taken as lastPointer minus pointer, then lastPointer catches up so each
        // pixel counts once. Example: moving 50 px right gives dx -50 and raises yawTarget by 20;
        // moving 50 px up gives dy -50 and lowers pitchTarget by 20, kept within -22..20.
        if (rotating)
        {
            float dx = lastPointer.x - pointer.x;
            float dy = lastPointer.y - pointer.y;
            pitchTarget = Mathf.Max(-maxPitchUp, Mathf.Min(maxPitchDown, pitchTarget + dy * sensivity));
            yawTarget -= dx * sensivity;
            lastPointer.x = pointer.x;
            lastPointer.y = pointer.y;
        }
        else if (getNowTimestamp() - rotateEnd > 10 && boolFlagAutoRot)
        {
            // After more than 10 idle seconds the integer quotient is already at least 5, so Min
            // yields 1 and yawTarget falls at the full 10 degrees per second. Together with the
            // clamp below, the drift stops at minYaw.
            yawTarget -= 10f * Time.deltaTime * Mathf.Min(1f, (getNowTimestamp() - rotateEnd - 1) / 2);
        }

        yawTarget = Mathf.Clamp(yawTarget, minYaw, maxYaw);

        // Easing runs only while the summed gap exceeds 0.1 degree. Example: yaw 15 heading to
        // target 0 with easing 0.03 becomes 14.55, then about 14.11, closing 3% of the gap per
        // frame.
        if (Mathf.Abs(pitch - pitchTarget) + Mathf.Abs(yaw - yawTarget) > 0.1)
        {
            pitch += (pitchTarget - pitch) * easing;
            yaw += (yawTarget - yaw) * easing;
            yaw = Mathf.Clamp(yaw, minYaw, maxYaw);
            oldQuat = base.transform.rotation;
            base.transform.eulerAngles = new Vector3(pitch + pitchS, yaw + yawS, 0f);
            // Slerp with weight 1 returns the rotation just set, so the final rotation equals the
            // offset euler angles.
            oldQuat = Quaternion.Slerp(oldQuat, base.gameObject.transform.rotation, weight);
            base.transform.rotation = oldQuat;
        }
    }

    private void FieldOfView()
    {
        // m_percent is the absolute cosine between the camera direction and the car's forward
        // axis: 0 seen from the side, 1 from the front or back.
        Vector3 toCam = (Camera.transform.position - m_carModel.transform.position).normalized;
        m_percent = Mathf.Abs(Vector3.Dot(toCam, m_carModel.transform.forward));
        if (m_percent >= 0.2 || m_percent <= 0.4)
        {
            m_percent *= 0.4f;
        }

        if (m_percent >= 0.2 && m_percent <= 0.4)
        {
            // Example: m_percent 0.3 sets easing to 0.06, twice the default speed.
            easing = m_percent * 2f / 10f;
        }

        // After the 0.4 scaling, the Lerp moves at most 40% of the way from m_sideFOV toward
        // m_frontBackFOV. Example: a front view gives 1, scaled to 0.4, so FOV = 30 + (20 - 30) *
        // 0.4 = 26.
        Camera.fieldOfView = Mathf.Lerp(m_sideFOV, m_frontBackFOV, m_percent);
    }
}
