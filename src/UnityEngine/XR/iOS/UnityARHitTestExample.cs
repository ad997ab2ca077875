/*
 * Places and adjusts a car model in an AR scene. OnEnable takes its UI, camera and flags from the
 * EnableAd component and spawns a crosshair cursor. Each frame, Update aims that cursor at the
 * ArPlane layer from the screen center. A touch on the cursor turns setupByCrosshair on, reveals
 * the car parts and places the car, scaled by camera distance. After that, a held mouse button
 * drags the car along planes, while twists and arrow keys rotate it about Y and scale it;
 * waitCurrent, reset by each twist, delays dragging by waitConst seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR.iOS;

namespace UnityEngine.XR.iOS
{
  public class UnityARHitTestExample : MonoBehaviour {
    public EnableAd enableAdScript;
    public UnityEngine.UI.Slider SliderArCarSize;
    public Transform m_HitTransform;
    /// <summary>
    /// Degrees of Y rotation per unit of twist deltaDistance, so a delta of 8 turns 0.125*8 = 1
    /// degree; arrow keys use 3 units, so they turn 0.375 degrees per frame.
    /// </summary>
    public float RotationCoeff = 0.125f;
    /// <summary>
    /// Amount added to or taken from every scale axis per frame while Up or Down is held.
    /// </summary>
    public float ScaleCoeff = 0.002f;
    public float minScale = 0.01f;
    /// <summary>
    /// The Up key grows the scale only while its x is below this value.
    /// </summary>
    public float maxScale = 1.1f;
    public float waitConst = 2;
    private Camera ArCamera;
    public GameObject setUpCursorPrefab;
    private GameObject setUpCursor;
    public bool setupByCrosshair = false;
    /// <summary>
    /// Seconds left before mouse dragging may move the car; a twist sets it to waitConst, and
    /// Update counts it down until it falls to -1 or below.
    /// </summary>
    public float waitCurrent = 0;

    // Use this for initialization
    void Start () {
      // Registers CallbackTwisting with SimpleGesture so it is called during a twist gesture.
      SimpleGesture.WhileTwisting(CallbackTwisting);
    }
    void OnEnable()
    {
      // Every reference here comes from the EnableAd component on this same GameObject, so that
      // component must be present when this one is enabled.
      enableAdScript = GetComponent<EnableAd>();
      SliderArCarSize = gameObject.GetComponent<EnableAd>().SliderArSize;
      ArCamera = gameObject.GetComponent<EnableAd>().AdCamera.GetComponent<Camera>();
      // Hides the size slider's panel until the car is placed by tapping the crosshair.
      SliderArCarSize.gameObject.transform.parent.gameObject.SetActive(false);
      if (!setupByCrosshair)
      {
        // The cursor is created only in tap-to-place mode; the name "crosshair" is what the touch
        // raycast in Update compares against to detect a tap on it.
        setUpCursor = Instantiate(setUpCursorPrefab);
        setUpCursor.name = "crosshair";
        setUpCursor.SetActive(false);
      }
      int i = 0;
      foreach (GameObject plane in GameObject.FindGameObjectsWithTag("plane"))
      {
        i++;
        // Moves every object tagged "plane" far out of view instead of deactivating it.
        plane.transform.position = new Vector3(-10000, -10000, -10000);
      }
      enableAdScript.SetupPlaneImage.SetActive(true);
    }
    void OnDisable()
    {
      // The cursor may already be destroyed by a placement tap, hence the null check.
      if (setUpCursor != null)
        Destroy(setUpCursor);
    }
    public void ChangeCarSize()
    {
      // Applies the slider value uniformly on all three axes.
      this.transform.localScale = new Vector3(enableAdScript.SliderArSize.value, enableAdScript.SliderArSize.value, enableAdScript.SliderArSize.value);
    }
    public void SetCarSize(float size)
    {
      this.transform.localScale = new Vector3(size, size, size);
    }
    public void CallbackTwisting(GestureInfoTwist twist)
    {
      // Restarts the drag delay on every twist callback, even while configuring.
      waitCurrent = waitConst;
      if (!enableAdScript.isConfigurate)
      {
        if (twist.clockwise)
        {
          // Only the Y angle is kept; x and z rotation are reset to zero.
          float rot_y = transform.rotation.eulerAngles.y + (twist.deltaDistance * RotationCoeff);
          transform.rotation = Quaternion.Euler(0, rot_y, 0);
        }
        else
        {
          float rot_y = transform.rotation.eulerAngles.y - (twist.deltaDistance * RotationCoeff);
          transform.rotation = Quaternion.Euler(0, rot_y, 0);
        }
      }
    }
    //Ищем попадание луча в трекед плейн, перемещаем туда модель автомобиля
    bool HitTestWithResultType (ARPoint point, ARHitTestResultType resultTypes)
    {
      // Uses only the first result: m_HitTransform moves to its world position and true is
      // returned; with no results it returns false.
      List<ARHitTestResult> hitResults = UnityARSessionNativeInterface.GetARSessionNativeInterface ().HitTest (point, resultTypes);
      if (hitResults.Count > 0) {
        foreach (var hitResult in hitResults) {
          Debug.Log ("Got hit!");
          m_HitTransform.position = UnityARMatrixOps.GetPosition (hitResult.worldTransform);
          Debug.Log(string.Format("x:{0:0.######} y:{1:0.######} z:{2:0.######}", m_HitTransform.position.x, m_HitTransform.position.y, m_HitTransform.position.z));
          return true;
        }
      }
      return false;
    }
    //mapping distance to scale.
    public float Map (float value, float fromSource, float toSource, float fromTarget, float toTarget)
    {
      // Linear remap with no clamping; for example, Map(3, 0, 6, 0.05, 1) = 3/6*0.95 + 0.05 =
      // 0.525.
      return ((value - fromSource) / (toSource - fromSource) * (toTarget - fromTarget)) + fromTarget;
    }
    bool PlaceCar(Vector3 point)
    {
      m_HitTransform.position = point;
      // Distance is taken to the cursor; the caller passes the cursor's own position, so both
      // match. The cursor is destroyed in the same frame, but Unity applies Destroy only after the
      // current update, so its transform is still readable here.
      float distance = Vector3.Distance(ArCamera.gameObject.transform.position, setUpCursor.transform.position);
      // Between 0 and 6 units, 0 maps to scale 0.05 and 6 to 1, and the slider is set to match;
      // beyond 6 units the scale is left unchanged.
      if (distance >= 0 && distance <= 6)
      {
        float newScale = Map(distance, 0, 6, 0.05f, 1);      
        m_HitTransform.localScale = new Vector3(newScale, newScale, newScale);      
        enableAdScript.SliderArSize.value = newScale;
      }
      return true;
    }
    void MoveCar(Vector3 point)
    {
      m_HitTransform.position = point;
    }
    //Проверяем находится ли курсор над каким-нибудь UI объектом
    private bool IsPointerOverUIObject()
    {
      UnityEngine.EventSystems.PointerEventData eventDataCurrentPosition = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
      eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
      List<UnityEngine.EventSystems.RaycastResult> results = new List<UnityEngine.EventSystems.RaycastResult>();
      // Returns true when any EventSystem raycaster reports a hit at the mouse position, so a
      // press on UI does not also drag the car.
      UnityEngine.EventSystems.EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
      return results.Count > 0;
    }


    // Update is called once per frame
    void Update () {
      if (waitCurrent > -1)
      {
        // Counts down in seconds; once below -1 it stops changing until the next twist.
        waitCurrent -= 1 * Time.deltaTime;
      }
      //Поиск плейнов при нажатой левой кнопке мыши
      if (Input.GetKey(KeyCode.Mouse0) && (setupByCrosshair) && !enableAdScript.isConfigurate)
      {
        
        // Drag mode only: the pointer ray is limited to the ArPlane layer, and the car moves only
        // after the twist delay has expired and when the pointer is not over UI.
        Ray ray = ArCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        int layerMask = LayerMask.GetMask("ArPlane");
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
        {
          if (hit.collider != null)
          {
            if ((waitCurrent <= 0) && (!IsPointerOverUIObject()))
            {
              MoveCar(hit.point);
            }
          }

        }
      }
      //При нажатии клавиши Left
      if (Input.GetKey(KeyCode.LeftArrow))
      {
        //Инициализация авто
        float rot_y = transform.rotation.eulerAngles.y - (3 * RotationCoeff);
        // Left arrow also does the one-time reveal of the car parts, like the crosshair tap, but
        // leaves the size slider hidden.
        transform.rotation = Quaternion.Euler(0, rot_y, 0);
        if (!enableAdScript.isPlacedCar)
        {
          enableAdScript.CarParent.SetActive(true);
          enableAdScript.Disks.SetActive(true);
          enableAdScript.Interior.SetActive(true);
          enableAdScript.isPlacedCar = true;
          enableAdScript.ConfigurateButton.SetActive(true);
        }
      }
      //При нажатии клавиши Right
      if (Input.GetKey(KeyCode.RightArrow))
      {
        float rot_y = transform.rotation.eulerAngles.y + (3 * RotationCoeff);
        transform.rotation = Quaternion.Euler(0, rot_y, 0);
      }
      //При нажатии клавиши Up
      if (Input.GetKey(KeyCode.UpArrow))
      {
        //соблюдение масштабирования модели
        if (transform.localScale.x < maxScale)
        {
          // Grows by ScaleCoeff per frame, for example 0.002 each frame.
          transform.localScale = transform.localScale + (Vector3.one * ScaleCoeff);
        }
      }
      //При нажатии клавиши Down
      if (Input.GetKey(KeyCode.DownArrow))
      {
        //соблюдение масштабирования модели
        if (transform.localScale.x >0.2)
        {
          // Shrinks only while x is above 0.2.
          transform.localScale = transform.localScale - (Vector3.one * ScaleCoeff);
        }
      } 
      if (transform.hasChanged)
      {
        // Keeps the slider showing the current x scale whenever Unity flags the transform as
        // changed.
        SliderArCarSize.value = transform.localScale.x;
      }
      //Обработка поиска плейнов
      if (setUpCursor != null)
      {
        //маска для слоя ArPlane
        int layerMask = LayerMask.GetMask("ArPlane");
        //испускаем луч из камеры в центр экрана
        Ray ray = ArCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
        RaycastHit hit;
        //если луч попал в какой-либо объект на слое ArPlane
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
        {
          //если есть коллайдер
          if (hit.collider != null)
          {
            enableAdScript.FingerTapIcon.SetActive(true);
            //отображаем курсор
            setUpCursor.SetActive(true);
            //позиция курсора = точка попадания
            setUpCursor.transform.position = hit.point;
            //масштабируем курсор в зависимости от расстояния камеры до точки попадания
            float cursorDistance = Vector3.Distance(ArCamera.gameObject.transform.position, setUpCursor.transform.position);
            // Scales the cursor with distance, for example 4.5 units / 9 = 0.5, so it keeps a
            // similar on-screen size.
            setUpCursor.transform.localScale = new Vector3(cursorDistance/9, cursorDistance / 9, cursorDistance / 9);
          }
        }
        else
        {
          //скрыть курсор
          setUpCursor.SetActive(false);
          // The tap hint is hidden together with the cursor when the center ray finds no plane.
          enableAdScript.FingerTapIcon.SetActive(false);
        }
      }
      //если есть ровно 1 касание экрана и есть объект для позиционирования и авто не на стадии конфигурирования
      if (Input.touchCount == 1 && m_HitTransform != null && !enableAdScript.isConfigurate)
      {
        // Acts only with exactly one touch and outside configuration mode.
        var touch = Input.GetTouch(0);
        //касание начато или палец перемещается
        if ((touch.phase == TouchPhase.Began) || (touch.phase == TouchPhase.Moved))
        {
          //если курсор не активен (плейн еще не выбран, или автомобиль уже размещен)
          if (!setupByCrosshair)
          {
            //приводим точку экранного касания к формату луча vector3
            Ray ray = ArCamera.ScreenPointToRay(touch.position);
            // This ray has no layer mask, so the cursor must carry a collider and be the nearest
            // object hit.
            RaycastHit hit;
            //если луч попал в какой-либо объект
            if (Physics.Raycast(ray, out hit, Mathf.Infinity))
            {
              if (hit.collider != null)
              {
                //если попали в курсор - 
                if (hit.collider.gameObject.name == "crosshair")
                {
                  //поднимаем флаг, уничтожаем курсор, скрываем иконку "Tap to setup crosshair"
                  setupByCrosshair = true;
                  // With the cursor destroyed and setupByCrosshair set, the cursor-aiming block
                  // stops running and mouse dragging takes over placement.
                  Destroy(setUpCursor);
                  enableAdScript.FingerTapIcon.SetActive(false);
                  //включаем родитель автомобиля, диски, салон машины и шкалу масштабирования
                  if (!enableAdScript.isPlacedCar)
                  {
                    enableAdScript.CarParent.SetActive(true);
                    enableAdScript.Disks.SetActive(true);
                    enableAdScript.Interior.SetActive(true);
                    enableAdScript.isPlacedCar = true;
                    enableAdScript.ConfigurateButton.SetActive(true);
                    // Shows the size slider panel that OnEnable hid.
                    enableAdScript.SliderArSize.gameObject.transform.parent.gameObject.SetActive(true);
                  }
                  //спавним автомобиль в позицию попадания луча
                  PlaceCar(hit.collider.gameObject.transform.position);
                }
              }
            }
          }
        }
      }
    }
  }
}
