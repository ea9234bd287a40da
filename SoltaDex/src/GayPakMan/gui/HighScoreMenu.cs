/*
 * Drives a paged high-score screen that a menu controller passes input to. On onPosses it clones
 * ten row templates three times over, once each for the score, Gametag and rank columns, and also
 * clones the page title. It registers all of these clones and then fills them in for the first
 * page. The navigation methods change the page index and call setScores, which rewrites every row
 * from the global high-score list, ten entries per page. A quarter-second cooldown, set by
 * releaseAll and counted down by ProcessTick, makes navigation inputs ignore presses that come too
 * soon. Releasing B or Back after pressing it removes the screen and returns control to the main
 * menu.
 */
using System;
using System.Collections.Generic;
using RenveBex.Torque.Core;
using RenveBex.Torque.T2D;
using Microsoft.Xna.Framework;
using RenveBex.Torque.GUI;
using TalbeRix.GUI;
using RenveBex.Torque.Sim;
using SoltaDex.Globals;

using RenveBex.Torque.GameUtil;

namespace GayPakMan.gui
{
    [TorqueXmlSchemaType]
    public class HighScoreMenu : TorqueComponent, ITickObject, TalbeRix.Menu.IMenuControllable
    {
        /// <summary>
        /// Holds the most recently registered component; _OnRegister overwrites it on each
        /// registration.
        /// </summary>
        public static HighScoreMenu Instance;
        public T2DSceneObject SceneObject { get { return Owner as T2DSceneObject; } }
        /// <summary>
        /// Row templates are exposed through the HighScore1 to HighScore10 properties. onPosses
        /// clones each template three times, for the score, name and rank columns, and never shows
        /// the template itself.
        /// </summary>
        protected T2DSceneObject _highScore1Template;
        protected T2DSceneObject _highScore2Template;
        protected T2DSceneObject _highScore3Template;
        protected T2DSceneObject _highScore4Template;
        protected T2DSceneObject _highScore5Template;
        protected T2DSceneObject _highScore6Template;
        protected T2DSceneObject _highScore7Template;
        protected T2DSceneObject _highScore8Template;
        protected T2DSceneObject _highScore9Template;
        protected T2DSceneObject _highScore10Template;
        /// <summary>
        /// onPosses clones this template into _highScoreInfo, whose text element setScores uses to
        /// show the current page number.
        /// </summary>
        protected T2DSceneObject _highScoreInfoTemplate;
        protected T2DSceneObject _highScoreInfo;
        float moveAvail = 0;
        /// <summary>
        /// Zero-based page shown; page p covers list entries p*10 through p*10+9.
        /// </summary>
        protected int _curIndex = 0;
        private bool _bPressed = false;
        private bool _backPressed = false;
        private bool _isPossesed = false;
        private bool _isPressed = false;
        private bool _lBumperPress = false;
        private bool _rBumperPress = false;
        /// <summary>
        /// Cooldown in seconds. releaseAll sets it to 0.25, and ProcessTick subtracts each tick's
        /// dt, so the value goes negative and stays there until the next releaseAll.
        /// </summary>
        float waitTime = 0.0f;
        /// <summary>
        /// onPosses computes the page count as ceil(count/10), with a floor of 1; moveLeft and
        /// moveRight wrap within this range.
        /// </summary>
        protected int numPages = 0;

        /// <summary>
        /// Three parallel clone lists, one per column; the OurGUI lists hold their text elements at
        /// matching indices, and setScores writes row j of each list.
        /// </summary>
        protected List<T2DSceneObject> _highScoreObjects = new List<T2DSceneObject>();
        protected List<T2DSceneObject> _nameObjects = new List<T2DSceneObject>();
        protected List<T2DSceneObject> _rankObjects = new List<T2DSceneObject>();
        protected List<GUIViewTextElement> OurGUI = new List<GUIViewTextElement>();
        protected List<GUIViewTextElement> OurGUINames = new List<GUIViewTextElement>();
        protected List<GUIViewTextElement> OurGUIRanks = new List<GUIViewTextElement>();


