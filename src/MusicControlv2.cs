/*
 * Plays a list of clips on the attached AudioSource. Turning Enabled on starts the next track,
 * turning it off stops playback, and each change of CurrentTrack swaps the clip.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MusicControlv2 : MonoBehaviour {

	public AudioClip[] music;

	protected AudioSource source;
	protected bool _enabled = false;
	protected int _currentTrack = -1;

	void Awake()
	{
		source = GetComponent<AudioSource>();
	}

	public int CurrentTrack
	{
		get
		{
			return _currentTrack;
		}
		set
		{
			if (music.Length <= 0)
			{
				_currentTrack = -1;
				return;
			}
			// C# remainder keeps the sign, so with 3 clips -1 stays -1 and reaches
			// AudioTrackChanged as a stop, while 3 wraps to 0.
			int next = value % music.Length; // to avoid overflow
			bool need_change = (next != _currentTrack);
			_currentTrack = next;
			if (need_change) AudioTrackChanged(next);
		}
	}

	public bool Enabled
	{
		get
		{
			return _enabled;
		}
		set
		{
			var changed = (_enabled != value);
			// _enabled is set before the handler runs, so NextTrack's Enabled check passes when
			// music is turned on.
			_enabled = value;
			if (changed) MusicEnableChanged(value);
		}
	}

	protected virtual void MusicEnableChanged(bool active) {
		if (active)
		{
			NextTrack();
		}
		else
		{
			Stop();
		}
	}

	protected virtual void Stop()
	{
		CurrentTrack = -1;
	}

	protected virtual void AudioTrackChanged(int id)
	{
		if (id <= -1 || music.Length <= 0) 
		{
			Debug.Log("Stop");
			source.Stop();
			return;
		}
		source.Stop();
		source.clip = music[id];
		source.time = 0;
		source.Play();
	}

	public virtual void NextTrack()
	{
		if (!Enabled) return; // Ignore if music isn't enabled
		CurrentTrack++;
	}
}
