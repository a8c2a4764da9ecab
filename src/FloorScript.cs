using UnityEngine;

/// <summary>
/// The trigger below the paddle; whatever enters it goes to GameManager.FloorCollider.
/// </summary>
public class FloorScript : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D other)
    {
        GameManager.Instance.FloorCollider(other.gameObject);
    }
}
