// Part of the stand-in for Cinemachine (not its code): records the impulses it is asked to send;
// no camera shakes.
using UnityEngine;

namespace Unity.Cinemachine
{
    public class CinemachineImpulseSource : MonoBehaviour
    {
        public Vector3 DefaultVelocity = new Vector3(0f, -1f, 0f);

        // Stand-in host call: the velocity of the last impulse sent, and how many were sent.
        public Vector3 LastImpulse { get; private set; }
        // Stand-in host call.
        public int ImpulseCount { get; private set; }

        public void GenerateImpulse() => GenerateImpulse(DefaultVelocity);
        public void GenerateImpulse(float force) => GenerateImpulse(DefaultVelocity * force);

        public void GenerateImpulse(Vector3 velocity)
        {
            LastImpulse = velocity;
            ImpulseCount++;
        }
    }
}
