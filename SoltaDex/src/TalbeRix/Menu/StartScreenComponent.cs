/*
 * Runs the start screen that pauses the game and waits for a gamepad to begin play. Registration
 * builds the code-sequence state and calls _setupInputMap, which installs an input map for four
 * pads. The Start and A buttons on each pad go to that pad's own press handler. The handler needs
 * a signed-in gamer at the matching player index and otherwise asks the Guide to sign one in.
 * startGame then records the player, hands the pad to GuideGameManager, hides the screen, unpauses
 * and raises NewGame. The d-pad and B releases drive a state machine over konamiDictionary that
 * sets Globals.KonamiCode after up, up, down, down, left, right, left, right, B.
 */
using System.Collections.Generic;
using System;
using RenveBex.Torque.Core;
using RenveBex.Torque.T2D;
using RenveBex.Torque.Sim;
using RenveBex.Torque.GameUtil;
using RenveBex.Torque.Util;
using RenveBex.Torque.RenderManager;
using Microsoft.Xna.Framework;
using RenveBex.Torque.Materials;
using RenveBex.Torque; 
using Lordato.Music;
using RenveBex.Torque.Platform;
using RenveBex.Torque.Storage;

using Microsoft.Xna.Framework.GamerServices;


namespace TalbeRix.Menu
{
    [TorqueXmlSchemaType]
    public class StartScreenComponent : TorqueComponent, ITickObject
    {
        #region KonamiInnerClass
        /// <summary>
        /// One value per step of the code sequence; each is a key into konamiDictionary.
        /// </summary>
        protected enum KonamiList
        {
            FirstUp,
            SecondUp,
            FirstDown,
            SecondDown,
            FirstLeft,
            FirstRight,
            SecondLeft,
            SecondRight,
            B_Button
        };

        /// <summary>
        /// Holds the flag for one step; the direction handlers set the flags in order and
        /// clearKonami clears them all together.
        /// </summary>
        protected class KonamiRegister
        {
            public KonamiRegister(KonamiList kl)
            {
                this.ListReg = kl;
            }
            public bool Activated = false;
            public KonamiList ListReg = KonamiList.B_Button;
        };
        #endregion

        #region Inner Globals
        /// <summary>
        /// Set to the most recently registered component, so other code has a static handle to the
        /// start screen.
        /// </summary>
        public static StartScreenComponent Instance;
        public T2DSceneObject SceneObject => base.Owner as T2DSceneObject;

        /// <summary>
        /// Filled with one register per KonamiList value in _OnRegister; the handlers index it
        /// directly, so they depend on that having run.
        /// </summary>
        protected Dictionary<KonamiList, KonamiRegister> konamiDictionary = new Dictionary<KonamiList, KonamiRegister>();

        /// <summary>
        /// Stops a second start once any pad has begun a game; _setupInputMap clears it again.
        /// </summary>
        bool pressedStart =false;

        /// <summary>
        /// The live clone shown on screen, deleted when the game starts.
        /// </summary>
        T2DSceneObject _startInstructions;
        T2DSceneObject _startInstructionsTemplate;
        #endregion

        #region Properties and Getters
        /// <summary>
        /// Reads and writes the template field, not the shown clone; the template must be set
        /// before registration, because _setupInputMap clones it.
        /// </summary>
        public T2DSceneObject StartInstructions
        {
            get { return this._startInstructionsTemplate; }
            set { this._startInstructionsTemplate = value; }
        }

        #endregion

        #region Required Methods

        /// <summary>
        /// Empty bodies that satisfy ITickObject; this screen reacts to input commands, not to
        /// ticks.
        /// </summary>
        public virtual void ProcessTick(Move move, float dt)
        {
        }		

		public virtual void InterpolateTick(float k)
        {
		}
        #endregion

        #region Kamikode stuff
        /// <summary>
        /// Runs on d-pad up release. The first two presses set FirstUp and SecondUp, and a third up
        /// clears every step, so after up, up, up nothing is set and the next up starts over.
        /// </summary>
        protected void up()
        {
            if (konamiDictionary[KonamiList.SecondUp].Activated)
            {
                clearKonami();
            }
            else if (!konamiDictionary[KonamiList.FirstUp].Activated)
            {
                konamiDictionary[KonamiList.FirstUp].Activated = true;
            }
            else
            {
                konamiDictionary[KonamiList.SecondUp].Activated = true;
            }
        }

        /// <summary>
        /// Accepted only after both ups; two downs advance the sequence, while a third down, or a
        /// down before the ups, resets it.
        /// </summary>
        protected void down()
        {
            if (!konamiDictionary[KonamiList.SecondUp].Activated)
            {
                clearKonami();
            }
            else if (konamiDictionary[KonamiList.SecondDown].Activated)
            {
                clearKonami();
            }
            else if (!konamiDictionary[KonamiList.FirstDown].Activated)
            {
                konamiDictionary[KonamiList.FirstDown].Activated = true;
            }
            else
            {
                konamiDictionary[KonamiList.SecondDown].Activated = true;
            }
        }

