/*
 * Drives the account UI: it switches its Panel between the registration, login, recovery and
 * signed-in views, checks form input locally, and sends register and login requests through the
 * account manager. Auth itself never switches panels; the switch to the account view happens only
 * in UpdateProfile, which runs on the manager's profile-updated event, and the log-out event
 * returns to the login view. Awake caches the Panel and the manager so that OnEnable can subscribe
 * to their events, and Start wires the buttons and opens the login view. A purchase event keeps
 * the sprite and clickability of both no-ads buttons in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;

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
	public class UserPanel : MonoBehaviour
	{
		[System.Serializable]
		public class RegisterPanelParams
		{
			public Panel Panel;
			public InputField TextEmail;
			public InputField TextPassword;
			public Button ButtonRegister;
			public Button ButtonToLogin;
		}

		[System.Serializable]
		public class AuthPanelParams
		{
			public Panel Panel;
			public InputField TextEmail;
			public InputField TextPassword;
			public Button ButtonLogin;
			public Button ButtonToRegister;
			public Button ButtonRecoveryPassword;
			public Button ButtonNoAds;
		}

		[System.Serializable]
		public class AccountPanelParams
		{
			public Panel Panel;
			public Image Avatar;
			public Text Email;
			public Button LogOut;
			public Button ButtonNoAds;
		}

		AccountManager accountManager;

		Panel thisPanel;
		/// <summary>
		/// The view to show, set before each ShowCurrentPanel call; ToAuth, ShowPanel and
		/// UpdateProfile all go through it.
		/// </summary>
		Panel currentPanel;

		public UserPanel.RegisterPanelParams RegisterPanel;
		public UserPanel.AuthPanelParams AuthPanel;
		public UserPanel.AccountPanelParams AccountPanel;
		public Panel RecoveryPasswordPanel;

		public Sprite EnabledNoAdsSprite;
		public Sprite DisabledNoAdsSprite;

		/// <summary>
		/// Awake runs before OnEnable, so the manager reference is ready when OnEnable subscribes
		/// to its events.
		/// </summary>
		void Awake()
		{
			thisPanel = GetComponent<Panel>();
			accountManager = Singleton<AccountManager>.Instance;
		}

		void OnEnable()
		{
			accountManager.OnProfileUpdated += OnProfileUpdated;
			accountManager.OnUserLogOut += OnUserLogOut;

			Singleton<Purchaser>.Instance.OnNoAdsBoughtStateUpdated += OnNoAdsBoughtStateUpdated;
		}

		void Start()
		{
			RegisterPanel.ButtonRegister.onClick.AddListener(() =>
			{
				StartCoroutine(Register());
			});
			RegisterPanel.ButtonToLogin.onClick.AddListener(ToAuth);

			AuthPanel.ButtonLogin.onClick.AddListener(() =>
			{
				StartCoroutine(Auth());
			});
			// The register and recovery views are opened directly on the Panel without setting
			// currentPanel, so a later ShowCurrentPanel call shows whatever currentPanel was last
			// set to.
			AuthPanel.ButtonToRegister.onClick.AddListener(() =>
			{
				thisPanel.EnablePanel(RegisterPanel.Panel);
			});
			AuthPanel.ButtonRecoveryPassword.onClick.AddListener(() =>
			{
				thisPanel.EnablePanel(RecoveryPasswordPanel);
			});
			AuthPanel.ButtonNoAds.onClick.AddListener(OnButtonNoAdsClicked);

			AccountPanel.LogOut.onClick.AddListener(() =>
			{
				accountManager.LogOut();
			});
			AccountPanel.ButtonNoAds.onClick.AddListener(OnButtonNoAdsClicked);

			// The login view is the starting view; the account view is shown only when a profile
			// update arrives for a logged-in user.
			currentPanel = AuthPanel.Panel;
			ShowCurrentPanel();
		}

		void OnProfileUpdated()
		{
			Debug.Log("***OnProfileUpdated");
			StartCoroutine(UpdateProfile());
		}

		void OnUserLogOut()
		{
			Debug.Log("***OnUserLogOut");
			ShowPanel(AuthPanel.Panel);
		}

		void OnButtonNoAdsClicked()
		{
		}

		void OnNoAdsBoughtStateUpdated(bool isNoAdsBought)
		{
			SetNoAdsBoughtState(isNoAdsBought);
		}

		/// <summary>
		/// Both the login and account views carry a no-ads button. Once the purchase is made, each
		/// gets the disabled sprite and stops responding, e.g. true gives DisabledNoAdsSprite and
		/// enabled false.
		/// </summary>
		void SetNoAdsBoughtState(bool isNoAdsBought)
		{
			AuthPanel.ButtonNoAds.image.overrideSprite = isNoAdsBought? DisabledNoAdsSprite : EnabledNoAdsSprite;
			AuthPanel.ButtonNoAds.enabled = !isNoAdsBought;
			AccountPanel.ButtonNoAds.image.overrideSprite = isNoAdsBought? DisabledNoAdsSprite : EnabledNoAdsSprite;
			AccountPanel.ButtonNoAds.enabled = !isNoAdsBought;
		}

		private IEnumerator Register()
		{
			string email = RegisterPanel.TextEmail.text;
			if (!StringTools.CheckCorrectEmail(email))
			{
				Singleton<DialogBuilder>.Instance.OkDialog(LanguagesManager.GetString(StringKeys.Account_UncorrectEmail));
				yield break;
			}
			string password = RegisterPanel.TextPassword.text;
			// Passwords need at least six characters: a length of 5 is rejected with a dialog,
			// while a length of 6 goes on to the request. Auth repeats the same rule.
			if (password.Length < 6)
			{
				Singleton<DialogBuilder>.Instance.OkDialog(LanguagesManager.GetString(StringKeys.Account_PasswordTooShort));
				yield break;
			}

			AnswerContainer<AccountRequestAnswers.RegisterAnswer> requestContainer = new AnswerContainer<AccountRequestAnswers.RegisterAnswer>();
			yield return accountManager.Register(requestContainer, email, password);
			if (!requestContainer.AnswerIsNormal)
			{
				Singleton<DialogBuilder>.Instance.OkDialog(LanguagesManager.GetString(StringKeys.Account_RegistrationError));
				yield break;
			}
			// On success the email is carried into the login form, and the register fields are
			// cleared before returning to login.
			AuthPanel.TextEmail.text = email;
			RegisterPanel.TextEmail.text = String.Empty;
			RegisterPanel.TextPassword.text = String.Empty;

			Singleton<DialogBuilder>.Instance.OkDialog(LanguagesManager.GetString(StringKeys.Account_RequestConfirmationOfRegistration));

			ToAuth();
		}

		private IEnumerator Auth()
		{
			string email = AuthPanel.TextEmail.text;
			if (!StringTools.CheckCorrectEmail(email))
			{
				Singleton<DialogBuilder>.Instance.OkDialog(LanguagesManager.GetString(StringKeys.Account_UncorrectEmail));
				yield break;
			}
			string password = AuthPanel.TextPassword.text;
			if (password.Length < 6)
			{
				Singleton<DialogBuilder>.Instance.OkDialog(LanguagesManager.GetString(StringKeys.Account_PasswordTooShort));
				yield break;
			}

			AnswerContainer<AccountRequestAnswers.AuthAnswer> requestContainer = new AnswerContainer<AccountRequestAnswers.AuthAnswer>();
			yield return accountManager.Auth(requestContainer, email, password);
			Debug.Log("--------RequestIsNormal " + requestContainer.RequestIsNormal + " AnswerIsNormal " + requestContainer.AnswerIsNormal);
			// RequestIsNormal false and AnswerIsNormal false are handled apart: the first always
			// gives the generic authorization error, while the second looks at the answer's status
			// code.
			if (!requestContainer.RequestIsNormal)
			{
				Debug.Log("Account_AuthorizationError");
				Singleton<DialogBuilder>.Instance.OkDialog(LanguagesManager.GetString(StringKeys.Account_AuthorizationError));
				yield break;
			}
			else if (!requestContainer.AnswerIsNormal)
			{
				Debug.LogFormat("Answer message: {0} (status {1}, code {2})", requestContainer.AnswerStatus.message, requestContainer.AnswerStatus.status, requestContainer.AnswerStatus.code);
				switch (requestContainer.AnswerStatus.code)
				{
				// Status code 2 is the only code given its own message, incorrect email or
				// password; any other code falls back to the generic error.
				case 2:
					Debug.Log("Account_EmailOrPasswordAreIncorrect");
					Singleton<DialogBuilder>.Instance.OkDialog(LanguagesManager.GetString(StringKeys.Account_EmailOrPasswordAreIncorrect));
					break;
				default:
					Debug.Log("Account_AuthorizationError");
					Singleton<DialogBuilder>.Instance.OkDialog(LanguagesManager.GetString(StringKeys.Account_AuthorizationError));
					break;
				}
				yield break;
			}
			// After a successful login only the password field is cleared; the email stays in the
			// form.
			AuthPanel.TextPassword.text = String.Empty;
		}

		public void ToAuth()
		{
			currentPanel = AuthPanel.Panel;
			ShowCurrentPanel();
		}

		void ShowPanel(Panel panel)
		{
			currentPanel = panel;
			ShowCurrentPanel();
		}

		void ShowCurrentPanel()
		{
			thisPanel.EnablePanel(currentPanel);
		}

		public IEnumerator UpdateProfile ()
		{
			Debug.Log("***UpdateProfile");
			Debug.Log("***accountManager.IsUserLogged2 " + accountManager.IsUserLogged);
			// When logged in, fill the account view, load the avatar if a URL is set, then show
			// that view; otherwise fall back to login.
			if (accountManager.IsUserLogged)
			{
				AccountPanel.Email.text = accountManager.CurrentUserData.email;
				string avatarUrl = accountManager.CurrentUserData.avatar_url;
				if (!string.IsNullOrEmpty(avatarUrl))
				{
					// The avatar is fetched before the panel switches, so the account view opens
					// only after the download finishes.
					// A failed download leaves the avatar as it was; the request is released either way.
					WWW www = new WWW(avatarUrl);
					yield return www;
					// The sprite covers the whole texture, with its pivot at the bottom-left
					// corner (0,0).
					Sprite avatarSprite = string.IsNullOrEmpty(www.error) ? Sprite.Create(www.texture, new Rect(0f, 0f, www.texture.width, www.texture.height), new Vector2(0f, 0f)) : null;
					www.Dispose();
					if (avatarSprite != null)
					{
						AccountPanel.Avatar.sprite = avatarSprite;
					}
				}

				currentPanel = AccountPanel.Panel;
			}
			else
			{
				currentPanel = AuthPanel.Panel;
			}
			ShowCurrentPanel();
		}

	}
}
