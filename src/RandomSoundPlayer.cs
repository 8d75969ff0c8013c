using UnityEngine;

/// <summary>
/// Plays one of its clips, drawn at random, through its AudioSource.
/// </summary>
public class RandomSoundPlayer : MonoBehaviour
{
    public AudioClip[] Sounds;
    public AudioSource Source;

    private void Awake()
    {
        if (Source == null)
        {
            Source = GetComponent<AudioSource>();
        }
    }

    public void PlayRandomSound()
    {
        if (Source == null || Sounds == null || Sounds.Length == 0)
        {
            return;
        }

        // The int overload excludes its max, so every clip can be drawn.
        Source.clip = Sounds[Random.Range(0, Sounds.Length)];
        Source.Play();
    }
}
