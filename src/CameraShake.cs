/*
 * A single-instance shaker for a Cinemachine virtual camera. Start sets its Perlin noise to zero,
 * ChangeNoise sets amplitude 1 and the given frequency, and DecreaseTimer puts the frequency back
 * to 0 after shakeTime seconds.
 */
using System;
using Cinemachine;
using UnityEngine;
public class CameraShake : MonoBehaviour
{
	public static CameraShake instance;
	private CinemachineVirtualCamera m_vcam;
	[NonSerialized]
	private CinemachineBasicMultiChannelPerlin m_noiseComp;
	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			Destroy(gameObject);
		}
	}
	private void Start()
	{
		m_vcam = GetComponent<CinemachineVirtualCamera>();
		m_noiseComp = m_vcam.GetComponentInChildren<CinemachineBasicMultiChannelPerlin>();
		m_noiseComp.m_FrequencyGain = 0f;
		m_noiseComp.m_AmplitudeGain = 0f;
	}
	public void ChangeNoise(float value, float shakeTime)
	{
		// Cancelling the pending stop lets a new shake run for its full time instead of being
		// ended by an older timer.
		CancelInvoke("DecreaseTimer");
		m_noiseComp.m_AmplitudeGain = 1f;
		m_noiseComp.m_FrequencyGain = value;
		Invoke("DecreaseTimer", shakeTime);
	}
	public void DecreaseTimer()
	{
		m_noiseComp.m_FrequencyGain = 0f;
	}
}
