/*
 * Drives an enemy that chases the player on a NavMesh, attacks inside the agent's stopping
 * distance and collapses into a ragdoll when its health runs out. Update sets the Animator integer
 * "State" (1 while chasing, 2 during an attack, 0 after it) and starts Attack, whose isAttacking
 * flag allows only one attack at a time. Attack damages the player, the player's attack calls
 * DecreaseHealth here, and the player reads isDead when choosing a target.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class AlienController : MonoBehaviour
{
    [Header("Health")]
    private int maxHealth = 100;
    private NavMeshAgent agent;
  
    public Animator anim;

    public Transform player;
    bool isAttacking;
    float distance;
    private int currentHealth;

    [Header("Death & Ragdoll")]
    public bool isDead = false;
    private Rigidbody[] ragdollBodies;
    private Collider[] ragdollColliders;



    void Awake()
    {
        // Both arrays include components on this object and all its children; kinematic bodies and
        // disabled colliders keep the limbs following the animation until EnableRagdoll frees
        // them.
        ragdollBodies = GetComponentsInChildren<Rigidbody>();
        ragdollColliders = GetComponentsInChildren<Collider>();

        foreach (var rb in ragdollBodies)
        {
            rb.isKinematic = true;
        }
        foreach (var col in ragdollColliders)
        {
            col.enabled = false;
        }
    }
    void Start()
    {
        Debug.Log("Alien Controller script started!");
        agent = GetComponent<NavMeshAgent>();
        currentHealth = maxHealth;

        // An inspector-assigned player is kept; otherwise the first object tagged "Player" is
        // used, and Update reads it every frame.
        if (player == null)
        {
            GameObject playerObject = GameObject.FindGameObjectWithTag("Player");
            if (playerObject != null)
            {
                player = playerObject.transform;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (player.GetComponent<ThirdPersonController>().isDead)
            return;

        distance = Vector3.Distance(transform.position, player.transform.position);

        if (distance > agent.stoppingDistance)
        {
            agent.SetDestination(player.position);
            anim.SetInteger("State", 1);
        }
        else
        {
            if (!isAttacking)
            {
                StartCoroutine(Attack());
            }
        }
    }

    IEnumerator Attack()
    {
        isAttacking = true;
        anim.SetInteger("State", 2);

        yield return new WaitForSeconds(0.5f); // Wait for attack animation
        // distance is refreshed by Update every frame, so this checks range when the hit lands,
        // half a second after the swing starts.
        if (distance <= agent.stoppingDistance) // Deal damage if still in range
        {
            player.GetComponent<ThirdPersonController>().DecreaseHealth();
        }

        anim.SetInteger("State", 0);
        yield return new WaitForSeconds(0.5f); // Wait before next move

        isAttacking = false; // Ready to check again
    }

    public void DecreaseHealth()
    {
        // From 100 health the hits leave 60, 20, then -20, so the third hit kills.
        currentHealth -= 40;

        if (currentHealth <= 0)
        {
            EnableRagdoll();
            // Destroy waits 3 seconds so the ragdoll death is seen; the attack stops at once.
            Destroy(gameObject, 3f);
            GetComponent<BoxCollider>().enabled = false;
            GetComponent<AlienController>().enabled = false;
            StopAllCoroutines();
        }
    }

    void EnableRagdoll()
    {
        anim.enabled = false;
        isDead = true; 

        foreach (var rb in ragdollBodies)
        {
            rb.isKinematic = false;
            rb.useGravity = true;
        }
        foreach (var col in ragdollColliders)
        {
            col.enabled = true;
        }
    }

}
