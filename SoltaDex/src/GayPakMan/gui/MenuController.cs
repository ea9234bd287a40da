/*
 * Forwards gamepad input to whatever menu is currently set as Controllable. On every tick,
 * ProcessTick reads the left stick from the Move and calls the directional methods. _setupInputMap
 * binds the buttons and D-pad to private handlers, and each handler forwards to the matching
 * Controllable method. Every path returns silently while Controllable is null, so input is dropped
 * until a menu assigns itself. kill and _OnUnregister clear the singleton, so the next Instance
 * access builds a fresh controller with a new input map.
 */
using RenveBex.Torque.Core;
using RenveBex.Torque.MathUtil;
using RenveBex.Torque.GUI;
using RenveBex.Torque.Sim;
using RenveBex.Torque.T2D;
using RenveBex.Torque.XNA;
using TalbeRix.Menu;

namespace GayPakMan.gui
{
    public class MenuController : TorqueObject, RenveBex.Torque.Sim.ITickObject
    {
        private IMenuControllable _controllable;
        private static MenuController _instance;

        /// <summary>
        /// Construction registers for ticks and builds the input map right away, so creating an
        /// instance is enough to start receiving input.
        /// </summary>
        public MenuController() {
            ProcessList.Instance.AddTickCallback(this, this);
            _setupInputMap();
        }
        public IMenuControllable Controllable { get { return _controllable; } set { _controllable = value; } }

