/*
 * Each Open call toggles the door and tweens its local rotation over 1.5 s either to 90 degrees on
 * an axis set by its flags or back to zero.
 */
using DG.Tweening;
using UnityEngine;
public class CarDoor : MonoBehaviour
{
	[SerializeField]
	private bool isLeftDoor;
	[SerializeField]
	private bool isRightDoor;
	private bool isOpen;
	public void Open()
	{
		int angle = !isOpen ? -90 : 0;
		isOpen = !isOpen;
		Vector3 axis = Vector3.left;
		// With neither flag the target is (-90,0,0), a right door gets (0,-90,0) and a left door
		// (0,90,0); if both flags are set, the right-door branch wins.
		if (!isRightDoor && !isLeftDoor)
		{
			axis = Vector3.left;
			angle *= -1;
		}
		else if (isRightDoor)
		{
			axis = Vector3.up;
		}
		else if (isLeftDoor)
		{
			axis = Vector3.up * -1f;
		}
		// DOLocalRotate sets absolute local Euler angles, so closing with angle 0 returns every
		// axis to zero.
		transform.DOLocalRotate(axis * angle, 1.5f);
	}
}
