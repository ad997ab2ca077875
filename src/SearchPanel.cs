/*
 * Search box panel that relays each text change of its InputField as a RequestChanged event and
 * moves between Active, Deactive and Hidden, mirroring the state into an Animator integer. Show
 * and Hide also fade the CanvasGroup over ShowHideTime, while Activate changes focus and state
 * without any fade.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class SearchEvent : EventArgs
{
    public string Request;
}

public class SearchPanel : MonoBehaviour
{
    [SerializeField] protected InputField textField;
    [SerializeField] protected CanvasGroup rootCanvas;
    protected Animator animator;
    public float ShowHideTime =  0.75f;
    [SerializeField] private PanelState state =  PanelState.Hidden;

    public PanelState State
    {
        get { return state;}
        protected set
        {
            state = value;
            // The animator parameter receives the enum's position: Deactive 0, Active 1, Hidden 2.
            animator.SetInteger("Show", (int)state);
        }
    }

    public string Request
    {
        get { return textField.text; }
        set { textField.text = value; }
    }

    public void DropRequest()
    {
        Request = string.Empty;
        if (RequestChanged != null)
            RequestChanged(this, new SearchEvent() {Request = string.Empty});

    }


    void Awake()
    {
        animator = GetComponent<Animator>();
        // Each edit reports the field's full current text, not only the change.
        textField.onValueChanged.AddListener(value =>
        {
            if (RequestChanged != null)
                RequestChanged(this, new SearchEvent() { Request = Request });
        });
    }

    public void Activate(bool value)
    {

        if (value)
        {
            State = PanelState.Active;
            rootCanvas.interactable = true;
            rootCanvas.blocksRaycasts = true;
            Debug.Log("Activate");
            textField.ActivateInputField();
            // EventSystem.current has to exist here; the text field becomes the selected object.
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(textField.gameObject);

        }
        else
        {
            State = PanelState.Deactive;
            // Deactivating leaves the CanvasGroup interactable; only Hide turns interaction off.
            textField.DeactivateInputField();
        }
    }

    public void Show()
    {
        Activate(true);
        rootCanvas.interactable = true;
        rootCanvas.blocksRaycasts = true;


        rootCanvas.DOFade(1, ShowHideTime);
    }

    public void Hide()
    {
        Activate(false);
        // Activate(false) has just set Deactive, so within this call the animator receives 0 and
        // then 2.
        State = PanelState.Hidden;
        rootCanvas.interactable = false;
        rootCanvas.blocksRaycasts = false;
        rootCanvas.DOFade(0, ShowHideTime);
    }

    public enum PanelState
    {
        Deactive,
        Active,
        Hidden,
    }

    public event EventHandler<SearchEvent> RequestChanged;
}
