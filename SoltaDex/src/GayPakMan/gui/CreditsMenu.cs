/*
 * Shows a credits screen that takes over menu input while it is on screen. When the menu
 * controller hands it control through onPosses, it clones and registers five template scene
 * objects, shows its owner and pauses the process list. Only the B and Back buttons do anything.
 * Each works as a press-then-release pair: the press clears all flags and sets its own, and a
 * release whose flag is still set tears the screen down and returns control to the main menu.
 * Instance is set on registration, so the last registered copy is the one published.
 */
namespace GayPakMan.gui
{
    using System;
    using System.Collections.Generic;
    using RenveBex.Torque.Core;
    using RenveBex.Torque.GameUtil;
    using RenveBex.Torque.Sim;
    using RenveBex.Torque.T2D;
    using RenveBex.Torque.Util;
    using RenveBex.Torque.Materials;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using TalbeRix.Menu;

    [TorqueXmlSchemaType]
    public class CreditsMenu : TorqueComponent, ITickObject, IMenuControllable
    {
        /// <summary>
        /// Assigned in _OnRegister, so it refers to the most recently registered CreditsMenu and
        /// stays null until one registers.
        /// </summary>
        public static CreditsMenu Instance;

        #region Public Variables

        /// <summary>
        /// _OnRegister refuses owners that are not T2DSceneObject, so once registration succeeds
        /// this cast yields the owner rather than null.
        /// </summary>
        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        /// <summary>
        /// The templates are only ever cloned here, never shown or deleted by this class; each
        /// opening of the screen works on fresh clones.
        /// </summary>
        protected T2DSceneObject _musicCreditsTemplate;
        public T2DSceneObject MusicCredit
        {
            get
            {
                return _musicCreditsTemplate;
            }

            set
            {
                _musicCreditsTemplate = value;
            }
        }

        protected T2DSceneObject _effectsCreditsTemplate;
        public T2DSceneObject SoundEffectsCredit
        {
            get
            {
                return _effectsCreditsTemplate;
            }

            set
            {
                _effectsCreditsTemplate = value;
            }
        }

        protected T2DSceneObject _engineCreditsTemplate;
        public T2DSceneObject GameEngineCredit
        {
            get
            {
                return _engineCreditsTemplate;
            }

            set
            {
                _engineCreditsTemplate = value;
            }
        }

        protected T2DSceneObject _everythingElseTemplate;
        public T2DSceneObject ProgrammingCredits
        {
            get
            {
                return _everythingElseTemplate;
            }

            set
            {
                _everythingElseTemplate = value;
            }
        }
      
        protected T2DSceneObject _b_button_Template;
        public T2DSceneObject B_Button
        {
            get
            {
                return _b_button_Template;
            }

            set
            {
                _b_button_Template = value;
            }
        }

        #endregion Public Variables

        #region Protected Variables
        /// <summary>
        /// Live clones created in onPosses and marked for deletion in goBackToPak; they stay null
        /// until the first onPosses.
        /// </summary>
        protected T2DSceneObject _musicCredits;
        protected T2DSceneObject _effectsCredits;
        protected T2DSceneObject _engineCredits;
        protected T2DSceneObject _everythingElse;
        protected T2DSceneObject _b_button;
        private float moveAvail;
        protected int _curIndex;
        /// <summary>
        /// Set by a press and checked by the matching release, so a release acts only if its own
        /// press arrived after the last releaseAll. A release with no matching press since then
        /// does nothing.
        /// </summary>
        private bool _bPressed;
        private bool _backPressed;
        private bool _isPossesed;
        private bool _isPressed;
        private float waitTime;
        #endregion Protected Variables
        #region x360 Controls

        /// <summary>
        /// Only counts waitTime down by the tick length in seconds; releaseAll sets it back to
        /// 0.25.
        /// </summary>
        public void ProcessTick(Move move, float dt)
        {
            waitTime -= dt;
        }

        public void InterpolateTick(float k)
        {
        }

        public void moveLeft()
        {
        }

        public void moveRight()
        {
        }

        public void moveUp()
        {
        }

        public void moveDown()
        {
        }

        public void stop()
        {
        }

         public void press()
        {
        }

        public void release()
        {
        }

