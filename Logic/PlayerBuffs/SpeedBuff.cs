/*
 * A player buff that, when applied, writes a fixed speed-up factor into the game setup info; its
 * name and three description lines are constant text.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

using EcoFishSetupInfo;

namespace Logic.PlayerBuffs
{
    /// <summary>
    /// Speed up the player for the remaining duration
    /// </summary>
    public class SpeedBuff : PlayerBuff
    {
        public const float PlayerSpeedUpFactor = 1.5f;

        private Texture2D icon;

        public override string Name { get { return "Speed-Up Player"; } }
        public override string DescriptionLine1 { get { return "Speed up the player for"; } }
        public override string DescriptionLine2 { get { return "the duration of the game"; } }
        public override string DescriptionLine3 { get { return "Consumed on use"; } }
        public override Texture2D Icon { get { return icon; } }

        public SpeedBuff()
            : base()
        {
        }
        
        public override void ApplyBuff(GameSetupInfo setupInfo)
        {
            // This assigns rather than multiplies, so applying the buff twice still gives 1.5, and
            // any earlier PlayerSpeedUp value is replaced.
            setupInfo.PlayerSpeedUp = PlayerSpeedUpFactor;
        }
    }
}
