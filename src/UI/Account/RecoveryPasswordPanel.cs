/*
 * Runs a two-step password recovery: the user submits an email, then a code, and each is sent
 * through the account manager as a coroutine whose answer container is checked afterward. Both
 * steps are sub-panels inside this object's Panel, and currentPanel remembers which one to show
 * whenever the outer panel is activated. Success on the first step copies the email into the user
 * panel's login form and moves to the code step. Success on the second clears the code and returns
 * to the login screen through the user panel.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using ServerAPI;
using Account;
using UI.Dialog;

using Tools;

namespace UI.Account
{
	[RequireComponent(typeof(Panel))]
	public class RecoveryPasswordPanel : MonoBehaviour
	{
		public UserPanel UserPanel;
		public Step1Panel Step1;
		public Step2Panel Step2;

		[System.Serializable]
		public class Step1Panel
		{
			public Panel Panel;
			public InputField Email;
			public Button Ok;
			public Button ToLogin;
		}

		[System.Serializable]
		public class Step2Panel
		{
			public Panel Panel;
			public InputField Code;
			public Button Ok;
			public Button ToLogin;
		}

		Panel thisPanel;
		AccountManager accountManager;

		/// <summary>
		/// Step to show on activation. It starts as the email step and keeps its value while the
		/// outer panel is hidden, so a user who leaves mid-recovery comes back to the same step.
		/// </summary>
		Panel currentPanel;

		void Awake(){
		
		}

		// Use this for initialization
		void Start ()
		{
			thisPanel = GetComponent<Panel>();
			accountManager = Singleton<AccountManager>.Instance;

			// The object starts hidden; the listener added next shows the remembered step again
			// each time the Panel reports activation.
			gameObject.SetActive(false);
			thisPanel.OnActivated.AddListener(OnActivated);

			Step1.Ok.onClick.AddListener(() =>
			{
				StartCoroutine(RecoveryPasswordSendEmail());
			});
			Step1.ToLogin.onClick.AddListener(ToAuth);
			Step2.Ok.onClick.AddListener(() =>
			{
				StartCoroutine(RecoveryPasswordSendPinCode());
			});
			Step2.ToLogin.onClick.AddListener(ToAuth);

			currentPanel = Step1.Panel;
		}

		void OnActivated()
		{
			ShowCurrentPanel();
		}

		void ToAuth()
		{
			ShowPanel(Step1.Panel);
			UserPanel.ToAuth();
		}

		private IEnumerator RecoveryPasswordSendEmail()
		{
			var requestContainer = new AnswerContainer<AccountRequestAnswers.RecoveryPasswordSendEmailAnswer>();
			string email = Step1.Email.text;
			// An invalid email stops here with a dialog, so no request is sent.
			if (!StringTools.CheckCorrectEmail(email))
			{
				Singleton<DialogBuilder>.Instance.OkDialog(LanguagesManager.GetString(StringKeys.Account_UncorrectEmail));
				yield break;
			}
			yield return Singleton<AccountManager>.Instance.RecoveryPasswordSendEmail(requestContainer, email);
			if (!requestContainer.AnswerIsNormal)
			{
				Singleton<DialogBuilder>.Instance.OkDialog(LanguagesManager.GetString(StringKeys.Error));
				yield break;
			}
			Singleton<DialogBuilder>.Instance.OkDialog(LanguagesManager.GetString(StringKeys.Account_Recovery_CodeWasSended));
			UserPanel.AuthPanel.TextEmail.text = email;
			Step1.Email.text = string.Empty;
			ShowPanel(Step2.Panel);
		}

		private IEnumerator RecoveryPasswordSendPinCode()
		{
			var requestContainer = new AnswerContainer<AccountRequestAnswers.RecoveryPasswordSendPinCodeAnswer>();

			string pinCode = Step2.Code.text;

			// Only emptiness is checked before the code is sent.
			if (string.IsNullOrEmpty(pinCode))
			{
				Debug.LogError("Pincode string empty");
				Singleton<DialogBuilder>.Instance.OkDialog(LanguagesManager.GetString(StringKeys.Error));
				yield break;
			}

			yield return Singleton<AccountManager>.Instance.RecoveryPasswordSendPinCode(requestContainer, pinCode);
			if (!requestContainer.AnswerIsNormal)
			{
				Singleton<DialogBuilder>.Instance.OkDialog(LanguagesManager.GetString(StringKeys.Error));
				yield break;
			}
			Singleton<DialogBuilder>.Instance.OkDialog(LanguagesManager.GetString(StringKeys.Account_Recovery_NewPasswordWasSended));
			Step2.Code.text = string.Empty;

			ToAuth();
		}

		public void ShowPanel(Panel panel)
		{
			currentPanel = panel;
			ShowCurrentPanel();
		}

		void ShowCurrentPanel()
		{
			thisPanel.EnablePanel(currentPanel);
		}

	}
}
