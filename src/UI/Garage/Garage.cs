/*
 * Garage panel listing the user's saved cars as slots, followed by empty slots up to the purchased
 * count and a buy-slot button. On log-on or a slot purchase, UpdateCarSlots clears everything,
 * fetches cars and then the slot count from the server, and rebuilds the slots in order. Selecting
 * a car slot shows its parameters along with the Load and Replace buttons, while an empty slot
 * shows Save. Save and Replace call the server and then rebuild the list. A failed fetch sets
 * isGarageError, which blocks Open.
 */
using DG.Tweening;
using Garage;
using static Garage.GarageApiAnswers;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ServerAPI;
using UI.Dialog;
using UI.Garage.CarContainerPanel;
using UnityEngine;
using UnityEngine.UI;
using UI.Account;
using Account;

namespace UI.Garage
{
    [RequireComponent(typeof(CanvasFader))]
    public class Garage : MonoBehaviour
    {
		public RectTransform YouCarsContainer;
		public CarSlot CarSlotPrefab;
		public ParametersElementsGroup ParametersElementsGroup;
		public EmptySlot EmptySlotPrefab;
		public BuyCarSlot BuyCarSlot;
		public CarBuilder CarBuilder;

		public Button LoadCarButton;
		public Button ReplaceCarButton;
		public Button SaveCarButton;

	    private CanvasFader fader;

	    /// <summary>
	    /// Each slot's index here equals its SaveSlotId and its index into yourCars, because
	    /// AddCarSlot is called once per car, in order.
	    /// </summary>
	    private List<CarSlot> carSlots;
		private List<EmptySlot> emptyCarSlots;

		/// <summary>
		/// Result of the last successful GetUCars; a failed fetch leaves the previous array in
		/// place.
		/// </summary>
		private GetUCarsAnswer[] yourCars;

		private DialogBuilder dialogBuilder;

		/// <summary>
		/// -1 means no car slot is selected, including while an empty slot is selected.
		/// </summary>
		int currentSelectedSlot = -1;

		private bool isGarageError;

		/// <summary>
		/// -1 while the count is unknown or its request failed.
		/// </summary>
		private int BuyedSlotsCount = -1;

		public CanvasFader OptionPanel;
		public Panel OptionWindow;
		public UserPanel UserPanel;

		void Awake ()
		{
			fader = GetComponent<CanvasFader>();
			carSlots = new List<CarSlot>();
			emptyCarSlots = new List<EmptySlot>();

			LoadCarButton.onClick.AddListener(LoadSelectedCar);
			ReplaceCarButton.onClick.AddListener(OnClickedReplaceSelectedCar);
		    SaveCarButton.onClick.AddListener(SaveSelectedCar);

			BuyCarSlot.SetListenerAction(BuyCarSlotSelected);
			dialogBuilder = DialogBuilder.Instance;
		}


		/// <summary>
		/// Log-on, log-out and slot-purchase events drive every rebuild of the slot list.
		/// </summary>
		void OnEnable()
		{
			Purchaser.Instance.OnSlotBuyed += OnSlotBuyed;
			AccountManager.Instance.OnUserLogOn += OnUserLogOn;
			AccountManager.Instance.OnUserLogOut += OnUserLogOut;
		}

		private void OnUserLogOn()
		{
			StartCoroutine(UpdateCarSlots());
		}

		private void OnUserLogOut()
		{
			CloseAll();
		}

		/// <summary>
		/// Rebuilds from scratch. Example: 2 cars and 5 purchased slots give 2 car slots plus 3
		/// empty ones, then ordering.
		/// </summary>
		IEnumerator UpdateCarSlots()
		{
			CloseAll();

			isGarageError = false;
			// Yielding a nested IEnumerator makes Unity run it to completion first, so the cars
			// are fetched before the slot count.
			yield return GetUCars();
			yield return GetAviableSlots();

			foreach (GetUCarsAnswer savedCar in yourCars)
			{
				AddCarSlot(savedCar);
			}

			// With no known or no purchased slots, no empty slots are added and the children are
			// not reordered.
			if (BuyedSlotsCount > 0)
			{
				// A negative difference (more cars than purchased slots) adds no empty slots.
				int difference = BuyedSlotsCount - carSlots.Count;
				if (difference >= 0)
				{
					for (int i = 1; i <= difference; i++)
						AddEmptySlot();
				}
				UpdateCarsSlotsSequence();
			}
		}

		private IEnumerator GetAviableSlots()
		{
			Debug.Log("GetAviableSlots");
			AnswerContainer<Purchaser.GetOrderAnswer> requestContainer = new AnswerContainer<Purchaser.GetOrderAnswer>();
			yield return Purchaser.Instance.GetSlots(requestContainer);

			if (!requestContainer.RequestIsNormal || !requestContainer.AnswerIsNormal)
			{
				Debug.LogError("GetAviableSlots Error");
				BuyedSlotsCount = -1;
				isGarageError = true;
				yield break;
			}

			// Reads product_count from the first answer element, so a successful answer must
			// contain at least one element.
			BuyedSlotsCount = requestContainer.AnswerData[0].product_count;

			Debug.Log("GetAviableSlots BuyedSlotsCount " + BuyedSlotsCount);
		}