        /// <summary>
        /// Needs SecondDown. Before any right it marks FirstLeft, and repeating left keeps that
        /// state; after a right it marks SecondLeft, and a left after SecondLeft resets.
        /// </summary>
        protected void left()
        {
            if (!konamiDictionary[KonamiList.SecondDown].Activated)
            {
                clearKonami();
            }
            else if (konamiDictionary[KonamiList.SecondLeft].Activated)
            {
                clearKonami();
            }
            else if (konamiDictionary[KonamiList.FirstRight].Activated)
            {
                konamiDictionary[KonamiList.SecondLeft].Activated = true;
            }
            else
            {
                konamiDictionary[KonamiList.FirstLeft].Activated = true;
            }
        }

        /// <summary>
        /// Needs FirstLeft. Marks FirstRight on the first right and SecondRight once SecondLeft is
        /// set; a right after SecondRight resets.
        /// </summary>
        protected void right()
        {
            if (!konamiDictionary[KonamiList.FirstLeft].Activated)
            {
                clearKonami();
            }
            else if (konamiDictionary[KonamiList.SecondRight].Activated)
            {
                clearKonami();
            }
            else if (konamiDictionary[KonamiList.SecondLeft].Activated)
            {
                konamiDictionary[KonamiList.SecondRight].Activated = true;
            }
            else
            {
                konamiDictionary[KonamiList.FirstRight].Activated = true;
            }
        }

        /// <summary>
        /// Runs on B release. It completes the code only when SecondRight is set and leaves the
        /// flags as they are, so further B presses replay the sound and KonamiCode stays true until
        /// _setupInputMap clears it.
        /// </summary>
        protected void b_button()
        {
            if (!konamiDictionary[KonamiList.SecondRight].Activated)
            {
                clearKonami();
            }
            else
            {
                SoundManager.Instance.PlaySound("effects", "Select");
                SoltaDex.Globals.Globals.KonamiCode = true;
            }
        }

        /// <summary>
        /// Resets every step, including FirstUp, so after any wrong key the sequence has to start
        /// again from the first up.
        /// </summary>
        protected void clearKonami()
        {
            foreach (KeyValuePair<KonamiList, KonamiRegister> p in konamiDictionary)
            {
                p.Value.Activated = false;
            }
        }
        #endregion Kamikode

        #region Torque stuff
        /// <summary>
        /// sets up the copy method when making instances of this component
        /// </summary>
        /// <param name="obj">the constructed component instance being copied to</param>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        /// <summary>
        /// Refuses owners that are not T2DSceneObject, since SceneObject casts the owner to show or
        /// hide the screen and to attach the move manager.
        /// </summary>
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
                return false;

            Instance = this;

            // Add throws on a repeated key, so this fill can run only once per component instance.
            konamiDictionary.Add(KonamiList.FirstUp   , new KonamiRegister(KonamiList.FirstUp));
            konamiDictionary.Add(KonamiList.SecondUp  , new KonamiRegister(KonamiList.SecondUp));
            konamiDictionary.Add(KonamiList.FirstDown   , new KonamiRegister(KonamiList.FirstDown));
            konamiDictionary.Add(KonamiList.SecondDown  , new KonamiRegister(KonamiList.SecondDown));
            konamiDictionary.Add(KonamiList.FirstLeft , new KonamiRegister(KonamiList.FirstLeft));
            konamiDictionary.Add(KonamiList.FirstRight, new KonamiRegister(KonamiList.FirstRight));
            konamiDictionary.Add(KonamiList.SecondLeft, new KonamiRegister(KonamiList.SecondLeft));
            konamiDictionary.Add(KonamiList.SecondRight, new KonamiRegister(KonamiList.SecondRight));
            konamiDictionary.Add(KonamiList.B_Button, new KonamiRegister(KonamiList.B_Button));

            // Runs after the dictionary is filled, because the d-pad handlers it binds index that
            // dictionary.
            init();

            StorageManager.Instance.SetStorageName(TalbeRix.Storage.StoredStats.StorageName);
            return true;
        }

        protected override void _OnUnregister()
        {
            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }

        #endregion

