/*
 * Builds ApiRequest objects for the app's server queries, one static method per query. Each method
 * fills a dictionary of query arguments and hands it to one of two builders. Create joins the
 * configured API URL, a function name and the arguments. CreateStatic joins the static URL and a
 * file name. Most methods then look under CacheManagerUI.requestCachePath for a file named by
 * UrlToFilename from the request's Url, which is the same name ApiRequest.MakeRequest writes its
 * raw JSON under. When that file exists, the method parses it into Answer and Data and sets cached
 * to true, so the caller can tell the request already holds its data.
 */
using System;
using static CarsButtonsPanel;
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using static BanerImage;
using static Garage.GarageApiAnswers;
using Pelvavik.API;
using Tools;
using static TuningsButtonsPanel;
using VersionChecker;
using Object = System.Object;
using static apiDisk;

public class ApiFactory
{
	/// <summary>
	/// Unlike most methods here, this one sets cached to false without looking at the disk cache,
	/// and it forces a full garbage collection before building the request.
	/// </summary>
	public static ApiRequest<CarKuzovClient> GetKuzov (out bool cached, string kuzov, ulong revision = 0)
	{
		GC.Collect ();
		cached = false;
		var args = new Dictionary<string, string> { { "kuzov_id", kuzov } };
		return Create<CarKuzovClient> ("GetUKuzov", args, revision, CacheStyle.Ignore); //Считывание характеристик кузова по его id
	}

	/// <summary>
	/// Wheel list for a kuzov and oem. fromweb is "1" only when running as a WebGL player and "0"
	/// in every other build.
	/// </summary>
	public static ApiRequest<CarDisk> DiskRequestByKuzov (int kuzov, int oem, out bool cached, ulong revision = 0)
	{
		cached = false;
		var args = new Dictionary<string, string> { { "kuzov_id", kuzov.ToString () } };
		args.Add ("fromweb", (Application.platform == RuntimePlatform.WebGLPlayer ? "1" : "0"));
		args.Add ("oem", oem.ToString ());
		var request = Create<CarDisk> ("getUWheelsList", args, revision, CacheStyle.Ignore);
		// Both this lookup and MakeRequest pass the same request.Url, already normalised by
		// ApiRequest's constructor, through UrlToFilename, so they agree on the file name.
		string fileName = ApiFactory.UrlToFilename (request.Url);
		if (File.Exists (CacheManagerUI.requestCachePath + fileName)) {
			cached = true;
			string json = File.ReadAllText (CacheManagerUI.requestCachePath + fileName);
			// A cache hit fills Answer and Data straight from the file: items is taken as it
			// stands, without the data.code check that MakeRequest makes.
			request.Answer = JsonUtility.FromJson<ApiAnswer<CarDisk>> (json);
			request.Data = request.Answer.items;
		}
		return request;
	}

	/// <summary>
	/// Asks getUBrandsList with topic_id 1 for a kuzov and oem. start_D and finish_D go out as
	/// startD and finishD, and left at their defaults they send 16 and 24.
	/// </summary>
	public static ApiRequest<CarDiskBrand> WheelBrandsRequestByDiameter (out bool cached, int kuzov, int oem, int start_D = 16, int finish_D = 24, ulong revision = 0)
	{
		cached = false;
		var args = new Dictionary<string, string> ();
		args.Add ("topic_id", "1");
		args.Add ("kuzov_id", kuzov.ToString ());
		args.Add ("startD", start_D.ToString ());
		args.Add ("finishD", finish_D.ToString ());
		args.Add ("oem", oem.ToString ());
		var request = Create<CarDiskBrand> ("getUBrandsList", args, revision, CacheStyle.Ignore);
		string fileName = ApiFactory.UrlToFilename (request.Url);
		if (File.Exists (CacheManagerUI.requestCachePath + fileName)) {
			cached = true;
			string json = File.ReadAllText (CacheManagerUI.requestCachePath + fileName);
			request.Answer = JsonUtility.FromJson<ApiAnswer<CarDiskBrand>> (json);
			request.Data = request.Answer.items;
		}
		return request;
	}

	/// <summary>
	/// Uses the same getUBrandsList function as the wheel brands, but with topic_id 5 and no oem.
	/// kuzov_id defaults to 0 and is then sent as "0".
	/// </summary>
	public static ApiRequest<BrandBrakes> BrakesBrands (out bool cached, int kuzov_id = 0, ulong revision = 0)
	{
		cached = false;
		var args = new Dictionary<string, string> { { "topic_id", "5" } };
		args.Add ("kuzov_id", kuzov_id.ToString ());
		ApiRequest<BrandBrakes> request = Create<BrandBrakes> ("getUBrandsList", args, revision, CacheStyle.Ignore);
		string fileName = ApiFactory.UrlToFilename (request.Url);
		if (File.Exists (CacheManagerUI.requestCachePath + fileName)) {
			cached = true;
			string json = File.ReadAllText (CacheManagerUI.requestCachePath + fileName);
			request.Answer = JsonUtility.FromJson<ApiAnswer<BrandBrakes>> (json);
			request.Data = request.Answer.items;
		}
		return request;
	}