		void ShowAuthWindow()
		{
			OptionPanel.Show();
			OptionWindow.EnablePanel(UserPanel.GetComponent<Panel>());
			UserPanel.ToAuth();
		}


		/// <summary>
		/// The login check comes before the error check, so a logged-out user always sees the auth
		/// prompt.
		/// </summary>
		public void Open()
		{
			if (!AccountManager.Instance.IsUserLogged)
			{
				dialogBuilder.OkDialog(LanguagesManager.GetString(StringKeys.Garage_NeedAuth), ShowAuthWindow);
				Debug.Log("NoLogged!");
				return;
			}
			if (isGarageError)
			{
				dialogBuilder.OkDialog(LanguagesManager.GetString(StringKeys.Error), ShowAuthWindow);
				Debug.Log("GarageError");
				return;
			}

			fader.Show();
		}

		public void Close()
		{
			fader.Hide();
            fader.OnHide.Invoke();
		}

		/// <summary>
		/// Destroys all car and empty slot objects and clears both lists; BuyCarSlot itself is
		/// kept.
		/// </summary>
		void CloseAll()
		{
			ClearCarsSlotsContainer();
			ClearEmptyCarSlots();

			ParametersElementsGroup.HideAllParameters();

			HideParamsButtons();
		}

		public void TestRemoveAllCars()
		{
			StartCoroutine(RemoveAllCars());
		}

		void BuyCarSlotSelected()
		{
			Debug.Log("BuyCarSlotSelected");
			Purchaser.Instance.BuySlot();
		}

		void OnSlotBuyed()
		{
			StartCoroutine(UpdateCarSlots());
		}

		void AddCarSlot(GetUCarsAnswer savedCar)
		{
			CarSlot carSlot = Instantiate(CarSlotPrefab, YouCarsContainer);
			// Set to the count before Add, so it equals this slot's index in carSlots.
			carSlot.SaveSlotId = carSlots.Count;
			carSlots.Add(carSlot);

			carSlot.SetListenerAction(CarSelected);

			carSlot.CarName.text = savedCar.kuzov.name;
			string thumbPath = savedCar.kuzov.image;
			string udate = savedCar.kuzov.udate;			
			// The image load runs on its own; slot creation does not wait for it.
			StartCoroutine(LoadCashableImage(carSlot.CarImage, thumbPath, udate));
		}

		void AddEmptySlot()
		{
			EmptySlot emptySlot = Instantiate(EmptySlotPrefab, YouCarsContainer);
			emptySlot.EmptySlotId = emptyCarSlots.Count;
			emptyCarSlots.Add(emptySlot);

			emptySlot.SetListenerAction(EmptySlotSelected);
		}


		/// <summary>
		/// Choosing an empty slot clears the car selection, so Load finds nothing to build, and
		/// only the Save button is shown.
		/// </summary>
		void EmptySlotSelected(int emptySlotId)
		{
			ResetAllSelections();

			emptyCarSlots[emptySlotId].Select();

			currentSelectedSlot = -1;

			ParametersElementsGroup.HideAllParameters();

			HideParamsButtons();
			SaveCarButton.gameObject.SetActive(true);
		}


		void ResetAllSelections()
		{
			foreach (CarSlot carSlot in carSlots)
			{
				carSlot.ResetSelection();
			}

			foreach (EmptySlot emptySlot in emptyCarSlots)
			{
				emptySlot.ResetSelection();
			}
		}



		/// <summary>
		/// Deletes the cars one at a time, waiting for each request, then rebuilds the list.
		/// </summary>
		IEnumerator RemoveAllCars()
		{
			AnswerContainer<GetUCarsAnswer> answerContainer = new AnswerContainer<GetUCarsAnswer>();

			yield return GarageRequestsMaker.GetUCars(answerContainer);
			GetUCarsAnswer[] answers = answerContainer.AnswerData;

			foreach (GetUCarsAnswer answer in answers)
			{
				Debug.Log(answer.id);
				yield return StartCoroutine(DeleteUCar(answer.id));
			}

			yield return UpdateCarSlots();
		}

		/// <summary>
		/// Guards AddUCar: a call made while one is still running exits at once, and the flag
		/// clears only after the list has been rebuilt.
		/// </summary>
		public bool AddUCarInProcess { get; private set; }

