using System.Collections.Generic;

namespace FSM
{
    /// <summary>
    /// States keyed by T; only the current state receives OnUpdate and OnFixedUpdate.
    /// </summary>
    public class GenericStateMachine<T>
    {
        private readonly Dictionary<T, State> _states = new Dictionary<T, State>();
        private State _currentState;

        public T CurrentStateType { get; private set; }

        /// <summary>
        /// Registering a key again replaces its state.
        /// </summary>
        public void RegisterState(T key, State state)
        {
            _states[key] = state;
        }

        /// <summary>
        /// An unregistered key throws before the current state is touched. Setting the current key
        /// again ends and restarts its state.
        /// </summary>
        public void SetState(T key)
        {
            State nextState = _states[key];
            _currentState?.OnEnd();
            _currentState = nextState;
            CurrentStateType = key;
            _currentState.OnStart();
        }

        public void OnUpdate()
        {
            _currentState?.OnUpdate();
        }

        public void OnFixedUpdate()
        {
            _currentState?.OnFixedUpdate();
        }
    }
}