        #region setup methods
        /// <summary>
        /// Resets the screen: it clears the code flag and progress, allows a new start, and shows
        /// the screen with a fresh clone of the instructions template.
        /// </summary>
        public void _setupInputMap()
        {
            SoltaDex.Globals.Globals.KonamiCode = false;
            clearKonami();
            pressedStart = false;
            this.SceneObject.Visible = true;
            _startInstructions = this._startInstructionsTemplate.Clone() as T2DSceneObject;

            TorqueObjectDatabase.Instance.Register(_startInstructions);

            //PlayerInput
            ProcessList.Instance.IsPaused = true;

            // Drops every existing move manager before giving this scene object its own, so only
            // the start screen's manager remains.
            ProcessList.Instance.clearMoveManagers();

            MoveManager pInput = new MoveManager();
            ProcessList.Instance.SetMoveManager(SceneObject, pInput);

            InputMap iMap = new InputMap();
            iMap.MoveManager = pInput;
            int deviceId;
            // Binds the same sticks, Back, d-pad, B, X and shoulder buttons on gamepads 0 to 3, so
            // any pad can enter the code; the directions act on release because their press slot
            // is null.
            for (int i = 0; i < 4; i++)
            {
                deviceId = InputManager.Instance.FindDevice("gamepad" + i);

                iMap.BindMove(deviceId, (int)XGamePadDevice.GamePadObjects.LeftThumbX, MoveMapTypes.StickAnalogHorizontal, 0);
                iMap.BindMove(deviceId, (int)XGamePadDevice.GamePadObjects.LeftThumbY, MoveMapTypes.StickAnalogVertical, 0);
                iMap.BindCommand(deviceId, (int)XGamePadDevice.GamePadObjects.Back, onPressBack, onReleaseBack);

                iMap.BindCommand(deviceId, (int)XGamePadDevice.GamePadObjects.Up, null, up);
                iMap.BindCommand(deviceId, (int)XGamePadDevice.GamePadObjects.Down, null, down);
                iMap.BindCommand(deviceId, (int)XGamePadDevice.GamePadObjects.Left, null, left);
                iMap.BindCommand(deviceId, (int)XGamePadDevice.GamePadObjects.Right, null, right);
                // The B press goes to an empty handler, so this code step runs on release.
                iMap.BindCommand(deviceId, (int)XGamePadDevice.GamePadObjects.B, onPressB, b_button);

                iMap.BindCommand(deviceId, (int)XGamePadDevice.GamePadObjects.X, onPressX, onReleaseX);

                iMap.BindCommand(deviceId, (int)XGamePadDevice.GamePadObjects.RightShoulder, rBumperPress, rBumperRelease);
                iMap.BindCommand(deviceId, (int)XGamePadDevice.GamePadObjects.LeftShoulder, lBumperPress, lBumperRelease);

            }


            // Start and A are bound per pad to separate handlers so the index of the pad that was
            // pressed reaches startGame: pad 0 calls onPress1 and startGame(0), and pad 3 calls
            // onPress4 and startGame(3).
            deviceId = InputManager.Instance.FindDevice("gamepad" + 0);
            iMap.BindCommand(deviceId, (int)XGamePadDevice.GamePadObjects.Start, onPress1, onRelease1);
            deviceId = InputManager.Instance.FindDevice("gamepad" + 1);
            iMap.BindCommand(deviceId, (int)XGamePadDevice.GamePadObjects.Start, onPress2, onRelease2);
            deviceId = InputManager.Instance.FindDevice("gamepad" + 2);
            iMap.BindCommand(deviceId, (int)XGamePadDevice.GamePadObjects.Start, onPress3, onRelease3);
            deviceId = InputManager.Instance.FindDevice("gamepad" + 3);
            iMap.BindCommand(deviceId, (int)XGamePadDevice.GamePadObjects.Start, onPress4, onRelease4);

            deviceId = InputManager.Instance.FindDevice("gamepad" + 0);
            iMap.BindCommand(deviceId, (int)XGamePadDevice.GamePadObjects.A, onPress1, onRelease1);
            deviceId = InputManager.Instance.FindDevice("gamepad" + 1);
            iMap.BindCommand(deviceId, (int)XGamePadDevice.GamePadObjects.A, onPress2, onRelease2);
            deviceId = InputManager.Instance.FindDevice("gamepad" + 2);
            iMap.BindCommand(deviceId, (int)XGamePadDevice.GamePadObjects.A, onPress3, onRelease3);
            deviceId = InputManager.Instance.FindDevice("gamepad" + 3);
            iMap.BindCommand(deviceId, (int)XGamePadDevice.GamePadObjects.A, onPress4, onRelease4);

            InputManager.Instance.PushInputMap(iMap.CloneInputMap());

            // The game stays paused from here until startGame unpauses it.
            ProcessList.Instance.IsPaused = true;
        }

        public void init()
        {
            _setupInputMap();
        }
        #endregion

        /// <summary>
        /// These shoulder handlers, like the Back, X, B-press and release handlers below, are bound
        /// in _setupInputMap but have empty bodies, so those inputs do nothing on this screen.
        /// </summary>
        private void rBumperPress()
        {
        }

