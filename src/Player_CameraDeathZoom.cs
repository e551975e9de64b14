/*
 * Turns this virtual camera into a slow orbit after death. Awake disables the component so Update
 * does not run; OnDeath enables it, raises the camera's priority and switches off recentering so
 * the heading can keep turning.
 */
using Cinemachine;
using UnityEngine;

public class Player_CameraDeathZoom : MonoBehaviour, IDamageable
{
    private CinemachineVirtualCamera virtualCamera;
    private CinemachineOrbitalTransposer orbitalTransposer;

    private void Awake()
    {
        virtualCamera = gameObject.GetComponent<CinemachineVirtualCamera>();
        orbitalTransposer = virtualCamera.GetCinemachineComponent<CinemachineOrbitalTransposer>();
        enabled = false;
    }

    public void OnDamaged(DamageInfo _damageInfo)
    {
    }

    public void OnDeath()
    {
        enabled = true;
        virtualCamera.m_Priority = 200;
        orbitalTransposer.m_RecenterToTargetHeading.m_enabled = false;
    }

    public void Update()
    {
        // Adds 5 per second to the orbit heading, independent of frame rate.
        orbitalTransposer.m_XAxis.Value += Time.deltaTime * 5f;
    }
}
