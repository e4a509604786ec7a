/*
 * Holds timing settings for one texture animation, plus the enum naming those animations with a
 * trailing count member.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Shared.ResourceManagement;
using Shared.GameStateMachine;

namespace EcoFishSetupInfo
{
    public class AnimationInfoDesc
    {
        public TextureAnimationType Type { get; set; }

        public float Period { get; set; }

        public float PeriodRandomMargin { get; set; }

        public float Duration { get; set; }

        public AnimationInfoDesc()
        {
            Type = TextureAnimationType.Default;
            Period = 4.0f;
            PeriodRandomMargin = 1.0f;
            Duration = 1.0f;
        }

        public AnimationInfoDesc Clone()
        {
            // A shallow copy is already complete here, because every member is an enum or a float.
            AnimationInfoDesc copy = MemberwiseClone() as AnimationInfoDesc;


            return copy;
        }

    }

    public enum TextureAnimationType
    {
        Default,
        Idle1,
        Idle2,
        Rebound,
        Die,
        CreatingNewLine,
        FinishedNewLine,
        SpecialAnimation,
        /// <summary>
        /// Equals 8, the number of members before it, so it can serve as an array size for
        /// per-animation data.
        /// </summary>
        NumAnimations
    }

    
}
