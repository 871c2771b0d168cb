/*
 * Makes an AudioSource, either assigned or found on this object, keep playing while
 * AudioListener.pause is set; logs a warning if neither exists.
 */
using UnityEngine;

public class IgnoreListenerPause : MonoBehaviour {

    [SerializeField] AudioSource audioSource;

	// Use this for initialization
	void Start ()
    {
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
        }
		
        if (audioSource != null)
        {
            audioSource.ignoreListenerPause = true;
        }
        else
        {
            Debug.LogWarning("Cannot find an AudioSource on this game object");
        }
	}
}
