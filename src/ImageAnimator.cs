/*
 * Plays a sprite sequence on the SpriteRenderer through a coroutine, and can hold the object's
 * world rotation fixed. Play starts the sequence only when none is running and the object is
 * enabled and active; Stop cancels it and hides the sprite.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class ImageAnimator : MonoBehaviour
{
    public Sprite[] AnimationFrames;
    public float FPS = 24;
    public bool Gyroscope = true;
    public bool RunOnAwake;
    public bool RelativeGyroscope;
    [SerializeField]
    private int currentFrame = -1;
    private SpriteRenderer renderer;
    private Quaternion startRotation;
    private bool isPlaying;

    private void Awake()
    {
        renderer = GetComponent<SpriteRenderer>();
        if (RunOnAwake)
        {
            Play(true);
        }
    }

    private void Update()
    {
        if (Gyroscope)
        {
            // With RelativeGyroscope the rotation stays at what it was when Play started;
            // otherwise it stays at no rotation, whatever the parent does.
            transform.rotation = RelativeGyroscope ? startRotation : Quaternion.identity;
        }
    }

    public void Stop()
    {
        StopAllCoroutines();
        isPlaying = false;
        renderer.enabled = false;
    }


    public void Play(bool terminate = true)
    {
        // isActiveAndEnabled is still false during Awake, so the flags are read themselves.
        if (enabled && gameObject.activeInHierarchy && !isPlaying)
        {
            startRotation = transform.rotation;
            StartCoroutine(HandledAnimation(terminate));
        }
    }

    private IEnumerator HandledAnimation(bool terminate)
    {
        isPlaying = true;
        renderer.enabled = true;
        // The frame index steps by ten times the time scale, cut to an integer, once per rendered
        // frame: at scale 1 it shows frames 0, 10, 20 and so on, and at 0.5 every fifth frame.
        for (int i = 0; i < AnimationFrames.Length; i+=(int)(10*Time.timeScale))
        {
            Sprite sprite = AnimationFrames[i];
            currentFrame = i;
            renderer.sprite = sprite;
            yield return new WaitForEndOfFrame();
        }

        // With terminate false the last frame shown stays visible.
        if (terminate)
        {
            renderer.enabled = false;
        }

        isPlaying = false;
    }

}
