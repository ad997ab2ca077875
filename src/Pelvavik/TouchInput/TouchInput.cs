using UnityEngine;
using UnityEngine.Events;

namespace Pelvavik.TouchInput {
    public enum TouchPhase { Begin, Proceed, End }

    /// <summary>
    /// Turns mouse or touch input into tap, drag and pinch callbacks; positions are in viewport
    /// space, 0..1 on each axis.
    /// </summary>
    public class TouchInput : MonoBehaviour {

        /// <summary>
        /// The last instance to wake replaces this reference.
        /// </summary>
        public static TouchInput Instance = null;

        /// <summary>
        /// Thresholds in viewport units and seconds: a release within 0.15 s and 0.02 of the press
        /// point counts as a tap.
        /// </summary>
        public float DragThreshold = 0.02f;
        public float MaxTapHold = 0.15f;
        private Vector2 tapMousePos = Vector2.zero;
        public UnityAction<TouchEvent<DragData>> OnDrag;
        public UnityAction<TouchEvent<PinchData>> OnPinch;
        public UnityAction<TouchEvent<TapData>> OnTap;
        protected DragData currentDrag = null;
        
        protected PinchData currentPinch = null;
        private float tapStartTime;
		private bool init=false;




        void Awake() {
            Instance = this;
        }
        
        /// <summary>
        /// Returns true only while a drag is active, which makes Update skip pinch handling for
        /// that frame.
        /// </summary>
        private bool ProcessSingleTouch() {
			Vector2 mPos = Camera.main.ScreenToViewportPoint(Input.mousePosition);
            if(Input.GetMouseButtonDown(0)) {
				tapMousePos = mPos;
                tapStartTime = Time.time;
            }
            if(Input.GetMouseButtonUp(0)) {
                float distance = Vector2.Distance(mPos, tapMousePos);
                float startToEnd = Time.time - tapStartTime;
                // A tap returns before the drag-end branch, so a drag object left from this press
                // is only ended on a later frame.
                if(startToEnd <= MaxTapHold && distance <= DragThreshold) {
                    /* its a click */
                    if(this.OnTap != null)
						this.OnTap(new TouchEvent<TapData>(TouchPhase.End,  new TapData() { CurrentPosition = mPos }));
                    return false; //we are done
                }
            }

            // On release, an active drag gets a single End event and is cleared.
            if(!Input.GetMouseButton(0)) {
                if(OnDrag != null && currentDrag != null)
                    this.OnDrag(new TouchEvent<DragData>(TouchPhase.End, currentDrag));
                currentDrag = null;
                return false; //Clicked but no drag occurred
            }
            
            if(currentDrag == null) {
                currentDrag = new DragData();	//init
                currentDrag.CurrentPosition = mPos; //init also for drag start
                if(this.OnDrag != null) //event
                    this.OnDrag(new TouchEvent<DragData>(TouchPhase.Begin, currentDrag));
            } else {
                //We are In Drag
                currentDrag = currentDrag.Wrap(currentDrag); //prepare for next occurence, also this will add time variables
                currentDrag.CurrentPosition = mPos;
                if(OnDrag != null)
                    this.OnDrag(new TouchEvent<DragData>(TouchPhase.Proceed, currentDrag));
            }
            return true; //we are good to go!
        }

        /// <summary>
        /// The first frame of a pinch only records both points without an event, so the first
        /// Distance reported is a change between two real frames.
        /// </summary>
        private bool ProcessDoubleTouch(Vector2 first, Vector2 second) {			
            if(currentPinch == null) {
                currentPinch = new PinchData();
                currentPinch.First = first;
                currentPinch.Second = second;
                return true;
            }
            currentPinch = currentPinch.Wrap(currentPinch); //for update one of the variables
            currentPinch.First = first;
            currentPinch.Second = second;
            //same as drag, we are in pinch
            if(OnPinch != null) {
                OnPinch(new TouchEvent<PinchData>(TouchPhase.Proceed, currentPinch));
            }
            return true;
        }

        Vector2 prevMPos = Vector2.zero;
        Vector2 startMPos = Vector2.zero;

        /// <summary>
        /// Keyboard test path for pinch: the second point mirrors the mouse through the viewport
        /// centre, e.g. a mouse at (0.3,0.4) gives (0.7,0.6).
        /// </summary>
        private void ProceedInAlt() {
            if(!Input.GetMouseButton(0)) { // MOUSE UP
                prevMPos = Vector2.zero;
                prevScale = 0f;
                startMPos = Vector2.zero;
                init =false;
                return;
            }
            if(!init) {
                init = true;
            }

			Vector2 mPos = Camera.main.ScreenToViewportPoint(Input.mousePosition);

            // A position of exactly zero is taken as "not started", so a press at the bottom-left
            // corner restarts every frame.
            if(startMPos == Vector2.zero) {
                startMPos = mPos;
                prevMPos = mPos;
                return;
            }

            Debug.Log(mPos);

            Vector2 p0 = mPos;
            Vector2 p1 = Vector2.one - mPos;

            prevMPos = mPos;

            //Target Pinching
            if(currentPinch == null) {
                currentPinch = new PinchData();
                currentPinch.First = p0;
                currentPinch.Second = p1;
            } else {
                currentPinch = currentPinch.Wrap(currentPinch); //for update one of the variables
                currentPinch.First = p0;
                currentPinch.Second = p1;
                //same as drag, we are in pinch
                if(OnPinch != null) {
                    OnPinch(new TouchEvent<PinchData>(TouchPhase.Proceed, currentPinch));
                }
            }

            if(currentPinch != null)
                Debug.LogErrorFormat("Pinch {0}", currentPinch.Distance);
        }
        
