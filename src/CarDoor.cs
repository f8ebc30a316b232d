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
		// Target angle is -90 when opening and 0 when closing. A door flagged neither way turns on
		// X with the sign flipped, so it opens to +90.
		int num = ((!isOpen) ? (-90) : 0);
		isOpen = !isOpen;
		Vector3 normalized = Vector3.left;
		if (!isRightDoor && !isLeftDoor)
		{
			normalized = Vector3.left;
			num *= -1;
		}
		else if (isRightDoor)
		{
			normalized = Vector3.up;
		}
		else if (isLeftDoor)
		{
			normalized = Vector3.up * -1f;
		}
		transform.DOLocalRotate(normalized * num, 1.5f);
	}
}
