using System.Reflection;
using Microsoft.Xna.Framework.Input;
using EcoFishFrontend;
using EcoFishSetupInfo;
using Graphics;
using Shared.GUI2D;
using Shared.Utils;
using Xunit;
using Screens = EcoFishFrontend.EcoFishFrontendState.ScreenTypes;

namespace EcoFish.Tests
{
    /// <summary>
    /// Played in the running game: options, reset progress, the Extras pages and a tutorial
    /// quit that earns no achievement. Clicks are at the controls' places in the 1280x720 window.
    /// </summary>
    public class OptionsExtrasJobTests
    {
        private static void Open(GameHarness game, int x, int y, Screens screen)
        {
            game.Click(x, y);
            game.RunUntilScreen(screen);
        }

        // Main menu buttons (MainMenuScreen): Options at (0.9, 0.875), Extras at (0.7, 0.675).
        private static void OpenOptions(GameHarness game)
        {
            Open(game, 1150, 630, Screens.OptionsScreen);
        }

        // Extras buttons (ExtrasScreen): Story (0.2, 0.525), Enemies (0.4, 0.425),
        // Postcards (0.6, 0.425), Credits (0.8, 0.525).
        private static void OpenExtras(GameHarness game, int x, int y, Screens screen)
        {
            Open(game, 895, 485, Screens.ExtrasScreen);
            Open(game, x, y, screen);
        }

        // OptionsScreen rows: a combo box at x 0.5 of width 0.3, its arrows just outside it, the
        // rows at heights 0.15, 0.25, 0.35, 0.45 (+ half the row height 0.06).
        private const int LeftArrow = 606, RightArrow = 1056;
        private const int FxRow = 130, MusicRow = 200, TipsRow = 272, ResolutionRow = 345;

        [Fact]
        public void ChangingTheVolumesInOptionsAppliesThemAndSavesThemToOptionsXml()
        {
            using (GameHarness game = new GameHarness())
            {
                game.GoToMainMenu();
                OpenOptions(game);
                // Only the first row has the focus, so a pad's left or right changes one option.
                Assert.Single(new[] { "fxVolume", "musicVolume", "tipsOptions", "screenResolution", "useFullscreen" },
                    name => ((ComboBox)typeof(OptionsScreen).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game.Screen)).Focus);
                // Defaults: music 50, effects 100.
                game.Click(RightArrow, MusicRow);
                game.Click(LeftArrow, FxRow);
                Assert.Equal(0.75f, MusicSelector.Instance.Volume);
                Assert.Equal(0.75f, GUISounds.Volume);

                game.PressKey(Keys.Escape);
                game.RunUntilScreen(Screens.MainMenu);
                OptionsInfo saved = GenericIO<OptionsInfo>.Load(game.SavePath(UserInfo.OptionsFilename));
                Assert.Equal(75, saved.MusicVolume);
                Assert.Equal(75, saved.FXVolume);
            }
        }

        [Fact]
        public void ChoosingNeverForTipsIsSavedAndHidesTheTips()
        {
            using (GameHarness game = new GameHarness())
            {
                game.GoToMainMenu();
                OpenOptions(game);
                // Never, While relevant (the default), Always: one step left is Never.
                game.Click(LeftArrow, TipsRow);
                game.PressKey(Keys.Escape);
                game.RunUntilScreen(Screens.MainMenu);

                Assert.Equal(TipsShowingOptions.Never, GenericIO<OptionsInfo>.Load(game.SavePath(UserInfo.OptionsFilename)).TipsShowing);
                UserInfo user = game.User;
                Assert.False(user.ShowTipsOnLevel(user.LevelRecords[0].LevelName, GameType.NormalGame));
            }
        }

        /// <summary>
        /// Also catches the lost notice: changing another option after the resolution used to
        /// clear it, so the menu came back without the restart message.
        /// </summary>
        [Fact]
        public void ChangingTheResolutionSavesGraphicsSettingsAndShowsTheRestartMessage()
        {
            using (GameHarness game = new GameHarness())
            {
                game.GoToMainMenu();
                OpenOptions(game);
                // 1280x720 -> 1024x768, then another option.
                game.Click(LeftArrow, ResolutionRow);
                game.Click(LeftArrow, FxRow);
                game.PressKey(Keys.Escape);
                game.RunUntilScreen(Screens.GraphicsSettingsChangedMsg);

                GraphicsSettings.SaveInfo saved = GenericIO<GraphicsSettings.SaveInfo>.Load(game.SavePath(GraphicsSettings.SettingsFilename));
                Assert.Equal(1024, saved.ScreenResolutionX);
                Assert.Equal(768, saved.ScreenResolutionY);

                // "Quit game" (0.25, 0.6) ends the game.
                game.Click(320, 432);
                game.RunUntil(() => game.Exited, 300, "game quit");
            }
        }

