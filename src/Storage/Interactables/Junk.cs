/*
 * Interacting removes the junk object and pays out. It hides the key hint, adds the fixed money
 * value, and awards experience with its info text.
 */
using Managers;
using UnityEngine;

namespace Storage.Interactables
{
    public class Junk: InteractableBase
    {
        [SerializeField] private float junkValue;
        [SerializeField] private float expValue;
        
        [SerializeField] private string expInfoKey = "Sold an Epic item ";
        public override void Interact()
        {
            MainCanvasManager.Instance.HideKeyInfo();
            _storableObject.DestroyObject();
            MoneyManager.Instance.MoneyIncrease(junkValue);
            LevelManager.instance.ExpEarned(expInfoKey, expValue);
        }
    }
}
