/*
 * Holds the tuning configuration panel's controls and binds the where-to-buy button to open the
 * current tuning brand on the map.
 */
using UnityEngine;
using UnityEngine.UI;
using Client;
using Tools;
using static TuningsButtonsPanel;

public class TuningConfigPanel : MonoBehaviour
{
    public RectTransform MyRect;
    public ImageCachable Image;
    public Button WhereToBuyButton;

    public GameObject RestoreButton;

    public TuningAerodynamics MyTuningAerodynamics;

    // Use this for initialization
    void Start()
    {
        WhereToBuyButton.onClick.AddListener(() =>
        {
            // brand_id is read when the button is clicked, so changes to MyTuningAerodynamics made
            // after Start still apply.
            Singleton<TransmitterToClient>.Instance.OpenTuningsOnMap(MyTuningAerodynamics.brand_id);
        });
    }
}
