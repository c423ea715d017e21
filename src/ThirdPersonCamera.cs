using UnityEngine;

public class ThirdPersonCamera : MonoBehaviour
{
    public Transform target; // Player
    public float distance = 3.0f; // Default camera distance
    public float height = 1.5f; // Height above player
    public float smoothSpeed = 10f; // Camera smoothing
    public float mouseSensitivity = 2f; // Adjust rotation speed
    public LayerMask collisionLayers; // Prevent clipping through walls
    public float collisionRadius = 0.2f;

    private float yaw;
    private float pitch;

    void Start()
    {

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    /// <summary>
    /// Runs in LateUpdate so the camera follows the target after it has moved this frame.
    /// </summary>
    void LateUpdate()
    {


        // Get mouse input
        yaw += Input.GetAxis("Mouse X") * mouseSensitivity;
        pitch -= Input.GetAxis("Mouse Y") * mouseSensitivity;


        // Clamp pitch to prevent flipping
        pitch = Mathf.Clamp(pitch, -45f, 45f);


        // Calculate new camera position
        Vector3 offset = Quaternion.Euler(pitch, yaw, 0) * Vector3.back;
        // Example: with pitch and yaw 0 the offset is (0,0,-1), placing the camera 3 behind and
        // 1.5 above the target.
        Vector3 targetPosition = target.position + Vector3.up * height + offset * distance;



        // Adjust camera if it collides with an object
        RaycastHit hit;
        Vector3 adjustedPosition = targetPosition;
        float adjustedDistance = distance; // Store the modified distance

        Vector3 rayOrigin = target.position + Vector3.up * height;

        // The cast starts at head height rather than the target's feet, matching the point the
        // camera looks at.
        if (Physics.SphereCast(rayOrigin, collisionRadius, offset, out hit, distance, collisionLayers))
        {
            // Backing off 0.1 keeps the sphere from resting on the hit surface; a hit closer than
            // 0.1 leaves the camera at the head rather than in front of it.
            adjustedDistance = Mathf.Max(hit.distance - 0.1f, 0f); // Move slightly in front of obstacle
        }

        adjustedPosition = rayOrigin + offset * adjustedDistance;


        // Apply position with smoothing
        transform.position = Vector3.Lerp(transform.position, adjustedPosition, Time.deltaTime * smoothSpeed);
        transform.LookAt(target.position + Vector3.up * height);

    }
}