        public static MenuController Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MenuController();
                    ProcessList.Instance.AddTickCallback(_instance);
                }
                return _instance;
            }
        }

        /// <summary>
        /// Rebuilds the input map, for example when the player's gamepad index in
        /// SignInGlobals.PlayerId may have changed since construction.
        /// </summary>
        public void init()
        {
            _setupInputMap();
        }

        /// <summary>
        /// A move is null on ticks without a move manager's data. The stick fires a direction on
        /// every tick it is held past the 0.25 dead zone, not once per push.
        /// </summary>
        public virtual void ProcessTick(Move move, float elapsed) {
            if (move != null) {
                if (_controllable == null) {
                    return;
                }

                // The X and Y checks are independent, so a diagonal such as (-0.6, 0.5) calls both
                // moveLeft and moveUp in the same tick. Values between -0.25 and 0.25 are ignored.
                if (move.Sticks[0].X < -0.25f) {
                    this._controllable.moveLeft();
                }
                else if (move.Sticks[0].X > 0.25f) {
                    this._controllable.moveRight();
                }

                // Negative Y maps to moveDown, so the stick's Y axis is treated as positive-up.
                if (move.Sticks[0].Y < -0.25f) {
                    this._controllable.moveDown();
                }
                else if (move.Sticks[0].Y > 0.25f) {
                    this._controllable.moveUp();
                }
            }
        }
        public virtual void InterpolateTick(float k) {
        }

        protected void _setupInputMap()
        {
            // Clearing first leaves this object's move manager as the only one feeding Move data
            // into ProcessTick.
            ProcessList.Instance.clearMoveManagers();
            MoveManager moveManager = new MoveManager();
            ProcessList.Instance.SetMoveManager(this, moveManager);
            InputMap controlMap = new InputMap();
            controlMap.MoveManager = moveManager;

            // Check if there is a gamepad attached. If there is, bind its sticks and buttons to the menu actions.
            int gamepad = InputManager.Instance.FindDevice("gamepad" + SoltaDex.Globals.SignInGlobals.PlayerId);
            if (gamepad >= 0)
            {
                // Stick map
                controlMap.BindMove(gamepad, RenveBex.Torque.XNA.GamePadInput.LeftStick, MoveMapTypes.source_xy_normal, 0);
                controlMap.BindMove(gamepad, RenveBex.Torque.XNA.GamePadInput.RightStick, MoveMapTypes.pointrotrel, 0);

                controlMap.BindCommand(gamepad, RenveBex.Torque.XNA.GamePadInput.ButtonBack, onPressBack, onReleaseBack);

                // A and Start share the same handlers, so both act as the confirm press for the
                // menu.
                controlMap.BindCommand(gamepad, RenveBex.Torque.XNA.GamePadInput.ButtonA, onPress, onRelease);
                controlMap.BindCommand(gamepad, RenveBex.Torque.XNA.GamePadInput.ButtonB, onPressB, onReleaseB);
                controlMap.BindCommand(gamepad, RenveBex.Torque.XNA.GamePadInput.ButtonX, onPressX, onReleaseX);
                
                controlMap.BindCommand(gamepad, RenveBex.Torque.XNA.GamePadInput.ButtonStart, onPress, onRelease);

                controlMap.BindCommand(gamepad, RenveBex.Torque.XNA.GamePadInput.ButtonRB, rBumperPress, rBumperRelease);
                controlMap.BindCommand(gamepad, RenveBex.Torque.XNA.GamePadInput.ButtonLB, lBumperPress, lBumperRelease);
                controlMap.BindCommand(gamepad, RenveBex.Torque.XNA.GamePadInput.ButtonLB, lBumperPress, lBumperRelease);

                //DPad
                controlMap.BindCommand(gamepad, RenveBex.Torque.XNA.GamePadInput.ButtonDpadLeft, null, moveLeft);
                controlMap.BindCommand(gamepad, RenveBex.Torque.XNA.GamePadInput.ButtonDpadRight, null, moveRight);
                controlMap.BindCommand(gamepad, RenveBex.Torque.XNA.GamePadInput.ButtonDpadUp, null, moveUp);
                controlMap.BindCommand(gamepad, RenveBex.Torque.XNA.GamePadInput.ButtonDpadDown, null, moveDown);
            }

            // Push our new InputMap onto the input stack so it becomes active.
            InputManager.Instance.PushInputMap(controlMap.CloneInputMap());
        }

        #region menu controlls

        private void moveLeft()
        {
            if (Controllable == null)
            {
                return;
            }
            Controllable.moveLeft();
        }
        private void moveRight()
        {
            if (Controllable == null)
            {
                return;
            }
            Controllable.moveRight();
        }
        private void moveUp()
        {
            if (Controllable == null)
            {
                return;
            }
            Controllable.moveUp();
        }
        private void moveDown()
        {
            if (Controllable == null)
            {
                return;
            }
            Controllable.moveDown();
        }
        private void rBumperPress()
        {
            if (_controllable == null)
            {
                return;
            }
            _controllable.rBumperPress();
        }
        private void rBumperRelease()
        {
            if (_controllable == null)
            {
                return;
            }
            _controllable.rBumperRelease();
        }
        private void lBumperPress()
        {
            if (_controllable == null)
            {
                return;
            }
            _controllable.lBumperPress();
        }
        private void lBumperRelease()
        {
            if (_controllable == null)
            {
                return;
            }
            _controllable.lBumperRelease();
        }

        private void onPressBack()
        {
            if (_controllable == null)
            {
                return;
            }
            _controllable.pressBack();
        }

        private void onReleaseBack()
        {
            if (_controllable == null)
            {
                return;
            }
            _controllable.releaseBack();
        }
        private void onRelease()
        {
            if (_controllable == null)
            {
                return;
            }
            _controllable.release();
        }

        private void onPress()
        {
            if (_controllable == null)
            {
                return;
            }
            _controllable.press();
        }
        private void onPressX()
        {
            if (_controllable == null)
            {
                return;
            }
            _controllable.pressX();
        }
        private void onReleaseX()
        {
            if (_controllable == null)
            {
                return;
            }
            _controllable.releaseX();
        }

        private void onReleaseB()
        {
            if (_controllable == null)
            {
                return;
            }
            _controllable.releaseB();
        }

        private void onPressB()
        {
            if (_controllable == null)
            {
                return;
            }
            _controllable.pressB();
        }


        #endregion

        /// <summary>
        /// Removing the object from the process list stops ProcessTick. Nulling _instance makes the
        /// next Instance access create a new controller.
        /// </summary>
        public void kill() {
            ProcessList.Instance.RemoveObject(this);
            _instance = null;
        }
        protected void _OnUnregister() {
            _instance = null;
        }
    }
}
