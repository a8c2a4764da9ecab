using UnityEngine;

/// <summary>
/// A brick of the level; each hit on a gold, silver or bronze brick steps it down one type, and a
/// plain brick breaks. Blocks never break.
/// </summary>
public class Block_Script : MonoBehaviour
{
    public enum TypeBrick
    {
        block,
        gold,
        silver,
        bronze,
        plain
    }

    public TypeBrick CurrentType;

    public bool IsExplosion;

    [SerializeField]
    private GameObject breakEffect;

    public void HitMe()
    {
        CurrentType++;
    }

    public void PlayAnimation()
    {
        Instantiate(breakEffect, transform.position, Quaternion.identity);
    }
}
