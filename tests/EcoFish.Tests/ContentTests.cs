/*
 * Checks that the game's data files load and hang together. The constructor collects the asset
 * names listed in the placeholder file and rebuilds the enemy and level singletons from disk.
 * xUnit makes a new instance for every test, so each test starts from freshly loaded managers, and
 * Dispose destroys them afterwards. The three tests walk the levels and enemies, then the render,
 * sound and particle descriptors of the player and enemies, then the rewards and localized texts,
 * and report any name that does not resolve.
 */
using System;
using System.Collections.Generic;
using System.IO;

using EcoFishSetupInfo;
using Graphics;
using Shared.Localization;
using Shared.Particles;
using Xunit;

namespace EcoFish.Tests
{
    /// <summary>
    /// The data files of Content/ (copied beside the tests, read relative to the working folder
    /// as the game reads them) load through the game's own loaders, and what they name exists:
    /// the enemies the levels place, the particle systems, textures and sounds the descriptors
    /// ask for (Content/Placeholders.txt lists the assets the build writes), and the texts.
    /// </summary>
    public class ContentTests : IDisposable
    {
        /// <summary>
        /// The second field of every placeholder line that has at least two.
        /// </summary>
        readonly HashSet<string> builtAssets = new HashSet<string>();

        public ContentTests()
        {
            foreach (string line in File.ReadAllLines("Content/Placeholders.txt"))
            {
                // Drops everything after '#' and then splits on whitespace: "a b # c" gives ["a",
                // "b"], while blank or comment-only lines give fewer than two fields and are
                // skipped.
                string[] parts = line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length >= 2)
                    builtAssets.Add(parts[1]);
            }

            // Destroy before Create, so a manager left by an earlier test is replaced. The enemy
            // descriptors load before the levels, whose placed enemies the first test expects to
            // carry their EnemyDesc.
            EnemyDescManager.Destroy();
            EnemyDescManager.Create();
            EnemyDescManager.Instance.LoadEnemyDescs();
            LevelManager.Destroy();
            LevelManager.Create();
            LevelManager.Instance.LoadAllLevels();
        }

        public void Dispose()
        {
            EnemyDescManager.Destroy();
            LevelManager.Destroy();
        }

        [Fact]
        public void LevelsLoadInChaptersAndFindTheirEnemies()
        {
            LevelManager levels = LevelManager.Instance;
            // Four chapters of normal levels and one chapter of coin levels.
            Assert.Equal(4 * LevelManager.NumLevelsPerChapter, levels.TotalNormalGameLevels);
            Assert.Equal(LevelManager.NumLevelsPerChapter, levels.TotalCoinsGameLevels);

            foreach (LevelDesc index in levels.Levels)
            {
                // Each entry of Levels is reloaded by name through GetFullLevel, and it is the
                // full level whose enemies and scores are checked.
                LevelDesc level = levels.GetFullLevel(index.Name);
                Assert.NotNull(level);
                Assert.NotEmpty(level.Enemies);
                // Target scores must rise strictly from C to B to A; the level name is the failure
                // message.
                Assert.True(level.TargetScoreC < level.TargetScoreB && level.TargetScoreB < level.TargetScoreA, level.Name);

                bool hasTarget = false;
                int coins = 0;
                foreach (EnemyInstance enemy in level.Enemies)
                {
                    Assert.True(enemy.EnemyDesc != null, level.Name + " places an unknown enemy " + enemy.EnemyName);
                    // Becomes true once any placed enemy has the type the level must see killed.
                    hasTarget |= enemy.EnemyDesc.Type == level.EnemyToKillToFinish;
                    if (enemy.EnemyDesc.Type == EnemyType.Collectable)
                        coins++;
                }
                if (level.FinishingCondition == LevelFinishCondition.KillParticularEnemy)
                    Assert.True(hasTarget, level.Name + " lacks its target");
                // Checked both ways: coin levels must place collectables and other levels must
                // place none.
                Assert.Equal(level.FinishingCondition == LevelFinishCondition.CoinsCollected, coins > 0);
            }

            // the menu background's fish, and the mines the bombers drop
            foreach (string name in new[] { "player", "Wanderer", "Ping Pong" })
                Assert.NotNull(EnemyDescManager.Instance.GetEnemy(name));
            // Every bomber's mine name must resolve to a Mine descriptor; GetEnemy's result is
            // used directly, so an unknown name fails the test too.
            foreach (EnemyDesc desc in EnemyDescManager.Instance.Enemies)
            {
                if (desc.Type == EnemyType.Bomber)
                    Assert.Equal(EnemyType.Mine, EnemyDescManager.Instance.GetEnemy(desc.BomberMineName).Type);
            }
        }

