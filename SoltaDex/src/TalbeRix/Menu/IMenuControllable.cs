/*
 * The input contract a menu controller drives: directional moves, paired press and release calls
 * for several buttons and both bumpers, start and stop, and onPosses and onUnPosses. SoundMenu
 * uses the last two to build and tear down its on-screen objects.
 */
namespace TalbeRix.Menu
{
    using RenveBex.Torque.Sim;
    using RenveBex.Torque.GUI;
    using RenveBex.Torque.GameUtil;
    using RenveBex.Torque.T2D;
    using RenveBex.Torque.Core;
    using SoltaDex.Globals;
    using Microsoft.Xna.Framework.Input;

    /// <summary>
    /// Interface for simple menu calls
    /// </summary>
    public interface IMenuControllable
    {
        void moveLeft();
        void moveRight();
        void moveDown();
        void moveUp();
        void stop();
        void press();
        void release();
        void pressB();
        void releaseB();
        void pressX();
        void releaseX();
        void pressBack();
        void releaseBack();
        void start();
        void rBumperPress();
        void rBumperRelease();
        void lBumperPress();
        void lBumperRelease();
        void onUnPosses();
        void onPosses();
    }
}
