// Stand-in for Cinemachine 2.x: virtual cameras, their noise and orbit stages, and the brain, as data holders.
using System;
using UnityEngine;

namespace Cinemachine
{
    public class NoiseSettings : ScriptableObject { }

    /// <summary>A stage of a virtual camera's pipeline, a component on the camera's object.</summary>
    public class CinemachineComponentBase : MonoBehaviour { }

    public class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
    {
        public float m_AmplitudeGain;
        public float m_FrequencyGain;
        public NoiseSettings m_Definition;
    }

    public struct AxisState
    {
        public float Value;
        public struct Recentering { public bool m_enabled; }
    }

    public class CinemachineOrbitalTransposer : CinemachineComponentBase
    {
        public AxisState m_XAxis;
        public AxisState.Recentering m_RecenterToTargetHeading = new AxisState.Recentering { m_enabled = true };
    }

    public class CinemachineVirtualCamera : Behaviour
    {
        public int m_Priority = 10;
        public int Priority { get => m_Priority; set => m_Priority = value; }

        /// <summary>The stage of that kind the camera was given, else null.</summary>
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase => GetComponent<T>();
    }

    [Serializable]
    public struct CinemachineBlendDefinition { public float m_Time; }

    public class CinemachineBrain : Behaviour
    {
        public CinemachineBlendDefinition m_DefaultBlend = new CinemachineBlendDefinition { m_Time = 0.3f };
    }
}
