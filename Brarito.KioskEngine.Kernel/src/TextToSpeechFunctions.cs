/*
 * Reports text-to-speech settings to scripts. When no ITextToSpeechService is registered, TTS
 * reads as disabled and the caller's default timeout is returned.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskEngine.Kernel
{
  internal static class TextToSpeechFunctions
  {
    [KernelFunction( Name = "kernel.ttsenabled" )]
    internal static bool TTSIsEnabled()
    {
      ITextToSpeechService service = ServiceLocator.Instance.GetService<ITextToSpeechService>();
      return service != null && service.TTSEnabled;
    }

    [KernelFunction( Name = "kernel.ttsgettimeout" )]
    internal static int TTSGetTimeout( string timeoutType, int defaultTimeout )
    {
      ITextToSpeechService service = ServiceLocator.Instance.GetService<ITextToSpeechService>();
      // E.g. with no service, a call with defaultTimeout 5000 returns 5000 whatever the timeout
      // type.
      return service != null ? service.GetTimeout( timeoutType, defaultTimeout ) : defaultTimeout;
    }
  }
}
