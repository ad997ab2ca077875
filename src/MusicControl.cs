/*
 * Plays audioClip entries in a fixed rotation on the attached AudioSource and marks the current
 * track by activating the matching imageNTrack object. NextTrack plays the clip at trackIndex,
 * then advances the index. Update calls NextTrack whenever playback has ended while unmuted, so
 * tracks chain on their own. EnableMusic and StopPlay switch the mute flag and the icons.
 */
using UnityEngine;

public class MusicControl : MonoBehaviour {

	public AudioClip[] audioClip ;
	public GameObject videoAd;
	public GameObject imageMute;
	public GameObject imagePlay;
	public GameObject[] imageNTrack;
    public GameObject NunberButton;
	/// <summary>
	/// Starts muted, so nothing plays until EnableMusic(true) or StopPlay is called.
	/// </summary>
	private bool mute=true;
	private AudioSource audioSource;
	int trackIndex=0;
	// Use this for initialization
	void Start () 
	{
		audioSource = gameObject.GetComponent<AudioSource>() ;
		
	}
	
	// Update is called once per frame
	void Update () 
	{	
		if (!audioSource.isPlaying && mute==false) {
			NextTrack();

		}
	}
	public void  NextTrack()
	{
		audioSource.clip = audioClip[trackIndex];
		   
		// Hides the previous track's image; for index 0 that is image 6, the last one before
		// wrap-around. Example: trackIndex 3 hides image 2, shows image 3, plays clip 3 and leaves
		// trackIndex at 4.
		if(trackIndex==0 )
		{
			imageNTrack[6].SetActive(false);
		}
		else
		{
			imageNTrack[trackIndex-1].SetActive(false);
		}

        imageNTrack[trackIndex].SetActive(true);
        audioSource.Play();
        
		mute=false;

		trackIndex++;
		
		// The rotation is fixed at seven, so audioClip and imageNTrack each need at least seven
		// entries.
		if (trackIndex==7)
		{
			trackIndex=0;
		}
	}

	public void EnableMusic(bool enable)
	{
		if(enable == true)
		{
            NextTrack();
		}
		else
		{
			audioSource.Stop();
		}

		if(imageMute != null)
			imageMute.SetActive(enable);

		if(imagePlay != null)
			imagePlay.SetActive(!enable);

		if(NunberButton!=null)
			NunberButton.SetActive(!enable);

		// Muted while off, so Update restarts or advances tracks only while music is on.
		mute = !enable;
	}
	
	/// <summary>
	/// Toggles between stopping and resuming; unlike EnableMusic, it requires all three icon
	/// objects to be assigned.
	/// </summary>
	public void StopPlay()
	{
		if(mute==false)
		{
			audioSource.Stop();
			imageMute.SetActive(true);
			imagePlay.SetActive(false);
            NunberButton.SetActive(false);
			mute=true;	
		}
		else
		{			
			mute=false;	
			imageMute.SetActive(false);
			imagePlay.SetActive(true);
            NunberButton.SetActive(true);
			NextTrack();
		}
	}
}