        [Fact]
        public void ResetProgressClearsRecordsRewardsAndAchievementsAndSavesThem()
        {
            using (GameHarness game = new GameHarness())
            {
                game.GoToMainMenu();
                // Test setup: a played level, a reward and an achievement.
                UserInfo user = game.User;
                user.LevelRecords[0].BestScoreNormal = 500;
                user.LevelRecords[0].StarsNormal = 3;
                user.RewardsInfo.PostcardsUnlocked[0] = true;
                global::EcoFish.AchievementsManager achievements = global::EcoFish.AchievementsManager.AchievementsMgrInstance;
                achievements[global::EcoFish.AchievementType.ScreenCleared].IsAchieved = true;

                OpenOptions(game);
                // "Reset progress" (0.5, 0.7), then "Yes" (0.3, 0.6).
                Open(game, 640, 505, Screens.ConfirmResetProgressScreen);
                Open(game, 383, 432, Screens.MainMenu);

                UserProgressionInfo saved = GenericIO<UserProgressionInfo>.Load(game.SavePath(UserInfo.LevelsInfoFilename));
                Assert.Equal(0, saved.LevelRecords[0].BestScoreNormal);
                Assert.Equal(0, saved.LevelRecords[0].StarsNormal);
                Assert.False(saved.RewardsInfo.PostcardsUnlocked[0]);
                Assert.False(achievements[global::EcoFish.AchievementType.ScreenCleared].IsAchieved);
                // The cleared achievements are saved too, so the reset outlasts a restart.
                Assert.True(game.ConfigHome.WaitForSavedAchievements(list => list.Count == 0));
            }
        }

        [Fact]
        public void StoryPagesOpenWhenUnlockedAndStayShutWhenLocked()
        {
            using (GameHarness game = new GameHarness())
            {
                game.GoToMainMenu();
                game.User.RewardsInfo.StoryPagesUnlocked[1] = true;
                OpenExtras(game, 256, 378, Screens.StoryRewardsScreen);

                // Chapter 3 (0.6, 0.35) is locked: the page stays shut.
                game.Click(768, 250);
                game.RunFrames(30);
                Assert.Equal((int)Screens.StoryRewardsScreen, game.Frontend.ActiveScreenIndex);

                // Chapter 2 (0.4, 0.35) opens; a click goes back.
                Open(game, 512, 250, Screens.ChapterStoryScreen);
                Open(game, 640, 400, Screens.StoryRewardsScreen);
            }
        }

        [Fact]
        public void EnemyInfoPageOpensAndReturns()
        {
            using (GameHarness game = new GameHarness())
            {
                game.GoToMainMenu();
                game.User.RewardsInfo.EnemiesInfoUnlocked[0] = true;
                OpenExtras(game, 512, 306, Screens.EnemyInfoRewardsScreen);
                // First enemy (0.4, 0.1).
                Open(game, 512, 72, Screens.EnemyInfoPageScreen);
                game.PressKey(Keys.Enter);
                game.RunUntilScreen(Screens.EnemyInfoRewardsScreen);
            }
        }

        [Fact]
        public void PostcardOpensAndReturns()
        {
            using (GameHarness game = new GameHarness())
            {
                game.GoToMainMenu();
                game.User.RewardsInfo.PostcardsUnlocked[0] = true;
                OpenExtras(game, 768, 306, Screens.PostcardsRewardsScreen);
                // First postcard (0.25, 0.525).
                Open(game, 320, 378, Screens.PostcardScreen);
                game.PressKey(Keys.Escape);
                game.RunUntilScreen(Screens.PostcardsRewardsScreen);
            }
        }

        [Fact]
        public void CreditsRollAndEscapeGoesBackToTheMenu()
        {
            using (GameHarness game = new GameHarness())
            {
                game.GoToMainMenu();
                OpenExtras(game, 1024, 378, Screens.CreditsScreen);
                game.RunFrames(60);
                game.PressKey(Keys.Escape);
                game.RunUntilScreen(Screens.MainMenu);
            }
        }

        [Fact]
        public void QuittingTheTutorialFromThePauseScreenEarnsNoAchievement()
        {
            using (GameHarness game = new GameHarness())
            {
                game.GoToMainMenu();
                global::EcoFish.AchievementsManager achievements = global::EcoFish.AchievementsManager.AchievementsMgrInstance;
                Assert.False(achievements[global::EcoFish.AchievementType.TutorialFinished].IsAchieved);

                // Play (0.5, 0.475) offers the tutorial to a new player: Yes (0.3, 0.6) starts it.
                Open(game, 640, 342, Screens.StartTutorialScreen);
                game.Click(383, 432);
                game.RunUntil(() => game.GameState != null, 3000, "tutorial loaded");
                game.RunFrames(60);
                // Past the first tutorial page, pause, and back to the menu (0.2, 0.5).
                game.PressKey(Keys.Enter);
                game.RunFrames(30);
                game.PressKey(Keys.Escape);
                game.RunFrames(60);
                game.Click(256, 360);
                game.RunUntil(() => game.Frontend != null, 3000, "menu loaded");

                Assert.False(achievements[global::EcoFish.AchievementType.TutorialFinished].IsAchieved);
            }
        }
    }
}
