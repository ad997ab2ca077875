/*
 * Extends MusicControlv2 so that, on every track change, exactly one StatedButton in musicButtons
 * is shown as active.
 */
using UnityEngine;
public class MusicControlv2UI : MusicControlv2 {
    public StatedButton[] musicButtons;
    public bool EnableByDefault = true;

    private void Start() {
        Enabled = EnableByDefault;
        CurrentTrack = -1;
        CurrentTrack = 0;
    }

    protected override void AudioTrackChanged(int id) {
        Debug.LogWarningFormat("Audio track changed {0}", id);
        base.AudioTrackChanged(id);
        EnableButton(id);
    }

    /// <summary>
    /// The button at index i is set on only when i equals id; null entries are skipped, and an id
    /// outside the array turns every button off.
    /// </summary>
    void EnableButton(int id) {
        for (int i = 0; i < musicButtons.Length; i++) {
            StatedButton button = musicButtons[i];
            if (button == null) {
                continue;
            }
            button.SetState(i == id);
        }
    }
}
