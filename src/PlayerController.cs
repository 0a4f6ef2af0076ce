/*
 * Moves a first-person character each frame through a CharacterController, using the InputManager
 * singleton for input and the "CM vcamFps" Cinemachine camera for yaw speed and head bob. Update
 * runs a fixed chain in which each step reads flags or values that an earlier step set, this frame
 * or the last. Gravity clears downward velocity before Jump adds lift, and ApplyFinalHandle
 * integrates it last. Speed runs after HandleMovement, so the playerSpeed it picks is used by the
 * next frame's move. Crouching is a coroutine that resizes the capsule over time and flips
 * isCrouching only when it finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;
using UnityEngine.SceneManagement;


/// <summary>
/// Guarantees the CharacterController that Start fetches with GetComponent is present.
/// </summary>
[RequireComponent(typeof(CharacterController))]
public class PlayerController : MonoBehaviour
{
    // ---------------- FUNCTIONAL OPTION SECTION  ----------------
    // ---------------- FUNCTIONAL OPTION SECTION  ----------------

    [Header("Functional Options")]
    [SerializeField] private bool canMove = true;
    [SerializeField] private bool canSprint = true;
    [SerializeField] private bool canJump = true;
    [SerializeField] private bool canCrouch = true;
    [SerializeField] private bool canHeadBob = true;
    /// <summary>
    /// Gates the slope handling in HandleMovement; when false, canJump is set back to true every
    /// moving frame.
    /// </summary>
    [SerializeField] private bool WillSlideOnSlope = true;

    // ---------------- LOOK PARAMETER SECTION ----------------
    // ---------------- LOOK PARAMETER SECTION ----------------
    #region

    [Header("Look parameter")]
    [SerializeField] private float playerSpeed = 4.0f;
    [SerializeField] private float sprintSpeed = 6.0f;
    [SerializeField] private float walkSpeed = 4.0f;
    [SerializeField] private float crouchSpeed = 2.0f;
    [SerializeField] private float slopeSpeed = 7.0f;
    /// <summary>
    /// Serves both as the uphill speed multiplier and as the scale of the uphill push taken from
    /// the ground normal.
    /// </summary>
    [SerializeField] private float slopeUpSpeed = 0.5f;
    [Space()]
    [SerializeField] private float jumpHeight = 1.0f;
    /// <summary>
    /// Must stay negative, because Jump takes the square root of a product that includes this
    /// value.
    /// </summary>
    [SerializeField] private float gravityValue = -9.81f;

    #endregion

    // ---------------- CONTROL SECTION ----------------
    // ---------------- CONTROL SECTION ----------------

    #region
    [Header("Control Option")]
    [SerializeField] private bool isIdle;
    /// <summary>
    /// These state flags are serialized only so they can be watched in the inspector; the code
    /// rewrites them every frame.
    /// </summary>
    [SerializeField] private bool isMoving;
    [SerializeField] private bool isSprinting;
    [SerializeField] private bool isJumping;
    [SerializeField] private bool isCrouching;
    /// <summary>
    /// Shifted by one world unit each time a crouch or stand animation completes.
    /// </summary>
    private Transform followPoint;
    private Transform crouchPos;
    #endregion

    // ---------------- Crouch Parameter SECTION ----------------
    // ---------------- Crouch Parameter SECTION ----------------
    #region

    [Header("Crouch parameter")]
    [SerializeField] private float crouchHeight = 0.5f;
    [SerializeField] private float standinghHeight = 2f;
    [SerializeField] private float timeToCrouch = 0.25f;
    [SerializeField] private Vector3 crouchingCenter = new Vector3(0, 0.5f, 0);
    [SerializeField] private Vector3 standingCenter = new Vector3(0, 1f, 0);
    /// <summary>
    /// Keeps Crouch from starting a second CrouchStand coroutine while one is still resizing the
    /// capsule.
    /// </summary>
    private bool duringCrouchAnimation;
    #endregion

    // ---------------- Camera Parameter SECTION ----------------
    // ---------------- Camera Parameter SECTION ----------------

    #region
    [Header("Noises Pamrameter")]
    public NoiseSettings noiseIdle;
    public NoiseSettings noiseWalk;
    public NoiseSettings noiseSprint;
    #endregion

    // ---------------- CHECK FOR LAND SECTION ----------------
    // ---------------- CHECK FOR LAND SECTION ----------------
    #region
    bool IsSloping
    {
        get
        {
            Debug.DrawRay(transform.position, Vector3.down, Color.red);
            RaycastHit slopeHit;
            // Counts as a slope only when grounded and a ray from the pivot hits within 2 units
            // below. The hit normal is stored for HandleMovement as a side effect. For example,
            // with a 45° slopeLimit, 50° ground returns true.
            if (controller.isGrounded && Physics.Raycast(transform.position, Vector3.down, out slopeHit, 2f))
            {
                hitPointNormal = slopeHit.normal;
                return Vector3.Angle(hitPointNormal, Vector3.up) > controller.slopeLimit;
            }
            // When airborne or nothing is hit, hitPointNormal keeps its previous value.
            return false;
        }
    }
    #endregion

    private Vector3 hitPointNormal;
    private CharacterController controller;
    private Vector3 playerVelocity;
    private bool groundedPlayer;
    private InputManager inputManager;
    private Transform cameraTransform;
    private CinemachinePOVextension realFpscam;
    private CinemachineVirtualCamera virtualCamera;


    private void Start()
    {
        controller = gameObject.GetComponent<CharacterController>();
        inputManager = InputManager.Instance;
        cameraTransform = Camera.main.transform;

        followPoint = transform.Find("follow");
        crouchPos = transform.Find("crouchPos");

        // Both lookups need an object with exactly this name in the scene; if none exists,
        // GetComponent runs on null and Start throws.
        realFpscam = GameObject.Find("CM vcamFps").GetComponent<CinemachinePOVextension>();
        virtualCamera = GameObject.Find("CM vcamFps").GetComponent<CinemachineVirtualCamera>();

    }

    void Update()
    {
        // With canMove false nothing runs, not even gravity, so the character freezes in place.
        if (canMove)
        {
            Gravity();
            HandleMovement();
            Sprint();
            Speed();
            Jump();
            Crouch();
            HeadBolb();

            ApplyFinalHandle();
        }
    }

    // ----------------- BOBING IN HEAD FUNCTION -----------------
    // ----------------- BOBING IN HEAD FUNCTION -----------------

    public void HeadBolb()
    {
        if (canHeadBob)
        {
            if (isMoving && canMove)
            {
                virtualCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>().m_NoiseProfile = noiseWalk;
            }

            if (!isMoving && canMove)
            {
                virtualCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>().m_NoiseProfile = noiseIdle;
            }

            // Checked last so that, while sprinting and moving, the sprint profile overrides the
            // walk profile set just above.
            if (isSprinting && canSprint && isMoving && canMove)
            {
                virtualCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>().m_NoiseProfile = noiseSprint;
            }
        }
        else
        {
            virtualCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>().m_NoiseProfile = null;
        }
    }

    // ----------------- SPRINT FUNCTION -----------------
    // ----------------- SPRINT FUNCTION -----------------
    #region
    public void Sprint()
    {
        // Sprint latches: releasing the key keeps isSprinting true until the player is idle, and
        // crouching prevents it from starting.
        if (inputManager.PlayerSprint() && !isCrouching)
        {
            isSprinting = true;
        }
        else if (isIdle)
        {
            isSprinting = false;

        }
    }

    #endregion

    //This function for change speed to sprint and walk
    public void Speed()
    {
        // canSprint is checked only here, so isSprinting can be true while the speed stays at
        // walk. Sprinting outranks crouching.
        if (isSprinting && canSprint)
        {
            playerSpeed = sprintSpeed;
        }
        else if (isCrouching)
        {
            playerSpeed = crouchSpeed;
        }
        else
        {
            playerSpeed = walkSpeed;
        }
    }

    // This function for check gravity value
    public void Gravity()
    {
        groundedPlayer = controller.isGrounded;

        // Zeroing the downward velocity on the ground keeps gravity from building up while
        // standing.
        if (groundedPlayer && playerVelocity.y < 0)
        {
            playerVelocity.y = 0f;
        }
    }

    // ----------------- MOVEMENT FUNCTION -----------------
    // ----------------- MOVEMENT FUNCTION -----------------
    #region

    // This function is for the main movement function
    public void HandleMovement()
    {

        // A magnitude is never negative, so isMoving and isIdle always end up as opposites.
        if (inputManager.GetPlayerMovement().magnitude > 0.0f || inputManager.GetPlayerMovement().magnitude < 0.0f)
        {
            isMoving = true;
        }
        else
        {
            isMoving = false;
        }

        if (inputManager.GetPlayerMovement().magnitude == 0.0f)
        {
            isIdle = true;
        }
        else
        {
            isIdle = false;
        }

        Vector2 MouseInput = inputManager.GetMouseDelta();
        // Only horizontal mouse motion is used; it yaws the body around Y at the end of the
        // method.
        Vector3 CameraRotation = new Vector3(0, MouseInput.x, 0);

        Vector2 movementInput = inputManager.GetPlayerMovement();
        Debug.Log("Movement: " + movementInput.x.ToString() + ", " + movementInput.y.ToString());

        Vector3 movement = new Vector3(movementInput.x, 0f, movementInput.y);

        movement = cameraTransform.forward * movement.z + cameraTransform.right * movement.x;
        // The vertical part of the camera-relative direction is dropped so that looking up or down
        // cannot lift the character.
        movement.y = 0f;

        if (WillSlideOnSlope && IsSloping)
        {
            if (movementInput.magnitude > 0.0f)
            {
                if (movementInput.y > 0.0f)
                {
                    // Jumping is blocked while pushing up a steep slope and is re-enabled only
                    // once off the slope.
                    canJump = false;
                    // Overrides the speed just for this frame's Move; Speed resets it right after
                    // HandleMovement returns.
                    playerSpeed = slopeUpSpeed;

                    // This will set player movement to top in slope
                    movement -= new Vector3(hitPointNormal.x, -hitPointNormal.y, hitPointNormal.z) * slopeUpSpeed;
                }
                else if (movementInput.y < 0.0f)
                {
                    // This will set player movement to downHill in Slope
                    movement += new Vector3(hitPointNormal.x, -hitPointNormal.y, hitPointNormal.z) * slopeSpeed;
                }
            }
            else
            {
                // Negating the normal's y points it outward and down the slope. A normal of (0.5,
                // 0.87, 0) becomes (0.5, -0.87, 0), so with no input the character drifts downhill
                // at a tenth of slopeSpeed.
                movement += new Vector3(hitPointNormal.x, -hitPointNormal.y, hitPointNormal.z) * slopeSpeed * 0.1f;
            }
        }
        else
        {
            canJump = true;
        }

        // The slope push is also multiplied by playerSpeed, so it grows or shrinks with walk,
        // sprint or crouch speed.
        controller.Move(movement * Time.deltaTime * playerSpeed);

        if (CameraRotation != Vector3.zero)
        {
            // Uses the camera extension's verticalSpeed value as the yaw rate for the body.
            transform.Rotate(CameraRotation * Time.deltaTime * (realFpscam.verticalSpeed));
        }
    }
    #endregion





    // ----------------- JUMP FUNCTION -----------------
    // ----------------- JUMP FUNCTION -----------------
    #region

    public void Jump()
    {
        if (inputManager.PlayerJumpedThisFrame() && groundedPlayer && canJump)
        {
            // With jumpHeight 1 and gravity -9.81 this adds sqrt(29.43), about 5.42 units per
            // second of upward velocity.
            playerVelocity.y += Mathf.Sqrt(jumpHeight * -3.0f * gravityValue);
            isJumping = true;
        }
        else if (isJumping && groundedPlayer)
        {
            // Cleared on the first grounded frame without a new jump press.
            isJumping = false;
        }
    }
    #endregion

    // ----------------- Final Handle   -----------------
    // ----------------- Final Handle   -----------------
    #region

    public void ApplyFinalHandle()
    {
        playerVelocity.y += gravityValue * Time.deltaTime;
        // This is a second Move per frame, carrying only vertical velocity in addition to the
        // horizontal one.
        controller.Move(playerVelocity * Time.deltaTime);
    }
    #endregion


    // ----------------- CROUCH FUNCTION -----------------
    // ----------------- CROUCH FUNCTION -----------------
    #region

    public void Crouch()
    {
        // A crouch toggle is refused mid-air, while sprinting, or while a previous toggle is still
        // animating.
        if (canCrouch && inputManager.PlayerCrouch() && !duringCrouchAnimation && groundedPlayer && !isSprinting)
        {
            StartCoroutine(CrouchStand());
        }
    }
    #endregion

    // ----------------- CROUCH IN FUNCTION -----------------
    // ----------------- CROUCH IN FUNCTION -----------------
    #region
    private IEnumerator CrouchStand()
    {
        // Standing up is cancelled if anything lies within 1 unit above the camera; no state
        // changes in that case.
        if (isCrouching && Physics.Raycast(cameraTransform.transform.position, Vector3.up, 1f))
            yield break;

        duringCrouchAnimation = true;

        float timeElapsed = 0;
        // Targets are chosen from the old isCrouching value, which flips only at the end of the
        // coroutine.
        float targetHeight = isCrouching ? standinghHeight : crouchHeight;
        float currentHeight = controller.height;
        Vector3 targetCenter = isCrouching ? standingCenter : crouchingCenter;
        Vector3 currentCenter = controller.center;

        while (timeElapsed < timeToCrouch)
        {
            // The interpolation runs over timeToCrouch; at 0.125 s of 0.25 s the height is
            // halfway, 1.25 between 2 and 0.5.
            controller.height = Mathf.Lerp(currentHeight, targetHeight, timeElapsed / timeToCrouch);
            controller.center = Vector3.Lerp(currentCenter, targetCenter, timeElapsed / timeToCrouch);
            timeElapsed += Time.deltaTime;
            yield return null;
        }

        // Snaps to the exact target, because the loop stops before the fraction reaches 1.
        controller.height = targetHeight;
        controller.center = targetCenter;

        if (isCrouching)
        {
            // The follow point always moves a fixed 1 unit, not the capsule's height difference.
            followPoint.transform.position += Vector3.up;
        }
        else
        {
            followPoint.transform.position -= Vector3.up;
        }


        // The flag flips only here, so crouch speed applies only after the animation has finished.
        isCrouching = !isCrouching;

        duringCrouchAnimation = false;

    }
    #endregion

}
