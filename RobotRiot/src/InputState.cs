using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace RobotRiot
{
    /// <summary>
    /// Reads the four game pads and the keyboard once a frame. A button counts as pressed on the
    /// frame it goes down, on a pad or through its key: A = Z or Enter, X = X, B = Escape,
    /// Start = Enter.
    /// </summary>
    public class InputState
    {
        private const int MaxInputs = 4;

        private readonly GamePadState[] CurrentGamePadStates = new GamePadState[MaxInputs];
        private readonly GamePadState[] LastGamePadStates = new GamePadState[MaxInputs];
        private KeyboardState CurrentKeyboardState;
        private KeyboardState LastKeyboardState;

        /// <summary>
        /// Keeps the last frame's states and reads the new ones.
        /// </summary>
        public void Update()
        {
            LastKeyboardState = CurrentKeyboardState;
            CurrentKeyboardState = Keyboard.GetState();
            for (int i = 0; i < MaxInputs; i++)
            {
                LastGamePadStates[i] = CurrentGamePadStates[i];
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);
            }
        }

        /// <summary>
        /// True when the button went down this frame on the controlling pad (any pad when it is
        /// null), or its key went down; playerIndex says which pad pressed, One for the keyboard.
        /// </summary>
        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (IsNewPadPress(button, controllingPlayer, false, out playerIndex))
                return true;
            if (button == Buttons.A)
                return IsNewKeyPress(Keys.Z) || IsNewKeyPress(Keys.Enter);
            if (button == Buttons.X)
                return IsNewKeyPress(Keys.X);
            if (button == Buttons.B)
                return IsNewKeyPress(Keys.Escape);
            if (button == Buttons.Start)
                return IsNewKeyPress(Keys.Enter);
            return false;
        }

        public bool IsMenuUp(PlayerIndex? controllingPlayer, bool whileHeld)
        {
            return IsMenuMove(controllingPlayer, whileHeld, Buttons.DPadUp, Buttons.LeftThumbstickUp, Keys.Up);
        }

        public bool IsMenuDown(PlayerIndex? controllingPlayer, bool whileHeld)
        {
            return IsMenuMove(controllingPlayer, whileHeld, Buttons.DPadDown, Buttons.LeftThumbstickDown, Keys.Down);
        }

        public bool IsMenuLeft(PlayerIndex? controllingPlayer, bool whileHeld)
        {
            return IsMenuMove(controllingPlayer, whileHeld, Buttons.DPadLeft, Buttons.LeftThumbstickLeft, Keys.Left);
        }

        public bool IsMenuRight(PlayerIndex? controllingPlayer, bool whileHeld)
        {
            return IsMenuMove(controllingPlayer, whileHeld, Buttons.DPadRight, Buttons.LeftThumbstickRight, Keys.Right);
        }

        /// <summary>
        /// True when the pad's Start or Back, or Escape, went down this frame.
        /// </summary>
        public bool IsPauseGame(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewPadPress(Buttons.Start, controllingPlayer, false, out playerIndex) || IsNewPadPress(Buttons.Back, controllingPlayer, false, out playerIndex)
                || IsNewKeyPress(Keys.Escape);
        }

        /// <summary>
        /// A menu move by the d-pad, the left stick or the arrow key: only on the frame it goes
        /// down, or on every frame it is held when whileHeld is true.
        /// </summary>
        private bool IsMenuMove(PlayerIndex? controllingPlayer, bool whileHeld, Buttons dpad, Buttons stick, Keys key)
        {
            PlayerIndex playerIndex;
            return IsNewPadPress(dpad, controllingPlayer, whileHeld, out playerIndex) || IsNewPadPress(stick, controllingPlayer, whileHeld, out playerIndex)
                || (CurrentKeyboardState.IsKeyDown(key) && (whileHeld || LastKeyboardState.IsKeyUp(key)));
        }

        /// <summary>
        /// True when the button went down this frame (or is down, when whileHeld) on the
        /// controlling pad, or on any pad when it is null; playerIndex says which pad.
        /// </summary>
        private bool IsNewPadPress(Buttons button, PlayerIndex? controllingPlayer, bool whileHeld, out PlayerIndex playerIndex)
        {
            for (int i = 0; i < MaxInputs; i++)
            {
                playerIndex = (PlayerIndex)i;
                if ((controllingPlayer == null || controllingPlayer == playerIndex)
                    && CurrentGamePadStates[i].IsButtonDown(button) && (whileHeld || LastGamePadStates[i].IsButtonUp(button)))
                    return true;
            }
            playerIndex = controllingPlayer ?? PlayerIndex.One;
            return false;
        }

        private bool IsNewKeyPress(Keys key)
        {
            return CurrentKeyboardState.IsKeyDown(key) && LastKeyboardState.IsKeyUp(key);
        }
    }
}
