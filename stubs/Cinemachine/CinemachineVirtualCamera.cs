// Stand-in for Cinemachine's virtual camera and framing transposer (plain data, moves no camera; not Cinemachine's code).
using System;
using UnityEngine;

namespace Cinemachine
{
    [Serializable]
    public abstract class CinemachineComponentBase
    {
    }

    [Serializable]
    public class CinemachineFramingTransposer : CinemachineComponentBase
    {
        public float m_GroupFramingSize = 0.8f;
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public CinemachineComponentBase Body = new CinemachineFramingTransposer();

        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            return Body as T;
        }
    }
}
