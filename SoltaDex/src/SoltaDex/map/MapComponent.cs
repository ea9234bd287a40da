/*
 * Builds the maze level from the tile layer this component is attached to, and keeps the one live
 * instance in a static field. Registration hides the layer, stores it, then scans a 28 by 36 grid.
 * Each pellet and power-up position goes to FoodOrganizer, and each textured cell's flags go to
 * entireMap. The same scan runs again whenever the "LevelBeat" event fires, and resetMap clears
 * the pellet tracker before repeating it.
 */
using System;
using System.Collections.Generic;
using RenveBex.Torque.Core;
using RenveBex.Torque.T2D;
using RenveBex.Torque.XNA;
using RenveBex.Torque.Util;
using RenveBex.Torque.GameUtil;
using RenveBex.Torque.Materials;
using Microsoft.Xna.Framework;

namespace SoltaDex.map
{
    [TorqueXmlSchemaType]
    public class MapComponent : TorqueComponent
    {
        public static MapComponent Instance;
        private T2DTileLayer tileLayer;
        public T2DTileLayer OurLayer
        {
            get { return tileLayer; }
        }

        /// <summary>
        /// Linear search over all 1008 cells, counting only tiles that have a material; returns
        /// null when none do. Because the comparison is strict, the earlier tile in row order wins
        /// a tie.
        /// </summary>
        public T2DTileObject getClosestTile(Vector2 pos)
        {
            T2DTileObject Closest = null;
            for (int y = 0; y < 36; ++y)
            {
                for (int x = 0; x < 28; ++x)
                {
                    T2DTileObject temp = tileLayer.GetTileByGridCoords(x, y);
                    if (temp != null && temp.TileType != null && temp.TileType.Material != null)
                    {
                        if (Closest == null)
                            Closest = temp;
                        if ((Closest.GetWorldPosition(tileLayer) - pos).Length() > (temp.GetWorldPosition(tileLayer) - pos).Length())
                            Closest = temp;
                    }
                }
            }
            return Closest;
        }

        public T2DTileObject getTileByGridCoord(int x, int y)
        {
            return tileLayer.GetTileByGridCoords(x, y);
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner)) return false;
            // Rejects owners that are not scene objects, so registration fails before Instance is
            // set.
            if (!(owner is T2DSceneObject)) return false;
            (owner as T2DSceneObject).Visible = false;

            Instance = this;
            // Must be set before beatLevel, which reads the layer for every cell.
            tileLayer = owner as T2DTileLayer;
            
            beatLevel();
         
            EventRouter.Instance.add("LevelBeat", new EventRouter.eventDelegate(beatLevel));

            return true;
        }

        public void resetMap()
        {
            // Clearing first lets the rescan add pellets to an empty tracker rather than on top of
            // the existing ones.
            FoodOrganizer.Instance.clearFood();
            beatLevel();
        }

        protected void beatLevel()
        {
            for (int y = 0; y < 36; ++y)
            {
                for (int x = 0; x < 28; ++x)
                {
                    T2DTileObject temp = tileLayer.GetTileByGridCoords(x, y);
                    if (temp != null && temp.TileType != null && temp.TileType.Material != null)
                    {
                        SimpleMaterial mat = temp.TileType.Material as SimpleMaterial;
                        // Pellet, blank and power-up tiles all set block; any other textured tile
                        // reaches addPiece with all three flags false.
                        bool block = false, power = false, food = false;
                        // IndexOf > 0 matches only when the word appears after the first character
                        // of the texture file name, as in "tiles/Food.png".
                        if (mat.TextureFilename.IndexOf("Food") > 0)
                        {
                            food = true;                            
                            block = true;
                            FoodOrganizer.Instance.addFood(x, y, temp.GetWorldPosition(tileLayer));
                        }
                        if (mat.TextureFilename.IndexOf("Blank") > 0)
                        {
                            block = true;
                        }
                        if (mat.TextureFilename.IndexOf("Special") > 0)
                        {
                            power = true;
                            block = true;
                            FoodOrganizer.Instance.addSpecial(x, y, temp.GetWorldPosition(tileLayer));
                        }
                        entireMap.Instance.addPiece(food, power, block, x, y);
                    }
                }
            }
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
