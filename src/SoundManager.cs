/*
 * Plays one fixed clip per game event through a single AudioSource with PlayOneShot, so a new
 * sound does not cut off one still playing. Awake publishes the instance in the static Instance,
 * which callers such as UiManager.CollectBonus check for null before use. The source and every
 * clip come in through the serialized fields.
 */
using UnityEngine;

/// <summary>
/// Plays the game's sounds through one AudioSource.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance { get; set; }

    [SerializeField]
    private AudioSource audioSource;

    [SerializeField]
    private AudioClip brickClip;

    [SerializeField]
    private AudioClip paddleClip;

    [SerializeField]
    private AudioClip bonusClip;

    [SerializeField]
    private AudioClip loseClip;

    [SerializeField]
    private AudioClip clickClip;

    [SerializeField]
    private AudioClip buyBoostClip;

    private void Awake()
    {
        Instance = this;
    }

    public void BrickSound()
    {
        audioSource.PlayOneShot(brickClip);
    }

    public void PaddleSound()
    {
        audioSource.PlayOneShot(paddleClip);
    }

    public void BonusSound()
    {
        audioSource.PlayOneShot(bonusClip);
    }

    public void PlayLoseSound()
    {
        audioSource.PlayOneShot(loseClip);
    }

    public void PlaySound()
    {
        audioSource.PlayOneShot(clickClip);
    }

    public void PlayBuyBoost()
    {
        audioSource.PlayOneShot(buyBoostClip);
    }
}
