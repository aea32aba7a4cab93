/*
 * Keeps four audio sources; Awake makes this component the static instance.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;

    public AudioSource bgSound;
    public AudioSource coinSound;
    public AudioSource buttonSound;
    public AudioSource winSound;

    void Awake()
    {
        instance = this;
    }
}
