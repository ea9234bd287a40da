/*
 * Mirrors an invisible scene object with an on-screen GUIText control. On registration it builds
 * and styles the control. Each tick it re-projects the control if the object has moved and copies
 * over any new Text. The control sits in the current view's folder while it fits inside the
 * canvas, and is moved to a new empty folder when it does not. The font file is picked from the
 * object's on-screen size and either the text itself or a sample string.
 */
using System;
using System.Collections.Generic;
using RenveBex.Torque.Core;
using RenveBex.Torque.T2D;
using RenveBex.Torque.GUI;
using Microsoft.Xna.Framework;
using RenveBex.Torque.Sim;
using Microsoft.Xna.Framework.Graphics;
using TalbeRix.Utils;
using System.Xml.Serialization;

namespace TalbeRix.GUI
{
    /// <summary>
    /// This add in will make create a worldspace text element that is placed where the 
    /// object is being located at. This only works for T2DSceneObjects.
    /// 
    /// If the instance is not on the screen, it will move the text into an empty folder, 
    /// so as to make it not on the canvas.
    /// </summary>
    [TorqueXmlSchemaType]
    public class InSceneTextElement : TorqueComponent, ITickObject
    {
        public T2DSceneObject SceneObject { get { return Owner as T2DSceneObject; } }
        string _text = "";

        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }
        private GUIText _guiText;
        private LongestTextSample _ourSample;
        private TextAlignment _justify;
        Vector2 lastPosition = Vector2.Zero;
        protected T2DSceneView _currentView = null;
        protected bool _isDebugText = false;

        [TorqueXmlSchemaType(DefaultValue = "false")]
        public bool IsDebugText
        {
            get { return _isDebugText; }
            set { _isDebugText = value; }
        }
        public TextAlignment OurJustify
        {
            get { return _justify; }
            set { _justify = value; }
        }
        public LongestTextSample OurSample
        {
            get { return _ourSample; }
            set { _ourSample = value; }
        }

        Color _textColor = Color.Black;

        /// <summary>
        /// Reads the base colour from the style object. Setting it reruns setStyle, which also
        /// picks the font again.
        /// </summary>
        [XmlIgnore]
        public Color TextColor
        {
            get { return textStyle.TextColor[CustomColor.ColorBase]; }
            set
            {
                setStyle(value);
            }
        }

        GUITextStyle textStyle = new GUITextStyle();

        public T2DSceneView currentView
        {
            set { _currentView = value; }
        }

        /// <summary>
        /// The member names are the strings setStyle fits the font to, so the font is sized for
        /// that length instead of the current text. None means the font is fitted to the actual
        /// text.
        /// </summary>
        public enum LongestTextSample
        {
            TheQuickBrownFoxJumpedOverTheRail = 0,
            TheQuickBrownFoxJumpedOverThe = 1,
            TheQuickBrownFoxJumpedOver = 2,
            TheQuickBrownFoxJumped = 3,
            TheQuickBrownFox = 4,
            TheQuickFox = 5,
            TheQuick = 6,
            The = 7,
            None = 8
        }
      

        /// <summary>
        /// Debug text is blanked every tick and skips positioning.
        /// </summary>
        public virtual void ProcessTick(Move move, float dt) 
        {
            if(_isDebugText)
            {
                _guiText.Text = "";
                return;
            }
            // Re-projects only when the object has moved since the last setPosition, so an element
            // that stays still costs only the text comparison.
            if (SceneObject.Position != lastPosition)
            {
                setPosition(SceneObject.Position);

                // Off-canvas test: any edge past the canvas area moves the control to a new folder
                // outside the view. For example, X 790 with width 40 on a canvas 800 wide fails
                // the test.
                if(_guiText.Position.X + _guiText.Size.X > GUICanvas.Instance.Area.X ||
                    _guiText.Position.X < 0 || _guiText.Position.Y < 0 ||
                    _guiText.Position.Y + _guiText.Size.Y > GUICanvas.Instance.Area.Y)
                {
                    _guiText.Folder = new TorqueFolder();
                }
                else
                {
                    _guiText.Folder = _currentView;
                    _currentView.PushObjectToBack(_guiText);
                }
            }

            if (_guiText.Text != _text)
                _guiText.Text = _text;
        }

        public virtual void InterpolateTick(float k) 
        { }
        /// <summary>
        /// Copies the text, sample and alignment to the clone; each instance builds its own GUIText
        /// when it registers.
        /// </summary>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            InSceneTextElement sceneText = obj as InSceneTextElement;
            sceneText.Text = Text;
            sceneText.OurSample = OurSample;
            sceneText.OurJustify = OurJustify;
        }

        /// <summary>
        /// Moves the owner and projects its top-left corner, its position minus half its size, into
        /// screen space. lastPosition is updated so the next tick does not project again.
        /// </summary>
        public void setPosition(Vector2 vec)
        {
            SceneObject.Position = vec;
            _guiText.Position = _currentView.toScreenCoordinates(SceneObject.Position - SceneObject.Size / 2.0f);
            lastPosition = vec;
             _currentView.PushObjectToBack(_guiText);
        }
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;
            // test and see if this is a scene object.  If not, then this component
            // won't do anything and shouldn't be added to the owner.
            if (!(owner is T2DSceneObject)) return false;

            onRegCode();

            return true;
        }
        /// <summary>
        /// Projects size and position through _currentView, falling back to WorldView.Instance, and
        /// adds the tick callback that keeps the text current. If a control already exists, it is
        /// first moved to an empty folder.
        /// </summary>
        public void onRegCode()
        {
            if(_guiText != null)
                _guiText.Folder = new TorqueFolder();
            _guiText = new GUIText();
            SceneObject.Visible = false;
            // The owner is hidden and placed on layer 30; only the GUI text is seen.
            SceneObject.Layer = 30;
            _guiText = new GUIText();

            setStyle(Color.HotPink);
            _guiText.Style = textStyle;
            if (_currentView == null)
            {
                _currentView = WorldView.Instance;
            }
            _guiText.Folder = _currentView;
            _guiText.Size = _currentView.toScreenSize(SceneObject.Size);
            _guiText.Position = _currentView.toScreenCoordinates(SceneObject.Position - SceneObject.Size / 2.0f);
            _guiText.Visible = true;
            _guiText.Text = Text;
            _currentView.PushObjectToBack(_guiText);

            ProcessList.Instance.AddTickCallback(SceneObject, this);
        }
        /// <summary>
        /// The font name is a fixed prefix plus the result of FontUtils.getBestFont for the
        /// object's screen size, which is always measured through WorldView.Instance rather than
        /// _currentView.
        /// </summary>
        protected void setStyle(Color color)
        {
            if (_ourSample == LongestTextSample.None)
            {
                textStyle.FontType = "ytesContent\\font\\BankGothic" + FontUtils.getBestFont(WorldView.Instance.toScreenSize(SceneObject.Size), _text);
            }
            else
            {
                textStyle.FontType = "ytesContent\\font\\BankGothic" + FontUtils.getBestFont(WorldView.Instance.toScreenSize(SceneObject.Size), _ourSample.ToString());
            }
            textStyle.TextColor[CustomColor.ColorBase] = color;
            textStyle.SizeToText = false;
            textStyle.Alignment = OurJustify;
        }

        /// <summary>
        /// Moves the control to an empty folder and removes the owner from the process list before
        /// the base cleanup runs.
        /// </summary>
        protected override void _OnUnregister()
        {
            _guiText.Folder = new TorqueFolder();
            if (Owner != null)
                ProcessList.Instance.RemoveObject(Owner);
            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
           
        }
    }
}
