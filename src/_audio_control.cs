/*
 * Plays the zone-change and new-attempt clips as one-shots on the AudioSource of its own object,
 * which must be there. The instance is found once and kept in the same way as the player's.
 */
using UnityEngine;

public class _audio_control : MonoBehaviour
{
    private static _audio_control _instance;

    public AudioClip _zone_clip, _attempt_clip;

    public static _audio_control instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(_audio_control)) as _audio_control;
            }
            return _instance;
        }
    }

    public void _change_zone()
    {
        GetComponent<AudioSource>().PlayOneShot(_zone_clip);
    }

    public void _new_attempt()
    {
        GetComponent<AudioSource>().PlayOneShot(_attempt_clip);
    }
}
