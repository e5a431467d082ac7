// Part of the stand-in for Unity (not Unity's code): an Animator that keeps its parameters but plays
// no clips; the host calls animation events and state behaviours as Unity's animator would.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        Normal = 0,
    }

    public struct AnimatorStateInfo { }

    public class Animator : Behaviour
    {
        [SerializeField] internal AnimatorUpdateMode m_UpdateMode;
        // Bools and triggers by name hash; a trigger stays set until reset, since no transition uses it.
        private readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();

        public AnimatorUpdateMode updateMode { get => m_UpdateMode; set => m_UpdateMode = value; }

        // A stable hash of the name (FNV-1a); the string and id overloads agree.
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (char c in name) hash = (hash ^ c) * 16777619;
                return (int)hash;
            }
        }

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => m_Bools[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => m_Bools.TryGetValue(id, out var value) && value;
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => m_Bools[id] = true;
    }

    // Called by an Animator state in Unity; here the host calls these as the animator would.
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
