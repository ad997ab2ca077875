/*
 * Drives a ProgressBar from BundleDownloader events and keeps the bar horizontally aligned with
 * the search panel on every frame.
 */
using UnityEngine;

public class BundleDownloadProgressBar : MonoBehaviour {
	public BundleDownloader Downloader;
	public ProgressBar Progressbar;
	public RectTransform SearchPanel;

	private RectTransform Mine;
	void Start () {
		Mine = GetComponent<RectTransform>();
		// A Started event sets the bar to 0 and Completed sets it to MaxValue; every other event
		// forwards args.Progress, which SetProgress clamps to 0..MaxValue.
		Downloader.SetupPersistantHandler(args =>
		{
			if (args == null)
			{
				return;
			}

			if (args.Action == BundleDownloadingArgs.EventType.Completed)
			{
				Progressbar.SetProgress(Progressbar.MaxValue);
				return;
			}
			if (args.Action == BundleDownloadingArgs.EventType.Started)
			{
				Progressbar.SetProgress(0);
				return;
			}


			Progressbar.SetProgress(args.Progress);
		});
	
	}
	
	void Update () {
		var pos = Mine.transform.position;
		// Only x is copied, so the bar keeps its own y and z.
		pos.x = SearchPanel.transform.position.x;
		Mine.transform.position = pos;
	}
}