        public T2DSceneObject HighScore1
        {
            get { return _highScore1Template; }
            set { _highScore1Template = value; }
        }
        public T2DSceneObject HighScore2
        {
            get { return _highScore2Template; }
            set { _highScore2Template = value; }
        }
        public T2DSceneObject HighScore3
        {
            get { return _highScore3Template; }
            set { _highScore3Template = value; }
        }
        public T2DSceneObject HighScore4
        {
            get { return _highScore4Template; }
            set { _highScore4Template = value; }
        }
        public T2DSceneObject HighScore5
        {
            get { return _highScore5Template; }
            set { _highScore5Template = value; }
        }
        public T2DSceneObject HighScore6
        {
            get { return _highScore6Template; }
            set { _highScore6Template = value; }
        }
        public T2DSceneObject HighScore7
        {
            get { return _highScore7Template; }
            set { _highScore7Template = value; }
        }
        public T2DSceneObject HighScore8
        {
            get { return _highScore8Template; }
            set { _highScore8Template = value; }
        }
        public T2DSceneObject HighScore9
        {
            get { return _highScore9Template; }
            set { _highScore9Template = value; }
        }
        public T2DSceneObject HighScore10
        {
            get { return _highScore10Template; }
            set { _highScore10Template = value; }
        }
        public T2DSceneObject HighScoreInfo
        {
            get { return _highScoreInfoTemplate; }
            set { _highScoreInfoTemplate = value; }
        }
        #region ITickObject Members

        /// <summary>
        /// Only counts down the cooldown; every change to the screen happens in the input
        /// callbacks.
        /// </summary>
        public void ProcessTick(Move move, float dt)
        {
            waitTime -= dt;
        }

        public void InterpolateTick(float k)
        {
        }
        #endregion
        /// <summary>
        /// Steps back one page and wraps from page 0 to the last page. For example, with 23 scores
        /// numPages is 3, so moving left from page 0 shows page 2, which holds entries 21 to 23.
        /// Does nothing during the cooldown or when there is only one page.
        /// </summary>
        public void moveLeft()
        {
            if (waitTime > 0.0f || numPages == 1)
            {
                return;
            }
            if (_curIndex - 1 < 0)
            {
                _curIndex = numPages - 1;
            }
            else
            {
                _curIndex--;
            }
            // The rows are refreshed first so the new page shows at once. releaseAll then starts
            // the 0.25 s cooldown that blocks repeated moves.
            setScores();

            releaseAll();
            SoundManager.Instance.PlaySound("effects", "MenuMove");

        }
        /// <summary>
        /// Mirror of moveLeft: stepping past the last page wraps to page 0.
        /// </summary>
        public void moveRight()
        {

            if (waitTime > 0.0f || numPages == 1)
            {
                return;
            }
            if (_curIndex + 1 >= numPages)
            {
                _curIndex = 0;
            }
            else
            {
                _curIndex++;
            }
            setScores();
            releaseAll();
            SoundManager.Instance.PlaySound("effects", "MenuMove");
        }
        /// <summary>
        /// Up and down are mapped to page changes, up to the next page and down to the previous
        /// one. The extra releaseAll restarts the cooldown even when moveRight itself returned
        /// early because there is only one page.
        /// </summary>
        public void moveUp()
        {
            if (waitTime > 0.0f)
            {
                return;
            }
            moveRight();
            releaseAll();
        }
        public void moveDown()
        {
            if (waitTime > 0.0f)
            {
                return;
            }
            moveLeft();
            releaseAll();
        }
        public void stop()
        {

        }
        /// <summary>
        /// Calling releaseAll here clears any armed B or Back press, so releasing those buttons
        /// afterwards no longer leaves the screen.
        /// </summary>
        public void press()
        {
            releaseAll();
            _isPressed = true;
        }
        public void release()
        {
            if (waitTime > 0.0f)
            {
                return;
            }
            releaseAll();
        }
        /// <summary>
        /// B acts only on release, and only if pressB was seen first with no other input in
        /// between, because every other handler clears _bPressed through releaseAll.
        /// </summary>
        public void pressB()
        {
            releaseAll();
            _bPressed = true;
        }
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
        public void releaseBack()
        {
            if (_backPressed)
            {
                goBackToPak();
                releaseAll();
            }
        }
        /// <summary>
        /// Blanks every row first so a short last page shows nothing left over from the previous
        /// page, then fills up to ten rows. For example, on page 1 with 14 scores, i runs from 10
        /// to 13, writing rows 0 to 3 with ranks 11 to 14 and leaving rows 4 to 9 empty.
        /// </summary>
        protected void setScores()
        {
            foreach (GUIViewTextElement i in OurGUI)
            {
                i.Text = "";
            }
            foreach (GUIViewTextElement i in OurGUINames)
            {
                i.Text = "";
            }
            foreach (GUIViewTextElement i in OurGUIRanks)
            {
                i.Text = "";
            }
            int j = 0;
            
            for (int i = _curIndex*10; i < _curIndex*10+10 && i < Globals.Stats.HighScores.Count; i++)
            {
                OurGUI[j].Text = Globals.Stats.HighScores[i].Score.ToString();
                if (OurGUINames[j].Name != null)
                {
                    OurGUINames[j].Text = Globals.Stats.HighScores[i].Gametag.ToString();
                }
                // Rank is the one-based position in the whole list, not within the page.
                OurGUIRanks[j].Text = (i + 1).ToString();
                j++;
            }
            // The page title is looked up on every call from the registered info clone, so
            // onPosses must have run first.
            GUIViewTextElement pageInfo = _highScoreInfo.Components.FindComponent<GUIViewTextElement>();
            // The page number shown is one-based: _curIndex 0 reads as Page 1.
            pageInfo.Text = "High Scores, Page " + (_curIndex + 1);

        }
        public void start()
        {

        }
        /// <summary>
        /// Bumpers arm a flag on press and move the page on release. A release with no armed press,
        /// or one during the cooldown, is ignored.
        /// </summary>
        public void rBumperPress()
        {
            if (waitTime > 0.0f)
            {
                return;
            }
            _rBumperPress = true;
        }
        public void rBumperRelease()
        {
            if (waitTime > 0.0f || !_rBumperPress)
            {
                return;
            }
            moveRight();
        }
        public void lBumperPress()
        {
            if (waitTime > 0.0f)
            {
                return;
            }
            _lBumperPress = true;
        }
        public void lBumperRelease()
        {
            if (waitTime > 0.0f || !_lBumperPress)
            {
                return;
            }
            moveLeft();
        }
        /// <summary>
        /// Hides the menu, deletes the score-column clones and resets the input flags. It clears
        /// OurGUI but leaves the name and rank lists, which onPosses clears before it refills them.
        /// </summary>
        public void onUnPosses()
        {
            _isPossesed = false;
            foreach (T2DSceneObject hi in _highScoreObjects)
            {
                hi.MarkForDelete = true;
            }
            _highScoreObjects.Clear();
            SceneObject.Visible = false;
            OurGUI.Clear();
            releaseAll();
        }
        
