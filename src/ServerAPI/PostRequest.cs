/*
 * Sends form-encoded POST requests to the server API and reports the outcome through a container
 * the caller holds. PostRequest builds the URL and a form with an app token header from the
 * argument map. SendRequest is a coroutine that waits for the response, parses it with JsonUtility
 * into data and items, and writes one of several outcomes to the AnswerContainer. Callers read
 * AnswerIsNormal and AnswerData after the coroutine has finished.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace ServerAPI
{
	public interface IApiAnswer { }

	public class PostRequest<AnswerType> where AnswerType : IApiAnswer
	{
		/// <summary>
		/// With null args no form is built, and SendRequest later reports a request error instead
		/// of sending; every argument is also written to the debug log.
		/// </summary>
		public PostRequest(string url, Dictionary<string, string> args)
		{
			requestUrl = ApiRequestUtil.ModifyUrl(url, false);
			if (args != null)
			{
				requestArgs = new WWWForm();
				// headers gives a copy, so it is kept and sent with the form's data.
				requestHeaders = requestArgs.headers;
				requestHeaders.Add("apptoken", "APP_TOKEN_PLACEHOLDER");
				StringBuilder logSb = new StringBuilder("PostRequest. Request args... \n");
				foreach (KeyValuePair<string, string> entry in args)
				{
					logSb.AppendFormat("{0}: {1} \n", entry.Key, entry.Value);
					requestArgs.AddField(entry.Key, entry.Value);
				}
				Debug.Log(logSb.ToString());
			}
		}

		public static PostRequest<AnswerType> CreateRequest(string apiUrl, string request, Dictionary<string, string> args)
		{
			if(args == null)
			{
				Debug.Log("PostRequest. Null requestArgs!");
			}
			// Joins base, request name and a trailing slash, so request "cars" becomes apiUrl +
			// "cars/".
			string fullUrl = apiUrl + request + "/";
			return new PostRequest<AnswerType>(fullUrl, args);
		}

		/// <summary>
		/// A transport error calls SetRequestError, an unparsable body or missing data calls
		/// SetAnswerError, data without items records only the status, and otherwise SetAnswer
		/// stores status and items. A null answerContainer is allowed and the outcome is only
		/// logged.
		/// </summary>
		public IEnumerator SendRequest(AnswerContainer<AnswerType> answerContainer)
		{
			Debug.Log("PostRequest. Making request on url: " + requestUrl);
			if(requestArgs == null)
			{
				Debug.LogError("PostRequest. Request error: null Args");
				if (answerContainer != null)
					answerContainer.SetRequestError();
				yield break;
			}
			using (WWW request = new WWW(requestUrl, requestArgs.data, requestHeaders))
			{
				yield return request;

				if (!String.IsNullOrEmpty(request.error))
				{
					Debug.LogErrorFormat("PostRequest. Request error: [\nRequest = {0},\nError = {1}\n]", requestUrl, request.error);
					if (answerContainer != null)
						answerContainer.SetRequestError();
					yield break;
				}

				ApiAnswer<AnswerType> Answer = null;
				// Escaped slashes are unescaped before parsing.
				string AnswerText = request.text.Replace("\\/", "/");

				try
				{
					Answer = JsonUtility.FromJson<ApiAnswer<AnswerType>>(AnswerText);
				}
				catch (Exception ex)
				{
					Debug.LogError("PostRequest. Unable to deserialize answer. " + ex);
				}

				if (Answer == null || Answer.data == null)
				{
					Debug.LogErrorFormat("PostRequest. Unable to parse Answer.data");
					if (answerContainer != null)
						answerContainer.SetAnswerError();
					yield break;
				}

				if (answerContainer != null)
					answerContainer.SetAnswerStatus(Answer.data);

				Debug.LogFormat("PostRequest. Answer message: {0} (status {1}, code {2})", Answer.data.message, Answer.data.status, Answer.data.code);

				// AnswerData keeps its previous value here, which is null for a fresh container.
				if (Answer.items == null)
				{
					Debug.LogErrorFormat("PostRequest. Unable to parse Answer.items from text {0}", AnswerText);
					yield break;
				}

				if (answerContainer != null)
					answerContainer.SetAnswer(Answer.data, Answer.items);
			}
		}

		/// <summary>
		/// Runs without a container, so the outcome is only logged.
		/// </summary>
		public IEnumerator SendRequest()
		{
			yield return SendRequest(null);
		}

		private readonly string requestUrl; 
		private readonly WWWForm requestArgs;
		private readonly Dictionary<string, string> requestHeaders;

		private bool allowParallel = false;
	}

	/// <summary>
	/// RequestIsNormal starts false, so a container read before SendRequest reports looks failed.
	/// </summary>
	public class AnswerContainer<AnswerType> where AnswerType : IApiAnswer
	{
		public struct AnswerStat
		{
			public AnswerStat(JsonData answerStatus)
			{
				this.status = answerStatus.status;
				this.code = answerStatus.code;
				this.message = answerStatus.message;
			}

			public AnswerStat(int status, int code, string message)
			{
				this.status = status;
				this.code = code;
				this.message = message;
			}

			public int status;
			public int code;
			public string message;

			/// <summary>
			/// Status and code of -1 mark a failure and can never pass AnswerIsNormal.
			/// </summary>
			public static readonly AnswerStat errorStat = new AnswerStat(-1, -1, String.Empty);
		}

		public AnswerContainer()
		{
			RequestIsNormal = false;
		}

		public void SetRequestError()
		{
			RequestIsNormal = false;
			AnswerStatus = AnswerStat.errorStat;
			AnswerData = null;
		}

		public void SetAnswerError()
		{
			// The server was reached, so RequestIsNormal is true even though the body was
			// unusable.
			RequestIsNormal = true;
			AnswerStatus = AnswerStat.errorStat;
			AnswerData = null;
		}

		public void SetAnswerStatus(JsonData answerStatus)
		{
			RequestIsNormal = true;
			AnswerStatus = new AnswerStat(answerStatus);
		}

		public void SetAnswer(JsonData answerStatus, AnswerType[] answerData)
		{
			RequestIsNormal = true;
			AnswerStatus = new AnswerStat(answerStatus);
			AnswerData = answerData;

		}

		public bool RequestIsNormal { get; private set; }
		public AnswerStat AnswerStatus { get; private set; }
		/// <summary>
		/// Success needs a reachable server, status 200 and code 0; status 200 with code 3 gives
		/// false.
		/// </summary>
		public bool AnswerIsNormal { get { return RequestIsNormal && AnswerStatus.status == 200 && AnswerStatus.code == 0; } }
		public AnswerType[] AnswerData { get; private set; }
	}
}
