/*
 * Builds a 28 by 36 tile maze from the Cell rule and registers the objects a scene would hold,
 * then gives tests input and position helpers. Cell picks each tile's character and both Build and
 * Pellets read it, so the drawn pellets and the expected list agree. Build registers through
 * TorqueObjectDatabase.Instance, so it runs inside a GameHost body after StartGame has made the
 * engine's state. Input helpers feed made-up states straight into the engine's gamepad and
 * keyboard devices; a press is a held state followed by an empty one.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using RenveBex.Torque.Core;
using RenveBex.Torque.Materials;
using RenveBex.Torque.Platform;
using RenveBex.Torque.Sim;
using RenveBex.Torque.T2D;
using SoltaDex.ghosts;
using SoltaDex.gui;
using SoltaDex.map;
using SoltaDex.player;
using StarterGame2D;
using TalbeRix.GUI;
using TalbeRix.Menu;

namespace SoltaDex.Tests
{
    /// <summary>
    /// Plays the scene's part: makes a level's objects and registers them through the engine as a
    /// scene load would. Tiles are 1 unit; tile (x, y) has its centre at (x + 0.5, y + 0.5).
    /// The maze: corridors of pellets on rows 4, 8, 20, 26, 32 and columns 1, 6, 21, 26 (12 and
    /// 15 above and below the pen), a blank tunnel row 14 from column 0 to 27, power pellets in
    /// the four corners of rows 8 and 26.
    /// </summary>
    public class Level
    {
        public static readonly int[] Rows = { 4, 8, 20, 26, 32 };
        public static readonly int[] Columns = { 1, 6, 21, 26 };
        /// <summary>
        /// These four sit where rows 8 and 26 cross columns 1 and 26; Cell checks them before rows
        /// and columns, so they become 'o', not '.'.
        /// </summary>
        public static readonly Point[] Specials = { new Point(1, 8), new Point(26, 8), new Point(1, 26), new Point(26, 26) };

        /// <summary>
        /// Used both to size templates and to count their clones in Clones, so these three sizes
        /// differ from every other size made here.
        /// </summary>
        public static readonly Vector2 ReadyTextSize = new Vector2(5, 1), ReadyBackgroundSize = new Vector2(8, 2), InstructionsSize = new Vector2(10, 2);

        /// <summary>The registered clones of the template of that size.</summary>
        public static int Clones(Vector2 size)
        {
            // Matches by exact Size equality and skips templates, so only clones made at that very
            // size count.
            return TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>().Count(o => o.Size == size && !o.IsTemplate);
        }

        public T2DTileLayer Maze, Food;
        public T2DAnimatedSprite Player, Bonus;
        public pakController Pak;
        public Dictionary<ghostComponent.GhostBehavior, T2DAnimatedSprite> Ghosts = new Dictionary<ghostComponent.GhostBehavior, T2DAnimatedSprite>();
        public List<T2DSceneObject> Lives = new List<T2DSceneObject>();
        public T2DSceneObject Title, EatenScoreTemplate;

        /// <summary>
        /// Returns '-' outside rows 3 to 33, ' ' for the whole tunnel row 14 (columns 0 to 27
        /// included), '#' for the frame rows 3 and 33 and columns 0 and 27, then 'o', '.' or '#'.
        /// Example: Cell(12, 13) is '.', Cell(12, 16) is '#' because column 12 stops at the pen
        /// rows 15 to 19.
        /// </summary>
        public static char Cell(int x, int y)
        {
            if (y < 3 || y > 33) return '-';
            if (y == 14) return ' ';
            if (y < 4 || y > 32 || x < 1 || x > 26) return '#';
            if (System.Array.IndexOf(Specials, new Point(x, y)) >= 0) return 'o';
            bool row = System.Array.IndexOf(Rows, y) >= 0 && x >= 1 && x <= 26;
            bool column = System.Array.IndexOf(Columns, x) >= 0 || ((x == 12 || x == 15) && (y < 15 || y > 19));
            return row || column ? '.' : '#';
        }

        /// <summary>The pellet tiles, row by row.</summary>
        public static List<Point> Pellets()
        {
            // Index i maps to x = i % 28 and y = i / 28, so tiles come row by row, left to right;
            // the rule gives 254 pellets (258 corridor tiles less the four power pellets).
            return Enumerable.Range(0, 28 * 36).Select(i => new Point(i % 28, i / 28)).Where(p => Cell(p.X, p.Y) == '.').ToList();
        }

        /// <summary>
        /// Converts tile coordinates to the tile's centre.
        /// </summary>
        public static Vector2 At(float x, float y) { return new Vector2(x + 0.5f, y + 0.5f); }

        /// <summary>
        /// Only builds the object and adds components; the caller decides when and whether it is
        /// registered.
        /// </summary>
        public static T Make<T>(string name, Vector2 position, Vector2 size, params TorqueComponent[] components) where T : T2DSceneObject, new()
        {
            var obj = new T { Name = name, Position = position, Size = size };
            foreach (TorqueComponent c in components)
                obj.Components.AddComponent(c);
            return obj;
        }

        public static T Template<T>(string name, params TorqueComponent[] components) where T : T2DSceneObject, new()
        {
            return Template<T>(name, Vector2.One, components);
        }

        public static T Template<T>(string name, Vector2 size, params TorqueComponent[] components) where T : T2DSceneObject, new()
        {
            // Templates sit at the origin, are flagged IsTemplate and are registered at once, so
            // Clones never counts them.
            T obj = Make<T>(name, Vector2.Zero, size, components);
            obj.IsTemplate = true;
            TorqueObjectDatabase.Instance.Register(obj);
            return obj;
        }

        static T Register<T>(T obj) where T : TorqueObject
        {
            TorqueObjectDatabase.Instance.Register(obj);
            return obj;
        }

        static T2DTileLayer Layer(string name, TorqueComponent component)
        {
            // Position (14, 18) is half the map size, so the layer's centre sits mid-map and its
            // grid starts at the origin.
            var layer = new T2DTileLayer { Name = name, MapSize = new Point(28, 36), TileSize = Vector2.One, Position = new Vector2(14, 18) };
            layer.Components.AddComponent(component);
            return layer;
        }

        static T2DTileType Tile(string texture)
        {
            // Each call makes its own tile type and material; only foodType is shared, by every
            // pellet on the food layer.
            return new T2DTileType { Material = new SimpleMaterial { TextureFilename = texture } };
        }

        /// <summary>The whole level, registered in scene order: markers, maze, player, ghosts, HUD parts.</summary>
        public static Level Build()
        {
            var level = new Level();
            // Markers are plain 1-unit objects; the scatter points lie outside the 0 to 36 map, at
            // y -3 and 37.
            foreach (var marker in new Dictionary<string, Vector2> {
                { "orangeOrigin", new Vector2(16, 17.5f) }, { "cyanOrigin", new Vector2(12, 17.5f) }, { "pinkOrigin", new Vector2(14, 17.5f) },
                { "orangeScatter", new Vector2(0, 37) }, { "cyanScatter", new Vector2(27, 37) }, { "pinkScatter", new Vector2(2, -3) },
                { "redScatter", new Vector2(25, -3) }, { "penExit", new Vector2(14, 14.5f) }, { "shyMarker", new Vector2(14, 30) } })
                Register(Make<T2DSceneObject>(marker.Key, marker.Value, Vector2.One));

            Template<T2DStaticSprite>("specialTemplate");
            level.EatenScoreTemplate = Template<T2DSceneObject>("EatenScoreTemplate", new InSceneTextElement(), new Ape.Physics.eatenScoreMover());
            // The one-size overload made a 1 by 1 template, so the size is set after registration
            // to 4 by 2.
            level.EatenScoreTemplate.Size = new Vector2(4, 2);

            var foodType = Tile("tiles/FoodSprite.png");
            level.Food = Layer("foodLayer", new FoodAndSpecialSprites());
            level.Maze = Layer("mazeLayer", new MapComponent());
            for (int x = 0; x < 28; x++)
                for (int y = 0; y < 36; y++)
                {
                    char c = Cell(x, y);
                    // Tiles outside rows 3 to 33 get no type at all.
                    if (c == '-') continue;
                    level.Maze.GetTileByGridCoords(x, y).TileType = Tile(c == '#' ? "tiles/Wall.png" : c == '.' ? "tiles/Food.png" : c == 'o' ? "tiles/Special.png" : "tiles/Blank.png");
                    // Only '.' tiles go on the food layer; power pellets appear on the maze layer
                    // alone.
                    if (c == '.') level.Food.GetTileByGridCoords(x, y).TileType = foodType;
                }
            // The food layer is registered before the maze layer.
            Register(level.Food);
            Register(level.Maze);

            // Warps sit on the tunnel's end tiles, columns 0 and 27; the slow zones on columns 5
            // and 22.
            Register(Make<T2DSceneObject>("warpLeft", At(0, 14), Vector2.One, new warpZone { WarpZoneLeft = true }));
            Register(Make<T2DSceneObject>("warpRight", At(27, 14), Vector2.One, new warpZone { WarpZoneRight = true }));
            Register(Make<T2DSceneObject>("tunnelLeft", At(5, 14), Vector2.One, new slowTunnel { LeftTunnel = true }));
            Register(Make<T2DSceneObject>("tunnelRight", At(22, 14), Vector2.One, new slowTunnel { RightTunnel = true }));
            // Four unnamed objects, above and below the pen on columns 12 and 15.
            foreach (Point p in new[] { new Point(12, 13), new Point(15, 13), new Point(12, 25), new Point(15, 25) })
                Register(Make<T2DSceneObject>(null, At(p.X, p.Y), Vector2.One, new blindAlley()));

            level.Pak = new pakController { PakManDeath = Template<T2DAnimatedSprite>("deathTemplate") };
            // x = 14 lies on the edge between columns 13 and 14; y = 26.5 is row 26's centre.
            level.Player = Register(Make<T2DAnimatedSprite>("pakMan", new Vector2(14, 26.5f), Vector2.One, level.Pak));

            // Aggro starts at penExit; Tricky, Shy and Foolish start on the pink, cyan and orange
            // origin markers.
            var positions = new Dictionary<ghostComponent.GhostBehavior, Vector2> {
                { ghostComponent.GhostBehavior.Aggro, new Vector2(14, 14.5f) }, { ghostComponent.GhostBehavior.Tricky, new Vector2(14, 17.5f) },
                { ghostComponent.GhostBehavior.Shy, new Vector2(12, 17.5f) }, { ghostComponent.GhostBehavior.Foolish, new Vector2(16, 17.5f) } };
            // One blue and one blinking template are shared by all four ghosts.
            var blue = Template<T2DAnimatedSprite>("blueTemplate");
            var blinking = Template<T2DAnimatedSprite>("blinkTemplate");
            foreach (var ghost in positions)
            {
                var component = new ghostComponent { AIType = ghost.Key, BlueAnimation = blue, BlinkingAnimation = blinking, EatenScoreTemplate = level.EatenScoreTemplate };
                // Names come from the enum value, e.g. "AggroGhost" and "AggroEyes".
                var sprite = Make<T2DAnimatedSprite>(ghost.Key + "Ghost", ghost.Value, Vector2.One, component);
                var eyes = Make<T2DAnimatedSprite>(ghost.Key + "Eyes", ghost.Value, Vector2.One);
                // RemoveGhosts finds the eyes again through this same link point.
                eyes.Mount(sprite, "LinkPoint1");
                Register(eyes);
                level.Ghosts[ghost.Key] = Register(sprite);
            }

            level.Bonus = Register(Make<T2DAnimatedSprite>("bonus", new Vector2(14, 20.5f), Vector2.One, new bonusPoints { EatenScoreTemplate = level.EatenScoreTemplate }));
            // Five lives at tile x 1, 3, 5, 7, 9 of row 34, below the bottom wall.
            for (int i = 0; i < 5; i++)
                level.Lives.Add(Register(Make<T2DSceneObject>("life" + i, At(1 + 2 * i, 34), Vector2.One, new LifeComponent())));
            Register(Make<T2DSceneObject>("ready", At(14, 20), new Vector2(6, 1), new ReadyTextComponent {
                ReadyText = Template<T2DSceneObject>("readyTextTemplate", ReadyTextSize), ReadyBackground = Template<T2DSceneObject>("readyBackgroundTemplate", ReadyBackgroundSize) }));

            level.Title = Register(Make<T2DSceneObject>("title", new Vector2(14, 10), new Vector2(20, 4),
                new StartScreenComponent { StartInstructions = Template<T2DSceneObject>("startInstructionsTemplate", InstructionsSize) }));
            return level;
        }

        /// <summary>The ghosts leave the scene, for jobs that the player does alone.</summary>
        public void RemoveGhosts()
        {
            foreach (var ghost in Ghosts.Values)
            {
                // Both the ghost and its mounted eyes are marked, then a zero-length tick runs the
                // process list once without advancing time.
                ghost.MarkForDelete = true;
                ghost.GetMountedObject("LinkPoint1").MarkForDelete = true;
            }
            ProcessList.Instance.Tick(0f);
        }

        /// <summary>Start on pad 1 (index 0): the first press signs in, the second starts.</summary>
        public void StartOnPad(int pad = 0)
        {
            // Two full press-and-release cycles with no tick between them.
            PressPad(pad, Buttons.Start);
            PressPad(pad, Buttons.Start);
        }

        public static XGamePadDevice Pad(int index)
        {
            // Devices are looked up by the names "gamepad0", "gamepad1" and so on.
            return (XGamePadDevice)InputManager.Instance.GetDevice(InputManager.Instance.FindDevice("gamepad" + index));
        }

        public static XKeyboardDevice Keyboard
        {
            get { return (XKeyboardDevice)InputManager.Instance.GetDevice(InputManager.Instance.FindDevice("keyboard")); }
        }

        public static void HoldPad(int pad, params Buttons[] buttons)
        {
            // Replaces the whole state: any button not listed counts as released, and sticks and
            // triggers are zero.
            Pad(pad).Update(new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, buttons));
        }

        public static void PressPad(int pad, params Buttons[] buttons)
        {
            // The device sees a down state and then an up state between two Update calls, with no
            // frame run in between.
            HoldPad(pad, buttons);
            HoldPad(pad);
        }

        public static void StickPad(int pad, Vector2 leftStick)
        {
            // Every button is released while the stick is held.
            Pad(pad).Update(new GamePadState(leftStick, Vector2.Zero, 0f, 0f, new Buttons[0]));
        }

        public static void HoldKeys(params Keys[] keys)
        {
            // Keys not listed count as released.
            Keyboard.Update(new KeyboardState(keys));
        }

        public static void PressKeys(params Keys[] keys)
        {
            HoldKeys(keys);
            HoldKeys();
        }

        public Point PlayerTile
        {
            // Needs MapComponent.Instance, which exists once Build has registered the maze layer.
            get { T2DTileObject t = MapComponent.Instance.getClosestTile(Player.Position); return new Point(t.GridPosition.X, t.GridPosition.Y); }
        }
    }
}
