/*
 * Turns player input into a heading in degrees, using either a virtual joystick or screen taps,
 * chosen when the manager is constructed. A returned 0 means no input, so the joystick reports
 * straight ahead as 360 and the tap handler returns 0 whenever nothing is pressed.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ALNERO.Core
{
    public class InputManager
    {
        public enum InputType
        {
            Tap,
            Joystick
        }

        private abstract class InputHandler
        {
            public abstract float GetInputAngle();
        }

        private class JoystickInputHandler : InputHandler
        {
            public override float GetInputAngle()
            {
                var h = CrossPlatformInputManager.GetAxis("Horizontal");
                var v = CrossPlatformInputManager.GetAxis("Vertical");

                float angle = 0;

                if (h != 0 || v != 0)
                {
                    Vector3 joystickVector = new Vector3(h, 0, v);
                    // LookRotation turns the stick vector into a yaw; a stick pushed right, (1,
                    // 0), gives 90, and pushed back, (0, -1), gives 180.
                    angle = Quaternion.LookRotation(joystickVector, Vector3.up).eulerAngles.y;
                    // Straight ahead is 360, as 0 means no input.
                    if (angle == 0)
                        angle = 360;
                }

                return angle;
            }
        }

        private class TapInputHandler : InputHandler
        {
            /// <summary>
            /// The heading persists between presses, so releasing and pressing again continues from
            /// the last angle.
            /// </summary>
            private float angle = 0;
			/// <summary>
			/// Turn rate in degrees per second.
			/// </summary>
			private float turnSpeed = 200;

            public override float GetInputAngle()
            {
                // Only presses not over a UI element turn the player. Holding the left half of the
                // screen lowers the angle and the right half raises it.
                if (Input.GetMouseButton(0) && !EventSystem.current.IsPointerOverGameObject(0))
                {
                    bool left = Input.mousePosition.x < Screen.width * .5f;

                    if (left)
                    {
                        angle -= turnSpeed * Time.deltaTime;
                    }
                    else
                    {
                        // At 200 degrees per second and 60 frames per second, each frame changes
                        // the heading by about 3.3 degrees.
                        angle += turnSpeed * Time.deltaTime;
                    }

                    // One step past either end is wrapped back into the 0 to 360 range.
                    if (angle > 360)
                    {
                        angle -= 360;
                    }
                    else if (angle < 0)
                    {
                        angle += 360;
                    }
                    
					return angle;
                }

                return 0;
            }
        }

        private InputHandler _inputHandler;

        /// <summary>
        /// Each InputManager builds a fresh handler, so a new manager starts the tap heading at 0.
        /// </summary>
        public InputManager(InputType inputType)
        {
            switch (inputType)
            {
                case InputType.Joystick:
                    _inputHandler = new JoystickInputHandler();
                    break;
                case InputType.Tap:
                    _inputHandler = new TapInputHandler();
                    break;
                default:
                    break;
            }
        }

        public float GetInputAngle() { return _inputHandler.GetInputAngle(); }
    }    
}
