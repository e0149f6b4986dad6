/*
 * Keeps one persistent effects player: each new instance destroys the previous one's object and
 * takes over. Play then sends the clip at the effect's enum index as a one-shot, or does nothing
 * when no instance exists.
 */
using UnityEngine;

public class PhAudioEffects : MonoBehaviour
{
    public enum EffectID { BTN_1, BTN_2, LEVEL_UP, POWER_1, RESURRECT_1, COIN_FEW }

    static PhAudioEffects _curInstance;

    public AudioSource effectsSource;
    // One clip a effect, in EffectID order
    public AudioClip[] clips;

    void Awake()
    {
        if (_curInstance != null)
        {
            Destroy(_curInstance.gameObject);
        }
        _curInstance = this;
        DontDestroyOnLoad(transform.gameObject);
    }

    public static void Play(EffectID id)
    {
        if (_curInstance == null)
        {
            return;
        }
        _curInstance.effectsSource.PlayOneShot(_curInstance.clips[(int)id]);
    }
}
