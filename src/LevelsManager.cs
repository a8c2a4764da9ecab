using System;
using UnityEngine;

/// <summary>
/// Builds levels from the level data (Resources/Levels), one level a line: moves, target score,
/// then the rows of bricks, a letter a brick: g gold, s silver, b bronze, p plain, x block, . none.
/// </summary>
public class LevelsManager : MonoBehaviour
{
    public static LevelsManager Instance { get; set; }

    public int LevelNumber;
    public int LimitLevel;

    /// <summary>
    /// Bricks that must be broken to win; blocks are not counted.
    /// </summary>
    public int SumBricks;

    [SerializeField]
    private GameObject brickPrefab;

    [SerializeField]
    private Vector3 firstBrick = new Vector3(-2.5f, 4f, 0f);

    [SerializeField]
    private Vector2 cellSize = new Vector2(0.6f, 0.3f);

    private string[] levels;

    private void Awake()
    {
        Instance = this;
        levels = Resources.Load<TextAsset>("Levels").text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
    }

    public void GetLevel(int level)
    {
        var data = DataLevel(level);
        LevelNumber = level;
        LimitLevel = int.Parse(data[0]);
        SumBricks = 0;
        for (int row = 2; row < data.Length; row++)
        {
            for (int column = 0; column < data[row].Length; column++)
            {
                if (data[row][column] == '.')
                    continue;
                var position = new Vector3(firstBrick.x + column * cellSize.x, firstBrick.y - (row - 2) * cellSize.y, firstBrick.z);
                var brick = Instantiate(brickPrefab, position, Quaternion.identity).GetComponent<Block_Script>();
                brick.CurrentType = (Block_Script.TypeBrick)"xgsbp".IndexOf(data[row][column]);
                if (brick.CurrentType != Block_Script.TypeBrick.block)
                    SumBricks++;
            }
        }
    }

    /// <summary>
    /// The target score of a level.
    /// </summary>
    public int GetDataLevel(int level)
    {
        return int.Parse(DataLevel(level)[1]);
    }

    /// <summary>
    /// Stars for the score against the current level's target: 3 at the target, 2 from two
    /// thirds, 1 from one third.
    /// </summary>
    public int GetStarsLevel()
    {
        var score = GameManager.Instance.Score * 3;
        var target = GetDataLevel(LevelNumber);
        if (score >= target * 3)
            return 3;
        if (score >= target * 2)
            return 2;
        return score >= target ? 1 : 0;
    }

    private string[] DataLevel(int level)
    {
        return levels[level - 1].Trim().Split(' ');
    }
}
