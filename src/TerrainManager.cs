/*
 * At start, scatters numberOfRocks copies of randomly chosen rock prefabs over a 150-by-150 area
 * at height 20, each with a random yaw and parented to this object.
 */
using UnityEngine;

public class TerrainManager : MonoBehaviour
{

    public GameObject[] rocks;
    public int numberOfRocks;

    private void Start()
    {

        for (int i = 0; i < numberOfRocks; i++)
        {
            int type = UnityEngine.Random.Range(0, rocks.Length);
            Quaternion rotation = Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0);
            Vector3 position = new Vector3(UnityEngine.Random.Range(-75f, 75f), 20, UnityEngine.Random.Range(-75f, 75f));
            GameObject newObject = Instantiate(rocks[type], position, rotation, transform);
            // Replaces the prefab's own scale, so every rock takes on the parent's scale.
            newObject.transform.localScale = Vector3.one;
        }

    }
    // Update is called once per frame
    void Update()
    {

    }
}
