/*
 * Polls the configured player bindings every frame and hands their values to listeners through
 * UnityEvents. Each singleInput reads a key, named button, axis or mouse button according to its
 * settings and returns an InputValue whose isInput flag says whether anything was reported. A
 * control1D fires only when its binding reported, while control2D fires every frame with both axis
 * values. Update reads sprint before movement, so sprint listeners update their state before
 * movement listeners act in the same frame.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlayerControls : MonoBehaviour
{
    public control2D playerMovementControl;
    public control1D playerTreeCreationControl;
    public control1D playerShootJunkControl;
    public control1D playerPauseControl;
    public control1D playerSprintControl;
    private void Update()
    {
        playerSprintControl.InvokeInput();
        playerMovementControl.InvokeInput();
        playerTreeCreationControl.InvokeInput();
        playerShootJunkControl.InvokeInput();
        playerPauseControl.InvokeInput();
    }
    /// <summary>
    /// One binding: key controls use key, button and axis controls use inputName, and mouse
    /// controls use mouseButton; invert affects only axis controls.
    /// </summary>
    [System.Serializable]
    public class singleInput
    {
        public string inputName;
        public int mouseButton;
        public KeyCode key;
        public typesOfControl controlType;
        public inputActuationType actuationType;
        public enum typesOfControl { key,button,axis,mouse}
        public bool invert;
        /// <summary>
        /// onDown reports 1 only on the press frame, onRelease reports 1 only on the release frame,
        /// and onAlways reports 1 or 0 every frame; None reports nothing for key, button and mouse
        /// controls.
        /// </summary>
        public enum inputActuationType
        {
            None,
            onDown,
            onRelease,
            onAlways
        }

        /// <summary>
        /// Returns a new InputValue each call, so a frame with no reading leaves isInput false and
        /// inputValue 0.
        /// </summary>
        public InputValue GetInput()
        {
            InputValue newInput = new InputValue();
            switch (controlType)
            {
                case typesOfControl.key:
                    switch (actuationType)
                    {
                        case inputActuationType.onDown:
                            if (Input.GetKeyDown(key))
                            {
                                newInput.SetInput(1);
                            }
                            break;
                        case inputActuationType.onRelease:
                            if (Input.GetKeyUp(key))
                            {
                                newInput.SetInput(1);
                            }
                            break;
                        case inputActuationType.onAlways:
                            // onAlways sets isInput even for 0, so listeners also learn when the
                            // key is released, which is how PlayerMotor.Sprint sees a 0 to stop
                            // sprinting.
                            newInput.SetInput(Input.GetKey(key) ? 1 : 0);
                            break;
                    }
                    break;
                case typesOfControl.button:
                    switch (actuationType)
                    {
                        case inputActuationType.onDown:
                            if (Input.GetButtonDown(inputName))
                            {
                                newInput.SetInput(1);
                            }
                            break;
                        case inputActuationType.onRelease:
                            if (Input.GetButtonUp(inputName))
                            {
                                newInput.SetInput(1);
                            }
                            break;
                        case inputActuationType.onAlways:
                            newInput.SetInput(Input.GetButton(inputName) ? 1 : 0);
                            break;
                    }
                    break;
                case typesOfControl.axis:
                    // Axis controls ignore actuationType and always report the unsmoothed value in
                    // the range -1 to 1; invert flips the sign, so 1 becomes -1.
                    newInput.SetInput(invert ? Input.GetAxisRaw(inputName) * -1 : Input.GetAxisRaw(inputName));
                    break;
                case typesOfControl.mouse:
                    switch(actuationType)
                    {
                        case inputActuationType.onDown:
                            if (Input.GetMouseButtonDown(mouseButton))
                            {
                                newInput.SetInput(1);
                            }
                            break;
                        case inputActuationType.onRelease:
                            if (Input.GetMouseButtonUp(mouseButton))
                            {
                                newInput.SetInput(1);
                            }
                            break;
                        case inputActuationType.onAlways:
                            newInput.SetInput(Input.GetMouseButton(mouseButton) ? 1 : 0);
                            break;
                    }
                    break;          
            }
            return newInput;
        }
    }
    /// <summary>
    /// isInput separates "nothing reported" from a reported value of 0.
    /// </summary>
    public class InputValue
    {
        public bool isInput;
        public float inputValue;

        public void SetInput(float newValue)
        {
            inputValue = newValue;
            isInput = true;
        }
    }
    /// <summary>
    /// Combines two bindings into one vector, polling both on every call.
    /// </summary>
    [System.Serializable]
    public class control2D
    {
        [SerializeField]
        public singleInput xAxis;
        [SerializeField]
        public singleInput yAxis;
        [System.Serializable]
        public class Vector2UnityEvent :UnityEvent<Vector2>    { }
        public Vector2UnityEvent inputEvent;

        /// <summary>
        /// Fires on every call, with 0 for any axis that reported nothing; for example, holding
        /// only forward gives (0,1).
        /// </summary>
        public void InvokeInput()
        {
            inputEvent.Invoke(GetInput());
        }

        private Vector2 GetInput()
        {
            return new Vector2(xAxis.GetInput().inputValue, yAxis.GetInput().inputValue);
        }
    }
    [System.Serializable]
    public class control1D
    {
        [SerializeField]
        public singleInput input;
        [System.Serializable]
        public class FloatUnityEvent : UnityEvent<float> { }
        public FloatUnityEvent inputEvent;
        /// <summary>
        /// Skips the event when nothing was reported, so onDown and onRelease bindings fire only on
        /// their frame.
        /// </summary>
        public void InvokeInput()
        {
            InputValue valueToInvoke = input.GetInput();
            if (valueToInvoke.isInput)
            {
                 inputEvent.Invoke(valueToInvoke.inputValue);
            }
        }

    }
}
