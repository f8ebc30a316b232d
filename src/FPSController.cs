/*
 * Runs a small keyboard state machine for a first-person character. Each frame the current state
 * reads input and returns either itself or a new state, which replaces it. Idle goes to Jumping on
 * Space or to Walking on any WASD key. Walking goes to Idle when no WASD key is held, or to
 * Running while Left Shift is held. Running falls back to Idle or Walking, and Jumping returns to
 * Idle once the character controller reports ground. The states hold only the mode and move
 * nothing themselves.
 */
using UnityEngine;

public class FPSController : MonoBehaviour {
    State currentState;
    protected CharacterController characterController;
    
    // Start is called before the first frame update
    void Start() {
        characterController = GetComponent<CharacterController>();
        currentState = new IdleState();
        currentState.Enter();
    }

    // Update is called once per frame
    void Update() {
        // Process returns either the same instance or a new state object. Enter is called only
        // once here, in Start, and Exit is never called on a transition. The state reads the
        // character controller of this frame.
        currentState.characterController = characterController;
        currentState = currentState.Process();
    }
    
    
    /// <summary>
    /// The base Process returns this, so subclasses call base.Process to stay in their current
    /// state.
    /// </summary>
    private class State {
        public enum STATE {
            IDLE,
            WALKING,
            RUNNING,
            JUMPING
        }

        protected STATE name;
        /// <summary>
        /// New states are created without a controller, so Update assigns it each frame before
        /// Process reads it.
        /// </summary>
        public CharacterController characterController;

        public virtual void Enter() {
            
        }
        
        public virtual State Process() {
            return this;
        }

        public virtual void Exit() {
            
        }
    }

    private class IdleState : State {
        public IdleState() {
            name = STATE.IDLE;
        }

        public override State Process() {
            // Space is tested first, so pressing it on the same frame as a movement key jumps
            // rather than walks; GetKeyDown is true only on the frame of the press.
            if (Input.GetKeyDown(KeyCode.Space)) {
                return new JumpingState();
            }
            if (Input.GetKey(KeyCode.W) ||
                Input.GetKey(KeyCode.A) ||
                Input.GetKey(KeyCode.S) ||
                Input.GetKey(KeyCode.D)) {
                return new WalkingState();
            }

            return base.Process();
        }
    }
    
    private class WalkingState : State {
        public WalkingState() {
            name = STATE.WALKING;
        }

        public override State Process() {
            if (!Input.GetKey(KeyCode.W) &&
                !Input.GetKey(KeyCode.A) &&
                !Input.GetKey(KeyCode.S) &&
                !Input.GetKey(KeyCode.D)) {
                return new IdleState();
            }
            else if (Input.GetKey(KeyCode.LeftShift)) {
                return new RunningState();
            }

            return base.Process();
        }
    }
    
    private class RunningState : State {
        public RunningState() {
            name = STATE.RUNNING;
        }

        public override State Process() {
            if (!Input.GetKey(KeyCode.W) &&
                !Input.GetKey(KeyCode.A) &&
                !Input.GetKey(KeyCode.S) &&
                !Input.GetKey(KeyCode.D)) {
                return new IdleState();
            }
            else if(!Input.GetKey(KeyCode.LeftShift)) {
                return new WalkingState();
            }
            return base.Process();
        }
    }
    
    private class JumpingState : State {
        public JumpingState() {
            name = STATE.JUMPING;
        }

        public override State Process() {
            if (IsGrounded()) {
                return new IdleState();
            }
            return base.Process();
        }

        private bool IsGrounded() {
            // This depends on Update having set characterController, which holds from the second
            // frame of this state onward.
            return characterController.isGrounded;
        }
    }
}
