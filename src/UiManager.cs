using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD: bricks left, score and lives.
/// </summary>
public class UiManager : MonoBehaviour
{
    [SerializeField]
    private Text bricksText;

    [SerializeField]
    private Text scoreText;

    [SerializeField]
    private Text livesText;

    private void Update()
    {
        scoreText.text = GameManager.Instance.Score.ToString();
    }

    public void OnBricksChange(int start, int left)
    {
        bricksText.text = left + "/" + start;
    }

    /// <summary>
    /// Takes the caught bonus off the field; a Live adds one to the lives shown. The score text
    /// follows GameManager's score each frame.
    /// </summary>
    public void CollectBonus(GameObject bonus)
    {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.BonusSound();
        }
        if (bonus.tag == "Live")
        {
            livesText.text = (int.Parse(livesText.text) + 1).ToString();
        }
        Destroy(bonus);
    }
}
