/*
 * A menu component that lets the player set music and effects volume. When it gains control,
 * onPosses clones six template scene objects, registers them, maps the two text labels into
 * OurGUI, shows the owner and pauses the process list. When it loses control, onUnPosses marks
 * those clones for deletion and hides the owner. Up and down switch between the two rows through
 * the reverse index map built in _OnRegister. Left and right change the selected volume in
 * Globals.Stats and refresh both labels. Each handled input starts a quarter-second cooldown, and
 * ProcessTick counts it down.
 */
namespace GayPakMan.gui
{
    #region Using Statements
    using System;
    using System.Collections.Generic;
    using RenveBex.Torque.Core;
    using RenveBex.Torque.GameUtil;
    using RenveBex.Torque.MathUtil;
    using RenveBex.Torque.Sim;
    using RenveBex.Torque.T2D;
    using RenveBex.Torque.SceneGraph;
    using RenveBex.Torque.Platform;
    using TalbeRix.Menu;
    using TalbeRix.GUI;
    using SoltaDex.Globals;

    #endregion

    [TorqueXmlSchemaType]
    public class SoundMenu : TorqueComponent, ITickObject, IMenuControllable
    {
        /// <summary>
        /// Set to the most recently registered instance in _OnRegister.
        /// </summary>
        public static SoundMenu Instance;

        

        /// <summary>
        /// Scene Object of the component.
        /// </summary>
        public T2DSceneObject SceneObject { get { return Owner as T2DSceneObject; } }

        /// <summary>
        /// Templates are assigned through the public properties and only cloned in onPosses. The
        /// clones live in the fields named without "template".
        /// </summary>
        protected T2DSceneObject _effectsTemplate;
        public T2DSceneObject Effects
        {
            get { return _effectsTemplate; }
            set { _effectsTemplate = value; }
        }

        protected T2DSceneObject _musicTemplate;
        public T2DSceneObject Music
        {
            get { return _musicTemplate; }
            set { _musicTemplate = value; }
        }

        /// <summary>
        /// _a_template backs the A_Button property and _play_template backs Play. _a_Button and
        /// _play hold the clones made in onPosses.
        /// </summary>
        protected T2DSceneObject _a_template;
        protected T2DSceneObject _play_template;
        protected T2DSceneObject _play;
        public T2DSceneObject Play
        {
            get { return _play_template; }
            set { _play_template = value; }
        }

        protected T2DSceneObject _a_Button;
        public T2DSceneObject A_Button
        {
            get { return _a_template; }
            set { _a_template = value; }
        }

        /// <summary>
        /// _b_template backs B_Button and _back_template backs Back. _back holds the clone.
        /// </summary>
        protected T2DSceneObject _b_template;
        protected T2DSceneObject _back_template;
        protected T2DSceneObject _back;
        public T2DSceneObject Back
        {
            get { return _back_template; }
            set { _back_template = value; }
        }

        /// <summary>
        /// Clones made in onPosses and marked for deletion in onUnPosses. The effects and music
        /// clones carry the text elements that are stored in OurGUI.
        /// </summary>
        protected T2DSceneObject _effects;
        protected T2DSceneObject _music;
        protected T2DSceneObject _b_Button;
        public T2DSceneObject B_Button
        {
            get { return _b_template; }
            set { _b_template = value; }
        }

        protected enum Selections
        {
            Effects,
            Music
        }
        /// <summary>
        /// OurSelections maps a row to its index (Effects 0, Music 1) and OurSelectionsR is the
        /// reverse; both are filled once in _OnRegister. OurGUI holds one label per row and is only
        /// populated between onPosses and onUnPosses.
        /// </summary>
        protected Dictionary<Selections, int> OurSelections = new Dictionary<Selections, int>();
        protected Dictionary<int, Selections> OurSelectionsR = new Dictionary<int, Selections>();
        protected Dictionary<Selections, GUIViewTextElement> OurGUI = new Dictionary<Selections, GUIViewTextElement>();

        private float moveAvail;

        /// <summary>
        /// Kept in step: the move handlers change _curIndex first, then look up _currSelection from
        /// OurSelectionsR.
        /// </summary>
        protected Selections _currSelection;
        protected int _curIndex;
        /// <summary>
        /// Press handlers set these flags and releaseAll clears them. A release acts only if its
        /// own press was the last one.
        /// </summary>
        private bool _bPressed;
        private bool _backPressed;
        private bool _isPossesed;
        private bool _isPressed;
        /// <summary>
        /// Seconds left in the input cooldown. makeBuffer sets it to 0.25, and every handler that
        /// checks it returns while it is above zero. A negative value counts as expired.
        /// </summary>
        private float waitTime;

        ///////////////////METHODS

