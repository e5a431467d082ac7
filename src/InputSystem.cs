using UnityEngine.InputSystem;

/// <summary>
/// The game's input actions, in the shape of the C# wrapper Unity generates from an .inputactions
/// asset: a "Player" map with WASDMovement (Vector2) and the Jump, Sprint, Attack and Interact
/// buttons. Every action starts disabled.
/// </summary>
public class InputSystem
{
    private readonly InputActionAsset _asset;
    private readonly InputActionMap _playerMap;

    public InputSystem()
    {
        _asset = UnityEngine.ScriptableObject.CreateInstance<InputActionAsset>();
        _playerMap = _asset.AddActionMap("Player");
        _playerMap.AddAction("WASDMovement", InputActionType.Value, expectedControlLayout: "Vector2");
        _playerMap.AddAction("Jump", InputActionType.Button);
        _playerMap.AddAction("Sprint", InputActionType.Button);
        _playerMap.AddAction("Attack", InputActionType.Button);
        _playerMap.AddAction("Interact", InputActionType.Button);
    }

    public PlayerActions Player => new PlayerActions(_playerMap);

    public void Enable()
    {
        _asset.Enable();
    }

    public void Disable()
    {
        _asset.Disable();
    }

    /// <summary>
    /// View of the Player map; enabling it leaves any other map as it is.
    /// </summary>
    public struct PlayerActions
    {
        private readonly InputActionMap _map;

        public PlayerActions(InputActionMap map)
        {
            _map = map;
        }

        public InputAction WASDMovement => _map.FindAction("WASDMovement");
        public InputAction Jump => _map.FindAction("Jump");
        public InputAction Sprint => _map.FindAction("Sprint");
        public InputAction Attack => _map.FindAction("Attack");
        public InputAction Interact => _map.FindAction("Interact");

        public void Enable()
        {
            _map.Enable();
        }

        public void Disable()
        {
            _map.Disable();
        }
    }
}
