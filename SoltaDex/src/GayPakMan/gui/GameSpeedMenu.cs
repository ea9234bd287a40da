/*
 * Runs a two-row settings menu under the menu controller. One row changes the global maximum game
 * speed between 5 and 36; the other toggles shark mode, which switches constant movement on or off
 * with it. onPosses clones and registers four template objects, finds the text elements on the
 * speed and movement rows, selects the movement row and pauses the process list; onUnPosses
 * deletes those clones and hides the menu. Left and right change the selected row's value, up and
 * down swap rows, and B or Back return to the main menu. After each accepted input, a wait timer
 * counted down in ProcessTick blocks further moves for 0.15 or 0.25 seconds.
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
    public class GameSpeedMenu : TorqueComponent, ITickObject, IMenuControllable
    {
        public static GameSpeedMenu Instance;

        #region Public Variables

        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        protected T2DSceneObject _gameSpeedTemplate;
        public T2DSceneObject GameSpeed
        {
            get
            {
                return _gameSpeedTemplate;
            }

            set
            {
                _gameSpeedTemplate = value;
            }
        }

        protected T2DSceneObject _constantMovingTemplate;
        public T2DSceneObject ConstantMoving
        {
            get
            {
                return _constantMovingTemplate;
            }

            set
            {
                _constantMovingTemplate = value;
            }
        }

        protected T2DSceneObject _back_template;
        public T2DSceneObject Back
        {
            get
            {
                return _back_template;
            }

            set
            {
                _back_template = value;
            }
        }

      
        protected T2DSceneObject _b_template;
        public T2DSceneObject B_Button
        {
            get
            {
                return _b_template;
            }

            set
            {
                _b_template = value;
            }
        }

        #endregion Public Variables

        #region Protected Variables
        /// <summary>
        /// Clones that live between onPosses and onUnPosses.
        /// </summary>
        protected T2DSceneObject _gameSpeed;
        protected T2DSceneObject _constantMoving;
        protected T2DSceneObject _b_Button;
        protected T2DSceneObject _back;
        private float moveAvail;
        /// <summary>
        /// After onPosses, exactly one of movementOption and speedOption is true. moveUp swaps
        /// them, and setHighlightedText and the left/right handlers branch on speedOption alone.
        /// </summary>
        private bool movementOption;
        private bool speedOption;
        /// <summary>
        /// Text elements found on the cloned speed and movement rows in onPosses, and replaced on
        /// each call.
        /// </summary>
        protected TalbeRix.GUI.GUIViewTextElement OurGUI;
        protected TalbeRix.GUI.GUIViewTextElement OurGUI_ConstantMoving;

        protected int _curIndex;
        private bool _bPressed;
        private bool _backPressed;
        private bool _isPossesed;
        private bool _isPressed;
        /// <summary>
        /// Seconds left before moves and the B release are accepted again. It is decremented every
        /// tick and set by makeBuffer or makeSmallBuffer.
        /// </summary>
        private float waitTime;
        /// <summary>
        /// Labels shown on the movement row for the two states of Globals.SharkMode.
        /// </summary>
        private const string SharkMode = "Shark Mode";
        private const string HummingBird = "Humming Bird";
        #endregion Protected Variables
        #region x360 Controls

        public void ProcessTick(Move move, float dt)
        {
             waitTime -= dt;
        }

        public void InterpolateTick(float k)
        {
        }

        /// <summary>
        /// On the speed row, lowers MaxSpeed by one with a floor of 5. For example, 6 becomes 5,
        /// the label reads "Game Speed: 5" and the move sound plays. At 5, the decrement gives 4,
        /// which is clamped back to 5, and the label and sound are skipped. On the movement row,
        /// left toggles shark mode and sets ConstantlyMoving to the same value.
        /// </summary>
        public void moveLeft()
        {
            if (waitTime > 0)
                return;

            if (speedOption)
            {
                SoltaDex.Globals.Globals.MaxSpeed--;
                if (SoltaDex.Globals.Globals.MaxSpeed < 5)
                {
                    SoltaDex.Globals.Globals.MaxSpeed  = 5;
                }
                else
                {
                    OurGUI.Text = "Game Speed: " + SoltaDex.Globals.Globals.MaxSpeed;
                    SoundManager.Instance.PlaySound("effects", "MenuMove"); 
                }
                releaseAll();
                // Speed steps use the shorter 0.15-second buffer, so repeated speed changes come
                // faster than row or mode changes, which wait 0.25 seconds.
                makeSmallBuffer();

            }
            else
            {
                if (SoltaDex.Globals.Globals.SharkMode)
                {
                    SoltaDex.Globals.Globals.ConstantlyMoving = false;
                    SoltaDex.Globals.Globals.SharkMode = false;
                }
                else
                {
                    SoltaDex.Globals.Globals.SharkMode = true;
                    SoltaDex.Globals.Globals.ConstantlyMoving = true;
                }


                SoundManager.Instance.PlaySound("effects", "Select");
                setConstantMovingText();
                releaseAll();
                makeBuffer();
            }
        }

        /// <summary>
        /// Mirror of moveLeft with a ceiling of 36. For example, 35 becomes 36 with a label update
        /// and sound, while 36 becomes 37 and is clamped back to 36 with no label update or sound.
        /// </summary>
        public void moveRight()
        {
            if (waitTime > 0)
                return;

            if (speedOption)
            {
                SoltaDex.Globals.Globals.MaxSpeed++;
                if (SoltaDex.Globals.Globals.MaxSpeed > 36)
                {
                    SoltaDex.Globals.Globals.MaxSpeed  = 36;
                }
                else
                {
                    OurGUI.Text = "Game Speed: " + SoltaDex.Globals.Globals.MaxSpeed;
                    SoundManager.Instance.PlaySound("effects", "MenuMove"); 
                }
                releaseAll();
                makeSmallBuffer();

            }
            else
            {
                if (SoltaDex.Globals.Globals.SharkMode)
                {
                    SoltaDex.Globals.Globals.ConstantlyMoving = false;
                    SoltaDex.Globals.Globals.SharkMode = false;
                }
                else
                {
                    SoltaDex.Globals.Globals.SharkMode = true;
                    SoltaDex.Globals.Globals.ConstantlyMoving = true;
                }

                SoundManager.Instance.PlaySound("effects", "Select");
                setConstantMovingText();
                releaseAll();
                makeBuffer();
            }
        }

        /// <summary>
        /// With only two rows, up just swaps which row is active and then moves the highlight to
        /// match.
        /// </summary>
        public void moveUp()
        {
            if (waitTime > 0)
                return;

            if (speedOption)
            {
                speedOption = false;
                movementOption = true;
            }
            else
            {
                movementOption = false;
                speedOption = true;
            }

            setHighlightedText();

            SoundManager.Instance.PlaySound("effects", "MenuMove"); 
            releaseAll();
            makeBuffer();
        }

        /// <summary>
        /// Delegates to moveUp, since with two rows both directions land on the other row.
        /// </summary>
        public void moveDown()
        {
            if (waitTime > 0)
                return;

            moveUp();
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
        /// Clears the other flags so only this press counts on release. Unlike releaseB, it does
        /// not check waitTime.
        /// </summary>
        public void pressB()
        {
            releaseAll();
            _bPressed = true;
        }

        /// <summary>
        /// Ignored while the wait timer runs, and otherwise only acts if B was pressed in this
        /// menu. It returns to the main menu, resets flags and starts a 0.25-second buffer on this
        /// component after control has passed on.
        /// </summary>
        public void releaseB()
        {
            if (waitTime > 0)
                return;

            if (_bPressed)
            {
                goBackToPak();
                releaseAll();
                makeBuffer();
                SoundManager.Instance.PlaySound("effects", "Select");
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
        /// Same as releaseB, but with no wait-timer check and no sound.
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
        /// Marks the clones made by onPosses for deletion, so it must only run after onPosses;
        /// before the first onPosses these fields are null.
        /// </summary>
        public void onUnPosses()
        {
            _isPossesed = false;

            _gameSpeed.MarkForDelete = true;
            _back.MarkForDelete = true;
            _b_Button.MarkForDelete = true;
            _constantMoving.MarkForDelete = true;
                
            SceneObject.Visible = false;
            releaseAll();
        }

        /// <summary>
        /// The speed row's text is filled from the current MaxSpeed and the movement label from the
        /// current SharkMode. The movement row is always the one selected when the menu opens.
        /// </summary>
        public void onPosses()
        {
            _gameSpeed = _gameSpeedTemplate.Clone() as T2DSceneObject;

            TorqueObjectDatabase.Instance.Register(_gameSpeed);
            _back = _back_template.Clone() as T2DSceneObject;
            _b_Button = _b_template.Clone() as T2DSceneObject;
            _constantMoving = _constantMovingTemplate.Clone() as T2DSceneObject;
            TorqueObjectDatabase.Instance.Register(_back);
            TorqueObjectDatabase.Instance.Register(_b_Button);
            TorqueObjectDatabase.Instance.Register(_constantMoving);

            OurGUI = _gameSpeed.Components.FindComponent<TalbeRix.GUI.GUIViewTextElement>();
            OurGUI.Text = "Game Speed: " + SoltaDex.Globals.Globals.MaxSpeed;

            OurGUI_ConstantMoving = _constantMoving.Components.FindComponent<TalbeRix.GUI.GUIViewTextElement>();

            movementOption = true;
            speedOption = false;
            setHighlightedText();
            setConstantMovingText();

            _curIndex = 0;
            SceneObject.Visible = true;

            // Pauses the process list while the menu is up; nothing in this class clears the
            // pause.
            ProcessList.Instance.IsPaused = true;
        }
        #endregion Controls

        #region Helper Methods
        /// <summary>
        /// Tears this menu down before making the main menu the controllable and calling its
        /// onPosses. The Select sound for B comes from releaseB, not from here.
        /// </summary>
        protected void goBackToPak()
        {
            onUnPosses();
            MenuController.Instance.Controllable = MainMenu.Instance;
            MenuController.Instance.Controllable.onPosses();
             
        }
        

        /// <summary>
        /// Unlike releaseAll in the credits screen, this one leaves waitTime alone; callers choose
        /// the buffer length afterwards.
        /// </summary>
        protected void releaseAll()
        {
            _bPressed = false;
            _backPressed = false;
            _isPressed = false;
        }
        protected void makeBuffer()
        {
            waitTime = .25f;
        }
        protected void makeSmallBuffer()
        {
            waitTime = .15f;
        }
        #endregion

        #region ItemStuff
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }
        /// <summary>
        /// The label follows SharkMode only; the toggles keep ConstantlyMoving equal to it.
        /// </summary>
        protected void setConstantMovingText()
        {
            if (SoltaDex.Globals.Globals.SharkMode)
            {
                OurGUI_ConstantMoving.Text = SharkMode;
            }
            else
            {
                OurGUI_ConstantMoving.Text = HummingBird;
            }
        }

        /// <summary>
        /// Selects the active row's text element and unselects the other, keyed on speedOption.
        /// </summary>
        protected void setHighlightedText()
        {
            if (speedOption)
            {
                OurGUI_ConstantMoving.setSelected(false);
                OurGUI.setSelected(true);
            }
            else
            {
                OurGUI_ConstantMoving.setSelected(true);
                OurGUI.setSelected(false);
            }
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
