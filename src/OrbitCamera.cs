/*
 * Orbits a camera around Target on two pivots and zooms it by pinch, once per rendered frame
 * unless disable is set. One-finger drags outside UI feed yaw and pitch targets that are eased
 * onto the pivots. Distance, Target's z and a slerp toward a point UpDownDist below Target (while
 * HasPanel) then follow, in that order. Drag input is scaled by Time.deltaTime, but the easing
 * factors use Time.fixedDeltaTime, so easing moves a fixed fraction per frame whatever the frame
 * rate.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using DG.Tweening;

public class OrbitCamera : MonoBehaviour {
	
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
	/// <summary>
	/// How far the aim point drops below Target while HasPanel is true; the drop is 0 otherwise.
	/// </summary>
	public float UpDownDist;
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
	public Camera MainCam;
	
	private float 			targetYAngle;
	private float 			targetXAngle;
	private float 			rotationSpeed;
	private float 			verticalOffset;
	private Quaternion 		cameraRotation;
	/// <summary>
	/// When true, Update does nothing, so input, pivots and camera all freeze.
	/// </summary>
	public bool disable;
	
	private void Start() {
		// Devices whose model name contains iPad get sensitivity 0.05 instead of the Inspector
		// value.
		if( SystemInfo.deviceModel.Contains( "iPad" ) )
		{
			MouseSensivity = 0.05f;
		}

		this.targetXAngle = this.VerticalPivot.eulerAngles.x;
		this.targetYAngle = this.HorizontalPivot.eulerAngles.y;
		this.cameraRotation = this.Camera.rotation;
	}

	void OnEnable()
	{
		// Returns the zoom camera to its parent's origin each time this component is enabled.
		// OnEnable runs before Start.
		cam.transform.localPosition = Vector3.zero;
	}
	
	private void Update() {
		if( !disable )
		{
			Vector3 moveVector = Vector3.zero;
			// Over UI, input is ignored, but the rig keeps easing to its last targets.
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
					
					// Closing the fingers gives a positive difference and zooms out. Fingers going
					// from 300 to 250 px apart raise the orthographic size by 25 at the default
					// orthoZoomSpeed.
					if ( cam.orthographic )
					{
						cam.orthographicSize += difference * orthoZoomSpeed;
						cam.orthographicSize = Mathf.Max( cam.orthographicSize, 0.1f );
					}
					else
					{ 
						cam.fieldOfView += difference * perspectiveZoomSpeed;
						cam.fieldOfView = Mathf.Clamp( cam.fieldOfView, 20, 80);
					}
				}
			}
			rotateCameraPivot( moveVector );
			setCameraPosition( calcCameraPosition( this.HorizontalPivot.eulerAngles.y, this.VerticalPivot.localEulerAngles.x ) );
			rotateCameraToTarget();
		}
	}
	
	/// <summary>
	/// The check is on HorizontalPivot's object being active, while the coroutine runs on this
	/// component. A new call cancels any pending one; showing applies next frame and hiding after
	/// 0.1 s.
	/// </summary>
	public void SetHasPanel( bool value )
	{
		if ( HorizontalPivot.gameObject.activeSelf )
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
		// Dragging up lowers pitch. A 10 px drag to the right at 60 fps with sensitivity 5 adds
		// about 0.83 degrees of yaw.
		this.targetXAngle += -moveVector.y*MouseSensivity*Time.deltaTime;
		this.targetYAngle += moveVector.x*MouseSensivity*Time.deltaTime;
		
		Vector3 targetYRotation = this.HorizontalPivot.eulerAngles;
		Vector3 targetXRotation = this.VerticalPivot.localEulerAngles;
		
		// Only pitch is clamped; yaw keeps accumulating and LerpAngle handles the wrap.
		if ( this.targetXAngle > VerticalUpAngle ) {
			this.targetXAngle = VerticalUpAngle;
		} 
		
		if ( this.targetXAngle < VerticalDownAngle ) {
			this.targetXAngle = VerticalDownAngle;
		}
		
		// Each pivot moves fixedDeltaTime*10 of the gap per frame, which is 0.2 at a 0.02 s step.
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
		// With the camera forward at 90 degrees to both Target.right and Target.up, the cosine
		// term gives 0 and the sine term gives VerticalWeight.
		float distance = this.HorizontalWeight*Mathf.Abs( Mathf.Cos( Vector3.Angle( this.Camera.forward, this.Target.right  )*Mathf.Deg2Rad ) ) + 
						this.VerticalWeight*Mathf.Abs( Mathf.Sin( Vector3.Angle( this.Camera.forward, this.Target.up )*Mathf.Deg2Rad ) );
		Vector3 newTargetPosition = this.Target.position;
		// Target's world z becomes -TargetOffset times the cosine of the angle between the
		// camera's forward and Target's forward; x and y are kept.
		newTargetPosition.z = -TargetOffset*Mathf.Cos( Vector3.Angle( this.Camera.forward, this.Target.forward )*Mathf.Deg2Rad );		//Using cos, becouse the target moves on the camera's forward axis
		this.Target.position = newTargetPosition;
		position.z = distance;
		this.verticalOffset = this.HasPanel? UpDownDist : 0;
		return position;
	}
	
	void setCameraPosition( Vector3 position ) {
		// Only local z is kept. A rotationSpeed of 20 with Inertia 0.1 pushes the goal 0.2
		// further, capped at ±3.
		this.Camera.localPosition = Vector3.forward*Mathf.Lerp( this.Camera.localPosition.z, position.z + Mathf.Clamp( this.rotationSpeed*Inertia/10, -3, 3 ), Time.fixedDeltaTime*3 );
	}
	
	void rotateCameraToTarget() {
		// Turns the current forward toward a point verticalOffset below Target, composed onto the
		// current rotation.
		Quaternion targetRotation = Quaternion.FromToRotation( this.Camera.forward, (this.Target.position - this.Camera.position - verticalOffset*Vector3.up).normalized )*this.Camera.rotation;
		targetRotation = Quaternion.Euler( targetRotation.eulerAngles.y*Vector3.up + targetRotation.eulerAngles.x*Vector3.right );
		targetRotation = Quaternion.Euler( (Vector3)(Vector2)targetRotation.eulerAngles );
		// The slerp starts from the stored cameraRotation, so other changes to the transform's
		// rotation are overwritten.
		cameraRotation = Quaternion.Slerp( this.cameraRotation, targetRotation, Time.fixedDeltaTime*15 );
		this.Camera.rotation = cameraRotation;
	}
}