		protected float prevScale = 0f;

        bool isInAlt = false;
                

        /// <summary>
        /// Holding Space switches the mouse to the mirrored pinch mode instead of taps and drags.
        /// </summary>
        protected void Update() {
			if(Input.GetKeyDown(KeyCode.Space)) {
				isInAlt = true;
			}
			if(Input.GetKeyUp(KeyCode.Space)) {
				isInAlt = false;
			}
            // Pinch handling starts only when there are two touches or Space is held with the
            // button down; otherwise the pinch is reset.
            if(!isInAlt && Input.touchCount < 2 && ProcessSingleTouch()) //do we have a drag?
                return;

            //if we are here, there is 2 touch
			if(Input.touchCount == 2 || (isInAlt && Input.GetMouseButton(0))) {
				Vector2 p0;
				Vector2 p1;

				if(this.isInAlt) {
					p0 = Camera.main.ScreenToViewportPoint(Input.mousePosition);
					p1 = Vector2.one - p0;
				} else {
                    p0 = Camera.main.ScreenToViewportPoint(Input.GetTouch(0).position);
                    p1 = Camera.main.ScreenToViewportPoint(Input.GetTouch(1).position);
				}

				ProcessDoubleTouch(p0, p1);
            } else {
                currentPinch = null;
            }            
        }

    }

    [System.Serializable]
    public class TouchEvent<T> where T : class {
        public T data;
        public TouchPhase phase;
        public TouchEvent(TouchPhase Phase, T Data) {
            this.phase = Phase;
            this.data = Data;
        }
    }

    /// <summary>
    /// Each Wrap returns a new instance, so listeners may keep the data they received without it
    /// changing later.
    /// </summary>
    public class TapData : ITouchEventData<TapData> {
        public Vector2 CurrentPosition;
        public Vector2 PreviousPosition;
        public float LastingTime; //Time since previous tap event
        public float CurrentTime; //Current time
        public TapData() {
            CurrentTime = Time.time;
            LastingTime = 0f;
        }

        public TapData Wrap(TapData previous) {
            TapData me = new TapData();
            if(previous == null)
                return me;

            me.LastingTime = Time.time - previous.CurrentTime; //yes, previous time
            me.CurrentTime = Time.time; //so new time
            return me;

        }
    }

    public class DragData : ITouchEventData<DragData> {
        public Vector2 CurrentPosition;
        public Vector2 PreviousPosition;

        public Vector2 Direction { get { return this.CurrentPosition - this.PreviousPosition; } }

        public float LastingTime; //Time since previous TAP event
        public float CurrentTime; //Current time
        
        public DragData() {
            CurrentTime = Time.time;
            LastingTime=0f;

            CurrentPosition = Vector2.zero;
            PreviousPosition = Vector2.zero;
        }

        public DragData Wrap(DragData previous) {
            DragData me = new DragData();
            if(previous == null)
                return me;

            me.PreviousPosition = previous.CurrentPosition; //so current position will be previous position at the end
            me.LastingTime = Time.time - previous.CurrentTime; //yes, previous time
            me.CurrentTime = Time.time; //so new time
            return me;

        }
    }

    public class PinchData : ITouchEventData<PinchData> {


        public Vector2 First;
        public Vector2 Second;

        public Vector2 PrevFirst;
        public Vector2 PrevSecond;

        /// <summary>
        /// Returns the distance change on pinch
        /// </summary>
        public float Distance { get { return Vector2.Distance(this.First, this.Second) - Vector2.Distance(this.PrevFirst, this.PrevSecond); } }

        public float LastingTime; //Time since previous TAP event
        public float CurrentTime; //Current time

        /// <summary>
        /// Inits the variables
        /// Dont worry about previous time it just inits the LastingTime as zero and with first time pinch started
        /// </summary>
        public PinchData() {

            CurrentTime = Time.time;
            LastingTime = 0f;

            First = Vector2.zero;
            Second = Vector2.zero;
            PrevFirst = Vector2.zero;
            PrevSecond = Vector2.zero;
        }




        public PinchData Wrap(PinchData previous) {
            PinchData me = new PinchData();
            if(previous == null)
                return me;

            me.PrevFirst = previous.First; //so first position will be prev first position at the end
            me.PrevSecond = previous.Second; //so second position will be prev second position at the end
            me.LastingTime = Time.time - previous.CurrentTime; //yes, previous time
            me.CurrentTime = Time.time; //so new time
            return me;
        }
    }
}
