/*
 * At startup, forces a windowed, non-fullscreen screen, builds the Orchestrator through the
 * application context and initializes the event bus. On Start, it resets the audio system with a
 * 512-sample DSP buffer.
 */
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Internal;
using UnityEngine;

namespace briraTix.Dalnodex.Setup
{
    public class Init : MonoBehaviour
    {
        private void Awake()
        {
            Screen.fullScreenMode = FullScreenMode.Windowed;
            Screen.fullScreen = false;
            ApplicationContext.Instance.Create<Orchestrator>();
            EventBus.Instance.Initialize();
        }
        private void Start()
        {
            var configuration = AudioSettings.GetConfiguration();
            configuration.dspBufferSize = 512;
            // Reset applies the changed configuration by restarting audio output.
            AudioSettings.Reset(configuration);
        }
    }
}
