// Stand-in for the engine's 2D scene objects (RenveBex.Torque.T2D): positions, velocity, mounting,
// animation frames, tile layers and the scene graph. It keeps the numbers the game reads and draws
// nothing. World Y, like grid Y, grows downward.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using RenveBex.Torque.Core;
using RenveBex.Torque.Materials;

namespace RenveBex.Torque.T2D
{
    public interface ISceneObject2D
    {
        T2DSceneGraph SceneGraph { get; set; }
    }

    public class T2DSceneGraph : TorqueObject { }

    public class T2DPhysicsComponent : TorqueComponent
    {
        public Vector2 Velocity { get; set; }
        public float VelocityX { get { return Velocity.X; } set { Velocity = new Vector2(value, Velocity.Y); } }
        public float VelocityY { get { return Velocity.Y; } set { Velocity = new Vector2(Velocity.X, value); } }
    }

    public class T2DSceneObject : TorqueObject, ISceneObject2D
    {
        public Vector2 Position { get; set; }
        public Vector2 Size { get; set; }
        /// <summary>Degrees; see T2DVectorUtil for the direction they stand for.</summary>
        public float Rotation { get; set; }
        public bool Visible { get; set; } = true;
        public int Layer { get; set; }
        public T2DSceneGraph SceneGraph { get; set; }
        public T2DPhysicsComponent Physics { get; private set; } = new T2DPhysicsComponent();

        internal T2DSceneObject MountedTo { get; private set; }
        string _linkPoint;
        List<T2DSceneObject> _mounted = new List<T2DSceneObject>();

        /// <summary>Mounts this object on the parent at the link point; it follows the parent from then on.</summary>
        public void Mount(T2DSceneObject parent, string linkPoint)
        {
            Dismount();
            MountedTo = parent;
            _linkPoint = linkPoint;
            parent._mounted.Add(this);
            SnapToMount();
        }

        public T2DSceneObject GetMountedObject(string linkPoint)
        {
            return _mounted.FirstOrDefault(m => m._linkPoint == linkPoint);
        }

        public void SnapToMount()
        {
            if (MountedTo != null)
                Position = MountedTo.Position;
        }

        public void WarpToPosition(Vector2 position, float rotation)
        {
            Position = position;
            Rotation = rotation;
            foreach (T2DSceneObject mounted in _mounted)
                mounted.SnapToMount();
        }

        void Dismount()
        {
            if (MountedTo != null)
                MountedTo._mounted.Remove(this);
            MountedTo = null;
        }

        protected override void _CopyTo(TorqueObject clone)
        {
            T2DSceneObject copy = (T2DSceneObject)clone;
            copy.Physics = new T2DPhysicsComponent { Velocity = Physics.Velocity };
            copy._mounted = new List<T2DSceneObject>();
            copy.MountedTo = null;
        }

        internal override void _OnUnregisterObject()
        {
            Dismount();
        }
    }

    public class T2DStaticSprite : T2DSceneObject { }

    public class T2DAnimatedSprite : T2DSceneObject
    {
        public uint CurrentFrame { get; private set; }
        public bool AnimationPaused { get; private set; }

        public void SetAnimationFrame(uint frame)
        {
            CurrentFrame = frame;
        }

        public void PauseAnimation()
        {
            AnimationPaused = true;
        }

        public void PlayAnimation()
        {
            AnimationPaused = false;
        }
    }

    public class T2DSceneCamera : T2DSceneObject
    {
        public Vector2 Extent { get; set; }
    }

    public class T2DTileType
    {
        public RenderMaterial Material { get; set; }
    }

    public class T2DTileObject
    {
        public Point _gridPosition;
        public Point GridPosition { get { return _gridPosition; } }
        public T2DTileType TileType { get; set; }

        /// <summary>The tile's centre in the world, from the layer's centre, tile size and grid.</summary>
        public Vector2 GetWorldPosition(T2DTileLayer layer)
        {
            Vector2 topLeft = layer.Position - layer.Size / 2f;
            return topLeft + new Vector2(_gridPosition.X + 0.5f, _gridPosition.Y + 0.5f) * layer.TileSize;
        }
    }

    /// <summary>A grid of tiles; the layer's Position is its centre and its Size the whole grid.</summary>
    public class T2DTileLayer : T2DSceneObject
    {
        T2DTileObject[,] _tiles = new T2DTileObject[0, 0];
        Vector2 _tileSize = Vector2.One;

        public Vector2 TileSize
        {
            get { return _tileSize; }
            set { _tileSize = value; Size = value * new Vector2(_tiles.GetLength(0), _tiles.GetLength(1)); }
        }

        /// <summary>Setting the map size makes a fresh grid of tiles with no tile type.</summary>
        public Point MapSize
        {
            get { return new Point(_tiles.GetLength(0), _tiles.GetLength(1)); }
            set
            {
                _tiles = new T2DTileObject[value.X, value.Y];
                for (int x = 0; x < value.X; x++)
                    for (int y = 0; y < value.Y; y++)
                        _tiles[x, y] = new T2DTileObject { _gridPosition = new Point(x, y) };
                TileSize = _tileSize;
            }
        }

        public T2DTileObject GetTileByGridCoords(int x, int y)
        {
            if (x < 0 || y < 0 || x >= _tiles.GetLength(0) || y >= _tiles.GetLength(1))
                return null;
            return _tiles[x, y];
        }

        /// <summary>The renderer redraws dirty layers; nothing is drawn here.</summary>
        public void setToRenderDirty() { }
    }

    public class T2DSceneView : GUI.GUISceneview
    {
        public Vector2 toScreenCoordinates(Vector2 worldPosition)
        {
            Vector2 cameraTopLeft = Camera.Position - Camera.Extent / 2f;
            return Position + (worldPosition - cameraTopLeft) / Camera.Extent * Size;
        }

        public Vector2 toScreenSize(Vector2 worldSize)
        {
            return worldSize / Camera.Extent * Size;
        }

        /// <summary>Turns off the renderer's bloom; nothing is rendered here.</summary>
        public void killBloom() { }
    }
}

namespace RenveBex.Torque.MathUtil
{
    public class Epsilon
    {
        public const float Value = 0.01f;

        public static bool VectorIsZero(Vector2 vector)
        {
            return Math.Abs(vector.X) < Value && Math.Abs(vector.Y) < Value;
        }
    }

    /// <summary>Angles in degrees: 0 points up (-Y) and angles grow clockwise.</summary>
    public class T2DVectorUtil
    {
        public static float AngleFromVector(Vector2 vector)
        {
            return MathHelper.ToDegrees((float)Math.Atan2(vector.X, -vector.Y));
        }

        public static Vector2 VectorFromAngle(float angle)
        {
            float radians = MathHelper.ToRadians(angle);
            return new Vector2((float)Math.Sin(radians), -(float)Math.Cos(radians));
        }
    }
}
