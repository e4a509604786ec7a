/*
 * Holds unlock flags for story pages, enemy info entries and postcards as three bool arrays of
 * fixed sizes. The arrays have public setters, so loaded data can replace them with null or
 * wrongly sized arrays. CheckInfoValid repairs that, and it should run before RewardUnlocked,
 * which reads fixed indices that assume the constant lengths. ResetProgress clears every flag and
 * keeps the arrays in place.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace EcoFishSetupInfo
{
    /// <summary>
    /// Rewards for certain level achievements
    /// </summary>
    public class RewardsInfo
    {
        /// <summary>
        /// Number of story pages
        /// </summary>
        public const int NumStoryPages = 5;

        /// <summary>
        /// Number of enemies
        /// </summary>
        public const int NumEnemiesInfo = 8;

        /// <summary>
        /// Number of postcards
        /// </summary>
        public const int NumPostcards = 5;

        /// <summary>
        /// Story pages unlocked
        /// </summary>
        public bool[] StoryPagesUnlocked { get; set; }

        /// <summary>
        /// Enemies info unlocked
        /// </summary>
        public bool[] EnemiesInfoUnlocked { get; set; }

        /// <summary>
        /// Postcards unlocked
        /// </summary>
        public bool[] PostcardsUnlocked { get; set; }

        /// <summary>
        /// Creates the rewards info
        /// </summary>
        public RewardsInfo()
        {
            // New arrays start all false, so a fresh profile has nothing unlocked.
            StoryPagesUnlocked = new bool[NumStoryPages];
            EnemiesInfoUnlocked = new bool[NumEnemiesInfo];
            PostcardsUnlocked = new bool[NumPostcards];
        }

        /// <summary>
        /// Called after the info is loded from the xml, to make sure the arrays are valid
        /// </summary>
        public void CheckInfoValid()
        {
            // The null checks come before the length checks, because reading Length on a null
            // array would throw.
            if (StoryPagesUnlocked == null)
            {
                StoryPagesUnlocked = new bool[NumStoryPages];
            }

            if (EnemiesInfoUnlocked == null)
            {
                EnemiesInfoUnlocked = new bool[NumEnemiesInfo];
            }

            if (PostcardsUnlocked == null)
            {
                PostcardsUnlocked = new bool[NumPostcards];
            }

            // Array.Resize keeps the leading flags and fills any new slots with false. For
            // example, a saved {true,false,true} becomes {true,false,true,false,false}, and a
            // saved array of 7 is cut to its first 5.
            if (StoryPagesUnlocked.Length != NumStoryPages)
            {
                // The value goes through a local because a property can't be passed by ref. The
                // resized array is then assigned back.
                bool[] storyPages = StoryPagesUnlocked;
                Array.Resize<bool>(ref storyPages, NumStoryPages);
                StoryPagesUnlocked = storyPages;
            }

            if (EnemiesInfoUnlocked.Length != NumEnemiesInfo)
            {
                bool[] enemiesInfo = EnemiesInfoUnlocked;
                Array.Resize<bool>(ref enemiesInfo, NumEnemiesInfo);
                EnemiesInfoUnlocked = enemiesInfo;
            }

            if (PostcardsUnlocked.Length != NumPostcards)
            {
                bool[] postcards = PostcardsUnlocked;
                Array.Resize<bool>(ref postcards, NumPostcards);
                PostcardsUnlocked = postcards;
            }
        }

        /// <summary>
        /// Checks whether a given reward is unlocked or not
        /// </summary>
        /// <param name="reward"></param>
        /// <returns></returns>
        public bool RewardUnlocked(RewardEnum reward)
        {
            // Any reward without a case here falls to default and reports false.
            bool rewardUnlocked = false;

            switch (reward)
            {
                // Each case reads a fixed index in one of the arrays. For example, EnemyInfo8
                // reads EnemiesInfoUnlocked[7], which needs the length of 8 that CheckInfoValid
                // guarantees.
                case RewardEnum.StoryPage1:
                    rewardUnlocked = StoryPagesUnlocked[0];
                    break;

                case RewardEnum.StoryPage2:
                    rewardUnlocked = StoryPagesUnlocked[1];
                    break;

                case RewardEnum.StoryPage3:
                    rewardUnlocked = StoryPagesUnlocked[2];
                    break;

                case RewardEnum.StoryPage4:
                    rewardUnlocked = StoryPagesUnlocked[3];
                    break;

                case RewardEnum.StoryPage5:
                    rewardUnlocked = StoryPagesUnlocked[4];
                    break;

                // The postcard cases shown reach only indices 0 to 2 of the five-slot array.
                case RewardEnum.Postcard1:
                    rewardUnlocked = PostcardsUnlocked[0];
                    break;

                case RewardEnum.Postcard2:
                    rewardUnlocked = PostcardsUnlocked[1];
                    break;

                case RewardEnum.Postcard3:
                    rewardUnlocked = PostcardsUnlocked[2];
                    break;

                case RewardEnum.EnemyInfo1:
                    rewardUnlocked = EnemiesInfoUnlocked[0];
                    break;

                case RewardEnum.EnemyInfo2:
                    rewardUnlocked = EnemiesInfoUnlocked[1];
                    break;

                case RewardEnum.EnemyInfo3:
                    rewardUnlocked = EnemiesInfoUnlocked[2];
                    break;

                case RewardEnum.EnemyInfo4:
                    rewardUnlocked = EnemiesInfoUnlocked[3];
                    break;

                case RewardEnum.EnemyInfo5:
                    rewardUnlocked = EnemiesInfoUnlocked[4];
                    break;

                case RewardEnum.EnemyInfo6:
                    rewardUnlocked = EnemiesInfoUnlocked[5];
                    break;

                case RewardEnum.EnemyInfo7:
                    rewardUnlocked = EnemiesInfoUnlocked[6];
                    break;

                case RewardEnum.EnemyInfo8:
                    rewardUnlocked = EnemiesInfoUnlocked[7];
                    break;

                default:
                    break;

            }

            return rewardUnlocked;
        }

        /// <summary>
        /// Resets the progress
        /// </summary>
        public void ResetProgress()
        {
            // Each loop runs to the array's own length rather than the constant, so any array size
            // is cleared in full. The arrays must not be null here, which the constructor and
            // CheckInfoValid ensure.
            for (int i = 0; i < StoryPagesUnlocked.Length; ++i)
            {
                StoryPagesUnlocked[i] = false;
            }

            for (int i = 0; i < PostcardsUnlocked.Length; ++i)
            {
                PostcardsUnlocked[i] = false;
            }

            for (int i = 0; i < EnemiesInfoUnlocked.Length; ++i)
            {
                EnemiesInfoUnlocked[i] = false;
            }
        }
    }
}