		IEnumerator AddUCar()
		{
			if (AddUCarInProcess)
			{
				Debug.Log("AddUCar already in process");
				yield break;
			}

			AddUCarInProcess = true;

			AnswerContainer<AddUCarAnswer> answerContainer = new AnswerContainer<AddUCarAnswer>();

			yield return GarageRequestsMaker.AddUCar(answerContainer);
            // A failed answer is only logged; the list is still rebuilt from the server.
            if (!answerContainer.AnswerIsNormal)
            {
                Debug.LogError("Error");
            }
			yield return UpdateCarSlots();
			AddUCarInProcess = false;
		}

		IEnumerator UpdateUCar(int updatableCarId)
		{
			AnswerContainer<UpdateUCarAnswer> answerContainer = new AnswerContainer<UpdateUCarAnswer>();

			yield return GarageRequestsMaker.UpdateUCar(answerContainer, updatableCarId);

			if (!answerContainer.AnswerIsNormal)
			{
				Debug.LogError("Error");
			}

			yield return UpdateCarSlots();
		}

		IEnumerator GetUCars()
		{
			AnswerContainer<GetUCarsAnswer> answerContainer = new AnswerContainer<GetUCarsAnswer>();

			yield return GarageRequestsMaker.GetUCars(answerContainer);

			if (!answerContainer.AnswerIsNormal)
			{
				isGarageError = true;
				yield break;
			}

			yourCars = answerContainer.AnswerData;
		}

		/// <summary>
		/// Moving each child to last place in turn leaves the order cars, then empty slots, then
		/// the buy button at the end.
		/// </summary>
		void UpdateCarsSlotsSequence()
		{
			foreach (CarSlot carSlot in carSlots)
			{
				carSlot.transform.SetAsLastSibling();
			}

			foreach (EmptySlot emptyCarSlot in emptyCarSlots)
			{
				emptyCarSlot.transform.SetAsLastSibling();
			}

			BuyCarSlot.transform.SetAsLastSibling();
		}

		void ClearCarsSlotsContainer()
		{
			foreach (CarSlot carSlot in carSlots)
			{
				Destroy(carSlot.gameObject);
			}
			carSlots.Clear();
		}

		void ClearEmptyCarSlots()
		{
			foreach (EmptySlot emptyCarSlot in emptyCarSlots)
			{
				Destroy(emptyCarSlot.gameObject);
			}
			emptyCarSlots.Clear();
		}

		void CarSelected(int saveSlotId)
		{
			Debug.Log("CarSelected! saveSlotId = " + saveSlotId);

			ResetAllSelections();

			carSlots[saveSlotId].Select();

			currentSelectedSlot = saveSlotId;

			// Relies on yourCars and carSlots sharing indices.
			ParametersElementsGroup.SetParams(yourCars[saveSlotId]);
			
			LoadCarButton.gameObject.SetActive(true);
			ReplaceCarButton.gameObject.SetActive(true);
			SaveCarButton.gameObject.SetActive(false);
		}

		void LoadSelectedCar()
		{
			// Does nothing unless a car slot is currently selected.
			if (currentSelectedSlot < 0 || currentSelectedSlot >= yourCars.Length)
				return;
			CarBuilder.BuildCar(yourCars[currentSelectedSlot]);
		}

        void SaveSelectedCar()
		{
			Debug.Log("SaveCarSelected!");
			StartCoroutine(AddUCar());
		}

		void OnClickedReplaceSelectedCar()
		{
			Debug.Log("OnClickedReplaceSelectedCar! saveSlotId = " + currentSelectedSlot);
			// The update runs only if the user confirms the dialog.
			dialogBuilder.ContinueCancelDialog(LanguagesManager.GetString(StringKeys.Garage_ReplaseQuestion), ReplaceSelectedCar);
		}

		void ReplaceSelectedCar()
		{
			Debug.Log("UpdateCarSelected! saveSlotId = " + currentSelectedSlot);
			// Only reachable through the Replace button, which is visible only after CarSelected
			// has set a valid index.
			StartCoroutine(UpdateUCar(yourCars[currentSelectedSlot].id));
		}

		void HideParamsButtons()
		{
			LoadCarButton.gameObject.SetActive(false);
			ReplaceCarButton.gameObject.SetActive(false);
			SaveCarButton.gameObject.SetActive(false);
		}

		IEnumerator DeleteUCar(int removableCarId)
		{
			AnswerContainer<DeleteUCarAnswer> answerContainer = new AnswerContainer<DeleteUCarAnswer>();

			yield return GarageRequestsMaker.DeleteUCar(answerContainer, removableCarId);
		}

		/// <summary>
		/// Starts loading as a separate coroutine and returns after one frame; callers do not wait
		/// for the image.
		/// </summary>
		IEnumerator LoadCashableImage(Image image, string imagePath, string uDate)
		{
			ResourceObject resource = new ResourceObject(imagePath, uDate);
			image.GetComponent<ImageCachable>().SetImage(resource);
			StartCoroutine(image.GetComponent<ImageCachable>().LoadImage());
            yield return null;
        }
	}
}
