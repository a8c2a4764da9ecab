/*
 * Resizes the paddle by tweening only its x scale, keeping y and z as they are at the call, and
 * passes every collision or trigger contact on to GameManager.PaddleCollider. PaddleLarge takes
 * its duration from the caller, while the extra-large and regular widths always animate over 0.8
 * seconds.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The paddle: its three widths, and its contacts, which go to GameManager.PaddleCollider.
/// </summary>
public class PaddleScript : MonoBehaviour
{
    [SerializeField]
    private float regularWidth = 1f;

    [SerializeField]
    private float largeWidth = 1.5f;

    [SerializeField]
    private float extraLargeWidth = 2f;

    public void PaddleLarge(float duration)
    {
        Resize(largeWidth, duration);
    }

    public void PaddleExtraLarge()
    {
        Resize(extraLargeWidth, 0.8f);
    }

    public void PaddleRegular()
    {
        Resize(regularWidth, 0.8f);
    }

    private void Resize(float width, float duration)
    {
        transform.DOScale(new Vector3(width, transform.localScale.y, transform.localScale.z), duration);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        GameManager.Instance.PaddleCollider(collision.gameObject);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        GameManager.Instance.PaddleCollider(other.gameObject);
    }
}
