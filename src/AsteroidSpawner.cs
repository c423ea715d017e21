/*
 * Every five seconds, if at most one object tagged "Asteroid" exists, instantiates the prefab at a
 * random point within 30 units of the origin on x and z, at height 1.5. Without a prefab it logs a
 * warning every frame and the timer does not advance.
 */
using UnityEngine;

public class AsteroidSpawner : MonoBehaviour
{
    float timer;
    float spawnInterval = 5f;
    public GameObject prefab;
    public GameObject[] asteroids;
    void Start()
    {
        Debug.Log("Asteroid Spawner script started successfully!");
    }
    void Update()
    {
        if (prefab == null)
        {
            Debug.LogWarning("No prefab!");
            return;
        }
        asteroids = GameObject.FindGameObjectsWithTag("Asteroid");
        timer += Time.deltaTime;
        if (timer >= spawnInterval)
        {
            timer = 0;

            if (asteroids.Length <= 1)
            {
                Vector3 position = new Vector3(Random.Range(-30f, 30f), 1.5f, Random.Range(-30f, 30f));
                Instantiate(prefab, position, Quaternion.identity);
            }
        }
    }
}