        /// <summary>
        /// See ITickObject.
        /// </summary>
        public void ProcessTick(Move move, float dt)
        {
            waitTime -= dt;
        }

        /// <summary>
        /// Clears both rows and then highlights one. Both keys must be present in OurGUI, so this
        /// throws KeyNotFoundException outside the possessed period.
        /// </summary>
        protected void setToStyle(Selections cur)
        {
            OurGUI[Selections.Music].setSelected(false);
            OurGUI[Selections.Effects].setSelected(false);

            OurGUI[cur].setSelected(true);
        }

        /// <summary>
        /// See ITickObject.
        /// </summary>
        public void InterpolateTick(float k)
        {
        }

        #region Controllable
        public void moveLeft()
        {
            // Example: MusicVolume 0.35 becomes 0.25, and the label shows Ceiling(2.5) = 3. A
            // value that would drop below zero is clamped to 0.
            if (waitTime > 0.0f) return;
            switch (_currSelection)
            {
                case Selections.Effects:
                    Globals.Stats.EffectsVolume -= 0.1f;
                    if(Globals.Stats.EffectsVolume < 0.0f) Globals.Stats.EffectsVolume = 0.0f;

                    break;
                case Selections.Music:
                    Globals.Stats.MusicVolume -= 0.1f;

                    if (Globals.Stats.MusicVolume < 0.0f) Globals.Stats.MusicVolume = 0.0f;
                    
                    break;
            }
            // Labels show volume in tenths rounded up, and both are refreshed whichever row
            // changed.
            OurGUI[Selections.Music].Text = "Music: " + (int)System.Math.Ceiling(Globals.Stats.MusicVolume * 10);
            OurGUI[Selections.Effects].Text = "Effects: " + (int)System.Math.Ceiling(Globals.Stats.EffectsVolume * 10);
            
            SoundManager.Instance.PlaySound("effects", "MenuMove");
            // Pushes the new volumes out through the sound utilities.
            TalbeRix.Utils.SoundUtils.setEffectsValue();
            TalbeRix.Utils.SoundUtils.setMusicValue();
            // Clears pending presses and starts the cooldown.
            this.releaseAll();
            this.makeBuffer();
        }
        public void moveRight()
        {
            if (waitTime > 0.0f) return;
            switch (_currSelection)
            {
                case Selections.Effects:
                    // The step is just under a tenth so repeated float sums stay below the next
                    // tenth. Ceiling then lands on the intended step: 0.0999 shows 1, 0.1998 shows
                    // 2, and ten steps give 0.999, which shows 10. An eleventh step clamps to 1.0.
                    Globals.Stats.EffectsVolume += 0.0999f; //its kinda hacky, but the math is weird
                    if (Globals.Stats.EffectsVolume > 1.0f) Globals.Stats.EffectsVolume = 1.0f;

                    break;
                case Selections.Music:
                    Globals.Stats.MusicVolume += 0.0999f; //its kinda hacky, but the math is weird

                    if (Globals.Stats.MusicVolume > 1.0f) Globals.Stats.MusicVolume = 1.0f;

                    break;
            }

            OurGUI[Selections.Music].Text = "Music: " + (int)System.Math.Ceiling(Globals.Stats.MusicVolume * 10);
            OurGUI[Selections.Effects].Text = "Effects: " + (int)System.Math.Ceiling(Globals.Stats.EffectsVolume * 10);
            SoundManager.Instance.PlaySound("effects", "MenuMove");
            TalbeRix.Utils.SoundUtils.setEffectsValue();
            TalbeRix.Utils.SoundUtils.setMusicValue();
            this.releaseAll();
            this.makeBuffer();
        }
        public void moveUp()
        {
            if (waitTime > 0.0f) return;
            // Wraps from row 0 to row 1. With only two rows this toggles.
            if (_curIndex == 0) _curIndex = 1;
            else _curIndex--;

            // If the index were missing, TryGetValue would leave the default enum value, Effects.
            OurSelectionsR.TryGetValue(_curIndex, out _currSelection);

            this.setToStyle(_currSelection);
            SoundManager.Instance.PlaySound("effects", "MenuMove");
            this.releaseAll();
            this.makeBuffer();
        }
        public void moveDown()
        {
            if (waitTime > 0.0f) return;
            // Wraps from the last row (1) back to 0.
            if (_curIndex == 1) _curIndex = 0;
            else _curIndex++;

            OurSelectionsR.TryGetValue(_curIndex, out _currSelection);

            this.setToStyle(_currSelection);
            SoundManager.Instance.PlaySound("effects", "MenuMove");
            this.releaseAll();
            this.makeBuffer();
        }
        public void stop() { }
        /// <summary>
        /// No cooldown check here, so the press is always recorded. Other pending presses are
        /// cleared first.
        /// </summary>
        public void press()
        {
            releaseAll();
            _isPressed = true;
        }
        public void release()
        {
            // Outside the cooldown, this clears flags and restarts the cooldown even when no press
            // preceded. The sound plays only after a matching press.
            if (waitTime > 0.0f) return;
            if (_isPressed)
            {
                SoundManager.Instance.PlaySound("effects", "eaten");
            }
            this.releaseAll();
            this.makeBuffer();
        }
        public void pressB()
        {
            releaseAll();
            _bPressed = true;
        }
        public void releaseB()
        {
            // Leaves for the main menu only when pressB was the last press. Otherwise this does
            // nothing.
            if (waitTime > 0.0f) return;
            if (_bPressed)
            {
                this.goBackToPak();
                this.releaseAll();
                this.makeBuffer();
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
        public void releaseBack()
        {
            // Unlike releaseB, this does not check the cooldown.
            if (_backPressed)
            {
                this.goBackToPak();
                this.releaseAll();
                this.makeBuffer();
            }
        }
        public void start()
        {

        }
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
        /// Requires onPosses to have run, since every clone field is dereferenced. After OurGUI is
        /// cleared, label updates and setToStyle throw until the next onPosses.
        /// </summary>
        public void onUnPosses()
        {
            _isPossesed = false;

            _music.MarkForDelete = true;
            _effects.MarkForDelete = true;
            _back.MarkForDelete = true;
            _b_Button.MarkForDelete = true;
            _a_Button.MarkForDelete = true;
            _play.MarkForDelete = true;

            this.SceneObject.Visible = false;
            
            OurGUI.Clear();
            releaseAll();
        }
        public void onPosses()
        {
            // Every template must be assigned, or Clone is called on null.
            _effects = _effectsTemplate.Clone() as T2DSceneObject;
            _music = _musicTemplate.Clone() as T2DSceneObject;
            _play = _play_template.Clone() as T2DSceneObject;
            _a_Button = _a_template.Clone() as T2DSceneObject;
            _back = _back_template.Clone() as T2DSceneObject;
            _b_Button = _b_template.Clone() as T2DSceneObject;

            // Cleared first because Dictionary.Add throws on a key that is already present.
            OurGUI.Clear();
            OurGUI.Add(Selections.Effects, _effects.Components.FindComponent<GUIViewTextElement>());
            OurGUI.Add(Selections.Music, _music.Components.FindComponent<GUIViewTextElement>());

            TorqueObjectDatabase.Instance.Register(_effects);
            TorqueObjectDatabase.Instance.Register(_music);

            TorqueObjectDatabase.Instance.Register(_a_Button);
            TorqueObjectDatabase.Instance.Register(_play);
            TorqueObjectDatabase.Instance.Register(_back);
            TorqueObjectDatabase.Instance.Register(_b_Button);

            // Reset so the menu always opens on the Effects row.
            _curIndex = 0;
            OurSelectionsR.TryGetValue(_curIndex, out _currSelection);

            this.setToStyle(_currSelection);

            this.SceneObject.Visible = true;

            OurGUI[Selections.Music].Text = "Music: " + (int)System.Math.Ceiling(Globals.Stats.MusicVolume * 10);
            OurGUI[Selections.Effects].Text = "Effects: " + (int)System.Math.Ceiling(Globals.Stats.EffectsVolume * 10);

            // Pauses the process list while the menu is shown.
            ProcessList.Instance.IsPaused = true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Tears this menu down before handing the MenuController to MainMenu and possessing it, so
        /// this menu's clones are marked for deletion before the main menu builds its own.
        /// </summary>
        protected void goBackToPak()
        {
            this.onUnPosses();
            MenuController.Instance.Controllable = MainMenu.Instance;
            MenuController.Instance.Controllable.onPosses();
            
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
            waitTime = .25f;
        }
        #endregion Methods

        #region Copy

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        #endregion

        #region Component dependencies

        protected override bool _OnRegister(RenveBex.Torque.Core.TorqueObject owner)
        {
            // The owner must be a T2DSceneObject. The owner starts hidden until onPosses shows it.
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject)) return false;

            (owner as T2DSceneObject).Visible = false;
            ProcessList.Instance.AddTickCallback(owner, this);

            Instance = this;

            OurSelections.Add(Selections.Effects, 0);
            OurSelections.Add(Selections.Music, 1);

            // Builds the reverse map from the forward one so both agree on every index.
            foreach (KeyValuePair<Selections, int> entry in OurSelections)
            {
                OurSelectionsR.Add(entry.Value, entry.Key);
            }

            // No dependencies.

            return true;

        }

        protected override void _OnUnregister()
        {
            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(RenveBex.Torque.Core.TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }

        #endregion Component dependencies
    }
}
