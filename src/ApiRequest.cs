/*
 * Runs one typed API query and keeps its result. MakeRequest first tries the shared in-memory
 * cache in ApiRequestUtil, then fetches the URL with Basic auth headers. It saves the raw JSON to
 * the disk cache under ApiFactory.UrlToFilename and parses it into Answer and Data, which are
 * settled only once the coroutine ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

using UnityEngine;

public class ApiRequest<T> where T : class
{
	#region fields

	protected ulong rev;
	protected CacheStyle cache;

	public ApiAnswer<T> Answer;
	public T[] Data;

	public string Url;
	public string CachedUrl;

	protected WWW Request;

	#endregion fields


	public ApiRequest (string url, ulong revision, CacheStyle caching = CacheStyle.None)
	{
		this.Url = ApiRequestUtil.ModifyUrl (url, false);
		this.CachedUrl = ApiRequestUtil.GetCachedPath (this.Url, revision);
		this.cache = caching;
		this.rev = revision;
	}

	public WWW CreateWWW (string url) {
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("Authorization", ApiRequestUtil.GetBasicAuth());
		headers.Add("apptoken", "YOUR_APP_TOKEN");
		return new WWW (ApiRequestUtil.ModifyUrl (url, false), null, headers);
	}

	/// <summary>
	/// Answer and Data are cleared first, so a reused request never shows its previous result while
	/// it runs.
	/// </summary>
	public IEnumerator MakeRequest () {

		Answer = null;
		Data = null;

		if (cache < CacheStyle.Save) {
			object result = ApiRequestUtil.GetCacheResult (CachedUrl);
			if (result != null) {
				// An entry stored under this key for another T casts to null here, and the request
				// then goes to the network instead.
				Answer = result as ApiAnswer<T>;
				if (Answer != null) {
					Data = Answer.items;
					yield break;
				}
			}


		}
		using (Request = CreateWWW(Url)) {
			yield return Request;
			if (!string.IsNullOrEmpty (Request.error)) {
				Answer = null;
				Debug.LogErrorFormat ("Error while ApiRequest: [\nRequest = {0},\nError = {1}\n]", Url, Request.error);
				yield break;
			}
			// Unescapes "\/" to "/" before the text is saved and parsed.
			string json = Request.text.Replace ("\\/", "/");
			Debug.Log (Url);
			string requestCachePath = CacheManagerUI.requestCachePath;
			if (!Directory.Exists (requestCachePath)) {
				Directory.CreateDirectory (requestCachePath);
			}

			string fileName = ApiFactory.UrlToFilename (Url);
			// The raw JSON is saved before any parsing or code check, under the same name that
			// ApiFactory looks up.
			StreamWriter writer = File.CreateText(requestCachePath + fileName);
			writer.WriteLine (json);
			writer.Close();
			Answer = JsonUtility.FromJson<ApiAnswer<T>> (json);
			if (Answer == null) {
				Debug.LogErrorFormat ("Unable to deserialize {0} from {1}", typeof(T).ToString (), json);
				yield break;
			}
			if (Answer.data == null) {
				Debug.LogErrorFormat ("Unable to parse answer {0}, items = {1}", json, JsonUtility.ToJson (Answer.items));
				yield break;
			}

			// A non-zero code or missing items leaves Data null but keeps Answer, so data.message
			// can still be read.
			if (Answer.data.code != 0 || Answer.items == null) {
				Debug.LogErrorFormat ("Request returned code {0}, Full text = {1}, Items = {3}, Request Text = {2}",
					Answer.data.code, Answer.data.message, json, JsonUtility.ToJson(Answer));
				Data = null;
			} else {
				Data = Answer.items;
			}
			if (Answer == null) {
				Debug.LogErrorFormat ("Result = null for type {0}, and json =\n{1}", typeof(T).ToString (), json);
			}
			// The in-memory cache keeps only successful answers, so a failed one is asked again.
			if (cache < CacheStyle.Save && Answer != null && string.IsNullOrEmpty (Request.error) && Answer.data != null && Data != null) {
				ApiRequestUtil.CacheRequest (CachedUrl, Answer);
			}
		}
	}
}

public class ApiRequestUtil
{
	/// <summary>
	/// One dictionary for the whole process, shared by every ApiRequest type and keyed by
	/// CachedUrl. The code here only adds or replaces entries.
	/// </summary>
	public static Dictionary<string, object> ApiRequestCache = new Dictionary<string, object> ();

	public static void CacheRequest(string cachedUrl, object result)
	{
		if (result == null) {
			return;
		}    
		ApiRequestCache [cachedUrl] = result;
	}

	public static object GetCacheResult(string cachedUrl)
	{
		object result = null;
		if(ApiRequestCache.TryGetValue(cachedUrl, out result)) {
			return result;
		}
		return null;
	}

	public static string ModifyUrl (string url, bool includeAuth = false) {
		url = url.Replace ('\\', '/');
		if (url.Contains ("http://")) {
			url = url.Insert (4, "s");
		}
				return url;
			}

	public static string GetBasicAuth() {
			return "Basic " + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("user:YOUR_API_PASSWORD"));
		}


	public static string GetCachedPath (string url, ulong revision = 0) {
		string path = FileSystem.GetLocalName (FileSystem.GetFileName (ApiRequestUtil.ModifyUrl(url), revision));
		if (Application.platform == RuntimePlatform.WindowsEditor ||
			Application.platform == RuntimePlatform.WindowsPlayer || Application.isEditor) {
			path = "file://" + path;
		}
		return path;
	}
}
