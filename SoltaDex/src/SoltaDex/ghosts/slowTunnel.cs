/*
 * Provides two static grid lookups for maze tiles. slowTunnel answers whether a tile lies on the
 * tunnel row leading out to the maze edges, and blindAlley whether a tile is one of up to four
 * marked spots. Both components hide their owner on registration and record themselves in static
 * fields. The tile lists are built on the first query by asking MapComponent for the tile nearest
 * each marker, so the markers and the map must be registered before then. The lists are static and
 * never cleared.
 */
namespace SoltaDex.ghosts
{
    using System;
    using RenveBex.Torque.Core;
    using RenveBex.Torque.Sim;
    using RenveBex.Torque.T2D;
    using RenveBex.Torque.GameUtil;
    using RenveBex.Torque.Materials;
    using RenveBex.Torque.Util;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using SoltaDex.Globals;
    using SoltaDex.map;
    using System.Collections.Generic;

    [TorqueXmlSchemaType]
    public class slowTunnel : TorqueComponent
    {
        private static slowTunnel _right;
        private static slowTunnel _left;
        private static List<Point> _tunnel = new List<Point>();

        private bool _leftTunnel;
        private bool _rightTunnel;

        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        public bool LeftTunnel
        {
            get { return _leftTunnel; }
            set { _leftTunnel = value; }
        }

        public bool RightTunnel
        {
            get { return _rightTunnel; }
            set { _rightTunnel = value; }
        }

        /// <summary>
        /// On the first call, builds the tunnel from the two markers. It covers columns from the
        /// right marker's column up to 27, plus columns from the left marker's column down to 0,
        /// all on the left marker's row. For example, with the left marker at column 5 row 14 and
        /// the right at column 22, the list holds columns 22 to 27 and 5 down to 0 on row 14. Both
        /// markers must be registered, or the first call fails on a null marker.
        /// </summary>
        public static bool isTunnel(Point gridPosition)
        {
            if (_tunnel.Count <= 0)
            {
                Point leftEnd = MapComponent.Instance.getClosestTile(_left.SceneObject.Position).GridPosition;
                Point rightEnd = MapComponent.Instance.getClosestTile(_right.SceneObject.Position).GridPosition;

                for (int x = rightEnd.X; x <= (28 - 1); x++)
                {
                    _tunnel.Add(new Point(x, leftEnd.Y));
                    
                }
                for (int x = leftEnd.X; x >= 0; x--)
                {
                    _tunnel.Add(new Point(x, leftEnd.Y));
                 
                }
            }

            // Linear search comparing X and Y of each stored tile with the query.
            foreach (Point p in _tunnel)
            {
                if (p.X == gridPosition.X && p.Y == gridPosition.Y)
                {
                    return true;
                }
            }
            return false;
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
            {
                return false;
            }

            (owner as T2DSceneObject).Visible = false;

            // RightTunnel wins if both flags are set, and an instance with neither flag is not
            // recorded. A later instance for the same side replaces the earlier one.
            if (RightTunnel)
            {
                _right = this;
            }
            else if (LeftTunnel)
            {
                _left = this;
            }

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


    [TorqueXmlSchemaType]
    public class blindAlley : TorqueComponent
    {
        /// <summary>
        /// Holds at most four alleys; _OnRegister ignores any registrations beyond that.
        /// </summary>
        private static List<blindAlley> alleys = new List<blindAlley>();
        private static List<Point> points = new List<Point>();

        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        public static bool isBlindAlley(Point gridPosition)
        {
            // Tiles are taken from the recorded alleys while fewer than four points are stored.
            // Each alley maps to the grid position of its nearest tile.
            if (points.Count < 4)
            {
                foreach (blindAlley b in alleys)
                {
                    points.Add(MapComponent.Instance.getClosestTile(b.SceneObject.Position).GridPosition);
                }
            }
            foreach (Point p in points)
            {
                if (p.X == gridPosition.X && p.Y == gridPosition.Y)
                {
                    return true;
                }
            }
            return false;
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
            {
                return false;
            }

            (owner as T2DSceneObject).Visible = false;

            if (alleys.Count < 4)
            { 
                alleys.Add(this); 
            }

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
