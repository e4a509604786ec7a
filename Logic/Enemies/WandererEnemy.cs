using System;
using Microsoft.Xna.Framework;
using Shared;
using Shared.GameStateMachine;
using EcoFishSetupInfo;


namespace Logic.Enemies
{
    /// <summary>
    /// This enemy type is much like the basic one, though it is faster.
    /// </summary>
    public class WandererEnemy : BasicEnemy
    {
        /// <summary>
        /// The Wanderer type tag is what the enemy manager and setup data use to tell this enemy
        /// apart from BasicEnemy.
        /// </summary>
        public override EcoFishSetupInfo.EnemyType Type
        {
            get { return EcoFishSetupInfo.EnemyType.Wanderer; }
        }

        #region Constructor -------------------------------
        /// <summary>
        /// All behaviour and setup come from BasicEnemy; this class changes only the reported type.
        /// </summary>
        public WandererEnemy(EnemiesManager manager, EnemyInstance setupInfo)
            : base(manager, setupInfo)
        {
        }
        #endregion
    }
}
