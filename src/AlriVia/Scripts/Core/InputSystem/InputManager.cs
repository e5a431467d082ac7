/*
 * Owns the game's input schemes as a singleton that survives scene loads: the first instance to
 * wake keeps itself, builds and initializes every scheme against one shared InputActionAsset, and
 * destroys any later copy. Schemes are kept by name, and SwitchScheme disables the current one
 * before enabling the next. At most one scheme is active through this class, and none is until the
 * first switch.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using System.Linq;
using AlriVia.Scripts.Core.InputSystem.InputSchemes;
using AlriVia.Scripts.Core.InputSystem.Interfaces;

namespace AlriVia.Scripts.Core.InputSystem
{
    public class InputManager : MonoBehaviour, IInputContext
    {
        [Tooltip("The Input Action Asset containing all action maps")]
        [SerializeField] private InputActionAsset inputActions;
        private Dictionary<string, IInputScheme> _inputSchemes = new Dictionary<string, IInputScheme>();
        private IInputScheme _currentScheme;
        public static InputManager Instance { get; private set; }

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
                InitializeInputSchemes();
                return;
            }
            Destroy(gameObject);
        }

        private void InitializeInputSchemes()
        {
            // Register your input schemes here
            RegisterScheme("TopDown", new TopDownInputScheme(inputActions));
            RegisterScheme("Adventure", new AdventureInputScheme(inputActions));

            foreach (var scheme in _inputSchemes.Values)
            {
                scheme.Initialize();
            }
        }

        /// <summary>
        /// Assigning by key means a second registration under the same name replaces the first
        /// instead of throwing.
        /// </summary>
        public void RegisterScheme(string name, IInputScheme scheme)
            => _inputSchemes[name] = scheme;

        public void SwitchScheme(string schemeName)
        {
            if (!_inputSchemes.ContainsKey(schemeName))
                throw new System.ArgumentException($"Input scheme '{schemeName}' not found.");

            // Null-conditional because no scheme is current before the first switch; switching to
            // the already current name disables it and then re-enables it.
            _currentScheme?.Disable();
            _currentScheme = _inputSchemes[schemeName];
            _currentScheme.Enable();
        }

        /// <summary>
        /// Returns the first registered scheme assignable to T, or null when none matches.
        /// </summary>
        public T GetScheme<T>() where T : class, IInputScheme =>
            _inputSchemes.Values.OfType<T>().FirstOrDefault();
    }
}
