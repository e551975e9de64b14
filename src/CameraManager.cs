using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;

public class CameraManager : AppBase , IDamageable
{
	#region FIELDS

	//singleton
	static CameraManager instance;

	//cache references
	CinemachineBasicMultiChannelPerlin multiChannelPerlin;	//the component that can add noise to the camera

	//cameras the script manages
	[SerializeField] CinemachineVirtualCamera mainCamera;
	[SerializeField] CinemachineVirtualCamera swingCamera;
	[SerializeField] CinemachineVirtualCamera hitCamera;

	[SerializeField] CinemachineBrain brain;

	public Camera camera;

	#endregion

	#region PROPERTIES

	public static CameraManager Instance
	{
		get
		{
			return instance;
		}

		// Only the first assigned value sticks; later assignments are ignored.
		set
		{
			if (instance == null)
			{
				instance = value;
			}
		}
	}

	#endregion

	#region FUNCTIONS


	void Awake()
	{
		//create singleton
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			Destroy(gameObject);
		}

		//cache references
		camera = transform.root.GetComponentInChildren<Camera>();
		multiChannelPerlin = mainCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();

	}

	public void ApplyHitShake(float _seconds)
	{
		StartCoroutine(ApplyHitShakeCoroutine(_seconds)); 
	}

	public void ApplySwingShake(float _seconds)
	{
		StartCoroutine(ApplySwingShakeCoroutine(_seconds));
	}

	IEnumerator ApplyHitShakeCoroutine(float _seconds)
	{
		//enable camera
		hitCamera.gameObject.SetActive(true);
		hitCamera.Priority = 200;

		//wait the specified seconds
		yield return new WaitForSeconds(_seconds);

		//lower priority, deactivate
		hitCamera.Priority = 0;
		hitCamera.gameObject.SetActive(false);
	}

	IEnumerator ApplySwingShakeCoroutine(float _seconds)
	{
		//enable camera
		swingCamera.gameObject.SetActive(true);
		// Priority 200 lets this virtual camera win over the others until it drops back to 0 after
		// the wait.
		swingCamera.Priority = 200;

		//wait the specified seconds
		yield return new WaitForSeconds(_seconds);

		//lower priority, deactivate
		swingCamera.Priority = 0;
		swingCamera.gameObject.SetActive(false);
	}

	void SetNoiseChannel(Resources_Config.CameraShakeSettings _settings)
	{
		multiChannelPerlin.m_AmplitudeGain = _settings.amplitudeGain;
		multiChannelPerlin.m_FrequencyGain = _settings.frequencyGain;
		multiChannelPerlin.m_Definition = _settings.noiseSettings;
	}

	/// <summary>
	/// Zero makes camera switches cut instantly; 0.3 seconds is the normal blend.
	/// </summary>
	public void SetBlendTimeInstant(bool _set)
	{
		if (_set)
		{
			brain.m_DefaultBlend.m_Time = 0;
		}
		else
		{
			brain.m_DefaultBlend.m_Time = 0.3f;
		}
	}

	//call when the player got damaged, restore the blend time
	public void OnDamaged(DamageInfo _damageInfo) {

		//but if player died the blend time stays unchanged

		if(_damageInfo.MinHP > 0) {
			brain.m_DefaultBlend.m_Time = 0.3f;
		}

	}

	//call when the player died
	public void OnDeath() {

		// Stops any running shake so its timed reset can't fire during death; the 3 second blend
		// slows the final camera move.
		StopAllCoroutines();

		brain.m_DefaultBlend.m_Time = 3;
	}

	#endregion
}
