/*
 * Spawns 5000 copies of the prefab at the origin in Start, each keeping the prefab's rotation.
 */
using UnityEngine;

public class InstantiateMoreTest : MonoBehaviour
{

    public GameObject prefab;
    private int amount = 5000;
    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < amount; i++)
        {
            GameObject go = Instantiate(prefab, Vector3.zero, prefab.transform.rotation) as GameObject;
        }
    }
}
