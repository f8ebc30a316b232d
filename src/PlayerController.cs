/*
 * First-person controller that reads mouse and keyboard input each frame and moves a
 * CharacterController. A small state machine chooses what runs: Normal allows look and movement,
 * Inspect allows only movement, Computer holds the player still, and Running and Driving do
 * nothing. Touching a collider tagged Finish marks a computer as nearby; F then moves the camera
 * to that computer's pivot and Escape returns. Other components set the state through Trading,
 * FinishTrade, Tablet, Sleep and SleepCancel. Start places the player at the current bed and takes
 * sensitivity settings from the GameData that SaveManager provides.
 */
using Cinemachine;
using DG.Tweening;
using Managers;
using Storage;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Base look multiplier. HandleCharacterLook also multiplies by the saved sensitivity, so each
    /// frame's turn is the raw mouse delta times both.
    /// </summary>
    [SerializeField] private float mouseSensitivity = 1f;
    [SerializeField] private float moveSpeed = 20f;
    [SerializeField] private float jumpSpeed = 10f;
    /// <summary>
    /// Added to vertical velocity per second, so a negative value pulls downward.
    /// </summary>
    [SerializeField] private float gravityDownForce = -40f;
    [SerializeField] private ParticleSystem speedLinesParticle;
    [SerializeField] private CameraFov cameraFov;
    [SerializeField] private HeadBobController headBobController;

    /// <summary>
    /// Smoothed axis values. Each frame a 0.2 second tween eases them toward the thresholded input,
    /// and velocity is built from these rather than from the raw axes.
    /// </summary>
    private float _moveX, _moveZ;

    private const float
        NORMAL_FOV = 65f,
        SPEED_FOV = 70f;

    /// <summary>
    /// Single instance assigned in Awake; a later copy destroys its own GameObject.
    /// </summary>
    public static PlayerController instance;
    public GameData gameData;

    private bool _cantGrab;
    public bool CantGrab
    {
        get => _cantGrab;
        set => _cantGrab = value;
    }

    private float currentMoveSpeed;
    private CharacterController characterController;
    private float cameraVerticalAngle;
    private float characterVelocityY;
    private Camera playerCamera;
    private Vector3 characterVelocityMomentum;
    public bool objectGrab;

    private State state;
    /// <summary>
    /// computer is true between entering and leaving a Finish-tagged trigger and gates the F and
    /// Escape keys.
    /// </summary>
    private bool forward, right, computer;
    private ComputerController computerController;
    public bool mapIsActive;

    /// <summary>
    /// First child of the player. It pitches for vertical look, and whether it is active tells the
    /// F and Escape checks which view is showing.
    /// </summary>
    private Transform cameraParent;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        characterController = GetComponent<CharacterController>();
        playerCamera = Camera.main.GetComponent<Camera>();
        cameraParent = transform.GetChild(0);

        // The cursor starts locked for mouse look; Trading frees it and FinishTrade locks it
        // again.
        Cursor.lockState = CursorLockMode.Locked;

        state = State.Normal;

        currentMoveSpeed = moveSpeed;
    }

    private void Start()
    {
        // Replaces any GameData assigned in the Inspector with the one from SaveManager, so look
        // speed uses the saved sensitivity.
        gameData = SaveManager.Instance.GetGameData();

        var bedPosition = HousePurchasingManager.instance.GetCurrentBedPosition();
        transform.position = bedPosition.position;
        transform.rotation = bedPosition.rotation;
    }

    void Update()
    {
        // A timeScale of zero or less skips all input and movement.
        if (Time.timeScale <= 0)
            return;
        // F enters computer mode only near a computer, with the map closed and the player view
        // still active, so it can't fire again while already at the computer.
        if (Input.GetKeyUp(KeyCode.F) && computer && !mapIsActive && transform.GetChild(0).gameObject.activeSelf)
        {
            state = State.Computer;
            transform.GetChild(0).gameObject.SetActive(false);
            // The main camera is moved straight to the pivot; the hidden first child is what later
            // marks computer mode for the Escape check.
            playerCamera.transform.position = computerController.cameraPivot.position;
            playerCamera.transform.rotation = computerController.cameraPivot.rotation;
            EventManager.useComputer?.Invoke();
            MainCanvasManager.Instance.OpemComputer();
            // Tutorial progress advances only while the tutorial is unfinished and the index is 0,
            // 14 or 22.
            if (!SaveManager.Instance.GetGameData().tutorialPlayed && (SaveManager.Instance.GetGameData().tutorialIndex == 0 || SaveManager.Instance.GetGameData().tutorialIndex == 14 || SaveManager.Instance.GetGameData().tutorialIndex == 22))
            {
                TutorialManagerScript.Instance.ChangeCurrentTutorialProgress();
            }
        }
        // Escape leaves computer mode under the same proximity and map conditions, but only while
        // the player view is hidden.
        if (Input.GetKeyUp(KeyCode.Escape) && computer && !mapIsActive && !transform.GetChild(0).gameObject.activeSelf)
        {
            state = State.Normal;
            MainCanvasManager.Instance.CloseComputer();

            transform.GetChild(0).gameObject.SetActive(true);
        }
        switch (state)
        {
            case State.Normal:
                HandleCharacterLook();
                HandleCharacterMovement();
                break;
            case State.Inspect:
                HandleCharacterMovement();
                break;
            case State.Computer:
                // Moving by zero keeps the controller still, so no gravity or momentum acts while
                // at the computer.
                characterController.Move(Vector3.zero);
                break;
            case State.Running:
            case State.Driving:
            default:
                break;
        }
    }

    private void HandleCharacterLook()
    {
        // Raw axes give the unsmoothed mouse delta. With both multipliers at 1, a Y delta of 2
        // lowers the pitch angle by 2 degrees, and the clamp keeps it within 89 degrees either way
        // so the view never flips.
        float lookX = Input.GetAxisRaw("Mouse X");
        float lookY = Input.GetAxisRaw("Mouse Y");

        // Rotate the transform with the input speed around its local Y axis
        transform.Rotate(new Vector3(0f, (lookX * mouseSensitivity) * (gameData.mouseSensitivity), 0f), Space.Self);

        // Add vertical inputs to the camera's vertical angle
        cameraVerticalAngle -= lookY * mouseSensitivity * gameData.mouseSensitivity;

        // Limit the camera's vertical angle to min/max
        cameraVerticalAngle = Mathf.Clamp(cameraVerticalAngle, -89f, 89f);

        // Apply the vertical angle as a local rotation to the camera transform along its right axis (makes it pitch up and down)
        cameraParent.localEulerAngles = Vector3.right * cameraVerticalAngle;
    }

    private void HandleCharacterMovement()
    {
        float horizontalAxis = Input.GetAxis("Horizontal");
        float verticalAxis = Input.GetAxis("Vertical");

        // Dead zone: an axis under 0.2 in magnitude counts as zero, so a value of 0.15 from a key
        // easing in or out becomes 0.
        if (Mathf.Abs(horizontalAxis) < 0.2f)
            horizontalAxis = 0;
        if (Mathf.Abs(verticalAxis) < 0.2f)
            verticalAxis = 0;

        // Head bob runs only while some input is past the dead zone.
        if(new Vector2(horizontalAxis, verticalAxis).magnitude == 0)
        {
            headBobController.ChangeEnabled(false);
        }
        else
        {
            headBobController.ChangeEnabled(true);
        }

        // A new tween starts on every call, so every frame, each easing from the current value
        // toward the latest input.
        DOTween.To(() => _moveX, x => _moveX = x, horizontalAxis, 0.2f);
        DOTween.To(() => _moveZ, x => _moveZ = x, verticalAxis, 0.2f);

        // Sprint starts only on the frame Shift is pressed with forward or rightward input. Speed
        // eases to 1.7 times base, for example from 20 to 34.
        if (Input.GetKeyDown(KeyCode.LeftShift) && (horizontalAxis > 0 || verticalAxis > 0))
        {

                DOTween.To(() => currentMoveSpeed, x => currentMoveSpeed = x, moveSpeed * 1.7f, 0.2f);
            cameraFov.ChangeFov(SPEED_FOV);
            headBobController.Running(true);
        }
        else if (Input.GetKeyUp(KeyCode.LeftShift) || (horizontalAxis == 0 && verticalAxis == 0))
        {
            DOTween.To(() => currentMoveSpeed, x => currentMoveSpeed = x, moveSpeed, 0.2f);
            cameraFov.ChangeFov(NORMAL_FOV);
            headBobController.Running(false );
        }

        // The axes are not normalized, so at speed 20 full forward gives 20 units per second,
        // while a diagonal gives about 28.
        Vector3 characterVelocity =
                        transform.right * _moveX * currentMoveSpeed +
                        transform.forward * _moveZ * currentMoveSpeed;

        // Y velocity resets on the ground so gravity doesn't build up there, and a jump sets it to
        // jumpSpeed on the frame Space is pressed.
        if (characterController.isGrounded)
        {
            // Reset Y velocity
            characterVelocityY = 0f;

            if (TestInputJump())
            {
                characterVelocityY = jumpSpeed;
            }
        }

        // Apply gravity to the velocity
        characterVelocityY += gravityDownForce * Time.deltaTime;
        // At -40 and 60 frames per second each frame adds about -0.67, so a jump at 10 reaches its
        // top after about 0.25 seconds.
        characterVelocity.y = characterVelocityY;

        // Apply the last frame's momentum
        characterVelocity += characterVelocityMomentum;

        // Move the character controller
        characterController.Move(characterVelocity * Time.deltaTime);

        // Fight back the momentum over time
        if (characterVelocityMomentum.magnitude >= 0f)
        {
            // Each frame the momentum loses 3 times deltaTime of itself, about 5 percent at 60
            // frames per second.
            float momentumDrag = 3f;
            characterVelocityMomentum -= characterVelocityMomentum * momentumDrag * Time.deltaTime;
            if (characterVelocityMomentum.magnitude < 0f)
            {
                characterVelocityMomentum = Vector3.zero;
            }
        }
    }

    private void ResetGravityEffect() => characterVelocityY = 0f;

    private bool TestInputJump()
    {
        return Input.GetKeyDown(KeyCode.Space);
    }

    /// <summary>
    /// Trading and FinishTrade bracket a trade. Computer state stops look and movement and frees
    /// the cursor, and Normal brings them back and locks the cursor again.
    /// </summary>
    public void Trading()
    {
        state = State.Computer;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    public void FinishTrade()
    {
        state = State.Normal;
        Cursor.lockState = CursorLockMode.Locked;
    }

    /// <summary>
    /// Opening the tablet freezes the player like the computer does and sets mapIsActive, so F and
    /// Escape are ignored. It also tells ItemPickupController that a tool is in use, and closing
    /// the tablet undoes all three.
    /// </summary>
    public void Tablet(bool isOpen)
    {
        if (isOpen)
        {
            state = State.Computer;
            mapIsActive = true;
            GetComponent<ItemPickupController>().ToolUsing();
        }
        else
        {
            state = State.Normal;
            mapIsActive = false;
            GetComponent<ItemPickupController>().ToolUnUsing();
        }
    }

    public void MapIsActive(bool isActive)
    {
        mapIsActive = isActive;
    }

    /// <summary>
    /// Sleep freezes the player through Computer state without touching the cursor, and SleepCancel
    /// returns to Normal.
    /// </summary>
    public void Sleep()
    {
        state = State.Computer;
    }

    public void SleepCancel()
    {
        state = State.Normal;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Finish"))
        {
            computer = true;
            // The ComputerController of the last Finish trigger entered supplies the camera pivot
            // for F. It stays stored after exit, but F is gated by computer.
            computerController = other.GetComponent<ComputerController>();
            MainCanvasManager.Instance.ShowKeyInfo(KeyCode.F, false, KeyCode.E, "use", "");
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Finish"))
        {
            computer = false;
            MainCanvasManager.Instance.HideKeyInfo();
        }
    }

    public void SetPosition(Vector3 pos)
    {
        // Height is set to 1.1 whatever y is passed. The controller is disabled around the
        // assignment because an enabled CharacterController can override a direct position change.
        pos.y = 1.1f;
        characterController.enabled = false;
        transform.position = pos;
        characterController.enabled = true;
    }

    public void ResetCam()
    {
        // Zeroes pitch on the camera holder and on the FOV camera's transform, then removes roll
        // and tilt from the body while keeping its yaw.
        cameraVerticalAngle = 0f;
        cameraParent.localEulerAngles = Vector3.zero;
        cameraFov.transform.localEulerAngles = Vector3.zero;
        Vector3 rot = transform.localEulerAngles;
        rot.x = 0;
        rot.z = 0;
        transform.localEulerAngles = rot;
    }

    private enum State
    {
        Normal,
        Running,
        Inspect,
        Driving,
        Computer,
    }
}
