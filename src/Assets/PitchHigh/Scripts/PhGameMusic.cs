/*
 * Keeps one background music object alive across scenes. A newly awakened instance destroys the
 * previous one and becomes the static current instance, which the static AudioPrefsUpdated call
 * targets.
 */
using UnityEngine;

public class PhGameMusic : MonoBehaviour
{
    static PhGameMusic _curInstance;

    // Use this for initialization
    void Start()
    {
        AudioPrefsUpdatedInstance();
    }

    void Awake()
    {
        Cleanup();
        _curInstance = this;
        DontDestroyOnLoad(transform.gameObject);
    }

    public static void Cleanup()
    {
        if (_curInstance != null)
        {
            Destroy(_curInstance.gameObject);
            _curInstance = null;
        }
    }

    public void AudioPrefsUpdatedInstance()
    {
        AudioSource currentMusic = GetComponent<AudioSource>();
        // Play or Stop follows the settings flag each time the object starts or the preferences
        // change.
        if (IxvenexSettings.shouldPlayGameMusic)
        {
            currentMusic.Play();
        }
        else
        {
            currentMusic.Stop();
        }
    }

    public static void AudioPrefsUpdated()
    {
        if (_curInstance != null && _curInstance.gameObject != null)
        {
            _curInstance.AudioPrefsUpdatedInstance();
        }
    }

}