        /// <summary>
        /// Clearing every flag before setting this one means that only the latest of B and Back is
        /// honoured when released.
        /// </summary>
        public void pressB()
        {
            releaseAll();
            _bPressed = true;
        }

        /// <summary>
        /// Closes the screen only if B was pressed while this screen had control. The releaseAll
        /// afterwards clears the flag, so a second release does nothing.
        /// </summary>
        public void releaseB()
        {
            if (_bPressed)
            {
                goBackToPak();
                releaseAll();
            }
        }
        public void pressX()
        {
        }

        public void releaseX()
        {
        }

        public void pressBack()
        {
            releaseAll();
            _backPressed = true;
        }

        /// <summary>
        /// Behaves like releaseB but is keyed to the Back button's own flag.
        /// </summary>
        public void releaseBack()
        {
            if (_backPressed)
            {
                goBackToPak();
                releaseAll();
            }
        }

        public void start()
        {
        }
        #endregion

        #region Controls
   

        public void rBumperPress()
        {
        }

        public void rBumperRelease()
        {

        }

        public void lBumperPress()
        {
        }

        public void lBumperRelease()
        {

        }

        /// <summary>
        /// Hides the owner and clears button flags only. The cloned credit objects are not deleted
        /// here; goBackToPak does that after calling this.
        /// </summary>
        public void onUnPosses()
        {
            _isPossesed = false;
            SceneObject.Visible = false;
            releaseAll();
        }

        /// <summary>
        /// Every template must be assigned before control arrives, since each is cloned here and a
        /// null template throws on Clone. The clones from one call are only marked for deletion by
        /// goBackToPak, so each onPosses should be paired with one goBackToPak.
        /// </summary>
        public void onPosses()
        {
            _musicCredits = _musicCreditsTemplate.Clone() as T2DSceneObject;
            _effectsCredits = _effectsCreditsTemplate.Clone() as T2DSceneObject;
            _engineCredits = _engineCreditsTemplate.Clone() as T2DSceneObject;
            _everythingElse = _everythingElseTemplate.Clone() as T2DSceneObject;
            _b_button = _b_button_Template.Clone() as T2DSceneObject;

            TorqueObjectDatabase.Instance.Register(_musicCredits);
            TorqueObjectDatabase.Instance.Register(_effectsCredits);
            TorqueObjectDatabase.Instance.Register(_engineCredits);
            TorqueObjectDatabase.Instance.Register(_everythingElse);
            TorqueObjectDatabase.Instance.Register(_b_button);

            _curIndex = 0;
            SceneObject.Visible = true;

            // Pauses the process list while the credits are up; nothing in this class clears the
            // pause again.
            ProcessList.Instance.IsPaused = true;
        }
        #endregion Controls

        #region Helper Methods
        /// <summary>
        /// Order matters: onUnPosses hides and resets this screen, then the clones are marked for
        /// deletion, then the main menu becomes the controllable and is given onPosses to set
        /// itself up. The Select sound plays last.
        /// </summary>
        protected void goBackToPak()
        {
            onUnPosses();
            _musicCredits.MarkForDelete = true;
            _effectsCredits.MarkForDelete = true;
            _engineCredits.MarkForDelete = true;
            _everythingElse.MarkForDelete = true;
            _b_button.MarkForDelete = true;

            MenuController.Instance.Controllable = MainMenu.Instance;
            MenuController.Instance.Controllable.onPosses();

            SoundManager.Instance.PlaySound("effects", "Select");
        }
        
        /// <summary>
        /// Clears all button flags and restarts the 0.25-second wait timer.
        /// </summary>
        protected void releaseAll()
        {
            _bPressed = false;
            _backPressed = false;
            _isPressed = false;
            waitTime = .25f;
        }
#endregion

        #region ItemStuff
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }
        #endregion

        #region event handlers

        /// <summary>
        /// Registration fails for owners that are not 2D scene objects. Otherwise it hides the
        /// owner until onPosses, adds the tick callback and publishes this component as Instance.
        /// </summary>
        protected override bool _OnRegister(TorqueObject owner)
        {
            // Add ourselves to the update list
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
            {
                return false;
            }

            (owner as T2DSceneObject).Visible = false;

            ProcessList.Instance.AddTickCallback(owner, this);

            Instance = this;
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
    }
}
