namespace FSM
{
    /// <summary>
    /// One state of a GenericStateMachine: OnStart on entry, OnUpdate and OnFixedUpdate while it is
    /// current, OnEnd on exit.
    /// </summary>
    public abstract class State
    {
        public abstract void OnStart();
        public abstract void OnUpdate();
        public abstract void OnFixedUpdate();
        public abstract void OnEnd();
    }
}
