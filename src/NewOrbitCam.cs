/*
 * Orbits a camera around Target on two pivots and zooms it by pinch, once per physics step.
 * One-finger drags, ignored while pointer 0 is over UI, feed clamped yaw and pitch targets that
 * are eased onto HorizontalPivot and VerticalPivot. The camera's distance then follows its angles
 * to Target's axes plus an inertia term from yaw speed, and the camera is slerped to look just
 * below Target. The calls in FixedUpdate keep their order because each one reads state the
 * previous one wrote.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using DG.Tweening;

public class NewOrbitCam : MonoBehaviour {

	[Range( 0f, 10f )]
	public float Inertia = 0.1f;
	[Range( 0.1f, 10f )]
	public float HorizontalWeight = 1f;
	[Range( 0.1f, 10f )]
	public float VerticalWeight = 1f;
	[Range( 0f, 6f )]
	public float TargetOffset = 4f;
	[Range( 0f, 90f )]
	public float VerticalUpAngle = 60f;
	[Range( -15f, 0f )]
	public float VerticalDownAngle = -15f;

	public float MouseSensivity = 5f;

	public Transform Target;
	public Transform HorizontalPivot;
	public Transform VerticalPivot;
	public Transform Camera;

	[HideInInspector]
	public bool HasPanel{ get; set; }

	public float perspectiveZoomSpeed = 0.001f;  
	public float orthoZoomSpeed = 0.5f;        
	public Camera cam;

	private float 			targetYAngle;
	private float 			targetXAngle;
	/// <summary>
	/// Smoothed per-step change of the yaw target, read by setCameraPosition to push the camera
	/// outward while turning.
	/// </summary>
	private float 			rotationSpeed;
	private float 			verticalOffset;
	private Quaternion 		cameraRotation;

	private void Start() {
		this.targetXAngle = this.VerticalPivot.eulerAngles.x;
		this.targetYAngle = this.HorizontalPivot.eulerAngles.y;
		this.cameraRotation = this.Camera.rotation;
	}

	private void FixedUpdate() {
		Vector3 moveVector = Vector3.zero;
		// While pointer 0 is over UI, moveVector stays zero, but the rig below still eases toward
		// its last targets.
		if ( !EventSystem.current.IsPointerOverGameObject( 0 ) )
		{
			if ( Input.touchCount == 1 ) {
				moveVector = getMoveVectorMobile();
			} 

			if( Input.touchCount == 2 )
			{
				Touch touchZero = Input.GetTouch( 0 );
				Touch touchOne = Input.GetTouch( 1 );

				// Find the position in the previous frame of each touch.
				Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
				Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

				// Find the magnitude of the vector (the distance) between the touches in each frame.
				float prevMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude;
				float currentMagnitude = (touchZero.position - touchOne.position).magnitude;

				// Find the difference in the distances between each frame.
				float difference = prevMagnitude - currentMagnitude;

				// The difference is positive when the fingers close: 300 px apart last frame and
				// 250 now gives 50, which adds 0.05 degrees at the default perspectiveZoomSpeed,
				// so pinching in zooms out.
				if ( cam.orthographic )
				{
					cam.orthographicSize += difference * orthoZoomSpeed;
					cam.orthographicSize = Mathf.Max( cam.orthographicSize, 0.1f );
				}
				else
				{ 
					cam.fieldOfView += difference * perspectiveZoomSpeed;
					cam.fieldOfView = Mathf.Clamp( cam.fieldOfView, 30, 60);
				}
			}
		}
		rotateCameraPivot( moveVector );
		setCameraPosition( calcCameraPosition( this.HorizontalPivot.eulerAngles.y, this.VerticalPivot.localEulerAngles.x ) );
		rotateCameraToTarget();
	}

	/// <summary>
	/// Coroutines can't start on an inactive object, so the call is dropped then. StopAllCoroutines
	/// cancels any pending change so the latest call wins; showing applies next frame and hiding
	/// after 0.1 s.
	/// </summary>
	public void SetHasPanel( bool value )
	{
		if ( gameObject.activeSelf )
		{
			StopAllCoroutines();
			StartCoroutine( setHasPanel( value, value ? 0f : 0.1f ) );
		}
	}


	IEnumerator setHasPanel( bool value, float delay )
	{
		yield return new WaitForSeconds( delay );
		this.HasPanel = value;
	}

	private Vector3 getMoveVectorStandalone() {
		Vector3 moveVector = Vector3.zero;
		float xMouse = Input.GetAxis( "Mouse X" );
		float yMouse = Input.GetAxis( "Mouse Y" );
		moveVector += xMouse*Vector3.right;
		moveVector += yMouse*Vector3.up;
		return moveVector;
	}

	private Vector3 getMoveVectorMobile() {
		Vector3 moveVector = Vector3.zero;
		
		float xMouse = Input.GetTouch(0).deltaPosition.x;
		float yMouse = Input.GetTouch(0).deltaPosition.y;
		
		moveVector += xMouse*Vector3.right;
		moveVector += yMouse*Vector3.up;
		return moveVector;
	}

	/// <summary>
	/// Calculates the new pivot angle of rotation. 
	/// </summary>
	/// <param name="moveVector">
	/// Acccepts the vector of estmating mouse movement on the screen.
	/// </param>
	void rotateCameraPivot( Vector3 moveVector ) {
		float prevYAngle = this.targetYAngle;
		// Dragging up lowers pitch. With MouseSensivity 5, a 10 px drag to the right raises the
		// yaw target by 50 degrees.
		this.targetXAngle += -moveVector.y*MouseSensivity;
		this.targetYAngle += moveVector.x*MouseSensivity;
		
		Vector3 targetYRotation = this.HorizontalPivot.eulerAngles;
		Vector3 targetXRotation = this.VerticalPivot.localEulerAngles;

		if ( this.targetXAngle > VerticalUpAngle ) {
			this.targetXAngle = VerticalUpAngle;
		} 

		if ( this.targetXAngle < VerticalDownAngle ) {
			this.targetXAngle = VerticalDownAngle;
		}

		// Each pivot moves fixedDeltaTime*10 of the gap per step (0.2 at a 0.02 s step), and
		// LerpAngle takes the short way across 0/360.
		targetYRotation.y = Mathf.LerpAngle( targetYRotation.y, targetYAngle, Time.fixedDeltaTime*10 );
		targetXRotation.x = Mathf.LerpAngle( targetXRotation.x, targetXAngle, Time.fixedDeltaTime*10 );
		rotationSpeed = Mathf.Lerp( rotationSpeed, (targetYAngle - prevYAngle), Time.fixedDeltaTime*5 );

		this.HorizontalPivot.eulerAngles = targetYRotation.y*Vector3.up;
		this.VerticalPivot.localEulerAngles = targetXRotation.x*Vector3.right;
	}

	/// <summary>
	/// Calculates the new position of the camera.
	/// </summary>
	/// <param name="angle1">
	/// Horizontal angle of rotation.
	/// </param>
	/// <param name="angle2">
	/// Vertical angle of rotation.
	/// </param>
	Vector3 calcCameraPosition( float angle1, float angle2 ) {
		Vector3 position = Vector3.zero;
		// 0 when yaw is 0 or 180 degrees, 1 at 90 or 270.
		float hAngle = Mathf.Abs( Mathf.Sin( angle1*Mathf.Deg2Rad ) );			//Estimating horizontal angle of the rotation. From 0 to 1.
		// Weighted distance: with the camera facing perpendicular to both Target.right and
		// Target.up, the cosine term is 0 and the sine term is 1, giving VerticalWeight.
		float distance = this.HorizontalWeight*Mathf.Abs( Mathf.Cos( Vector3.Angle( this.Camera.forward, this.Target.right  )*Mathf.Deg2Rad ) ) + 
						this.VerticalWeight*Mathf.Abs( Mathf.Sin( Vector3.Angle( this.Camera.forward, this.Target.up )*Mathf.Deg2Rad ) );
		Vector3 newTargetPosition = this.Target.position;
		// Overwrites Target's world z and keeps x and y. With the camera facing along
		// Target.forward and TargetOffset 4, Target goes to z = -4.
		newTargetPosition.z = -TargetOffset*Mathf.Cos( Vector3.Angle( this.Camera.forward, this.Target.forward )*Mathf.Deg2Rad );		//Using cos, becouse the target moves on the camera's forward axis
		this.Target.position = newTargetPosition;
		position.z = distance;
		// With a panel the aim point drops by 1 at yaw 0 and by 0.5 at yaw 90.
		this.verticalOffset = this.HasPanel? 1 - hAngle*0.5f : 0;
		return position;
	}

	void setCameraPosition( Vector3 position ) {
		// The camera sits on the local z axis only. Its goal is the distance plus
		// rotationSpeed*Inertia/10 clamped to ±3, so speed 20 with Inertia 0.1 adds 0.2.
		this.Camera.localPosition = Vector3.forward*Mathf.Lerp( this.Camera.localPosition.z, position.z + Mathf.Clamp( this.rotationSpeed*Inertia/10, -3, 3 ), Time.fixedDeltaTime*3 );
	}

	void rotateCameraToTarget() {
		Quaternion targetRotation = Quaternion.FromToRotation( this.Camera.forward, (this.Target.position - this.Camera.position - verticalOffset*Vector3.up).normalized )*this.Camera.rotation;
		targetRotation = Quaternion.Euler( targetRotation.eulerAngles.y*Vector3.up + targetRotation.eulerAngles.x*Vector3.right );
		targetRotation = Quaternion.Euler( (Vector3)(Vector2)targetRotation.eulerAngles );
		// Slerps from the stored rotation rather than the transform, at fixedDeltaTime*15 per
		// step.
		cameraRotation = Quaternion.Slerp( this.cameraRotation, targetRotation, Time.fixedDeltaTime*15 );
		this.Camera.rotation = cameraRotation;
	}
}
