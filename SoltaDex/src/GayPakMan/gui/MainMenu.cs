/*
 * Runs the pause menu: a vertical list of six text options (resume, high scores, sound, game
 * speed, credits, exit) driven by menu-controller input calls. _OnRegister builds the mapping
 * between options and list positions. onPosses clones the option templates, pauses the process
 * list and highlights Resume. Up and down move a wrapping cursor, and a press followed by a
 * release acts on the current option: it hands control to a submenu, returns to the game through
 * goBackToPak, or exits. A 0.25 second buffer, counted down each tick, blocks repeated moves and
 * releases.
 */
using System;
using System.Collections.Generic;
using RenveBex.Torque.Core;
using RenveBex.Torque.Sim;
using RenveBex.Torque.T2D;
using RenveBex.Torque.GUI;
using RenveBex.Torque.MathUtil;
using Microsoft.Xna.Framework;
using RenveBex.Torque.GameUtil;
using RenveBex.Torque.Platform;

using SoltaDex;
using TalbeRix.Menu;
using TalbeRix.GUI;

namespace GayPakMan.gui
{
    [TorqueXmlSchemaType]
    public class MainMenu : TorqueComponent, ITickObject, IMenuControllable
    {
        /// <summary>
        /// Set in _OnRegister, so it refers to the most recently registered instance.
        /// </summary>
        public static MainMenu Instance;

        /// <summary>
        /// Maps each option to its list position, from Resume at 0 to Exit at 5. This order, not
        /// the enum's order, is the on-screen order.
        /// </summary>
        protected Dictionary<Selections, int> OurSelections = new Dictionary<Selections, int>();
        /// <summary>
        /// Reverse map from position to option, built from OurSelections in _OnRegister so the
        /// cursor index can be turned into an option.
        /// </summary>
        protected Dictionary<int, Selections> OurSelectionsR = new Dictionary<int, Selections>();
        protected Selections _currSelection = Selections.Resume;
        /// <summary>
        /// The text element of each spawned option. It holds all six entries only between onPosses
        /// and onUnPosses, and setToStyle relies on that.
        /// </summary>
        protected Dictionary<Selections, GUIViewTextElement> OurGUI = new Dictionary<Selections, GUIViewTextElement>();
        public T2DSceneObject SceneObject { get { return Owner as T2DSceneObject; } }

        //Templates
        protected T2DSceneObject _highScoresTemplate = null;
        protected T2DSceneObject _exitTemplate = null;
        protected T2DSceneObject _creditsTemplate = null;
        protected T2DSceneObject _soundTemplate = null;
        protected T2DSceneObject _resumeTemplate = null;
        protected T2DSceneObject _gameSpeedTemplate = null;

        //These objects will be spawned
        protected T2DSceneObject _highScores = null;
        /// <summary>
        /// Clones made from the templates in onPosses and marked for deletion in onUnPosses.
        /// </summary>
        protected T2DSceneObject _exit = null;
        protected T2DSceneObject _credits = null;
        protected T2DSceneObject _sound = null;
        protected T2DSceneObject _resume = null;
        protected T2DSceneObject _gameSpeed = null;

        private float moveAvail = 0f;
        /// <summary>
        /// Cursor position, kept within 0 to 5 by the wrapping in moveUp and moveDown.
        /// </summary>
        protected int _curIndex = 0;

        /// <summary>
        /// Press flags: every press clears all of them before setting its own, and a release acts
        /// only if its matching flag is still set.
        /// </summary>
        private bool _bPressed = false;
        private bool _backPressed = false;
        private bool _isPossesed = false;
        private bool _isPressed = false;

        /// <summary>
        /// Seconds left before moves and the main release respond again.
        /// </summary>
        private float waitTime = 0f;

        //Selections

        #region Selections
        protected enum Selections
        {
            HighScore,
            Resume,
            Exit,
            Sound,
            Credits,
            GameSpeed
        }
        #endregion


        /// <summary>
        /// All six templates set through these properties must be present before onPosses, which
        /// clones each one.
        /// </summary>
        public T2DSceneObject Resume { get { return _resumeTemplate; } set { _resumeTemplate = value; } }
        public T2DSceneObject HighScores { get { return _highScoresTemplate; } set { _highScoresTemplate = value; } }
        public T2DSceneObject Sound { get { return _soundTemplate; } set { _soundTemplate = value; } }
        public T2DSceneObject Credits { get { return _creditsTemplate; } set { _creditsTemplate = value; } }
        public T2DSceneObject Exit { get { return _exitTemplate; } set { _exitTemplate = value; } }
        public T2DSceneObject GameSpeed { get { return _gameSpeedTemplate; } set { _gameSpeedTemplate = value; } }

        public void ProcessTick(RenveBex.Torque.Sim.Move move, float dt)
        {
            // May go below zero, since callers only check whether it is still above zero.
            waitTime -= dt;
        }