        private void rBumperRelease()
        {
                
        }

        private void lBumperPress()
        {
        }

        private void lBumperRelease()
        {

        }


        private void onPressBack()
        {
        }

        private void onReleaseBack()
        {
        }

        private void onRelease1()
        {
        }

        /// <summary>
        /// Starts a game for gamepad 0 only when no start is under way, the Guide is closed and a
        /// gamer is signed in as PlayerIndex.One; otherwise it opens a one-pane sign-in, which is
        /// not online-only, and the player must press again after signing in.
        /// </summary>
        private void onPress1()
        {

            if (pressedStart)
            {
                return;
            }

            // Returning while the Guide is open means a press made during sign-in neither starts a
            // game nor opens another sign-in.
            if (Guide.IsVisible)
            {
                return;
            }

            foreach (SignedInGamer player in Gamer.SignedInGamers)
            {
                if (player.PlayerIndex == Microsoft.Xna.Framework.PlayerIndex.One)
                {

                    SoltaDex.Globals.SignInGlobals.GamerTag = player.Gamertag;
                    startGame(0);

                    return;
                }
            }

            Guide.ShowSignIn(1, false);
        }

        private void onRelease2()
        {
        }

        /// <summary>
        /// Same flow as onPress1 for gamepad 1 and PlayerIndex.Two.
        /// </summary>
        private void onPress2()
        {

            if (pressedStart)
            {
                return;
            }

            if (Guide.IsVisible)
            {
                return;
            }

            foreach (SignedInGamer player in Gamer.SignedInGamers)
            {
                if (player.PlayerIndex == Microsoft.Xna.Framework.PlayerIndex.Two)
                {

                    SoltaDex.Globals.SignInGlobals.GamerTag = player.Gamertag;
                    startGame(1);

                    return;
                }
            }

            Guide.ShowSignIn(1, false);
        }

        private void onRelease3()
        {
        }

        /// <summary>
        /// Same flow as onPress1 for gamepad 2 and PlayerIndex.Three.
        /// </summary>
        private void onPress3()
        {
            if (pressedStart)
            {
                return;
            }

            if (Guide.IsVisible)
            {
                return;
            }

            foreach (SignedInGamer player in Gamer.SignedInGamers)
            {
                if (player.PlayerIndex == Microsoft.Xna.Framework.PlayerIndex.Three)
                {

                    SoltaDex.Globals.SignInGlobals.GamerTag = player.Gamertag;
                    startGame(2);

                    return;
                }
            }

            Guide.ShowSignIn(1, false);
        }

        private void onRelease4()
        {
        }

        /// <summary>
        /// Same flow as onPress1 for gamepad 3 and PlayerIndex.Four.
        /// </summary>
        private void onPress4()
        {
            if (pressedStart)
            {
                return;
            }

            if (Guide.IsVisible)
            {
                return;
            }

            foreach (SignedInGamer player in Gamer.SignedInGamers)
            {
                if (player.PlayerIndex == Microsoft.Xna.Framework.PlayerIndex.Four)
                {

                    SoltaDex.Globals.SignInGlobals.GamerTag = player.Gamertag;
                    startGame(3);

                    return;
                }
            }

            Guide.ShowSignIn(1, false);
        }

        /// <summary>
        /// Repeats the pressedStart guard so only the first caller goes on to hand control to the
        /// game.
        /// </summary>
        private void startGame(int gamerIndex)
        {
            if (pressedStart)
            {
                return;
            }
            pressedStart = true;
           

            // add the first gamepad the user pressed to the guidemaster 
            SoltaDex.Globals.SignInGlobals.PlayerId = gamerIndex;
            bool test = Guide.IsTrialMode;
            // Looks up the pad that was pressed; only an XGamePadDevice is registered with
            // GuideGameManager, and otherwise the game starts without that step.
            XGamePadDevice device =  (InputManager.Instance.GetDevice(InputManager.Instance.FindDevice("gamepad" + gamerIndex)) as XGamePadDevice);
            if (device != null)
            {
                GuideGameManager.Instance.addGamePad(device);
            }

            StarterGame2D.pakController.Instance.resetControls();

            // Removes the instructions clone made in _setupInputMap; the next _setupInputMap
            // creates a new one.
            this._startInstructions.MarkForDelete = true;
            this.SceneObject.Visible = false;
            // Lifts the pause set in _setupInputMap before NewGame is broadcast.
            ProcessList.Instance.IsPaused = false;
            EventRouter.Instance.update(SoltaDex.gui.ReadyTextComponent.NewGame);

        }
        private void onPressX()
        {
        }
        private void onReleaseX()
        {
        }

        private void onReleaseB()
        {
        }

        private void onPressB()
        {
            
        }

    }
}
