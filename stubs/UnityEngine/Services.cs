// Stand-in for Unity UI, Unity Ads and the Standard Assets' BlurOptimized (not their code): plain
// state for the host to show. The ad service is not reached: an ad "plays" for one frame and
// always finishes.
using System;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }

    public class Slider : Behaviour
    {
        public float value, maxValue = 1;
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        static ShowOptions showing;
        static int shownAt;

        public static bool isInitialized { get; private set; }
        public static bool isShowing => showing != null;

        public static void Initialize(string appId, bool testMode) => isInitialized = true;
        public static bool isReady() => isInitialized;

        /// <summary>Showing for one frame, then resultCallback(Finished).</summary>
        public static void Show(string zoneId, ShowOptions options)
        {
            showing = options;
            shownAt = Engine.frameCount;
        }

        internal static void Tick()
        {
            if (showing == null || Engine.frameCount <= shownAt) return;
            ShowOptions shown = showing;
            showing = null;
            Engine.Guard(() => shown.resultCallback?.Invoke(ShowResult.Finished));
        }

        internal static void Reset() => (showing, isInitialized) = (null, false);
    }
}

namespace UnityStandardAssets.ImageEffects
{
    /// <summary>Blurs the camera's image while enabled; here only the switch.</summary>
    public class BlurOptimized : UnityEngine.MonoBehaviour { }
}
