using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A score popup from the pool; it hides itself after a second, which frees it.
/// </summary>
public class TextScoreScript : MonoBehaviour
{
    public void PlayTextScore(Vector3 position, int score)
    {
        transform.position = position;
        GetComponent<Text>().text = "+" + score;
        Invoke("Hide", 1f);
    }

    private void Hide()
    {
        gameObject.SetActive(false);
    }
}
