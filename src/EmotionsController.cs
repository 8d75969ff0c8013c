/*
 * Switches a head sprite among four expressions. ShowEmotion sets the current expression. With a
 * positive duration it schedules a DOTween delayed call that falls back to Default. A newer call
 * kills the pending timer, so an older timer cannot cut the new expression short.
 */
using UnityEngine;
using DG.Tweening;

public class EmotionsController : MonoBehaviour
{
    public enum Emotion
    {
        Default,
        Attacking,
        Happy,
        Sad,
    }

    [Header("Emotions")]
    public Sprite DefaultHead;
    public Sprite AttackingHead;
    public Sprite HappyHead;
    public Sprite SadHead;
    [SerializeField]
    private Emotion CurrentEmotion;

    private SpriteRenderer headSprite;
    private Tween timer;

    private void Awake()
    {
        headSprite = GetComponent<SpriteRenderer>();
    }

    public void ShowEmotion(Emotion emotion, float duration = 0)
    {
        if (timer != null)
        {
            timer.Kill();
        }
        CurrentEmotion = emotion;
        UpdateEmotionSprite();
        // return to default emotion later
        if (duration > 0)
        {
            // The final true makes the delay ignore Unity's time scale, so slow motion does not
            // stretch it.
            timer = DOVirtual.DelayedCall(duration, ()=>
            {
                CurrentEmotion = Emotion.Default;
                UpdateEmotionSprite();
                timer = null;
            }, true);
        }
    }

    private void UpdateEmotionSprite()
    {
        // Before Awake has cached the renderer this does nothing, yet CurrentEmotion still records
        // the request.
        if (headSprite == null)
        {
            return;
        }
        switch (CurrentEmotion)
        {
            case Emotion.Default:
                headSprite.sprite = DefaultHead;
                break;
            case Emotion.Attacking:
                headSprite.sprite = AttackingHead;
                break;
            case Emotion.Happy:
                headSprite.sprite = HappyHead;
                break;
            case Emotion.Sad:
                headSprite.sprite = SadHead;
                break;
        }
    }

}