        protected void setToStyle(Selections cur)
        {
            // Clears the highlight on all six options and then highlights the chosen one, so
            // exactly one stays marked.
            OurGUI[Selections.Resume].setSelected(false);
            OurGUI[Selections.HighScore].setSelected(false);
            OurGUI[Selections.Sound].setSelected(false);
            OurGUI[Selections.Credits].setSelected(false);
            OurGUI[Selections.Exit].setSelected(false);
            OurGUI[Selections.GameSpeed].setSelected(false);

            OurGUI[cur].setSelected(true);
        }

        public void InterpolateTick(float k)
        {
        }

        public void moveLeft() { }

        public void moveRight() { }

        public void moveUp()
        {
            if (waitTime > 0)
            {
                return;
            }
            // Wraps from the top to the bottom: from position 0 (Resume) the cursor goes to 5
            // (Exit).
            if (_curIndex == 0)
            {
                _curIndex = 5;
            }
            else
            {
                _curIndex -= 1;
            }

            // Once _OnRegister has run, every position from 0 to 5 is in the reverse map, so this
            // lookup always finds an option.
            OurSelectionsR.TryGetValue(_curIndex, out _currSelection);
            setToStyle(_currSelection);

            SoundManager.Instance.PlaySound("effects", "MenuMove");
            // Moving cancels any pending press, so a press begun on one option cannot act on
            // another.
            releaseAll();
            makeBuffer();
        }
        public void moveDown()
        {
            if (waitTime > 0)
            {
                return;
            }
            // Wraps from the bottom back to the top: from 5 (Exit) to 0 (Resume).
            if (_curIndex == 5)
            {
                _curIndex = 0;
            }
            else
            {
                _curIndex += 1;
            }

            OurSelectionsR.TryGetValue(_curIndex, out _currSelection);
            setToStyle(_currSelection);

            SoundManager.Instance.PlaySound("effects", "MenuMove");
            releaseAll();
            makeBuffer();
        }

        public void stop() { }

        public void press()
        {
            releaseAll();
            this._isPressed = true;
        }

        public void release()
        {
            if (waitTime > 0)
            {
                return;
            }
            // Acts only when press() set the flag, so a release with no matching press does
            // nothing.
            if (_isPressed)
            {
                switch (_currSelection)
                {
                    case Selections.Resume:
                        goBackToPak();
                        break;
                    case Selections.HighScore:
                        // The order matters: the controller is pointed at the submenu first, then
                        // this menu tears down its clones, then the submenu builds its own.
                        MenuController.Instance.Controllable = HighScoreMenu.Instance;
                        onUnPosses();
                        MenuController.Instance.Controllable.onPosses();
                        break;
                    case Selections.Sound:
                        MenuController.Instance.Controllable = SoundMenu.Instance;
                        onUnPosses();
                        MenuController.Instance.Controllable.onPosses();
                        break;
                    case Selections.GameSpeed:
                        MenuController.Instance.Controllable = GameSpeedMenu.Instance;
                        onUnPosses();
                        MenuController.Instance.Controllable.onPosses();
                        break;
                    case Selections.Credits:
                        MenuController.Instance.Controllable = CreditsMenu.Instance;
                        onUnPosses();
                        MenuController.Instance.Controllable.onPosses();
                        break;
                    case Selections.Exit:
                        // Flags the game as over before asking the game to exit.
                        Game1.Instance.gameOver = true;
                        SoundManager.Instance.PlaySound("effects", "Select");
                        Game1.Instance.Exit();
                        break;
                    
                    default:
                        break;
                }

                SoundManager.Instance.PlaySound("effects", "Select");
            }
            // Every handled release clears the flags and starts the buffer.
            releaseAll();
            makeBuffer();
        }

        public void pressB()
        {
            releaseAll();
            this._bPressed = true;
        }
        /// <summary>
        /// B acts only after a matching pressB and returns straight to the game.
        /// </summary>
        public void releaseB()
        {
            if (_bPressed)
            {
                goBackToPak();
                releaseAll();
                makeBuffer();
            }
        }

        public void pressX() { }
        public void releaseX() { }

        public void pressBack()
        {
            releaseAll();
            this._backPressed = true; ;
        }
        /// <summary>
        /// Back behaves like B: it closes the menu and resumes play.
        /// </summary>
        public void releaseBack()
        {
            if (_backPressed)
            {
                goBackToPak();
                releaseAll();
                makeBuffer();
            }
        }

        public void start() { }

        public void rBumperPress() { }

        public void rBumperRelease() { }

        public void lBumperPress() { }

        public void lBumperRelease() { }

