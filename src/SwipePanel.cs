/*
 * Pull-down panel that moves its RectTransform vertically between maxCenterY, its starting height,
 * and minCenterY. A downward drag inside a 160-pixel band at screen center moves it directly;
 * releasing the drag, or tapping near the bottom edge or just below the top position, starts the
 * AnimateSelf coroutine, which speeds it up until it passes a bound and then snaps it there.
 * isAnimationStarted acts as a shared lock: while it is set, taps and drags are ignored, and the
 * coroutine clears it when it finishes.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class SwipePanel : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
{

    private float minPointX;
    private float maxPointX;

    private float maxCenterY;
    private float minCenterY;

    private float firstSwipeY;
    private float secondSwipeY;

    private float minMousePointY;

    /// <summary>
    /// Frames elapsed in the running animation; each frame's step is this count squared.
    /// </summary>
    int currentFramesCount;

    GameObject sliderTrim;
    GameObject mainCamera;

    bool isTouchEnabled;
    bool isAnimationStarted;
    bool isNeedToAnimateViceVersa;
    /// <summary>
    /// Set when OnEndDrag snaps the panel, so the mouse branch in Update skips its button-up check
    /// for one Update and starts no animation then.
    /// </summary>
    bool isNeedToSkipButtonUpForOneFrame;
    float yCam;

    void Start()
    {
        // GetComponentInChildren checks this GameObject first, so on a UI object this is its own
        // RectTransform; its height at Start becomes the upper bound.
        RectTransform gameObjectFrame = gameObject.GetComponentInChildren<RectTransform>();
        maxCenterY = gameObjectFrame.anchoredPosition.y;
        minCenterY = -124f;
        minMousePointY = 40f;
        isAnimationStarted = false;
        firstSwipeY = 0;
        secondSwipeY = 0;
        currentFramesCount = 0;
        isNeedToAnimateViceVersa = false;
        // Screen.width / 2 is integer division; a 1080-pixel width gives a band from 460 to 620.
        minPointX = Screen.width / 2 - 80;
        maxPointX = Screen.width / 2 + 80;
        sliderTrim = GameObject.Find("SliderPosadka");
        mainCamera = GameObject.Find("camTarget");
        
        // Devices without touch pressure support take the mouse branch below, even when they
        // report touches.
        isTouchEnabled = Input.touchPressureSupported;
    }

    void Update()
    {
        if (yCam <= -0.63f)
        {
            yCam = Time.deltaTime / 10;
        }

        if (isTouchEnabled)
        {


            if (Input.touchCount > 0 && !isAnimationStarted)
            {
                Touch touch = Input.touches[0];
                Vector2 touchPos = touch.position;

                // A touch within 6 pixels of the bottom sets secondSwipeY to -1, and AnimateSelf
                // moves the panel up when -1 is below maxCenterY; a touch in the 30 units under
                // maxCenterY sets it equal to maxCenterY, which always moves the panel down.
                if (touchPos.y <= 6 && touchPos.x >= minPointX && touchPos.x <= maxPointX)
                {
                    secondSwipeY = -1;
                    firstSwipeY = secondSwipeY;
                    isAnimationStarted = true;
                    StartCoroutine(AnimateSelf());
                }
                else if (touchPos.y <= maxCenterY && touchPos.y >= maxCenterY - 30 && touchPos.x >= minPointX && touchPos.x <= maxPointX)
                {
                    secondSwipeY = maxCenterY;
                    firstSwipeY = secondSwipeY;
                    isAnimationStarted = true;
                    StartCoroutine(AnimateSelf());
                }
            }

        }
        else
        {


            // The mouse branch tests the top zone in this local space but the bottom zone in raw
            // screen coordinates; the touch branch uses screen coordinates for both.
            Vector3 localPos = transform.InverseTransformPoint(Input.mousePosition);

            // Acts on release rather than press, and uses minMousePointY (40) in place of the
            // 6-pixel edge used for touch.
            if (Input.GetMouseButtonUp(0) && !isNeedToSkipButtonUpForOneFrame)
            {
                Vector3 position = Input.mousePosition;

                if (position.y <= minMousePointY && position.x >= minPointX && position.x <= maxPointX)
                {
                    secondSwipeY = -1;
                    firstSwipeY = secondSwipeY;
                    isAnimationStarted = true;
                    StartCoroutine(AnimateSelf());
                }
                else if (localPos.y <= maxCenterY && localPos.y >= maxCenterY - 30 && position.x >= minPointX && position.x <= maxPointX)
                {
                    secondSwipeY = maxCenterY;
                    firstSwipeY = secondSwipeY;
                    isAnimationStarted = true;
                    StartCoroutine(AnimateSelf());
                }
            }
            else if (isNeedToSkipButtonUpForOneFrame)
            {
                isNeedToSkipButtonUpForOneFrame = false;
            }
        }
    }

    public IEnumerator AnimateSelf()
    {

        // Bounds are checked before moving, so the last step overshoots and the next frame snaps
        // the panel back to the bound and ends the coroutine.
        while (true)
        {
            RectTransform gameObjectFrame = gameObject.GetComponentInChildren<RectTransform>();

            currentFramesCount++;

            if (gameObjectFrame.anchoredPosition.y > maxCenterY)
            {
                gameObjectFrame.anchoredPosition = new Vector2(0, maxCenterY);
                isAnimationStarted = false;
                currentFramesCount = 0;
                isNeedToAnimateViceVersa = false;
                yield break;
            }

            if (gameObjectFrame.anchoredPosition.y < minCenterY)
            {
                gameObjectFrame.anchoredPosition = new Vector2(0, minCenterY);
                isAnimationStarted = false;
                currentFramesCount = 0;
                isNeedToAnimateViceVersa = false;
                yield break;
            }

            // Steps grow as 1, 4, 9, and so on; after five frames the panel has moved 55 units.
            if (!isNeedToAnimateViceVersa)
            {
                // Direction rule: a secondSwipeY below maxCenterY moves the panel up, otherwise
                // down; the branch below inverts this for animations started by OnEndDrag.
                if (secondSwipeY < maxCenterY)
                {
                    gameObjectFrame.anchoredPosition = new Vector2(0, gameObjectFrame.anchoredPosition.y + (float)Math.Pow(currentFramesCount, 2));
                }

                else
                {
                    gameObjectFrame.anchoredPosition = new Vector2(0, gameObjectFrame.anchoredPosition.y - (float)Math.Pow(currentFramesCount, 2));
                }
                if (mainCamera != null && sliderTrim != null && secondSwipeY <maxCenterY)
                {
                }
                
            }
            else
            {
                if (secondSwipeY < maxCenterY)
                {
                    gameObjectFrame.anchoredPosition = new Vector2(0, gameObjectFrame.anchoredPosition.y - (float)Math.Pow(currentFramesCount, 2));
                }

                else
                {
                    gameObjectFrame.anchoredPosition = new Vector2(0, gameObjectFrame.anchoredPosition.y + (float)Math.Pow(currentFramesCount, 2));
                }
                if (mainCamera != null && sliderTrim != null && secondSwipeY < maxCenterY)
                {
                }
            }

            yield return null;
        }

    }



    public void OnBeginDrag(PointerEventData eventData)
    {
        firstSwipeY = eventData.position.y;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Drags are ignored while animating, outside the band, or once the panel has left the
        // bounds.
        if (!isAnimationStarted)
        {
            secondSwipeY = eventData.position.y;
            RectTransform gameObjectFrame = gameObject.GetComponentInChildren<RectTransform>();
            if (gameObjectFrame.anchoredPosition.y <= maxCenterY)
            {
                if (gameObjectFrame.anchoredPosition.y >= minCenterY)
                {

                    if (eventData.position.x >= minPointX)
                    {
                        if (eventData.position.x <= maxPointX)
                        {
                            float dragDistance = firstSwipeY - secondSwipeY;
                            // Only downward drags move the panel, measured from the drag start: a
                            // drag that starts at y 500 and is now at 420 places the panel 80
                            // units below maxCenterY.
                            if (dragDistance > 0)
                            {
                                gameObjectFrame.anchoredPosition = new Vector2(0, maxCenterY - dragDistance);
                            }
                        }

                    }
                }
            }
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (eventData.position.x >= minPointX)
        {
            if (eventData.position.x <= maxPointX)
            {
                RectTransform gameObjectFrame = gameObject.GetComponentInChildren<RectTransform>();
                // Above the top, the panel snaps to the top; at or below 40 units (minMousePointY)
                // it snaps to minCenterY; anywhere in between, it animates in the inverted
                // direction.
                if (gameObjectFrame.anchoredPosition.y > maxCenterY)
                {
                    gameObjectFrame.anchoredPosition = new Vector2(0, maxCenterY);
                    isNeedToSkipButtonUpForOneFrame = true;
                }
                else if (gameObjectFrame.anchoredPosition.y <= minMousePointY)
                {
                    gameObjectFrame.anchoredPosition = new Vector2(0, minCenterY);
                    isNeedToSkipButtonUpForOneFrame = true;
                }
                else if (!isAnimationStarted)
                {
                    isNeedToAnimateViceVersa = true;
                    isAnimationStarted = true;
                    StartCoroutine(AnimateSelf());
                }
            }
        }
    }
}