	/// <summary>
	/// Asks getUTuningsList with topic_id 5 for one brand_id, and unlike BrakesBrands it also sends
	/// fromweb.
	/// </summary>
	public static ApiRequest<TuningBrakes> Brakes (out bool cached, int brand_id = 0, ulong revision = 0)
	{
		cached = false;
		var args = new Dictionary<string, string> { { "topic_id", "5" } };
		args.Add ("brand_id", brand_id.ToString ());
		args.Add ("fromweb", (Application.platform == RuntimePlatform.WebGLPlayer ? "1" : "0"));
		ApiRequest<TuningBrakes> request = Create<TuningBrakes> ("getUTuningsList", args, revision, CacheStyle.Ignore);
		string fileName = ApiFactory.UrlToFilename (request.Url);
		if (File.Exists (CacheManagerUI.requestCachePath + fileName)) {
			cached = true;
			string json = File.ReadAllText (CacheManagerUI.requestCachePath + fileName);
			request.Answer = JsonUtility.FromJson<ApiAnswer<TuningBrakes>> (json);
			request.Data = request.Answer.items;
		}
		return request;

	}

	/// <summary>
	/// Takes no arguments, has no cached flag and does no disk lookup, so its result comes only
	/// from MakeRequest.
	/// </summary>
	public static ApiRequest<BanerApiImage> BanersRequest (ulong revision = 0)
	{
		var args = new Dictionary<string, string> ();
		return Create<BanerApiImage> ("getBanners", args, revision, CacheStyle.Ignore);
	}

	/// <summary>
	/// Same function as DiskRequestByKuzov, with an extra mader_id argument taken from
	/// manufacturer.
	/// </summary>
	public static ApiRequest<CarDisk> DiskRequest (int kuzov, int manufacturer, int oem, out bool cached, ulong revision = 0)
	{
		cached = false;
		var args = new Dictionary<string, string> { { "mader_id", manufacturer.ToString () } };
		args.Add ("kuzov_id", kuzov.ToString ());
		args.Add ("fromweb", (Application.platform == RuntimePlatform.WebGLPlayer ? "1" : "0"));
		args.Add ("oem", oem.ToString ());
		var request = Create<CarDisk> ("getUWheelsList", args, revision, CacheStyle.Ignore);
		string fileName = ApiFactory.UrlToFilename (request.Url);
		if (File.Exists (CacheManagerUI.requestCachePath + fileName)) {
			cached = true;
			string json = File.ReadAllText (CacheManagerUI.requestCachePath + fileName);
			request.Answer = JsonUtility.FromJson<ApiAnswer<CarDisk>> (json);
			request.Data = request.Answer.items;
		}
		return request;
	}

	/// <summary>
	/// Reads the static file API_getUMarksList2.json through CreateStatic, so its URL is built from
	/// the static base and that file name rather than from an API function.
	/// </summary>
	public static ApiRequest<TuningBrand> TuningBrands(int kuzov, out bool cached, ulong revision = 0) {
		cached = false;
		var args = new Dictionary<string, string>{ {"topic_id", "2"} };
		args.Add ("kuzov_id", kuzov.ToString());
		var request = CreateStatic<TuningBrand> ("API_getUMarksList2.json", args, revision, CacheStyle.Ignore);
		string fileName = ApiFactory.UrlToFilename (request.Url);
		if (File.Exists(CacheManagerUI.requestCachePath + fileName)) {
			cached = true;
			string json = File.ReadAllText (CacheManagerUI.requestCachePath + fileName);
			request.Answer = JsonUtility.FromJson<ApiAnswer<TuningBrand>> (json);
			request.Data = request.Answer.items;
		}
		return request;
	}

	/// <summary>
	/// API counterpart of TuningBrands: it calls getUBrandsList with topic_id 2 for a kuzov and
	/// returns TuningBrand2 items.
	/// </summary>
	public static ApiRequest<TuningBrand2> TuningBrands2(int kuzov, out bool cached, ulong revision = 0) {
		cached = false;
		var args = new Dictionary<string, string>{ {"topic_id", "2"} };
		args.Add ("kuzov_id", kuzov.ToString());
		var request = Create<TuningBrand2 > ("getUBrandsList", args, revision, CacheStyle.Ignore);
		string fileName = ApiFactory.UrlToFilename (request.Url);
		if (File.Exists(CacheManagerUI.requestCachePath + fileName)) {
			cached = true;
			string json = File.ReadAllText (CacheManagerUI.requestCachePath + fileName);
			request.Answer = JsonUtility.FromJson<ApiAnswer<TuningBrand2>> (json);
			request.Data = request.Answer.items;
		}
		return request;
	}

