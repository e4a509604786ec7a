namespace EcoFishSetupInfo
{
    /// <summary>
    /// The story chapters, numbered from 0 as indexes of RewardsInfo.StoryPagesUnlocked.
    /// </summary>
    public enum StoryChapterEnum
    {
        Chapter1 = 0,
        Chapter2,
        Chapter3,
        Chapter4,
        Chapter5
    }

    /// <summary>
    /// The postcards, numbered from 0 as indexes of RewardsInfo.PostcardsUnlocked.
    /// </summary>
    public enum PostcardsEnum
    {
        Postcard1 = 0,
        Postcard2,
        Postcard3
    }

    /// <summary>
    /// The enemy info pages, numbered from 0 as indexes of RewardsInfo.EnemiesInfoUnlocked.
    /// </summary>
    public enum EnemyInfoPagesEnum
    {
        EnemyInfo1 = 0,
        EnemyInfo2,
        EnemyInfo3,
        EnemyInfo4,
        EnemyInfo5,
        EnemyInfo6,
        EnemyInfo7,
        EnemyInfo8
    }
}
