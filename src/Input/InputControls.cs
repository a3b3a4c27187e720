using InControl;
using UnityEngine;

namespace Alvitec.FarLoneSails.Input
{
    /// <summary>
    /// The game's controls. Game actions read nothing while the input is disabled or a menu is open;
    /// the menu actions (Pause, Cancel, MenuLeft, MenuRight) always read.
    /// </summary>
    public sealed class InputControls
    {
        public readonly InputAction Horizontal;
        public readonly InputAction Vertical;
        public readonly InputAction Jump;
        public readonly InputAction Take;
        public readonly InputAction ZoomIn;
        public readonly InputAction ZoomOut;
        public readonly InputAction Pause;
        public readonly InputAction Cancel;
        public readonly InputAction MenuLeft;
        public readonly InputAction MenuRight;

        private readonly InputAction[] gameActions;
        private readonly InputAction[] menuActions;
        /// <summary>
        /// -1 matches no frame, so the first Update always samples.
        /// </summary>
        private int sampledFrame = -1;
        private bool inMenu;
        /// <summary>
        /// -1 matches no frame, so nothing is blocked before a menu first closes.
        /// </summary>
        private int menuClosedFrame = -1;

        public InputControls()
        {
            Horizontal = new InputAction(this);
            Vertical = new InputAction(this);
            Jump = new InputAction(this);
            Take = new InputAction(this);
            ZoomIn = new InputAction(this);
            ZoomOut = new InputAction(this);
            Pause = new InputAction(this);
            Cancel = new InputAction(this);
            MenuLeft = new InputAction(this);
            MenuRight = new InputAction(this);

            // An action is sampled only if it is in one of these arrays; game actions obey the
            // block, menu actions never do.
            gameActions = new[] { Horizontal, Vertical, Jump, Take, ZoomIn, ZoomOut };
            menuActions = new[] { Pause, Cancel, MenuLeft, MenuRight };
        }

        /// <summary>
        /// False while the game input is switched off.
        /// </summary>
        public bool Enabled { get; set; } = true;

        /// <summary>
        /// True while a menu has the input. The press that closes a menu belongs to the menu:
        /// the game actions read nothing in the frame the menu closes (the next one if this frame's input was read already).
        /// </summary>
        public bool InMenu
        {
            get { return inMenu; }
            set
            {
                // Only a change from open to closed sets the block; setting false again moves
                // nothing.
                if (inMenu && !value)
                {
                    // If this frame was already sampled while the menu was open, the block moves
                    // to the next frame. Example: sampled in frame 10 and closed in frame 10
                    // blocks frame 11; closed before sampling blocks frame 10.
                    menuClosedFrame = sampledFrame == Time.frameCount ? Time.frameCount + 1 : Time.frameCount;
                }
                inMenu = value;
            }
        }

        /// <summary>
        /// The device that last drove an action; null when the keyboard did (or nothing yet).
        /// </summary>
        public InputDevice Device { get; private set; }

        /// <summary>
        /// Samples every action once per frame.
        /// </summary>
        public void Update()
        {
            // Later calls in the same frame return here, so each action samples once per frame,
            // whoever calls first.
            if (sampledFrame == Time.frameCount)
            {
                return;
            }
            sampledFrame = Time.frameCount;

            InputDevice device = InputManager.ActiveDevice;
            bool gameBlocked = !Enabled || InMenu || menuClosedFrame == Time.frameCount;

            for (int i = 0; i < gameActions.Length; i++)
            {
                Track(gameActions[i].Sample(device, gameBlocked), device);
            }
            // Menu actions are tracked after game actions, so when both drive one frame, the menu
            // action's device is kept.
            for (int i = 0; i < menuActions.Length; i++)
            {
                Track(menuActions[i].Sample(device, false), device);
            }
        }

        private void Track(int source, InputDevice device)
        {
            // A positive source takes the active device and a negative one clears Device; zero
            // leaves the last one.
            if (source > 0)
            {
                Device = device;
            }
            else if (source < 0)
            {
                Device = null;
            }
        }
    }
}
