namespace AlriVia.Scripts.Core.InputSystem.Interfaces
{
    /// <summary>
    /// A set of controls the InputManager can switch to. Initialize runs once after registration;
    /// Enable and Disable follow SwitchScheme.
    /// </summary>
    public interface IInputScheme
    {
        void Initialize();
        void Enable();
        void Disable();
    }
}
