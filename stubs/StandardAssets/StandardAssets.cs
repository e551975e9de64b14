// Stand-in for Unity's Standard Assets effects (UnityStandardAssets): the colour grading settings, as data.
using System;
using UnityEngine;

namespace UnityStandardAssets.CinematicEffects
{
    public class TonemappingColorGrading : MonoBehaviour
    {
        [Serializable]
        public struct BasicsSettings
        {
            public float saturation;
            public float gain;
            public float value;
        }

        [Serializable]
        public struct ColorGradingSettings
        {
            public BasicsSettings basics;
        }

        public ColorGradingSettings colorGrading = new ColorGradingSettings { basics = new BasicsSettings { saturation = 1, gain = 1, value = 1 } };
    }
}

namespace UnityStandardAssets.ImageEffects
{
    /// <summary>The hero's script names this namespace and uses nothing in it.</summary>
    internal static class ImageEffectsNamespace { }
}