	/// <summary>
	/// Version data from the static file API_getVersions.json. This method does no disk lookup and
	/// has no cached flag.
	/// </summary>
	public static ApiRequest<VersionData> GetVersions (ulong revision = 0)
	{
		var args = new Dictionary<string, string> ();
		return CreateStatic<VersionData> ("API_getVersions.json", args, revision, CacheStyle.Ignore);
	}

	/// <summary>
	/// Asks getUTuningsList without a topic_id, passing brand, kuzov and marka_id. marka_id left at
	/// 0 is sent as "0".
	/// </summary>
	public static ApiRequest<TuningAerodynamics> Tunings(out bool cached, int brand, int kuzov, int marka_id = 0, bool is3D = true, ulong revision = 0) {
		cached = false;
		var args = new Dictionary<string, string>{ {"brand_id", brand.ToString()} };
		args.Add ("kuzov_id", kuzov.ToString());
		args.Add ("marka_id", marka_id.ToString());
		args.Add ("fromweb", (Application.platform == RuntimePlatform.WebGLPlayer ? "1" : "0"));
		var request = Create<TuningAerodynamics> ("getUTuningsList", args, revision, CacheStyle.Ignore);
		string fileName = ApiFactory.UrlToFilename (request.Url);
		if (File.Exists(CacheManagerUI.requestCachePath + fileName)) {
			cached = true;
			string json = File.ReadAllText (CacheManagerUI.requestCachePath + fileName);
			request.Answer = JsonUtility.FromJson<ApiAnswer<TuningAerodynamics>> (json);
			request.Data = request.Answer.items;
		}
		return request;
	}

	/// <summary>
	/// Same function and result type as TuningBrands2, but keyed by marka_id instead of kuzov_id.
	/// </summary>
	public static ApiRequest<TuningBrand2> BrandsForMarkaId(out bool cached, int marka_id = 0, bool is3D = true, ulong revision = 0) {
		cached = false;
		var args = new Dictionary<string, string>{ {"topic_id", "2"} };
		args.Add ("marka_id", marka_id.ToString());
		var request = Create<TuningBrand2> ("getUBrandsList", args, revision, CacheStyle.Ignore);
		string fileName = ApiFactory.UrlToFilename (request.Url);
		if (File.Exists(CacheManagerUI.requestCachePath + fileName)) {
			cached = true;
			string json = File.ReadAllText (CacheManagerUI.requestCachePath + fileName);
			request.Answer = JsonUtility.FromJson<ApiAnswer<TuningBrand2>> (json);
			request.Data = request.Answer.items;
		}
		return request;
	}

	/// <summary>
	/// Asks getUTuningsList with only topic_id 2 and fromweb, with no brand, kuzov or marka_id.
	/// </summary>
	public static ApiRequest<TuningAerodynamics> TuningAll(out bool cached, bool is3D = true, ulong revision = 0) {
		cached = false;
		var args = new Dictionary<string, string>{ {"topic_id", "2"} };
		args.Add ("fromweb", (Application.platform == RuntimePlatform.WebGLPlayer ? "1" : "0"));
		var request = Create<TuningAerodynamics> ("getUTuningsList", args, revision, CacheStyle.Ignore);
		string fileName = ApiFactory.UrlToFilename (request.Url);
		if (File.Exists(CacheManagerUI.requestCachePath + fileName)) {
			cached = true;
			string json = File.ReadAllText (CacheManagerUI.requestCachePath + fileName);
			request.Answer = JsonUtility.FromJson<ApiAnswer<TuningAerodynamics>> (json);
			request.Data = request.Answer.items;
		}
		return request;
	}


	/// <summary>
	/// Car brands from the static file API_getUMarksList.json, built with an empty argument set.
	/// </summary>
	public static ApiRequest<CarBrand> Marks(out bool cached, bool is3D = true, ulong revision = 0) {
		cached = false;
		var args = new Dictionary<string, string>();
		var request = CreateStatic<CarBrand> ("API_getUMarksList.json", args, revision, CacheStyle.Ignore);
		string fileName = ApiFactory.UrlToFilename (request.Url);
		if (File.Exists(CacheManagerUI.requestCachePath + fileName)) {
			cached = true;
			string json = File.ReadAllText (CacheManagerUI.requestCachePath + fileName);
			request.Answer = JsonUtility.FromJson<ApiAnswer<CarBrand>> (json);
			request.Data = request.Answer.items;
		}
		return request;
	}

