namespace AlriVia.Scripts.Core.InputSystem.Interfaces
{
    /// <summary>
    /// Registers input schemes by name, switches the active one and finds one by type.
    /// </summary>
    public interface IInputContext
    {
        void RegisterScheme(string name, IInputScheme scheme);
        void SwitchScheme(string schemeName);
        T GetScheme<T>() where T : class, IInputScheme;
    }
}
