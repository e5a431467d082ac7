// Part of the stand-in for Cinemachine (not its code): keeps its targets; does not drive the camera.
using UnityEngine;

namespace Unity.Cinemachine
{
    public class CinemachineCamera : MonoBehaviour
    {
        [SerializeField] Transform m_Follow;
        [SerializeField] Transform m_LookAt;

        public Transform Follow { get => m_Follow; set => m_Follow = value; }
        public Transform LookAt { get => m_LookAt; set => m_LookAt = value; }
    }
}
