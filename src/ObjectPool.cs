using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses copies of one prefab; a copy is free while it is inactive.
/// </summary>
public class ObjectPool : MonoBehaviour
{
    [SerializeField]
    private GameObject prefab;

    private readonly List<GameObject> pool = new List<GameObject>();

    public GameObject GetObject()
    {
        var obj = pool.Find(o => !o.activeSelf);
        if (obj == null)
        {
            obj = Instantiate(prefab);
            pool.Add(obj);
        }
        obj.SetActive(true);
        return obj;
    }
}
