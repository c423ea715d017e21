/*
 * Spins the asteroid about its vertical axis at 50 degrees per second and, on request, rolls a
 * random pickup kind with a random amount.
 */
using UnityEngine;

public class AsteroidController : MonoBehaviour
{
    void Start()
    {
        Debug.Log("Asteroid Controller script started!");
    }
    void Update()
    {
        transform.Rotate(new Vector3(0, 50, 0) * Time.deltaTime);
    }
    public (string type, int value) GetAsteroidType()
    {
        // Integer ranges exclude the maximum, so this is 0 to 2; health gives 5 to 19, speed 1 to
        // 9, points 1 to 49.
        int randomValue = Random.Range(0, 3);
        return randomValue switch
        {
            0 => ("healthBoost", Random.Range(5, 20)),
            1 => ("speedBoost", Random.Range(1, 10)),
            2 => ("pointsBoost", Random.Range(1, 50)),
            _ => (null, 0)
        };
    }

    public void PlaySound()
    {
        GetComponent<AudioSource>().Play();
    }

}
