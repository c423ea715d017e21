/*
 * Every five seconds, counts the objects tagged "Alien" and, if there are fewer than four,
 * instantiates the prefab at a random point within 5 units of the origin on x and z, at height -1.
 */
using UnityEngine;

public class AlienSpawner : MonoBehaviour
{
    public GameObject prefab;
    public GameObject[] aliens;
    float timer;
    float spawnInterval = 5f;

    // Start is called before the first frame update
    void Start()
    {
        Debug.Log("Alien Spawner script started");
    }

    // Update is called once per frame
    void Update()
    {
        timer += Time.deltaTime;
        if (timer >= spawnInterval)
        {
            timer = 0;
            aliens = GameObject.FindGameObjectsWithTag("Alien");
            if (aliens.Length < 4)
            {
                Vector3 position = new Vector3(Random.Range(-5f, 5f), -1, Random.Range(-5f, 5f));
                Instantiate(prefab, position, Quaternion.identity);
            }
        }
    }
}