        /// <summary>
        /// Must follow onPosses, because it deletes the clones that onPosses created. It hides the
        /// menu object and empties OurGUI so the next onPosses can add the six entries again
        /// without duplicate keys.
        /// </summary>
        public void onUnPosses()
        {
            _isPossesed = false;
            _resume.MarkForDelete = true;
            _highScores.MarkForDelete = true;
            _credits.MarkForDelete = true;
            _sound.MarkForDelete = true;
            _exit.MarkForDelete = true;
            _gameSpeed.MarkForDelete = true;

            SceneObject.Visible = false;
            OurGUI.Clear();
            releaseAll();
        }

        /// <summary>
        /// Each clone's text element goes into OurGUI before setToStyle needs it, and the clones
        /// are then registered with the object database.
        /// </summary>
        public void onPosses()
        {
                _resume = _resumeTemplate.Clone() as T2DSceneObject;
                _highScores = _highScoresTemplate.Clone() as T2DSceneObject;
                _sound = _soundTemplate.Clone() as T2DSceneObject;
                _credits = _creditsTemplate.Clone() as T2DSceneObject;
                _exit = _exitTemplate.Clone() as T2DSceneObject;
                _gameSpeed = _gameSpeedTemplate.Clone() as T2DSceneObject;

                OurGUI.Add(Selections.Resume, _resume.Components.FindComponent<GUIViewTextElement>());
                OurGUI.Add(Selections.HighScore, _highScores.Components.FindComponent<GUIViewTextElement>());
                OurGUI.Add(Selections.Sound, _sound.Components.FindComponent<GUIViewTextElement>());
                OurGUI.Add(Selections.Credits, _credits.Components.FindComponent<GUIViewTextElement>());
                OurGUI.Add(Selections.Exit, _exit.Components.FindComponent<GUIViewTextElement>());
                OurGUI.Add(Selections.GameSpeed, _gameSpeed.Components.FindComponent<GUIViewTextElement>());

                TorqueObjectDatabase.Instance.Register(_resume);
                TorqueObjectDatabase.Instance.Register(_highScores);
                TorqueObjectDatabase.Instance.Register(_sound);
                TorqueObjectDatabase.Instance.Register(_credits);
                TorqueObjectDatabase.Instance.Register(_exit);
                TorqueObjectDatabase.Instance.Register(_gameSpeed);

                // Every opening starts on Resume, at position 0.
                _curIndex = 0;

                OurSelectionsR.TryGetValue(_curIndex, out _currSelection);
                setToStyle(_currSelection);

                SceneObject.Visible = true;
                // Pauses the process list while the menu is open. goBackToPak lifts the pause.
                ProcessList.Instance.IsPaused = true;
        }


        protected void goBackToPak()
        {
            // Resets the player controller's input state before unpausing, then tears the menu
            // down.
            StarterGame2D.pakController.Instance.resetControls();


            ProcessList.Instance.IsPaused = false;
            onUnPosses();
            SoundManager.Instance.PlaySound("effects", "Select");
        }

        protected void releaseAll()
        {
            _bPressed = false;
            _backPressed = false;
            _isPressed = false;
        }
        protected void makeBuffer()
        {
            // A quarter-second window in which moves and releases of the main press are ignored.
            waitTime = 0.25f;
        }



        /// <summary>
        /// Register this component to receive all callbacks the scene object is hooked up for.
        /// </summary>
        /// <param name="owner"></param>
        /// <returns></returns>
        protected override bool _OnRegister(TorqueObject owner)
        {
            // Only scene objects are accepted. The owner starts hidden and is shown by onPosses.
            if (!base._OnRegister(owner) ||
                !(owner is T2DSceneObject))
                return false;

            (owner as T2DSceneObject).Visible = false;

            // Ticks drive the countdown of waitTime.
            RenveBex.Torque.Sim.ProcessList.Instance.AddTickCallback(owner, this);

            Instance = this;


            // The on-screen order of the options. moveUp and moveDown step through these
            // positions.
            OurSelections.Add(Selections.Resume, 0);
            OurSelections.Add(Selections.HighScore, 1);
            OurSelections.Add(Selections.Sound, 2);
            OurSelections.Add(Selections.GameSpeed, 3);
            OurSelections.Add(Selections.Credits, 4);
            OurSelections.Add(Selections.Exit, 5);

            foreach (KeyValuePair<Selections, int> header in OurSelections)
            {
                OurSelectionsR.Add(header.Value, header.Key);
            }

            return true;
        }

        /// <summary>
        /// Do the reverse of _OnRegister.  You're being unhooked for major changes to this running
        /// object, so stop and unregister yourself.  TorqueObjectDatabase will rebuild everything
        /// correctly when called upon.
        /// </summary>
        protected override void _OnUnregister()
        {
            base._OnUnregister();
        }

        /// <summary>
        /// Register this script's method calls with the owning Object.  This is done at HookForEvents
        /// time and is not for processes that need to run every frame - see _OnRegister.
        /// </summary>
        /// <param name="owner"></param>
        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }

        /// <summary>
        /// Copies nothing beyond the base class, so the templates and maps are not copied here.
        /// </summary>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }
    }
}
