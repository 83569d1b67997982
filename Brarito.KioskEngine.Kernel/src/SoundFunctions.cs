/*
 * Plays sound resources and repeats speech for scripts. Sounds are fetched by name from the
 * resource bundle as byte arrays and handed to ISoundService for synchronous or asynchronous
 * playback.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.Core;

namespace Brarito.KioskEngine.Kernel
{
    internal static class SoundFunctions
    {
        [KernelFunction(Name = "kernel.soundstop")]
        internal static void StopSound()
        {
            ServiceLocator.Instance.GetService<ISoundService>().StopPlay();
        }

        /// <summary>
        /// Only the text-to-speech repeat checks whether its service is registered; without the
        /// service it does nothing.
        /// </summary>
        [KernelFunction(Name = "kernel.ttsrepeat")]
        internal static void TTSRepeat()
        {
            ITextToSpeechService service = ServiceLocator.Instance.GetService<ITextToSpeechService>();
            if (service == null)
                return;
            service.TTSRepeatSequence();
        }

        [KernelFunction(Name = "kernel.soundplaysync")]
        internal static void PlaySoundSync(string resourceName)
        {
            ISoundService service1 = ServiceLocator.Instance.GetService<ISoundService>();
            byte[] sound = ServiceLocator.Instance.GetService<IResourceBundleService>().GetSound(resourceName);
            // An unknown resource name that yields null skips playback silently. The sync and
            // async functions differ only in which playback method they call and in the order they
            // look up the two services.
            if (sound == null)
                return;
            service1.PlaySync(sound);
        }

        [KernelFunction(Name = "kernel.soundplayasync")]
        internal static void PlaySoundAsync(string resourceName)
        {
            IResourceBundleService service1 = ServiceLocator.Instance.GetService<IResourceBundleService>();
            ISoundService service2 = ServiceLocator.Instance.GetService<ISoundService>();
            byte[] sound = service1.GetSound(resourceName);
            if (sound == null)
                return;
            service2.PlayAsync(sound);
        }
    }
}