	public static ApiRequest<CarModel> Models(int mark, out bool cached, bool is3D = true, ulong revision = 0) {
		cached = false;
		var args = new Dictionary<string, string>{ {"marka_id", mark.ToString ()} };
		// Each mark gets its own static file, and so its own cache file name: mark 7 gives
		// API_getUModelsList_7.json.
		var request = CreateStatic<CarModel> (String.Format("API_getUModelsList_{0}.json", mark.ToString()), args, revision, CacheStyle.Ignore);
		string fileName = ApiFactory.UrlToFilename (request.Url);
		if (File.Exists(CacheManagerUI.requestCachePath + fileName)) {
			cached = true;
			string json = File.ReadAllText (CacheManagerUI.requestCachePath + fileName);
			request.Answer = JsonUtility.FromJson<ApiAnswer<CarModel>> (json);
			request.Data = request.Answer.items;
		}
		return request;
	}

	/// <summary>
	/// Generations for a mark from getUGenerationsList. GensByMarkListAndModel below sends the same
	/// arguments plus model_id.
	/// </summary>
	public static ApiRequest<CarModelBody> GensByMarkList(int mark, out bool cached, bool is3D = true, ulong revision = 0) {
		cached = false;
		var args = new Dictionary<string, string>{ {"marka_id", mark.ToString()} };
		args.Add ("fromweb", (Application.platform == RuntimePlatform.WebGLPlayer ? "1" : "0"));
		var request = Create<CarModelBody> ("getUGenerationsList", args, revision, CacheStyle.Ignore);
		string fileName = ApiFactory.UrlToFilename (request.Url);
		if (File.Exists(CacheManagerUI.requestCachePath + fileName)) {
			cached = true;
			string json = File.ReadAllText (CacheManagerUI.requestCachePath + fileName);
			request.Answer = JsonUtility.FromJson<ApiAnswer<CarModelBody>> (json);
			request.Data = request.Answer.items;
		}
		return request;
	}

	public static ApiRequest<CarModelBody> GensByMarkListAndModel(int mark, int modelid, out bool cached, bool is3D = true, ulong revision = 0) {
		cached = false;
		var args = new Dictionary<string, string>{ {"marka_id", mark.ToString()} };
		args.Add ("model_id", modelid.ToString ());
		args.Add ("fromweb", (Application.platform == RuntimePlatform.WebGLPlayer ? "1" : "0"));
		var request = Create<CarModelBody> ("getUGenerationsList", args, revision, CacheStyle.Ignore);
		string fileName = ApiFactory.UrlToFilename (request.Url);
		if (File.Exists(CacheManagerUI.requestCachePath + fileName)) {
			cached = true;
			string json = File.ReadAllText (CacheManagerUI.requestCachePath + fileName);
			request.Answer = JsonUtility.FromJson<ApiAnswer<CarModelBody>> (json);
			request.Data = request.Answer.items;
		}
		return request;
	}



	public static string UrlToFilename(string text){
		string newText = text.Replace ("https:", string.Empty);
		newText = newText.Replace ("/", string.Empty);
		newText = newText.Replace ("http", string.Empty);
		newText = newText.Replace ("?", string.Empty);
		newText = newText.Replace (":", string.Empty);
		newText = newText.Replace (".", string.Empty);
		return newText;
	}


	/// <summary>
	/// Builds an API function URL: the base from ApiConfig, then the function name and a trailing
	/// slash, then the arguments through Util.PutUriArgs. A null args is replaced by an empty
	/// dictionary first. The caching style defaults to None, though every method in this class
	/// passes Ignore.
	/// </summary>
	public static ApiRequest<T> Create<T> (string func, Dictionary<string, string> args = null, ulong revision = 0, CacheStyle caching = CacheStyle.None) where T : class
	{
		var url = Singleton<ApiConfig>.Instance.GetApiUrl();

		if (args == null)
			args = new Dictionary<string, string>();

		url = string.Format ("{0}{1}/", url, func);

			url = Util.PutUriArgs (url, args);
		return new ApiRequest<T> (url, revision, caching);
	}


	/// <summary>
	/// Builds a static-file URL from ApiConfig's static base plus the file name, then runs it
	/// through Util.PutUriArgs with null arguments.
	/// </summary>
	public static ApiRequest<T> CreateStatic<T> (string file, Dictionary<string, string> args = null, ulong revision = 0, CacheStyle caching = CacheStyle.None) where T : class
	{
		var url = Singleton<ApiConfig>.Instance.GetStaticUrl () + file;
		url = Util.PutUriArgs (url, null);
		return new ApiRequest<T> (url, revision, caching);
	}
}
