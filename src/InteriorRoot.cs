/*
 * Installs one salon interior at a time under this object. Install cancels any running install and
 * starts InstallSalon. That coroutine reuses the current interior when it already holds the salon,
 * hides it when the salon is null, and otherwise requests the salon's asset bundle. ProceedBundle
 * handles the finished download: it instantiates the bundle's prefab, swaps it in, reports it to
 * the logic and turns the camera on. installingSalon marks the request still wanted, and
 * installedSalon the one on screen.
 */
using UnityEngine;
using System.Collections;

public class InteriorRoot : MonoBehaviour, IBundleDownloaded
{
	public InteriorCamera myCamera;
	public InteriorObject interiorObject { get; protected set; }


	[SerializeField]
	protected SalonData installingSalon;

	[SerializeField]
	public SalonData installedSalon;

	public System.Action InteriorInstalled;

	protected Coroutine installing;


	public void Install(SalonData salon)
	{
		// Only the latest request should finish, so an unfinished install coroutine is stopped
		// first.
		if (installing != null) {
			StopCoroutine (installing);
		}
		installingSalon = salon;
		installedSalon = null;

		installing = StartCoroutine (InstallSalon (salon));
	}

	void EnableCamera (bool enable)
	{
		myCamera.gameObject.SetActive (enable);
	}

	IEnumerator InstallSalon(SalonData salon)
	{

		// Reference comparison: the same SalonData object just reactivates the existing interior
		// without a download.
		if (interiorObject != null && interiorObject.Salon == salon) 
		{
			interiorObject.gameObject.SetActive (true);

			installedSalon = salon;
			installingSalon = null;
			installing = null;

			// The reactivated interior gets its camera back, as a completed download gives it one.
			EnableCamera (true);
			yield break;
		}

		if (salon == null) 
		{
			// With no interior yet there is nothing to hide and the salon fields keep their
			// values, but the camera is still turned off.
			if (interiorObject != null)
			{
				interiorObject.gameObject.SetActive (false);

				installedSalon = salon;
				installingSalon = null;
				installing = null;
			}

			EnableCamera (false);
			yield break;
		}

		var res = salon.GetResource ();
		Debug.Log (res.ToString ());

		// This object is passed as the receiver, and the callback only logs progress and errors.
		BundleDownloader.Single.Download 
		(
			res, salon, (args) => 
			{
				switch (args.Action)
				{
				case BundleDownloadingArgs.EventType.Progress:
					{
						Debug.LogFormat ("Loading interior {0}", args.Progress);
					} break;
				case BundleDownloadingArgs.EventType.Error:
					{
						Debug.LogErrorFormat ("Unable to load interior bundle {0}", args.Error);
					} break;
				default:
					break;
				}
			}
		, this
		, true);
	}

	void InstallInteriorBundle(SalonData salon, GameObject prefab)
	{
		GameObject interiorGO = Instantiate (prefab);
		interiorGO.transform.SetParent (transform);
		// Adding the component runs its Awake immediately on an active object, which sets
		// CameraTransform before the next line reads it.
		var interiorObj = interiorGO.AddComponent<InteriorObject> ();
		interiorObj.Salon = salon;

		myCamera = interiorObj.CameraTransform.GetChild(0).gameObject.GetComponent<InteriorCamera> ();

		// The old interior is destroyed only after the new one and its camera are in place.
		if (interiorObject != null) 
		{
			Destroy (interiorObject.gameObject);
		}

		interiorObject = interiorObj;

	}



	/// <summary>
	/// Ignores every event but Completed, and a salon no longer being installed; the bundle's
	/// first asset is taken as the interior prefab.
	/// </summary>
	public IEnumerator ProceedBundle (BundleDownloadingArgs args)
	{
		if (args.Action != BundleDownloadingArgs.EventType.Completed) {
			yield break;
		}

		AssetBundle bundle = args.Bundle;
		SalonData salon = (SalonData)args.Extra;


		// Requires at least one asset in the bundle.
		string assetName = bundle.GetAllAssetNames () [0];


		AssetBundleRequest interiorAsset = bundle.LoadAssetAsync (assetName, typeof(GameObject));
		yield return interiorAsset;

		GameObject interiorGO = interiorAsset.asset as GameObject;
		// A download that finished after another Install call is discarded here, so a stale salon
		// never replaces the requested one.
		if (salon != installingSalon) {
			yield break;
		}
		InstallInteriorBundle (salon, interiorGO);

		installedSalon = salon;
		installingSalon = null;

		RootContainer.RC.logic.InteriorInstalled (interiorObject);

		EnableCamera (true);
	}
}
