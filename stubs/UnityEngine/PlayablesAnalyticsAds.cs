// Stand-in for UnityEngine.Playables, UnityEngine.Analytics and UnityEngine.Advertisements: a timed director, printed analytics events, an ad service that never has an ad.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    /// <summary>Plays for its duration, then is no longer Playing.</summary>
    public class PlayableDirector : Behaviour, ITick
    {
        public float duration = 1;
        public double time { get; private set; }
        public PlayState state { get; private set; }
        public void Play() { time = 0; state = PlayState.Playing; }
        void ITick.Tick(float deltaTime)
        {
            if (state != PlayState.Playing) return;
            time += deltaTime;
            if (time >= duration) state = PlayState.Paused;
        }
    }
}

namespace UnityEngine.Analytics
{
    /// <summary>Prints each event with its data instead of sending it.</summary>
    public static class Analytics
    {
        public static bool enabled { get; set; } = true;
        public static void CustomEvent(string customEventName) => CustomEvent(customEventName, new Dictionary<string, object>());
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            if (enabled) Host.Print($"[analytics] {customEventName} {{{string.Join(", ", eventData.Select(p => $"{p.Key}: {p.Value}"))}}}");
        }
    }
}

namespace UnityEngine.Advertisements
{
    public class ShowOptions { }

    /// <summary>Never has an ad to show.</summary>
    public static class Advertisement
    {
        public static void Show(ShowOptions showOptions) => Host.Print("[ads] Unity Ads: no ad to show");
    }
}
