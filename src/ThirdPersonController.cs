/*
 * Runs the player character: camera-relative movement through a CharacterController, jumping under
 * gravity, a melee combo against the nearest living alien, health and points on the UI, asteroid
 * pickups and a ragdoll death. Movement and attacks share the Animator integer "State": 0 idle, 1
 * run, 2 jump or airborne, 3 to 6 the combo steps. Update starts an Attack coroutine on E and
 * calls PlayerMovement only while no attack runs. Aliens call DecreaseHealth; at zero health the
 * score goes to PostGameMenu and EnableRagdoll sets isDead, which aliens and Update both check.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ThirdPersonController : MonoBehaviour
{
    /// <summary>
    /// Ground state after the buffer in PlayerMovement; it gates jumping and the run, idle and
    /// airborne animations.
    /// </summary>
    private bool isGrounded = true;
    private float jumpStateDuration = 0.3f;
    /// <summary>
    /// Cleared when an attack starts and set again one second in (0.75 s swing plus 0.25 s), which
    /// is when the next combo press is accepted.
    /// </summary>
    private bool canNextAttack = true;

    [Header("Player Stats")]
    private int playerHealth;
    private int playerMaxHealth = 100;
    private int playerPoints;
    private int playerAmmo;

    [Header("Components")]

    public CharacterController controller;
    public Transform cam;
    public Animator anim;


    [Header("Movement")]
    public float runSpeed = 5;
    public float turnSmoothTime = 0.1f;
    private float turnSmoothVelocity;
    /// <summary>
    /// Portion of runSpeed added by running TempSpeedBoost coroutines, so runSpeed minus this is
    /// the base speed.
    /// </summary>
    private float activeSpeedBoost;
    private Vector3 direction;

    [Header("Jump")]
    public float jumpHeight = 2f;
    public float gravity = -9.81f;
    private Vector3 velocity;
    private bool isJumping;
    private float jumpStartTime;

    [Header("Ground Check Buffer")]
    public float groundedBufferTime = 0.2f;
    private float lastGroundedTime;


    [Header("UI")]
    public Image healthBar;
    public TMP_Text pointsText;

    [Header("Points")]
    public int points = 0;



    [Header("Player Attack")]
    public int attackRange = 2;
    float attackCoolDown = 2f;
    bool isAttacking;
    bool faceEnemy;
    bool attackBuffering;
    Transform nearestAlien;

    [Header("Alien Attack")]
    private float lastAttackTime;

    [Header("Death & Ragdoll")]
    public bool isDead = false;
    private Rigidbody[] ragdollBodies;
    private Collider[] ragdollColliders;

    [Header("Asteroid Pick Up")]
    public AsteroidPickUp asteroidPickUp;

    public GameObject menuManager;

    void Awake()
    {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        ragdollBodies = GetComponentsInChildren<Rigidbody>();
        // The collider array also holds the CharacterController on this object, since it is a
        // Collider, so the loop below disables it too.
        ragdollColliders = GetComponentsInChildren<Collider>();

        foreach (var rb in ragdollBodies)
        {
            rb.isKinematic = true;
        }
        foreach (var col in ragdollColliders)
        {
            col.enabled = false;
        }
        playerHealth = playerMaxHealth;
    }
    void Start()
    {
        controller = GetComponent<CharacterController>();
        // Must follow Awake's collider loop; without this the player cannot move.
        controller.enabled = true;
    }

    // Update is called once per frame
    void Update()
    {

        // Attacks are read mid-combo but not after death; each press while allowed advances the
        // combo one state, and state 6 starts no further attack.
        if (Input.GetKeyDown(KeyCode.E) && canNextAttack && !isDead)
        {
            // States 0 to 2 all open the combo at step 3, so an attack can start while running or
            // airborne.
            if (anim.GetInteger("State") <= 2)
            {
                StartCoroutine(Attack(3, 0.75f));
            }
            else if (anim.GetInteger("State") == 3)
            {
                StartCoroutine(Attack(4, 0.75f));
            }
            else if (anim.GetInteger("State") == 4)
            {
                StartCoroutine(Attack(5, 0.75f));
            }
            else if (anim.GetInteger("State") == 5)
            {
                StartCoroutine(Attack(6, 0.75f));
            }
        }

        // While an attack runs, PlayerMovement, gravity included, is skipped, so the player holds
        // position even in mid-air.
        if (!isDead && !isAttacking && !attackBuffering)
        {
            PlayerMovement();
        }

    }
    public void PlayerMovement()
    {
        // Grounded check with buffer
        
        if (controller.isGrounded)
        {
            isGrounded = true;
            lastGroundedTime = Time.time;

            if (velocity.y < 0)
            {
                // A small downward speed keeps the controller pressed to the ground so isGrounded
                // stays true, instead of falling speed building up while standing.
                velocity.y = -2f;
            }
        }
        else if (Time.time - lastGroundedTime < groundedBufferTime)
        {
            isGrounded = true; // using buffered time
        }
        else
        {
            isGrounded = false;
        }

        // Movement input
        float horizontal = Input.GetAxisRaw("Horizontal");
        float vertical = Input.GetAxisRaw("Vertical");
        // Raw axes give -1, 0 or 1; normalizing keeps diagonal input from moving faster.
        direction = new Vector3(horizontal, 0f, vertical).normalized;

        if (direction.magnitude >= 0.1f)
        {
            if (isGrounded && !isJumping) anim.SetInteger("State", 1);

            // Input angle from forward plus camera yaw: pressing right gives 90 degrees, and with
            // a camera yaw of 30 the target is 120, so forward means away from the camera.
            float targetAngle = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg + cam.eulerAngles.y;
            float angle = Mathf.SmoothDampAngle(transform.eulerAngles.y, targetAngle, ref turnSmoothVelocity, turnSmoothTime);
            transform.rotation = Quaternion.Euler(0f, angle, 0f);

            Vector3 moveDir = Quaternion.Euler(0f, targetAngle, 0f) * Vector3.forward;
            controller.Move(moveDir.normalized * runSpeed * Time.deltaTime);
        }
        else
        {
            if (isGrounded && !isJumping) anim.SetInteger("State", 0);
        }

        // Jumping
        if (Input.GetButtonDown("Jump") && isGrounded)
        {
            anim.SetInteger("State", 2);
            // A launch speed of sqrt(2gh) reaches jumpHeight: with 2 and -9.81 that is about 6.26
            // units per second.
            velocity.y = Mathf.Sqrt(jumpHeight * -2f * gravity);
            isJumping = true;
            jumpStartTime = Time.time;
        }

        // Hold jump animation state if within duration
        if (isJumping)
        {
            // Forces State 2 for 0.3 s after takeoff, while the buffered ground check may still
            // report grounded.
            if (Time.time - jumpStartTime > jumpStateDuration)
            {
                isJumping = false;
            }
            else
            {
                anim.SetInteger("State", 2);
            }
        }
        else if (!isGrounded)
        {
            anim.SetInteger("State", 2); // In the air
        }

        // Apply gravity
        velocity.y += gravity * Time.deltaTime;
        // Runs every frame, grounded or not; the -2 reset above keeps the speed from piling up on
        // the ground.
        controller.Move(velocity * Time.deltaTime);
    }
    public IEnumerator Attack(int state, float time)
    {
        // The target is chosen once; the loop turns toward it for the whole swing, and a null
        // result means no turning and no damage.
        nearestAlien = FindNearestAlien();
        anim.SetInteger("State", state);
        isAttacking = true;
        canNextAttack = false;
        float elapsedTime = 0f;

        while (elapsedTime < time)
        {
            if (nearestAlien != null)
            {
                RotateTowardsTarget(nearestAlien);
            }

            elapsedTime += Time.deltaTime;
            yield return null; // wait for next frame
        }
        // After the swing and a further 0.25 s the next combo press is allowed, and damage lands
        // only if the target is still within attackRange.
        yield return new WaitForSeconds(0.25f);
        StartCoroutine(CouldNextAttack());
        if (nearestAlien != null && Vector3.Distance(transform.position, nearestAlien.position) <= attackRange)
        {
            nearestAlien.GetComponent<AlienController>().DecreaseHealth();
        }
      
       
        yield return new WaitForSeconds(0.25f);
        // If a later combo press changed State during the last wait, the newer attack owns
        // isAttacking and this one leaves it set; otherwise movement resumes and the direct
        // PlayerMovement call restores the run or idle state.
        if (state == anim.GetInteger("State"))
        {
            isAttacking = false;
            faceEnemy = false;
            PlayerMovement();
        }


    }
    IEnumerator CouldNextAttack()
    {
        canNextAttack = true;
        yield return new WaitForSeconds(0.5f);
    }
    void IncreaseHealth(float amount)
    {
        // Caps at max health: 90 plus a 15 pickup gives 100.
        playerHealth = (int)Mathf.Min(playerHealth + amount, playerMaxHealth);
        healthBar.fillAmount = (float)playerHealth / playerMaxHealth;
    }

    public void DecreaseHealth()
    {
        // Each alien hit costs 5, so full health lasts 20 hits.
        playerHealth -= 5;
        healthBar.fillAmount = (float)playerHealth / playerMaxHealth;
        if (playerHealth <= 0)
        {
            menuManager.GetComponent<PostGameMenu>().PostGame(points);
            EnableRagdoll();
        }
    }

    void UpdatePoints(int pointAmount)
    {
        points += pointAmount;
        pointsText.text = "Points: " + points;
    }
    void EnableRagdoll()
    {
        anim.enabled = false;
        isDead = true;
        controller.enabled = false;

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

    void OnTriggerEnter(Collider other)
    {

        if (other.CompareTag("Asteroid"))
        {


            AsteroidController asteroidController = other.GetComponent<AsteroidController>();
            if (asteroidController != null)
            {
                // Rolled at pickup, so any asteroid can give any of the three kinds.
                var asteroidType = asteroidController.GetAsteroidType();

                switch (asteroidType.type)
                {
                    case "healthBoost":
                        IncreaseHealth(asteroidType.value);
                        break;
                    case "speedBoost":
                        // Base speed, without any active temporary boost, is capped at 10 before the
                        // temporary boost adds half of the new base on top.
                        runSpeed = Mathf.Min(runSpeed - activeSpeedBoost + asteroidType.value, 10f) + activeSpeedBoost;
                        // Passes the new base: with base 5, no active boost and a value of 7,
                        // min(12, 10) gives 10, and TempSpeedBoost(10) raises runSpeed to 15 for
                        // three seconds.
                        StartCoroutine(TempSpeedBoost(runSpeed - activeSpeedBoost));
                        break;
                    case "pointsBoost":
                        playerPoints += asteroidType.value;
                        UpdatePoints(asteroidType.value);
                        break;
                }
                string message = $"Collected: {asteroidType.type} (+{asteroidType.value})";

                asteroidController.PlaySound();
                asteroidPickUp.ShowMessage(message);
                StartCoroutine(WaitToDestroy(other.gameObject));
            }

        }
    }

    IEnumerator WaitToDestroy(GameObject asteroid) // Needed because hiden audio need time
    {
        asteroid.transform.position = new Vector3(0, 100, 0);
        asteroid.transform.localScale = Vector3.zero;
        yield return new WaitForSeconds(3f);
        Destroy(asteroid);
    }



    IEnumerator TempSpeedBoost(float speedBoost)
    {
        // Each call removes exactly the half it added, so overlapping boosts unwind one by one and
        // activeSpeedBoost returns to zero when all have ended.
        runSpeed += speedBoost * 0.5f;
        activeSpeedBoost += speedBoost * 0.5f;
        yield return new WaitForSeconds(3f);
        runSpeed -= speedBoost * 0.5f;
        activeSpeedBoost -= speedBoost * 0.5f;
    }

    Transform FindNearestAlien()
    {
        // Aliens marked isDead are skipped; with none left this returns null, and a tie keeps the
        // first one found.
        GameObject[] aliens = GameObject.FindGameObjectsWithTag("Alien");
        Transform nearest = null;
        float minDist = Mathf.Infinity;

        foreach (GameObject alien in aliens)
        {
            float dist = Vector3.Distance(transform.position, alien.transform.position);
            if (dist < minDist && !alien.GetComponent<AlienController>().isDead)
            {
                minDist = dist;
                nearest = alien.transform;
            }
        }
        return nearest;
    }
    void RotateTowardsTarget(Transform target)
    {

        Vector3 direction = (target.position - transform.position).normalized;
        // Flattening keeps the player upright; an alien straight above gives a zero vector and no
        // turn.
        direction.y = 0;
        if (direction != Vector3.zero)
        {
            Quaternion lookRotation = Quaternion.LookRotation(direction);
            // A factor of 10 times the frame time turns part of the way each frame, about 17
            // percent at 60 frames per second.
            transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, Time.deltaTime * 10f);
        }
    }


}
