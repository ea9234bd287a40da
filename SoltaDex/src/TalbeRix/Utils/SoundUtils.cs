/*
 * Static helpers that set the volume of the sound engine's categories from the saved stats.
 * setEffectsValue applies EffectsVolume to the Default and Effects categories, and setMusicValue
 * applies MusicVolume to Music. The tempMute methods set those categories to 0 without changing
 * the saved values, so the set methods restore them.
 */
namespace TalbeRix.Utils
{
    public class SoundUtils
    {
        private static bool paused;

        public static void setEffectsValue()
        {
            RenveBex.Torque.XNA.TorqueEngineComponent.Instance.SFXDevice.GetCategory("Default").SetVolume(SoltaDex.Globals.Globals.Stats.EffectsVolume);
            RenveBex.Torque.XNA.TorqueEngineComponent.Instance.SFXDevice.GetCategory("Effects").SetVolume(SoltaDex.Globals.Globals.Stats.EffectsVolume);
        }

        public static void setMusicValue()
        {
            RenveBex.Torque.XNA.TorqueEngineComponent.Instance.SFXDevice.GetCategory("Music").SetVolume(SoltaDex.Globals.Globals.Stats.MusicVolume);
        }

        public static void tempMuteMusic()
        {
            RenveBex.Torque.XNA.TorqueEngineComponent.Instance.SFXDevice.GetCategory("Music").SetVolume(0);
        }

        public static void tempMuteSoundEffects()
        {
            RenveBex.Torque.XNA.TorqueEngineComponent.Instance.SFXDevice.GetCategory("Effects").SetVolume(0);
            RenveBex.Torque.XNA.TorqueEngineComponent.Instance.SFXDevice.GetCategory("Default").SetVolume(0);
        }
    }
}
