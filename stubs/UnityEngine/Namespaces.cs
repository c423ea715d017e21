// Stand-in for the Unity engine's navigation, scene loading and UI, and for TextMeshPro's text,
// written from the game's scripts.
using System;
using System.Collections.Generic;

namespace UnityEngine.AI
{
    // Goes straight toward its destination until within stoppingDistance; no navigation mesh.
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        Vector3? destination;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        internal void Move()
        {
            if (!enabled || destination is not Vector3 target)
            {
                return;
            }
            Vector3 way = target - transform.position;
            if (way.magnitude > stoppingDistance)
            {
                transform.position += way.normalized * Mathf.Min(speed * Time.deltaTime, way.magnitude);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    // The host registers a builder for each scene; a load happens at the end of the frame.
    public static class SceneManager
    {
        public static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static string pending;

        public static void LoadScene(string sceneName)
        {
            if (builders.ContainsKey(sceneName))
            {
                pending = sceneName;
            }
            else
            {
                Console.WriteLine($"Error: scene '{sceneName}' is not in the build");
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public float fillAmount = 1;
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
