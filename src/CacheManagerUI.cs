/*
 * Extends CacheManager with a readout of the cache size in a chosen unit. Awake sets the request
 * and video cache folders, creates the video folder and starts fetching the server's update
 * stamps. When any of the four stored update_ stamps differs from the fetched one, the request
 * cache is emptied; the new stamps are stored either way.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.IO;

public class CacheManagerUI : CacheManager {
	public UnityEngine.UI.Text CacheSizeText;
	public UnityEngine.UI.Text CacheNoteText;


	private const long KB = 1024;
	private const long MB = 1048576;
	private const long GB = 1073741824;

	/// <summary>
	/// Below 2 KB, sizes are shown in bytes.
	/// </summary>
	public long KBThreshold = 2*KB;
	public long MBThreshold = MB;
	public long GBThreshold = 2147483648;

	private string data;
	public Items lastUpdate;

	public static string requestCachePath;
	public static string videoCachePath;

	void Awake () {
		requestCachePath = Application.persistentDataPath + "/request/";
		videoCachePath = Application.persistentDataPath + "/video/";
		if (!Directory.Exists(videoCachePath))
		{
			Directory.CreateDirectory(videoCachePath);
		}

		StartCoroutine(GetLastCacheUpdate());
	}

	/// <summary>
	/// Example: 5,000,000 bytes is at least MBThreshold and below GBThreshold, so the divider is
	/// 1,048,576 and RecalcCacheSize shows "4.8" with "MB".
	/// </summary>
	public virtual string SizeNotation(long count, out double divider)
	{
		if (count < KBThreshold) {
			divider = 1;
			return "B";
		} else if (count >= KBThreshold && count < MBThreshold) {
			divider = KB;
			return "KB";
		} else if (count >= MBThreshold && count < GBThreshold) {
			divider = MB;
			return "MB";
		} else if (count >= GBThreshold) {
			divider = GB;
			return "GB";
		}
		divider = 1;
		return "B";
	}

	public override long RecalcCacheSize()
	{
		var size = base.RecalcCacheSize();
		double divider = 1;

		var unit = this.SizeNotation(size, out divider);

		this.CacheSizeText.text = (size / divider).ToString("0.0");
		this.CacheNoteText.text = unit;

		return size;
	}

	public override void ClearCache()
	{
		base.ClearCache();
		this.RecalcCacheSize();
		StartCoroutine(ClearRequestCache());
	}

	IEnumerator GetLastCacheUpdate ()
	{
		WWW www;
		www = new WWW("https://api.tuning-catalog.example/storage/json/data/API_getUpdate.json");

		yield return www;
		data = www.text;
		lastUpdate = JsonUtility.FromJson<Items>(data);

		// A response under ten characters starts the request again at once, with no delay or retry
		// limit.
		if (data.Length < 10) {
			StartCoroutine(GetLastCacheUpdate());
		} else {
			// On the first run no stamps are stored yet, so nothing is cleared; the stamps are
			// only saved.
			if (PlayerPrefs.HasKey ("update_kuzovs")) {
				
				bool update = false;
				if(PlayerPrefs.GetString("update_kuzovs") != lastUpdate.items.update_kuzovs +""){
					update = true;
				}
				if(PlayerPrefs.GetString("update_wheels") != lastUpdate.items.update_wheels +""){
					update = true;
				}
				if(PlayerPrefs.GetString("update_tuning") != lastUpdate.items.update_tuning +""){
					update = true;
				}
				if(PlayerPrefs.GetString("update_brakes") != lastUpdate.items.update_brakes +""){
					update = true;
				}

				if(update){
					StartCoroutine(ClearRequestCache ());
				}
			}
			PlayerPrefs.SetString("update_kuzovs", lastUpdate.items.update_kuzovs +"");
			PlayerPrefs.SetString("update_wheels", lastUpdate.items.update_wheels +"");
			PlayerPrefs.SetString("update_tuning", lastUpdate.items.update_tuning +"");
			PlayerPrefs.SetString("update_brakes", lastUpdate.items.update_brakes +"");
		}
		yield return null;
	}

	/// <summary>
	/// Deletes only files directly in the request folder, not subfolders; requestCachePath is set
	/// in Awake, which must have run first.
	/// </summary>
	public static IEnumerator ClearRequestCache()
	{
		System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(CacheManagerUI.requestCachePath);
		
		foreach (System.IO.FileInfo file in di.GetFiles())
		{
			file.Delete(); 
		} 
		yield return null;
	} 
}
