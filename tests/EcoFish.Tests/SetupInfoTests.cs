/*
 * Each test works on its own temporary config folder and, where it needs levels, a level manager
 * rebuilt from a freshly written index file. CreateLevels writes that file and reloads the
 * LevelManager singleton; Dispose then removes the folder and destroys the singleton, so no test
 * sees another's levels or saves. The tests check purchases against doubloons, how levels are
 * sorted into normal and treasure lists, star-based unlocking with a save and reload, and volume
 * clamping.
 */
using System;
using System.Collections.Generic;
using System.IO;

using EcoFishSetupInfo;
using Shared.GUI2D;
using Shared.Input;
using Shared.Utils;
using Xunit;

namespace EcoFish.Tests
{
    /// <summary>
    /// The rules of the game's setup info (004) that the shop, the level select and the saves
    /// rest on.
    /// </summary>
    public class SetupInfoTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets a fresh folder.
        /// </summary>
        readonly TempConfigHome configHome = new TempConfigHome();

        public void Dispose()
        {
            configHome.Dispose();
            // LevelManager is process-wide, so it is destroyed here, or the next test would find
            // these levels.
            LevelManager.Destroy();
        }

        /// <summary>
        /// Loads the level manager from an index file of levels at the given positions; the
        /// positions in coinsPositions are treasure levels.
        /// </summary>
        LevelManager CreateLevels(int[] positions, int[] coinsPositions)
        {
            List<LevelDesc> levels = new List<LevelDesc>();
            foreach (int pos in positions)
            {
                LevelDesc level = new LevelDesc();
                level.Name = "Level" + pos;
                level.LevelPosition = pos;
                if (Array.IndexOf(coinsPositions, pos) >= 0)
                    level.FinishingCondition = LevelFinishCondition.CoinsCollected;
                // Only the index copy is saved; no level has a full file of its own.
                levels.Add(level.CreateIndexCopy());
            }
            string file = Path.Combine(configHome.Path, "LevelsIndexes.xml");
            Assert.True(GenericIO<List<LevelDesc>>.Save(levels, file));

            // Destroying first lets LoadAllLevels start from an empty manager, even when a test
            // calls this twice.
            LevelManager.Destroy();
            LevelManager.Create();
            LevelManager.Instance.LoadAllLevels(file);
            return LevelManager.Instance;
        }

        [Fact]
        public void PurchaseNeedsEnoughDoubloons()
        {
            UserEconomy economy = new UserEconomy();
            economy.Credits = 100;
            ItemShoppingInfo hat = new ItemShoppingInfo();
            hat.Name = "Hat";
            hat.Price = 60;
            ItemShoppingInfo glasses = new ItemShoppingInfo();
            glasses.Name = "Glasses";
            glasses.Price = 50;

            // 100 doubloons less the hat's price of 60 leaves 40.
            Assert.True(economy.PurchaseItem(hat));
            Assert.Equal(40, economy.Credits);
            Assert.True(economy.IsItemPurchased("Hat"));

            // Too few doubloons left: nothing changes
            Assert.False(economy.PurchaseItem(glasses));
            Assert.Equal(40, economy.Credits);
            Assert.False(economy.IsItemPurchased("Glasses"));
        }

        [Fact]
        public void LevelManagerSortsAndSplitsLevels()
        {
            // Positions 16 and 17 are treasure levels. That leaves positions 0 to 15 as the 16
            // normal levels, with -1 sorted first.
            LevelManager manager = CreateLevels(new int[] { 5, -1, 0, 17, 3, 2, 1, 4, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 },
                new int[] { 16, 17 });

            Assert.Equal(19, manager.TotalLevels);
            Assert.Equal("Level-1", manager.Levels[0].Name);
            // Negative positions are in no mode; treasure levels only in the coins list
            Assert.Equal(16, manager.TotalNormalGameLevels);
            Assert.Equal(2, manager.TotalCoinsGameLevels);
            Assert.Equal(3, manager.GetNormalGameLevelIndex("Level3"));
            // With no file of its own, a level is played from its index entry.
            Assert.Equal("Level3", manager.GetFullLevel("Level3").Name);
            Assert.Equal(-1, manager.GetNormalGameLevelIndex("Level16"));
            Assert.Equal(1, manager.GetCoinsGameLevelIndex("Level17"));
            // Index 16 is one past the last normal level (0 to 15).
            Assert.Null(manager.GetNormalGameLevel(16));
            // Position 14, the fifteenth normal level, ends a chapter; position 15 starts the
            // next.
            Assert.True(manager.IsFinalChapterLevel("Level14"));
            Assert.False(manager.IsFinalChapterLevel("Level15"));
        }

        [Fact]
        public void LevelRecordsAndStarsAreSavedAndLoadedBack()
        {
            int[] positions = new int[20];
            for (int i = 0; i < positions.Length; ++i)
                positions[i] = i;
            CreateLevels(positions, new int[0]);

            UserInfo user = new UserInfo(InputType.Keyboard);
            // The save folder must lie under the temporary home, or the test would write the real
            // saves.
            Assert.StartsWith(configHome.Path, user.SaveFolder);
            user.LoadUserData();
            Assert.Equal(20, user.LevelRecords.Count);
            Assert.True(user.IsLevelUnlocked("Level14", GameType.NormalGame));
            Assert.False(user.IsLevelUnlocked("Level15", GameType.NormalGame));

            // Three stars in nine levels are enough to open the second chapter
            for (int i = 0; i < 9; ++i)
            {
                LevelUserRecords record = user.GetLevelInfo("Level" + i);
                record.BestScoreNormal = 1000 + i;
                record.StarsNormal = 3;
            }
            // Nine levels at 3 stars each give 27 stars, enough to unlock Level15.
            user.UnlockLevelsAccordingToStars(false);
            Assert.True(user.IsLevelUnlocked("Level15", GameType.NormalGame));
            user.SaveUserData();

            UserInfo loaded = new UserInfo(InputType.Keyboard);
            loaded.LoadUserData();
            Assert.Equal(1008, loaded.GetLevelInfo("Level8").BestScoreNormal);
            // The reloaded totals show the stars were written to disk, not only kept in memory.
            Assert.Equal(27, loaded.ProgressionInfo.TotalStars());
            Assert.True(loaded.IsLevelUnlocked("Level19", GameType.NormalGame));
            Assert.True(loaded.HasPlayedTutorial);
        }

        [Fact]
        public void OptionsVolumesAreClamped()
        {
            // Setting MusicVolume passes the value on to MusicSelector.Instance, so it must exist
            // first.
            MusicSelector.Create(null);
            OptionsInfo options = new OptionsInfo();

            // Values above 100 are clamped to 100, which the music player gets as 1.0. Values
            // below 0 are clamped to 0.
            options.MusicVolume = 150.0f;
            options.FXVolume = -10.0f;

            Assert.Equal(100.0f, options.MusicVolume);
            Assert.Equal(1.0f, MusicSelector.Instance.Volume);
            Assert.Equal(0.0f, options.FXVolume);
            Assert.Equal(0.0f, GUISounds.Volume);
            MusicSelector.Destroy();
        }
    }
}
