/*
 * Creates one ParameterElement row per part type in Awake and fills the rows from a saved car
 * record. For each part, SetParams shows the row only when its data is present, starts its image
 * load, sets its name, and, where applicable, binds WtbButton to open the matching location
 * through TransmitterToClient. It then forces a layout rebuild so the rows reposition at once.
 * Garage calls SetParams when a car is selected and HideAllParameters when clearing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Client;
using ServerAPI;
using static Garage.GarageApiAnswers;

namespace UI.Garage
{
    public class ParametersElementsGroup : MonoBehaviour
    {
        public ParameterElement ParameterElementPanelPrefab;

        /// <summary>
        /// Holds exactly one row per type, created in Awake, so SetParams and HideAllParameters
        /// must not run before Awake.
        /// </summary>
        Dictionary<ParameterElement.ParameterType, ParameterElement> parameterElements;

        void Awake()
        {
            // All four rows are instantiated from the same prefab under this transform and differ
            // only after Initialize.
            parameterElements = new Dictionary<ParameterElement.ParameterType, ParameterElement>()
        {
            { ParameterElement.ParameterType.Body, Instantiate(ParameterElementPanelPrefab, transform) },
            { ParameterElement.ParameterType.Aerodynamics, Instantiate(ParameterElementPanelPrefab, transform) },
            { ParameterElement.ParameterType.Disks, Instantiate(ParameterElementPanelPrefab, transform) },
            { ParameterElement.ParameterType.Brakes, Instantiate(ParameterElementPanelPrefab, transform) }
        };

            foreach (var entry in parameterElements)
            {
                var parameterElement = entry.Value;
                parameterElement.Initialize(entry.Key);
            }

            // Rows start hidden until a car is selected.
            HideAllParameters();
        }

        public void SetParams(GetUCarsAnswer requestAnswer)
        {
            // The body row is shown whenever kuzov exists; its image fields are not checked
            // further.
            SetParameterShowState(ParameterElement.ParameterType.Body, requestAnswer.kuzov != null);

            if (requestAnswer.kuzov != null)
            {
                var bodyParameter = parameterElements[ParameterElement.ParameterType.Body];

                StartCoroutine(LoadCashableImage(bodyParameter.Image, requestAnswer.kuzov.image, requestAnswer.kuzov.udate));

                bodyParameter.Name.text = requestAnswer.kuzov.name;

                // The body row never offers the button.
                bodyParameter.WtbButton.gameObject.SetActive(false);
            }

            Debug.Log("requestAnswer.tuning == null " + (requestAnswer.tuning_aerodynamics == null));
            Debug.Log("requestAnswer.tuning.image == null " + (requestAnswer.tuning_aerodynamics != null && requestAnswer.tuning_aerodynamics.image == null));

            // All four conditions must hold; for example, an empty image src or an empty title
            // hides the row.
            bool haveTuning_AerodynamicsData = requestAnswer.tuning_aerodynamics != null && requestAnswer.tuning_aerodynamics.image != null && !string.IsNullOrEmpty(requestAnswer.tuning_aerodynamics.image.src) && !string.IsNullOrEmpty(requestAnswer.tuning_aerodynamics.title);

            SetParameterShowState(ParameterElement.ParameterType.Aerodynamics, haveTuning_AerodynamicsData);

            if (haveTuning_AerodynamicsData)
            {
                var parameter = parameterElements[ParameterElement.ParameterType.Aerodynamics];

                StartCoroutine(LoadCashableImage(parameter.Image, requestAnswer.tuning_aerodynamics.image.src, requestAnswer.tuning_aerodynamics.image.udate));

                parameter.Name.text = requestAnswer.tuning_aerodynamics.title;

                // Old listeners are removed first so that repeated selections do not stack
                // handlers; the lambda captures this requestAnswer.
                parameter.WtbButton.onClick.RemoveAllListeners();
                parameter.WtbButton.onClick.AddListener(() =>
                {
                    Debug.Log("OpenTuning " + requestAnswer.tuning_aerodynamics.brand_id);
                    TransmitterToClient.Instance.OpenTuningsOnMap(requestAnswer.tuning_aerodynamics.brand_id);
                });
            }

            SetParameterShowState(ParameterElement.ParameterType.Disks, requestAnswer.wheel != null);

            if (requestAnswer.wheel != null)
            {
                var diskParameter = parameterElements[ParameterElement.ParameterType.Disks];

                // A wheel without an image record loads no image.
                if (requestAnswer.wheel.image != null)
                    StartCoroutine(LoadCashableImage(diskParameter.Image, requestAnswer.wheel.image.src, requestAnswer.wheel.image.udate));

                diskParameter.Name.text = requestAnswer.wheel.model;
                // When mader_id equals 1683 the button is hidden; any other value shows it and
                // rebinds it to that id.
                if (requestAnswer.wheel.mader_id != 1683)
                {
                    diskParameter.WtbButton.gameObject.SetActive(true);
                    diskParameter.WtbButton.onClick.RemoveAllListeners();
                    diskParameter.WtbButton.onClick.AddListener(() =>
                    {
                        Debug.Log("OpenWheel " + requestAnswer.wheel.mader_id);
                        TransmitterToClient.Instance.OpenWheelsOnMap(requestAnswer.wheel.mader_id);
                    });
                }
                else
                {
                    diskParameter.WtbButton.gameObject.SetActive(false);
                }
            }

            Debug.Log("requestAnswer.tuning == null " + (requestAnswer.tuning_aerodynamics == null));
            Debug.Log("requestAnswer.tuning.image == null " + (requestAnswer.tuning_aerodynamics != null && requestAnswer.tuning_aerodynamics.image == null));

            // Same four-part test as for aerodynamics, applied to tuning_brakes.
            bool haveTuning_BrakesData = requestAnswer.tuning_brakes != null && requestAnswer.tuning_brakes.image != null && !string.IsNullOrEmpty(requestAnswer.tuning_brakes.image.src) && !string.IsNullOrEmpty(requestAnswer.tuning_brakes.title);

            SetParameterShowState(ParameterElement.ParameterType.Brakes, haveTuning_BrakesData);

            if (haveTuning_BrakesData)
            {
                var parameter = parameterElements[ParameterElement.ParameterType.Brakes];

                StartCoroutine(LoadCashableImage(parameter.Image, requestAnswer.tuning_brakes.image.src, requestAnswer.tuning_brakes.image.udate));

                parameter.Name.text = requestAnswer.tuning_brakes.title;

                parameter.WtbButton.gameObject.SetActive(true);
                parameter.WtbButton.onClick.RemoveAllListeners();
                parameter.WtbButton.onClick.AddListener(() =>
                {
                    Debug.Log("OpenBrakes " + requestAnswer.tuning_brakes.id);
                    TransmitterToClient.Instance.OpenTuningsOnMap(requestAnswer.tuning_brakes.brand_id);
                });
            }

            // Recomputes the layout in the same frame, after rows have been shown or hidden above.
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
        }

        void SetParameterShowState(ParameterElement.ParameterType type, bool isShow)
        {
            parameterElements[type].gameObject.SetActive(isShow);
        }

        public void HideAllParameters()
        {
            foreach (var entry in parameterElements)
            {
                entry.Value.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Same pattern as in Garage: starts loading as a separate coroutine and returns after one
        /// frame without waiting for the image.
        /// </summary>
        IEnumerator LoadCashableImage(Image image, string imagePath, string uDate)
        {
            Debug.LogFormat("{0}, {1}, {2}", image.name, imagePath, uDate);
            ResourceObject resource = new ResourceObject(imagePath, uDate);
            image.GetComponent<ImageCachable>().SetImage(resource);
            StartCoroutine(image.GetComponent<ImageCachable>().LoadImage());
            yield return null;
        }
    }
}