        /// <summary>
        /// Builds the screen every time control arrives: it clones and registers 31 objects, resets
        /// to page 1 and pauses the process list. It must run before any navigation, because
        /// setScores indexes the OurGUI lists and the info clone created here.
        /// </summary>
        public void onPosses()
        {
            // Example: 23 scores give ceil(2.3) = 3 pages. 0 scores give 0 pages, which is raised
            // to 1 so the wrap-around arithmetic and the page title still work.
            numPages = (int)Math.Ceiling(Globals.Stats.HighScores.Count / 10.0);
            if (numPages == 0)
            {
                numPages = 1;
            }

            _highScoreObjects.Clear();
            _highScoreObjects.Add(_highScore1Template.Clone() as T2DSceneObject);
            _highScoreObjects.Add(_highScore2Template.Clone() as T2DSceneObject);
            _highScoreObjects.Add(_highScore3Template.Clone() as T2DSceneObject);
            _highScoreObjects.Add(_highScore4Template.Clone() as T2DSceneObject);
            _highScoreObjects.Add(_highScore5Template.Clone() as T2DSceneObject);
            _highScoreObjects.Add(_highScore6Template.Clone() as T2DSceneObject);
            _highScoreObjects.Add(_highScore7Template.Clone() as T2DSceneObject);
            _highScoreObjects.Add(_highScore8Template.Clone() as T2DSceneObject);
            _highScoreObjects.Add(_highScore9Template.Clone() as T2DSceneObject);
            _highScoreObjects.Add(_highScore10Template.Clone() as T2DSceneObject);

            OurGUI.Clear();
            // The column's alignment is set on each clone's text element before any text is
            // written.
            for (int i = 0; i < _highScoreObjects.Count; i++)
            {
                OurGUI.Add(_highScoreObjects[i].Components.FindComponent<GUIViewTextElement>());
                OurGUI[i].OurJustify = TextAlignment.JustifyCenter;
            }

            _nameObjects.Clear();
            OurGUINames.Clear();
            _nameObjects.Add(_highScore1Template.Clone() as T2DSceneObject);
            _nameObjects.Add(_highScore2Template.Clone() as T2DSceneObject);
            _nameObjects.Add(_highScore3Template.Clone() as T2DSceneObject);
            _nameObjects.Add(_highScore4Template.Clone() as T2DSceneObject);
            _nameObjects.Add(_highScore5Template.Clone() as T2DSceneObject);
            _nameObjects.Add(_highScore6Template.Clone() as T2DSceneObject);
            _nameObjects.Add(_highScore7Template.Clone() as T2DSceneObject);
            _nameObjects.Add(_highScore8Template.Clone() as T2DSceneObject);
            _nameObjects.Add(_highScore9Template.Clone() as T2DSceneObject);
            _nameObjects.Add(_highScore10Template.Clone() as T2DSceneObject);
            for (int i = 0; i < _nameObjects.Count; i++)
            {
                OurGUINames.Add(_nameObjects[i].Components.FindComponent<GUIViewTextElement>());
                // The name and rank columns reuse the score row templates. Each row keeps its Y
                // but has its X moved to -5 or -13, which spreads the three columns across the
                // screen.
                _nameObjects[i].Position = new Vector2(-5, _nameObjects[i].Position.Y);
                OurGUINames[i].OurJustify = TextAlignment.JustifyLeft;
            }

            _rankObjects.Clear();
            OurGUIRanks.Clear();
            _rankObjects.Add(_highScore1Template.Clone() as T2DSceneObject);
            _rankObjects.Add(_highScore2Template.Clone() as T2DSceneObject);
            _rankObjects.Add(_highScore3Template.Clone() as T2DSceneObject);
            _rankObjects.Add(_highScore4Template.Clone() as T2DSceneObject);
            _rankObjects.Add(_highScore5Template.Clone() as T2DSceneObject);
            _rankObjects.Add(_highScore6Template.Clone() as T2DSceneObject);
            _rankObjects.Add(_highScore7Template.Clone() as T2DSceneObject);
            _rankObjects.Add(_highScore8Template.Clone() as T2DSceneObject);
            _rankObjects.Add(_highScore9Template.Clone() as T2DSceneObject);
            _rankObjects.Add(_highScore10Template.Clone() as T2DSceneObject);
            for (int i = 0; i < _rankObjects.Count; i++)
            {
                OurGUIRanks.Add(_rankObjects[i].Components.FindComponent<GUIViewTextElement>());
                _rankObjects[i].Position = new Vector2(-13, _rankObjects[i].Position.Y);
                OurGUIRanks[i].OurJustify = TextAlignment.JustifyLeft;
            }

            // Registering adds the clones to the object database, where they stay until onUnPosses
            // or goBackToPak marks them for delete.
            foreach (T2DSceneObject hs in _highScoreObjects)
            {
                TorqueObjectDatabase.Instance.Register(hs);
            }
            foreach (T2DSceneObject hs in _nameObjects)
            {
                TorqueObjectDatabase.Instance.Register(hs);
            }
            foreach (T2DSceneObject hs in _rankObjects)
            {
                TorqueObjectDatabase.Instance.Register(hs);
            }

            _highScoreInfo = _highScoreInfoTemplate.Clone() as T2DSceneObject;
            TorqueObjectDatabase.Instance.Register(_highScoreInfo);

            _curIndex = 0;
            SceneObject.Visible = true;
            // Pauses the global process list while the high-score screen is open.
            ProcessList.Instance.IsPaused = true;
            setScores();
        }
        /// <summary>
        /// Returns to the main menu. It runs onUnPosses, marks the remaining clones and the page
        /// title for delete, gives the controller to MainMenu.Instance and calls its onPosses. It
        /// then resets the paging state so the next onPosses starts clean.
        /// </summary>
        protected void goBackToPak()
        {

            onUnPosses();
            foreach (T2DSceneObject hs in _highScoreObjects)
            {
                hs.MarkForDelete = true;
            }
            foreach (T2DSceneObject hs in _nameObjects)
            {
                hs.MarkForDelete = true;
            }
            foreach (T2DSceneObject hs in _rankObjects)
            {
                hs.MarkForDelete = true;
            }
            _highScoreInfo.MarkForDelete = true;
            MenuController.Instance.Controllable = MainMenu.Instance;
            MenuController.Instance.Controllable.onPosses();
            numPages = 0;
            _curIndex = 0;
            SoundManager.Instance.PlaySound("effects", "Select");
        }

        /// <summary>
        /// Clears every pending button flag and starts the 0.25 second cooldown; every handled
        /// input ends here, which is what makes inputs one-shot.
        /// </summary>
        protected void releaseAll()
        {
            _bPressed = false;
            _backPressed = false;
            _isPressed = false;
            _lBumperPress = false;
            _rBumperPress = false;
            waitTime = 0.25f;
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

        }

        /// <summary>
        /// Refuses owners that are not scene objects and starts hidden until onPosses. It also
        /// subscribes to ticks so the cooldown counts down, and publishes itself as Instance.
        /// </summary>
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;

            if (!(owner is T2DSceneObject))
                return false;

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
    }
}
