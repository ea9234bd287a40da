/*
 * Prepares the display for the title screen. worldView and guiOverlayView each find or create a
 * named camera and attach it to a full-screen GUI view under SuperView. titleScreen loads the
 * title scene between two rounds of view setup. setToSceneGraph then moves every 2D object onto
 * one surviving scene graph and marks the rest for deletion. The world camera sits at the origin
 * and the GUI camera at (0, -100), so once they share one graph, each camera shows a separate
 * region of it.
 */
using System;
using RenveBex.Torque.Core;
using RenveBex.Torque.MathUtil;
using RenveBex.Torque.GUI;
using RenveBex.Torque.Sim;
using RenveBex.Torque.T2D;
using RenveBex.Torque.XNA;
using Microsoft.Xna.Framework;
using TalbeRix;

namespace SoltaDex.utils
{
    public class startUtils
    {
        /// <summary>
        /// The order matters. The views exist before the scene loads, they are reapplied to the
        /// cameras afterwards, and scene graphs are merged last so that objects from the loaded
        /// scene end up on the single graph.
        /// </summary>
        public static void titleScreen()
        {
            worldView();
            guiOverlayView();
            try
            {
                Game1.Instance.SceneLoader.Load("ytesContent\\levels\\pacManMap_old.txscene");
            }
            catch (System.Exception exc)
            {
                // When loading fails, the error is written out, only the world view is reset and the
                // method carries on, so the title screen still comes up without the scene's objects.
                Console.Error.WriteLine(exc.Message);
                worldView();
            }
            worldView();
            guiOverlayView();

            setToSceneGraph();
        }

        /// <summary>
        /// Loads the scene without any camera, view or scene-graph setup.
        /// </summary>
        public static void startQuickRace()
        {
            Game1.Instance.SceneLoader.Load("kManContent\\levels\\car.txscene");

        }

        /// <summary>
        /// Looks the camera up by name first, so repeated calls reuse one "WorldCamera" instead of
        /// stacking new ones.
        /// </summary>
        public static void worldView()
        {
            T2DSceneCamera camera = TorqueObjectDatabase.Instance.FindObject("WorldCamera") as T2DSceneCamera;

            if (camera == null)
            {
                camera = new T2DSceneCamera();
                camera.Name = "WorldCamera";
                camera.Extent = new Vector2(128, 72);
                camera.Position = new Vector2(0, 0);
                // Register it with the object database (we need to do this so the camera can be part of
                // the scene graph).
                TorqueObjectDatabase.Instance.Register(camera);
            }

            // The extent is reapplied even to an existing camera, which restores the 128 by 72
            // (16:9) view that a loaded scene may have changed.
            camera.Extent = new Vector2(128, 72);

            // Get the world view
            GUISceneview playscreen = WorldView.Instance;
            // Give it a pretty name :)
            playscreen.Name = "WorldScreen";
            // Size it to fit the entire screen.
            playscreen.Size = GUICanvas.Instance.Area;
            // Make it part of the GUI so that its treated as a page in the GUI and
            // handles input property.
            playscreen.Folder = SuperView.Instance;
            // Move it to the correct position on-screen.
            playscreen.Position = new Vector2(0, 0);
            // Assign the camera created above
            playscreen.Camera = camera;
            // Finally, since we know its the View with our level scene, push it to the back, so other GUI controls
            // can have focus.
            SuperView.Instance.PushObjectToBack(playscreen);

            GUICanvas.Instance.SetContentControl(SuperView.Instance);

            WorldView.Instance.killBloom();
        }

        /// <summary>
        /// Mirrors worldView for the overlay: a reused or new "GUICamera", with its own view sized
        /// to the canvas.
        /// </summary>
        public static void guiOverlayView()
        {
            T2DSceneCamera guiCamera = TorqueObjectDatabase.Instance.FindObject("GUICamera") as T2DSceneCamera;

            if (guiCamera == null)
            {
                guiCamera = new T2DSceneCamera();
                guiCamera.Name = "GUICamera";
                guiCamera.Extent = new Vector2(128, 72);
                // The offset of -100 keeps the overlay camera away from the world camera's area at
                // the origin, because both end up sharing one scene graph.
                guiCamera.Position = new Vector2(0, -100);
                // Register it with the object database (we need to do this so the camera can be part of
                // the scene graph).
                TorqueObjectDatabase.Instance.Register(guiCamera);
            }

            guiCamera.Extent = new Vector2(128, 72);

            // Get the GUI overlay view
            GUISceneview playscreen = GUIOverlayView.Instance;
            // Give it a pretty name :)
            playscreen.Name = "GUIScreen";
            // Size it to fit the entire screen.
            playscreen.Size = GUICanvas.Instance.Area;
            // Make it part of the GUI so that its treated as a page in the GUI and
            // handles input property.
            playscreen.Folder = SuperView.Instance;
            // Move it to the correct position on-screen.
            playscreen.Position = new Vector2(0, 0);
            // Assign the camera created above
            playscreen.Camera = guiCamera;

            // Finally, push it to the back, so other GUI controls
            // can have focus.
            SuperView.Instance.PushObjectToBack(playscreen);

            GUICanvas.Instance.SetContentControl(SuperView.Instance);

            WorldView.Instance.killBloom();
        }

        /// <summary>
        /// The first camera whose graph has a Folder wins. When none qualifies, the freshly created
        /// graph is used, so objects always receive some graph.
        /// </summary>
        public static void setToSceneGraph()
        {
            // find a camera to grab the scene graph
            T2DSceneGraph graph = new RenveBex.Torque.T2D.T2DSceneGraph();

            foreach (T2DSceneCamera cam in TorqueObjectDatabase.Instance.FindObjects<T2DSceneCamera>())
            {
                if (cam.SceneGraph != null && cam.SceneGraph.Folder != null)
                {
                    graph = cam.SceneGraph as T2DSceneGraph;
                    break;
                }
            }

            // assign our scene graph to all scene objects.
            foreach (ISceneObject2D obj in TorqueObjectDatabase.Instance.FindObjects<ISceneObject2D>())
            {
                obj.SceneGraph = graph;
            }

            // all other scene graphs should go away
            foreach (T2DSceneGraph garbage in TorqueObjectDatabase.Instance.FindObjects<T2DSceneGraph>())
            {
                // Graphs are only marked, not removed at once. The chosen graph is the only one
                // that is never marked.
                if (garbage != graph)
                {
                    garbage.MarkForDelete = true;
                }
            }
            // assign our scene graph to the database
            TorqueObjectDatabase.Instance.CurrentSceneGraph = graph;
        }
    }
}