        [Fact]
        public void DescriptorsNameParticleSystemsAndAssetsThatExist()
        {
            FXSystemDescManager fx = new FXSystemDescManager();
            // Loads the descriptors of PondDesc only, which must define exactly one particle
            // system.
            fx.Load(new Type[] { typeof(PondDesc) });
            Assert.Equal(1, fx.NumParticleSystems);
            foreach (ParticleSystemDesc system in fx.ParticleSystems)
                AssertBuilt(system.Texture);

            PlayerSetupInfo player = PlayerSetupInfo.LoadPlayerInfo();
            Assert.True(player.CollisionCircleRadius > 0);
            Assert.NotNull(player.ShoppingItemsInfo.CreditsInfo);
            // renders and responses gather the descriptors of the player, each shop character and
            // each enemy, so the single pass below checks them all.
            List<CharacterRenderDesc> renders = new List<CharacterRenderDesc> { player.RenderDesc };
            List<CharacterEventResponseDesc> responses = new List<CharacterEventResponseDesc>
            {
                player.AreaCoveredEventResponse, player.KilledEventResponse, player.RespawnedEventResponse
            };
            foreach (CharacterShoppingInfo character in player.ShoppingItemsInfo.CharactersInfo)
            {
                CharacterRenderDesc skin;
                // Each shop character needs a skin stored under its own name.
                Assert.True(player.Skins.TryGetValue(character.Name, out skin), character.Name);
                renders.Add(skin);
                AssertBuilt(character.IconFilename);
            }
            foreach (ItemShoppingInfo item in player.ShoppingItemsInfo.ItemsInfo)
            {
                AssertBuilt(item.IconFilename);
                AssertBuilt(item.Item.TextureFilename);
            }
            foreach (EnemyDesc enemy in EnemyDescManager.Instance.Enemies)
            {
                renders.Add(enemy.RenderDesc);
                responses.Add(enemy.WallReboundResponse);
                responses.Add(enemy.DieResponse);
            }

            foreach (CharacterRenderDesc render in renders)
            {
                Assert.NotEmpty(render.Parts);
                foreach (CharacterRenderPartDesc part in render.Parts)
                    AssertBuilt(part.TextureFilename);
            }
            foreach (CharacterEventResponseDesc response in responses)
            {
                // A response may have no sound; only a named one must be built.
                if (!string.IsNullOrEmpty(response.SoundFX.SoundFilename))
                    AssertBuilt(response.SoundFX.SoundFilename);
                // Each particle system a response names must be known to the loaded FX manager.
                foreach (CharacterParticleSystemDesc system in response.ParticleSystems)
                    Assert.NotNull(fx.GetParticleSystemDesc(system.ParticleSystemName));
            }
        }

        [Fact]
        public void RewardsAndTextsLoad()
        {
            RewardsSetupInfo rewards = new RewardsSetupInfo();
            rewards.Load();
            // StoryPage4 unlocks by finishing all levels of the chapter with index 3, and
            // EnemyInfo8 by finishing a level.
            Assert.Equal(RewardObtainingType.FinishAllLevelsOfChapter, rewards.GetRewardInfo(RewardEnum.StoryPage4).UnlockCriteria);
            Assert.Equal(3, rewards.GetRewardInfo(RewardEnum.StoryPage4).ChapterIndex);
            Assert.Equal(RewardObtainingType.FinishLevel, rewards.GetRewardInfo(RewardEnum.EnemyInfo8).UnlockCriteria);

            // Recreated so the texts are loaded fresh for this test.
            LocalizationManager.Destroy();
            LocalizationManager.Create();
            List<string> keys = new List<string> { "ID_LOADING", "ID_COINS_CHAPTER_0", UserCharacterConfig.DefaultSkin };
            // The chapter count is the normal levels divided by the levels per chapter; with the
            // first test's check, that is 4.
            for (int c = 0; c < LevelManager.Instance.TotalNormalGameLevels / LevelManager.NumLevelsPerChapter; c++)
                keys.Add("ID_ADVENTURE_CHAPTER_" + c + "_NAME");
            ShoppingItemsInfo shop = PlayerSetupInfo.LoadPlayerInfo().ShoppingItemsInfo;
            // Shop character and item names double as text keys.
            foreach (CharacterShoppingInfo character in shop.CharactersInfo)
                keys.Add(character.Name);
            foreach (ItemShoppingInfo item in shop.ItemsInfo)
                keys.Add(item.Name);
            foreach (string key in keys)
                Assert.NotEqual(key, LocalizationManager.Instance[key]);
        }

        void AssertBuilt(string assetName)
        {
            Assert.True(builtAssets.Contains(assetName), assetName + " is not in Content/Placeholders.txt");
        }
    }
}
