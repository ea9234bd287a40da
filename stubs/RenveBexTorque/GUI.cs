// Stand-in for the engine's GUI (RenveBex.Torque.GUI), which is its renderer's front: controls keep
// their names, sizes, positions, folders, styles and texts, and nothing is drawn.
using Microsoft.Xna.Framework;
using RenveBex.Torque.Core;
using RenveBex.Torque.T2D;

namespace RenveBex.Torque.GUI
{
    public enum TextAlignment
    {
        JustifyLeft,
        JustifyCenter,
        JustifyRight
    }

    public class CustomColor
    {
        public const int ColorBase = 0;
    }

    public class GUIStyle { }

    public class GUITextStyle : GUIStyle
    {
        public string FontType { get; set; }
        public Color[] TextColor { get; } = new Color[1];
        public bool SizeToText { get; set; }
        public TextAlignment Alignment { get; set; }
    }

    public class GUIControl : TorqueFolder
    {
        public Vector2 Size { get; set; }
        public Vector2 Position { get; set; }
        public GUIStyle Style { get; set; }
        public bool Visible { get; set; } = true;

        /// <summary>Moves the child to the back of this control's draw order.</summary>
        public void PushObjectToBack(TorqueObject child)
        {
            if (Children.Remove(child))
                Children.Insert(0, child);
        }
    }

    public class GUIText : GUIControl
    {
        public string Text { get; set; }
    }

    public class GUISceneview : GUIControl
    {
        public T2DSceneCamera Camera { get; set; }
    }

    /// <summary>The window's canvas: Area is the window size, the content control is the page shown.</summary>
    public class GUICanvas
    {
        static GUICanvas _instance;
        public static GUICanvas Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new GUICanvas();
                return _instance;
            }
        }

        public Vector2 Area { get; set; } = new Vector2(1280, 720);
        public GUIControl ContentControl { get; private set; }

        public void SetContentControl(GUIControl control)
        {
            ContentControl = control;
        }
    }
}
