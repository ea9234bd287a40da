/*
 * Keeps one shared handle to the maze tile layer and turns the food tile in a single grid cell on
 * or off. On registration the owner is made visible and used as the tile layer, and the tile type
 * currently at grid cell (15, 26) is stored as the food type. makeFoodVisible assigns that type to
 * a cell and makeFoodInvisible clears it to null, so both need registration to have run first.
 */
using RenveBex.Torque.Core;
using RenveBex.Torque.Util;
using RenveBex.Torque.T2D;
using RenveBex.Torque.Platform;
using RenveBex.Torque.MathUtil;
using RenveBex.Torque.GameUtil;

namespace SoltaDex.map
{
    [TorqueXmlSchemaType()]
    public class FoodAndSpecialSprites : TorqueComponent
    {
        /// <summary>
        /// Set in _OnRegister, so it points at the most recently registered component.
        /// </summary>
        public static FoodAndSpecialSprites Instance = null;
        T2DTileLayer tileLayer;
        T2DTileType _foodType;

        public T2DTileLayer OurLayer
        {
            get
            {
                return tileLayer;
            }
        }

        public T2DTileObject getTileByGridCoord(int x, int y)
        {
            return tileLayer.GetTileByGridCoords(x, y);
        }

        public void makeFoodVisible(int x, int y)
        {
            getTileByGridCoord(x, y).TileType = _foodType;
            // Changing a tile's type does not redraw it by itself; marking the layer dirty makes
            // the change appear.
            tileLayer.setToRenderDirty();
        }
        public void makeFoodInvisible(int x, int y)
        {
            getTileByGridCoord(x, y).TileType = null;
            tileLayer.setToRenderDirty();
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
            (owner as T2DSceneObject).Visible = true;
            Instance = this;
            tileLayer = owner as T2DTileLayer;
            // Uses whatever tile the layer holds at (15, 26) as its template, so that cell must
            // contain a food tile when the level loads.
            _foodType = tileLayer.GetTileByGridCoords(15, 26).TileType;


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
