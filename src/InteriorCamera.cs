using UnityEngine;
using UnityEngine.UI;
using Pelvavik.TouchInput;

/// <summary>
/// Rotates this object by touch drag; a tap picks the interior mark under it.
/// </summary>
public class InteriorCamera : MonoBehaviour
{
    public Camera cam;
    public Vector2 sensetivity;
    public float damp;
    private Vector3 targetAngle;

    public InteriorCamera()
    {
        this.sensetivity = new Vector2(50f, 50f);
        this.damp = 50f;
        this.targetAngle = Vector3.zero;
    }

    private void Start()
    {
        // Handlers are added here and removed in OnDestroy.
        TouchInput.Instance.OnTap += this.OnTap;
        TouchInput.Instance.OnDrag += this.OnDrag;
    }

    private void OnDestroy()
    {
        // A replaced interior's camera lets go, so its handler cannot break the taps and drags of
        // the next one.
        if (TouchInput.Instance != null)
        {
            TouchInput.Instance.OnTap -= this.OnTap;
            TouchInput.Instance.OnDrag -= this.OnDrag;
        }
    }

    private void OnTap(TouchEvent<TapData> tapData)
    {
        this.ResolveClickedMark(tapData.data.CurrentPosition);
    }

    protected void OnDrag(TouchEvent<DragData> dragData)
    {
        if (dragData.phase != Pelvavik.TouchInput.TouchPhase.Proceed)
        {
            return;
        }
        Vector2 turn = Vector2.Scale(dragData.data.Direction, this.sensetivity);
        // Drag X turns about Y and drag Y about X; the angle is also kept so Update can ease it
        // out after the drag.
        this.targetAngle = new Vector3(turn.y, -turn.x, 0f);
        this.targetAngle.z = 0f;
        base.transform.localEulerAngles += this.targetAngle;
    }

    protected void Update()
    {
        // Each frame the leftover angle is scaled by damp*deltaTime. Example: 50 * 0.016 = 0.8, so
        // it shrinks 20% per frame at 60 fps; a slow frame where the factor reaches 1 ends the
        // ease-out instead of letting the angle grow.
        float factor = this.damp * Time.deltaTime;
        this.targetAngle = this.targetAngle * (factor < 1f ? factor : 0f);
        this.targetAngle.z = 0f;
        base.transform.localEulerAngles += this.targetAngle;
    }

    private void ResolveClickedMark(Vector2 currentPosition)
    {
        // The tap position is treated as a viewport point in the range 0 to 1.
        Ray ray = this.cam.ViewportPointToRay(currentPosition);
        RaycastHit hit;
        // Only colliders on the InteriorNodeMark layer are hit, the layer InteriorMark sets in
        // Awake.
        if (!Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("InteriorNodeMark")))
        {
            Debug.Log("Nothing found");
            return;
        }
        InteriorMark interiorMark = null;
        Collider collider = hit.collider;
        if (collider == null || collider.transform == null || (interiorMark = collider.transform.GetComponent<InteriorMark>()) == null)
        {
            Debug.Log("No mark found");
        }
        else
        {
            interiorMark.Tap();
        }
    }

    public void InitFrom(InteriorObject interiorObj)
    {
        if (interiorObj == null)
        {
            return;
        }
        this.cam.transform.position = interiorObj.CameraTransform.position;
        this.cam.transform.rotation = interiorObj.CameraTransform.rotation;
    }
}
