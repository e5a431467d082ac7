/*
 * Routes input from the generated action asset to the serialized Player, and controls when input,
 * the player and the background music start. Awake creates the actions and binds the callbacks.
 * Start turns on the Player action map only on tutorial levels, and SpawnPlayer turns it on
 * elsewhere while also activating the player. Most handlers return early while _gamePaused is
 * true. The release callbacks have no such check, so letting go of a key always clears the
 * player's movement input.
 */
using AlriVia.Scripts.Core;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class GameManager : Singleton<GameManager>
{
    private InputSystem _inputSystem;
    [SerializeField] private Player.Player _player;

    [SerializeField] private AudioDistortionFilter _audioDistortionFilter;
    [SerializeField] AudioHighPassFilter _audioHighPassFilter;

    public Player.Player Player => _player;
    private bool _shiftPressed;

    /// <summary>
    /// When true, Start enables movement at once. When false, Start turns the Player map off until
    /// SpawnPlayer or EnablePlayerMovement(true) runs.
    /// </summary>
    [SerializeField] private bool isTutorialLevel;

    public AudioSource _backgroundMusic;

    public GameObject levelSound;
    public GameObject endSound;

    public AudioSource AudioSourceGlobal;

    bool _gamePaused = false;

    private void Awake()
    {
        // Callbacks are bound once here, but the actions fire only after a map is enabled in Start
        // or SpawnPlayer.
        _inputSystem = new InputSystem();

        //partono gli eventi
        _inputSystem.Player.WASDMovement.performed += MovementPerformed;
        _inputSystem.Player.WASDMovement.canceled += MovementCanceled;

        // Jump uses three phases. Started triggers the jump, performed feeds upward vertical input
        // unless the player is dashing, and canceled clears that input and cancels the jump.
        _inputSystem.Player.Jump.started += Jump_started;
        _inputSystem.Player.Jump.performed += JumpPerformed;
        _inputSystem.Player.Jump.canceled += Jump_canceled;

        _inputSystem.Player.Sprint.performed += Dash_performed;

        _inputSystem.Player.Attack.performed += Attack_performed;
        // The Interact action calls AttackRequest with true, the same entry point as the normal
        // attack but with the flag set.
        _inputSystem.Player.Interact.performed += Special_performed;
    }

    public void Start()
    {
        EnablePlayerMovement(isTutorialLevel);
    }

    private void OnDestroy()
    {
        // The actions would otherwise stay on and call into this destroyed manager.
        _inputSystem.Disable();
    }


    private void Escer_performed(InputAction.CallbackContext obj)
    {
        if (_gamePaused) return;

        Exit();
    }

    private void Attack_performed(InputAction.CallbackContext obj)
    {
        _player.AttackRequest(false);
    }

    private void Special_performed(InputAction.CallbackContext obj)
    {
        _player.AttackRequest(true);
    }

    private void Dash_performed(InputAction.CallbackContext obj)
    {
        if (_gamePaused) return;

        _player.Dash();
    }

    private void DownPerformed(InputAction.CallbackContext obj)
    {
        if (_gamePaused) return;

        _player.TryGoDown();
    }

    private void InteractButtonPerformed(InputAction.CallbackContext obj)
    {
        if (_gamePaused) return;

        _player.TryInteract();
    }

    private void Jump_started(InputAction.CallbackContext obj)
    {
        if (_gamePaused) return;

        _player.Jump();
    }

    private void JumpPerformed(InputAction.CallbackContext obj)
    {
        if (_gamePaused) return;

        if (!_player.PlayerFlagsSettings.IsDashing)
        {
            _player.MoveVertical(Vector2.up);
        }
    }

    private void Jump_canceled(InputAction.CallbackContext obj)
    {
        _player.MoveVertical(Vector2.zero);
        _player.CancelJump();
    }


    private void MovementCanceled(InputAction.CallbackContext obj)
    {
        // During a dash, the flag tells the player the direction was released mid-dash, and then
        // its horizontal input is zeroed as well.
        if (!_player.PlayerFlagsSettings.IsDashing)
            _player.MoveHorizontal(Vector2.zero);
        else //caso il dash venga interrotto in corsa
        {
            _player.DirectionInterruptedOnDash = true;
            _player.MoveHorizontal(Vector2.zero);
        }
    }

    private void MovementPerformed(InputAction.CallbackContext obj)
    {
        if (_gamePaused) return;

        _player.MoveHorizontal(obj.ReadValue<Vector2>());
    }

    public void SpawnPlayer()
    {
        _inputSystem.Player.Enable();

        _player.gameObject.SetActive(true);
        // StartMusic is invoked by its name after one second, so renaming the method breaks this
        // delayed call.
        Invoke("StartMusic", 1f);
    }

    public void StartMusic()
    {
        _backgroundMusic.Play();
    }


    /// <summary>
    /// Toggles only the Player action map, while DisableAllInputs and EnableAllInputs act on every
    /// map in the asset.
    /// </summary>
    public void EnablePlayerMovement(bool active)
    {
        if (active)
        {
            _inputSystem.Player.Enable();
            return;
        }
        _inputSystem.Player.Disable();
    }

    public void DisableAllInputs()
    {
        _inputSystem.Disable();
    }

    public void EnableAllInputs()
    {
        _inputSystem.Enable();
    }

    public void Exit()
    {
        Application.Quit();
    }
}
