/*
 * Reward enumerations: reward kinds, ways of obtaining a reward, and the list of individual
 * rewards.
 */
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Shared.ResourceManagement;
using Shared.Utils;
using Shared.GUI2D;
using Shared.GameStateMachine;
using Microsoft.Xna.Framework.Content;
using Shared.Particles;

namespace EcoFishSetupInfo
{
    public enum RewardType
    {
        None = 0,
        Postcard,
        EnemyInfo
    }

    public enum RewardObtainingType
    {
        TotalStars = 0,
        StarsAdventure,
        StarsTimeTrial,
        StarsTreasure,
        FinishLevel,
        FinishAllLevelsOfChapter,
        UnlockChapter
    }

    /// <summary>
    /// Grouped in order: StoryPage1 to 5 are 0 to 4, Postcard1 to 3 are 5 to 7, EnemyInfo1 to 8 are
    /// 8 to 15, and NumRewards is 16.
    /// </summary>
    public enum RewardEnum
    {
        StoryPage1 = 0,
        StoryPage2,
        StoryPage3,
        StoryPage4,
        StoryPage5,

        Postcard1,
        Postcard2,
        Postcard3,

        EnemyInfo1,
        EnemyInfo2,
        EnemyInfo3,
        EnemyInfo4,
        EnemyInfo5,
        EnemyInfo6,
        EnemyInfo7,
        EnemyInfo8,
        NumRewards
    }


}
