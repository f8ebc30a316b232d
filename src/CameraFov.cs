/*
 * Tweens the virtual camera's field of view to the given value over 0.2 s with DOTween; vcam is
 * fetched in Start, so ChangeFov needs Start to have run first.
 */
using Cinemachine;
using DG.Tweening;
using UnityEngine;
public class CameraFov : MonoBehaviour
{
	private CinemachineVirtualCamera vcam;

	private float y;

	private float scroll;
	private void Start()
	{
		vcam = GetComponent<CinemachineVirtualCamera>();
	}
	public void ChangeFov(float fov)
	{
		DOTween.To(() => vcam.m_Lens.FieldOfView, x =>
		{
			vcam.m_Lens.FieldOfView = x;
		}, fov, 0.2f);
	}
}
