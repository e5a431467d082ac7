// Part of the stand-in for Unity (not Unity's code): coroutines and their yield instructions,
// written from Unity's documented behaviour.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    // Resumes once this many seconds of scaled game time have passed (at the earliest next frame).
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    // Resumes after the next physics step.
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal bool m_Done;
        private object m_Wait;
        private int m_WaitFrame, m_WaitFixedStep;
        private double m_WaitUntil;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Routine = routine;
        }

        // Runs the routine until it yields something to wait for, or ends.
        internal void Advance()
        {
            while (!m_Done)
            {
                bool more;
                try
                {
                    more = m_Routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (m_Done) return;
                if (!more)
                {
                    Finish();
                    return;
                }
                object y = m_Routine.Current;
                if (y is IEnumerator nested) y = m_Owner.StartCoroutine(nested);
                if (y is Coroutine child && child.m_Done) continue;
                m_Wait = y;
                m_WaitFrame = Time.frameCount;
                m_WaitFixedStep = Frame.FixedStepCount;
                if (y is WaitForSeconds w) m_WaitUntil = Time.s_Time + w.m_Seconds;
                return;
            }
        }

        internal void Stop()
        {
            m_Done = true;
            Frame.Coroutines.Remove(this);
        }

        // A routine waiting on this one goes on at once.
        private void Finish()
        {
            Stop();
            foreach (var c in Frame.Coroutines.ToArray())
            {
                if (c.m_Done || !ReferenceEquals(c.m_Wait, this)) continue;
                c.m_Wait = null;
                c.Advance();
            }
        }

        internal bool ReadyAfterFixedStep => m_Wait is WaitForFixedUpdate && Frame.FixedStepCount > m_WaitFixedStep;

        internal bool ReadyAfterUpdate
        {
            get
            {
                switch (m_Wait)
                {
                    case WaitForFixedUpdate _:
                    case Coroutine _:
                        return false;
                    case AsyncOperation op:
                        return op.isDone;
                    case WaitForSeconds _:
                        return Time.frameCount > m_WaitFrame && Time.s_Time >= m_WaitUntil - 1e-5;
                    default:
                        return Time.frameCount > m_WaitFrame;
                }
            }
        }
    }
}
