/*
 * Orbits this object and its camera around a car from mouse or single-finger drags, with
 * two-finger pinch zoom and an idle auto-spin. Input handlers only record the pointer position and
 * whether a drag is active. Update turns the pointer delta into clamped pitch and yaw targets and
 * eases the real angles toward them each frame. SetDiskObserve and SetDiskObserveBrakes fly the
 * rig to the wheel nearest the camera and back, saving the pose from before the flight.
 * ObserveTick animates these flights along curves, and while a flight or close-up is active it
 * makes Update skip all orbit handling.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class Rotation : MonoBehaviour
{
	/// <summary>
	/// Degrees of target pitch or yaw per pixel of drag; a 50-pixel drag turns the target by 20
	/// degrees.
	/// </summary>
	private float sensivity = 0.4f;
	/// <summary>
	/// Fraction of the remaining angle covered each frame in Update; with 0.03 a 10-degree gap
	/// shrinks by 0.3 degrees on the next frame.
	/// </summary>
	private float easing = 0.03f;
	/// <summary>
	/// Bounds for pitchTarget: Update clamps it to the range -22 through 23.
	/// </summary>
	private int maxPitchUp = 22;
	private int maxPitchDown = 23;
	/// <summary>
	/// Slerp factor in Update; at 1 the blend returns the newly written rotation unchanged.
	/// </summary>
	private int weight = 1;
	public float fovCorrection;
	public bool boolFlagAutoRot = true;

	/// <summary>
	/// pitchS and yawS are fixed offsets added when the rotation is written, so pitch 0 and yaw 0
	/// face 23 and 10 degrees.
	/// </summary>
	private float pitchS = 23;
	/// <summary>
	/// The starting targets differ from pitch and yaw, so the rig eases toward them as soon as
	/// Update runs.
	/// </summary>
	private float pitchTarget = -20;
	private float yawS = 10;
	private float yaw = 15;
	private float yawTarget = -100;

	private bool rotating = false;

	/// <summary>
	/// Seconds timestamp from getNowTimestamp taken when the last drag ended; it stays 0 until a
	/// drag ends, so auto-spin can run from the first frame.
	/// </summary>
	private int rotateEnd = 0;

	/// <summary>
	/// fingerId of the finger driving the drag, or -1 when no finger is tracked.
	/// </summary>
	private int touchInd = -1;
	private Quaternion oldQuat;

	private float pitch = 0;

	/// <summary>
	/// None is free orbit, Starting is the flight to a wheel, Observing is parked at the wheel, and
	/// Exiting is the flight back.
	/// </summary>
	public enum ObservingMode : int {
		None = 0,
		Starting = 1,
		Observing = 2,
		Exiting = 3
	}

	public float zoomSens = 0.1f;
	public Material TransparentDiskMaterial;

	/// <summary>
	/// pointer is the latest input position and lastPointer is where Update last consumed it, so
	/// their difference is the drag since the previous frame.
	/// </summary>
	private Vector2 pointer = new Vector2(0, 0);
	private Vector2 lastPointer = new Vector2(0, 0);

	public float smoothTime = 0.1f;

	public Camera Camera;

	public GameObject m_carModel;
	private Camera cameraMain;
	public float m_sideFOV = 30;
	public float m_frontBackFOV = 20;
	float m_percent;

	public UnityEngine.XR.iOS.EnableAd enableArScript;

	#region Observing
	public AnimationCurve MovingCurve;
	public AnimationCurve RotatingCurve;
	public AnimationCurve MovingExitCurve;
	public AnimationCurve RotatingExitCurve;

	GameObject ObservableDisk;

	public ObservingMode ObserveMode = ObservingMode.None;
	public float ObserveEnteringTime = 1.5f;
	public float ObserveExitingTime = 0.5f;
	/// <summary>
	/// DistanceToWheel offsets along the wheel's negated right axis and the X values along its
	/// forward axis; the Camera variant only aims the view, and the Brakes set replaces all three
	/// in SetDiskObserveBrakes.
	/// </summary>
	public float DistanceToWheel = 1f;
	public float DistanceToXWheel = -0.3f;
	public float DistanceToXWheelCamera = -0.3f;
	public float DistanceToWheelBrakes = 1f;
	public float DistanceToXWheelBrakes = -0.3f;
	public float DistanceToXWheelCameraBrakes = -0.3f;

	/// <summary>
	/// Saved fields hold the pose from before a flight and Target fields the pose at the wheel; the
	/// exit flight reuses them in reverse.
	/// </summary>
	Vector3 TargetPosition;
	Vector3 TargetCameraPosition;
	Quaternion TargetRotation;
	Vector3 SavedPosition;
	Vector3 SavedCameraPosition;
	float SavedCameraFov;
	Quaternion SavedRotation;
	public float TargetCameraFov = 60f;
	/// <summary>
	/// Parallel arrays filled by SetDiskObserveBrakes with one slot per renderer in
	/// GetComponentsInChildren order; more than 30 renderers would run past their end.
	/// </summary>
	public string[] shaders = new string[30];
	public Material[] materials = new Material[30];
	#endregion

	/// <summary>
	/// Level time at which the current flight ends; set back to 0 when an exit flight finishes.
	/// </summary>
	private float EndTime;

	public GameObject nearestWheel;
	public bool brakes;

	/// <summary>
	/// Applies the starting angles (0, 15) without the pitchS and yawS offsets; Update adds those
	/// once easing begins.
	/// </summary>
	void Start()
	{
		cameraMain = Camera.main;

		oldQuat = new Quaternion();
		rotating = false;
		pointer = new Vector2(0, 0);
		lastPointer = new Vector2(0, 0);
		transform.eulerAngles = new Vector3(pitch, yaw, 0);
		rotateEnd = 0;
		touchInd = -1;
	}

	void onMouseDown()
	{
		rotating = true;
		pointer.x = Input.mousePosition.x;
		pointer.y = Input.mousePosition.y;
		lastPointer.x = pointer.x;
		lastPointer.y = pointer.y;
	}

	void onMouseMove()
	{
		pointer.x = Input.mousePosition.x;
		pointer.y = Input.mousePosition.y;
	}
	/// <summary>
	/// Whole seconds from ConvertToTimestamp, cast to int; only differences between these values
	/// are used.
	/// </summary>
	int getNowTimestamp()
	{
		return (int)ConvertToTimestamp(System.DateTime.Now);
	}

	void onMouseUp()
	{
		rotating = false;
		rotateEnd = getNowTimestamp();
	}

	/// <summary>
	/// Subtracts the tick count of the Unix epoch and divides by 10,000,000 ticks per second,
	/// truncating to whole seconds.
	/// </summary>
	long ConvertToTimestamp(DateTime value)
	{
		long ticks197001 = 621355968000000000;
		long secondsTicks = 10000000;
		long elapsedTicks = value.Ticks - ticks197001;
		long elapsedSeconds = elapsedTicks / secondsTicks;
		return elapsedSeconds;
	}

	/// <summary>
	/// Ignored while two or more fingers are down, since those drive pinch zoom; if a finger is
	/// already tracked it keeps the drag, although rotating is still set.
	/// </summary>
	public void onTouchStart()
	{
		if (Input.touchCount > 1) return;
		rotating = true;
		if (touchInd != -1 || Input.touches.Length == 0) return;
		Touch t = Input.touches[0];
		// pointer and lastPointer start equal, so the first frame after touch-down gives a zero drag delta
		// instead of a jump from an old position.
		touchInd = t.fingerId;
		pointer.x = t.position.x;
		pointer.y = t.position.y;
		lastPointer.x = pointer.x;
		lastPointer.y = pointer.y;
	}

	/// <summary>
	/// Moves pointer only for the tracked finger; other fingers are ignored.
	/// </summary>
	public void onTouchMove()
	{
		if (Input.touchCount > 1) return;
		for (int i = 0; i < Input.touches.Length; ++i)
		{
			Touch t = Input.touches[i];
			if (t.fingerId == touchInd)
			{
				pointer.x = t.position.x;
				pointer.y = t.position.y;
				return;
			}
		}
	}

	/// <summary>
	/// Ends the drag and frees the tracked finger so the next touch-down can claim it.
	/// </summary>
	public void onTouchEnd()
	{
		rotating = false;
		rotateEnd = getNowTimestamp();
		touchInd = -1;
	}

	/// <summary>
	/// Dispatches the first touch's phase to the start, end and move handlers in that order.
	/// </summary>
	public void touchControl()
	{
		for (int i = 0; i < Input.touchCount; ++i)
		{
			if (Input.GetTouch(0).phase == TouchPhase.Began)
			{
				onTouchStart();
			}
		}

		for (int i = 0; i < Input.touchCount; ++i)
		{
			if (Input.GetTouch(0).phase == TouchPhase.Ended)
			{
				onTouchEnd();
			}
		}


		for (int i = 0; i < Input.touchCount; ++i)
		{
			if (Input.GetTouch(0).phase == TouchPhase.Moved)
			{
				onTouchMove();
			}
		}
	}


	/// <summary>
	/// Clicks and moves over UI elements are ignored, so dragging a control does not spin the car.
	/// </summary>
	public void mouseControl()
	{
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
			if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
			{
				onMouseMove();
			}
		}
	}

	#region Observing
	/// <summary>
	/// Picks the nearest of the four installed disks by straight-line distance; returns null only
	/// if no distance is below float.MaxValue.
	/// </summary>
	private GameObject FindNearestWheel(Vector3 to)
	{
		GameObject[] wheels = new GameObject[4] {
			RootContainer.RC.instalDisks.FL,
			RootContainer.RC.instalDisks.FR,
			RootContainer.RC.instalDisks.BL,
			RootContainer.RC.instalDisks.BR
		};
		int minI = -1;
		float minDist = float.MaxValue;
		for (int i = 0; i < wheels.Length; i++)
		{
			float dist = Vector3.Distance(to, wheels[i].transform.position);
			if (dist < minDist)
			{
				minDist = dist;
				minI = i;
			}
		}
		if (minI == -1) return null;
		return wheels[minI];
	}

	/// <summary>
	/// Entering is accepted only from None, so a call during a flight or close-up is ignored;
	/// leaving runs from any mode and starts an exit flight back to the saved pose.
	/// </summary>
	public void SetDiskObserve(bool observe)
	{
		if (observe && ObserveMode == ObservingMode.None)
		{
			GameObject to = FindNearestWheel(this.Camera.transform.position);

			if (to == null) return;
			nearestWheel = to;
			// With brakes set, the disk stays hidden for the whole visit and is shown again on
			// exit.
			if (brakes)
				nearestWheel.SetActive(false);
			SavedPosition = this.transform.position;
			SavedRotation = this.transform.rotation;
			SavedCameraPosition = this.Camera.transform.localPosition;
			SavedCameraFov = this.Camera.fieldOfView;
			Vector3 TargetWheelPoint = to.transform.position;
			Vector3 ToRight = -to.transform.right;
			Vector3 ToForward = to.transform.forward;
			// Example: DistanceToWheel 1 and DistanceToXWheel -0.3 place the rig 1 unit along the
			// disk's negated right axis and 0.3 units back along its forward axis.
			Vector3 TargetWheelPointOffset = ToRight * this.DistanceToWheel + ToForward * this.DistanceToXWheel;
			Vector3 TargetWheelPointOffsetForCamera = ToRight * this.DistanceToWheel + ToForward * this.DistanceToXWheelCamera;

			this.TargetPosition = TargetWheelPoint + TargetWheelPointOffset;
			// A zero local position puts the camera on the rig's pivot at the wheel.
			this.TargetCameraPosition = Vector3.zero;
			// Looking along the negated offset points the view back toward the disk.
			this.TargetRotation = Quaternion.LookRotation(-TargetWheelPointOffsetForCamera);
			this.EndTime = Time.timeSinceLevelLoad + ObserveEnteringTime - Time.deltaTime;

			this.ObserveMode = ObservingMode.Starting;

			this.ObservableDisk = to;

			// Freezing the targets at the current angles keeps the orbit from easing toward old
			// targets after the exit flight.
			this.yawTarget = yaw;
			this.pitchTarget = pitch;
		}
		else if (!observe)
		{
			// The current pose becomes Target; ObserveTick then blends with 1 minus the curve
			// value, so the rig moves from here back to the Saved pose.
			this.TargetPosition = this.transform.position;
			TargetCameraPosition = this.Camera.transform.localPosition;
			TargetRotation = this.transform.rotation;
			if (brakes)
				nearestWheel.SetActive(true);
			brakes = false;
			this.EndTime = Time.timeSinceLevelLoad + ObserveExitingTime - Time.deltaTime;

			this.ObserveMode = ObservingMode.Exiting;

			this.ObservableDisk = null;
		}
	}

	/// <summary>
	/// Same flight as SetDiskObserve with the Brakes distances, but instead of hiding the disk it
	/// swaps its renderers to a see-through material unless the AR script reports enabled. Leaving
	/// restores materials on nearestWheel, so it needs an earlier entering call to have set it.
	/// </summary>
	public void SetDiskObserveBrakes(bool observe)
	{
		if (observe && ObserveMode == ObservingMode.None)
		{
			GameObject to = FindNearestWheel(this.Camera.transform.position);

			if (to == null) return;
			nearestWheel = to;

			int i = 0;
			if (!enableArScript.isEnabled)
			{
				foreach (var child in nearestWheel.GetComponentsInChildren<Renderer>())
				{
					shaders[i] = child.material.shader.name;
					materials[i] = child.material;
					child.material = TransparentDiskMaterial;
					// Alpha 0.3 keeps the color but lets the brake behind the disk show.
					child.material.color = new Color (child.material.color.r, child.material.color.g, child.material.color.b, 0.3f);
					i++;
				}
			}
			SavedPosition = this.transform.position;
			SavedRotation = this.transform.rotation;
			SavedCameraPosition = this.Camera.transform.localPosition;
			SavedCameraFov = this.Camera.fieldOfView;
			Vector3 TargetWheelPoint = to.transform.position;
			Vector3 ToRight = -to.transform.right;
			Vector3 ToForward = to.transform.forward;
			Vector3 TargetWheelPointOffset = ToRight * this.DistanceToWheelBrakes + ToForward * this.DistanceToXWheelBrakes;
			Vector3 TargetWheelPointOffsetForCamera = ToRight * this.DistanceToWheelBrakes + ToForward * this.DistanceToXWheelCameraBrakes;

			this.TargetPosition = TargetWheelPoint + TargetWheelPointOffset;
			this.TargetCameraPosition = Vector3.zero;
			this.TargetRotation = Quaternion.LookRotation(-TargetWheelPointOffsetForCamera);
			this.EndTime = Time.timeSinceLevelLoad + ObserveEnteringTime - Time.deltaTime;

			this.ObserveMode = ObservingMode.Starting;

			this.ObservableDisk = to;
		}
		else if (!observe)
		{
			this.TargetPosition = this.transform.position;
			TargetCameraPosition = this.Camera.transform.localPosition;
			TargetRotation = this.transform.rotation;
			int i = 0;
			if (!enableArScript.isEnabled)
			{
				foreach (var child in nearestWheel.GetComponentsInChildren<Renderer>())
				{
					// Materials are matched to renderers by index, so the child renderers must
					// come back in the same order and count as when they were saved.
					child.material = materials[i];
					child.material.color = new Color (child.material.color.r, child.material.color.g, child.material.color.b, child.material.color.a);
					i++;
				}
			}
			this.EndTime = Time.timeSinceLevelLoad + ObserveExitingTime - Time.deltaTime;

			this.ObserveMode = ObservingMode.Exiting;

			this.ObservableDisk = null;
		}
	}

	/// <summary>
	/// Returns true whenever Update must skip orbiting: during both flights and while Observing,
	/// where neither branch runs. Progress is 1 - TimeLeft; with ObserveEnteringTime 1.5, 0.75
	/// seconds in gives TimeLeft 0.5 and the curves are evaluated at 0.5.
	/// </summary>
	bool ObserveTick()
	{
		if (this.ObserveMode == ObservingMode.None) return false;
		if (this.EndTime <= 0) return false;
		float TimeLeft = -1;
		if (this.ObserveMode == ObservingMode.Starting)
		{
			TimeLeft = (this.EndTime - Time.timeSinceLevelLoad) / this.ObserveEnteringTime;
			// Outside 0 to 1 the flight is over; no final pose is written, so the rig stays where
			// the previous tick left it.
			if (TimeLeft < 0 || TimeLeft > 1)
			{
				this.ObserveMode = ObservingMode.Observing;
				return true;
			}
			float TimeUp = 1 - TimeLeft;
			float LerpTimeMove = MovingCurve.Evaluate(TimeUp);
			float LerpTimeRotate = RotatingCurve.Evaluate(TimeUp);
			// Unclamped blends let a curve that overshoots 1 carry the pose past the target.
			this.transform.position = Vector3.LerpUnclamped(this.SavedPosition, this.TargetPosition, LerpTimeMove);
			this.Camera.transform.localPosition = Vector3.LerpUnclamped(this.SavedCameraPosition, this.TargetCameraPosition, LerpTimeMove);
			this.Camera.fieldOfView = Mathf.LerpUnclamped(this.SavedCameraFov, this.TargetCameraFov, LerpTimeMove);
			this.transform.rotation = Quaternion.SlerpUnclamped(this.SavedRotation, this.TargetRotation, LerpTimeRotate);
		}
		else if (this.ObserveMode == ObservingMode.Exiting)
		{
			TimeLeft = (this.EndTime - Time.timeSinceLevelLoad) / this.ObserveExitingTime;
			if (TimeLeft < 0 || TimeLeft > 1)
			{
				// Back in None; this frame still returns true, so orbiting resumes on the next
				// frame.
				this.ObserveMode = ObservingMode.None;
				this.EndTime = 0;
				return true;
			}
			float TimeUp = 1 - TimeLeft;
			float LerpTimeMove = MovingExitCurve.Evaluate(TimeUp);
			float LerpTimeRotate = RotatingExitCurve.Evaluate(TimeUp);
			this.transform.position = Vector3.LerpUnclamped(this.SavedPosition, this.TargetPosition, 1 - LerpTimeMove);
			this.Camera.transform.localPosition = Vector3.LerpUnclamped(this.SavedCameraPosition, this.TargetCameraPosition, 1 - LerpTimeMove);
			this.Camera.fieldOfView = Mathf.LerpUnclamped(this.SavedCameraFov, this.TargetCameraFov, 1 - LerpTimeMove);
			this.transform.rotation = Quaternion.SlerpUnclamped(this.SavedRotation, this.TargetRotation, 1 - LerpTimeRotate);
		}
		return true;
	}
	#endregion

	void Update()
	{
		// Flights and the wheel close-up own the transform, so orbit and zoom input are skipped
		// entirely.
		if (ObserveTick()) return;
		if (transform.eulerAngles.x < 0)
			transform.eulerAngles = new Vector3(0f, transform.eulerAngles.y, transform.eulerAngles.z);

		// Pointer id 0 tests the first touch against UI elements.
		if (!EventSystem.current.IsPointerOverGameObject(0))
		{
			// Pinch zoom: difference is how much the finger spacing shrank since the last frame.
			// Spreading from 200 to 250 pixels gives -50, and times zoomSens 0.1 the field of view
			// narrows by 5 degrees, kept within 15 to 80.
			if (Input.touchCount == 2)
			{
				Touch touchZero = Input.GetTouch(0);
				Touch touchOne = Input.GetTouch(1);

				Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
				Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

				float prevMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude;
				float currentMagnitude = (touchZero.position - touchOne.position).magnitude;

				float difference = prevMagnitude - currentMagnitude;

				if (Camera.orthographic)
				{
					Camera.orthographicSize += difference * zoomSens;
					Camera.orthographicSize = Mathf.Max(Camera.orthographicSize, 0.1f);
				}
				else
				{
					Camera.fieldOfView += difference * zoomSens;
					Camera.fieldOfView = Mathf.Clamp(Camera.fieldOfView, 15, 80);
				}
			}

			// Same phase dispatch as touchControl, with each call also refused over UI.
			for (int i = 0; i < Input.touchCount; ++i)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Began && !EventSystem.current.IsPointerOverGameObject(0))
				{
					onTouchStart();
				}
			}

			for (int i = 0; i < Input.touchCount; ++i)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Ended && !EventSystem.current.IsPointerOverGameObject(0))
				{
					onTouchEnd();
				}
			}

			for (int i = 0; i < Input.touchCount; ++i)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Moved && !EventSystem.current.IsPointerOverGameObject(0))
				{
					onTouchMove();
				}
			}
		}

		if (!this.enabled)
			return;
		// Without a drag, auto-spin needs boolFlagAutoRot and more than 10 seconds since
		// rotateEnd; the integer (elapsed - 1) / 2 is then at least 5, so the Min gives 1 and
		// yawTarget drifts 10 degrees per second.
		if (rotating)
		{
			// Deltas are last minus current, so dragging right raises yawTarget and dragging up
			// lowers pitchTarget; pitchTarget 20 with dy 10 gives 24, clamped to 23.
			float dx = lastPointer.x - pointer.x;
			float dy = lastPointer.y - pointer.y;
			pitchTarget = Mathf.Max(-maxPitchUp, Mathf.Min(maxPitchDown, pitchTarget + dy * sensivity));
			yawTarget -= dx * sensivity;
			lastPointer.x = pointer.x;
			lastPointer.y = pointer.y;
		}
		else
		if (((getNowTimestamp() - rotateEnd) > 10) && boolFlagAutoRot)
			yawTarget -= 10 * Time.deltaTime * Mathf.Min(1.0f, (getNowTimestamp() - rotateEnd - 1) / 2);

		// Once pitch and yaw together sit within 0.1 degrees of their targets, the transform is
		// left untouched.
		if (Mathf.Abs(pitch - pitchTarget) + Mathf.Abs(yaw - yawTarget) > 0.1)
		{
			pitch += (pitchTarget - pitch) * easing;
			yaw += (yawTarget - yaw) * easing;
			oldQuat = transform.rotation;
			// pitchS and yawS are added here, and the Slerp with weight 1 returns this new
			// rotation.
			transform.eulerAngles = new Vector3(pitch + pitchS, yaw + yawS, 0);
			oldQuat = Quaternion.Slerp(oldQuat, gameObject.transform.rotation, weight);
			transform.rotation = oldQuat;
		}
	}



	/// <summary>
	/// Sets the camera's field of view by lerping from m_sideFOV to m_frontBackFOV by m_percent,
	/// which starts as the absolute dot product of the car's forward axis and the direction to the
	/// camera.
	/// </summary>
	void FieldOfView()
	{
		Vector3 toCam = Camera.transform.position - m_carModel.transform.position;
		toCam.Normalize();
		m_percent = Mathf.Abs(Vector3.Dot(toCam, m_carModel.transform.forward));  //calculating angle between Car and Camera;
		if (m_percent >= 0.2 || m_percent <= 0.4)          //Value where we want to start the FOV change;
		{
			m_percent *= 0.4f;
		}
		if (m_percent >= 0.2 && m_percent <= 0.4)          //Value where we want to start the FOV change;
		{
			easing = (m_percent * 2f / 10);
		}
		Camera.fieldOfView = Mathf.Lerp(m_sideFOV, m_frontBackFOV, m_percent);
	}
}
