/*
 * Power-up kinds numbered from 0; NumPowerUpTypes, which equals 5, counts them.
 */
using Shared.ResourceManagement;
using Microsoft.Xna.Framework;

namespace EcoFishSetupInfo
{
    public enum PowerUpType
    {
        ScoreMultiplicator = 0,
        SlowDownEnemies,
        Shield,
        Time,
        ExtraLife,
        NumPowerUpTypes
    }
}
