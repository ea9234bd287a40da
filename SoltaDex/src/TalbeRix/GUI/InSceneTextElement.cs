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
        private GUIText _scoreText;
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

        [XmlIgnore]
        public Color TextColor
        {
            get { return debugTextSTyle.TextColor[CustomColor.ColorBase]; }
            set
            {
                setStyle(value);
            }
        }

        GUITextStyle debugTextSTyle = new GUITextStyle();

        public T2DSceneView currentView
        {
            set { _currentView = value; }
        }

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
      

        public virtual void ProcessTick(Move move, float dt) 
        {
            if(_isDebugText)
            {
                _scoreText.Text = "";
                return;
            }
            if (SceneObject.Position != lastPosition)
            {
                setPosition(SceneObject.Position);

                if(_scoreText.Position.X + _scoreText.Size.X > GUICanvas.Instance.Area.X ||
                    _scoreText.Position.X < 0 || _scoreText.Position.Y < 0 ||
                    _scoreText.Position.Y + _scoreText.Size.Y > GUICanvas.Instance.Area.Y)
                {
                    _scoreText.Folder = new TorqueFolder();
                }
                else
                {
                    _scoreText.Folder = _currentView;
                    _currentView.PushObjectToBack(_scoreText);
                }
            }

            if (_scoreText.Text != _text)
                _scoreText.Text = _text;
        }

        public virtual void InterpolateTick(float k) 
        { }
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            InSceneTextElement sceneText = obj as InSceneTextElement;
            sceneText.Text = Text;
            sceneText.OurSample = OurSample;
            sceneText.OurJustify = OurJustify;
        }

        public void setPosition(Vector2 vec)
        {
            SceneObject.Position = vec;
            _scoreText.Position = _currentView.toScreenCoordinates(SceneObject.Position - SceneObject.Size / 2.0f);
            lastPosition = vec;
             _currentView.PushObjectToBack(_scoreText);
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
        public void onRegCode()
        {
            if(_scoreText != null)
                _scoreText.Folder = new TorqueFolder();
            _scoreText = new GUIText();
            SceneObject.Visible = false;
            SceneObject.Layer = 30;
            _scoreText = new GUIText();

            setStyle(Color.HotPink);
            _scoreText.Style = debugTextSTyle;
            if (_currentView == null)
            {
                _currentView = WorldView.Instance;
            }
            _scoreText.Folder = _currentView;
            _scoreText.Size = _currentView.toScreenSize(SceneObject.Size);
            _scoreText.Position = _currentView.toScreenCoordinates(SceneObject.Position - SceneObject.Size / 2.0f);
            _scoreText.Visible = true;
            _scoreText.Text = Text;
            _currentView.PushObjectToBack(_scoreText);

            ProcessList.Instance.AddTickCallback(SceneObject, this);
        }
        protected void setStyle(Color color)
        {
            if (_ourSample == LongestTextSample.None)
            {
                debugTextSTyle.FontType = "ytesContent\\font\\BankGothic" + FontUtils.getBestFont(WorldView.Instance.toScreenSize(SceneObject.Size), _text);
            }
            else
            {
                debugTextSTyle.FontType = "ytesContent\\font\\BankGothic" + FontUtils.getBestFont(WorldView.Instance.toScreenSize(SceneObject.Size), _ourSample.ToString());
            }
            debugTextSTyle.TextColor[CustomColor.ColorBase] = color;
            debugTextSTyle.SizeToText = false;
            debugTextSTyle.Alignment = OurJustify;
        }

        protected override void _OnUnregister()
        {
            _scoreText.Folder = new TorqueFolder();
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
