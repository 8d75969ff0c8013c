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
        /// <summary>
        /// The camera's body stage; the host may replace it or set null for none.
        /// </summary>
        public CinemachineComponentBase Body = new CinemachineFramingTransposer();

        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            return Body as T;
        }
    }
}
