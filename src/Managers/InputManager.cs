/*
 * Maps keys to handler delegates and, once per frame, runs the handlers of every registered key
 * pressed down that frame. Other code subscribes and unsubscribes through the static Instance, and
 * a second copy of the component destroys its own GameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Managers
{
    public class InputManager : MonoBehaviour
    {
        public static InputManager Instance;
        
        /// <summary>
        /// Each key holds one multicast delegate, so several handlers can share a key.
        /// </summary>
        private readonly Dictionary<KeyCode, Action> _inputActions = new Dictionary<KeyCode, Action>();

        private void Awake()
        {
            if (Instance == null)
                Instance = this;
            else
                Destroy(gameObject);
            
            _inputActions.Clear();
        }

        public void AssignInputAction(KeyCode keyCode, Action action)
        {
            if(_inputActions.ContainsKey(keyCode))
                _inputActions[keyCode] += action;
            else
                _inputActions.Add(keyCode, action);
        }

        public void RemoveInputAction(KeyCode keyCode, Action action)
        {
            // Removing a key's last handler leaves the key mapped to null instead of removing it,
            // which is why Update invokes with a null check.
            if(_inputActions.ContainsKey(keyCode))
                _inputActions[keyCode] -= action;
        }

        private void Update()
        {
            // Handlers run during this loop, in the dictionary's order, for every key that went
            // down this frame.
            foreach (var input in _inputActions)
            {
                if (Input.GetKeyDown(input.Key))
                {
                    input.Value?.Invoke();
                }
            }
        }
    }
}
