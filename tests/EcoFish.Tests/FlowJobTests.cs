using System.Collections;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using EcoFishFrontend;
using EcoFishGame;
using EcoFishGame.Tutorial;
using EcoFishSetupInfo;
using Logic;
using Xunit;
using Screens = EcoFishFrontend.EcoFishFrontendState.ScreenTypes;

namespace EcoFish.Tests
{
    /// <summary>
    /// Played in the running game (GameHarness): the tutorial, the modes, tips, pause, restart,
    /// quit, winning and losing, and the game-to-menu hand-off. In-game screens are not menu
    /// screens, so their buttons are clicked at their places in the 1280x720 window: pause Back
    /// (0.2, 0.5), Restart (0.5, 0.5), Resume (0.8, 0.5); lose Back (0.25, 0.9); win Back
    /// (0.175, 0.9), Next (0.825, 0.9).
    /// </summary>
    public class FlowJobTests
    {
        private static InGameUI UI(GameHarness game)
        {
            return game.Level.InGameUI;
        }

        /// <summary>
        /// Main menu → Play → (first run: no tutorial) → the mode's button → its chapter picker →
        /// the first chapter → the level's button, and waits for the level to be loaded.
        /// </summary>
        private static void StartLevel(GameHarness game, string modeButton, int level = 0)
        {
            game.GoToGameModes();
            game.ClickButton(modeButton);
            Screens picker = modeButton == "coinsButton" ? Screens.CoinsLevelSelect : Screens.NormalLevelSelect;
            // Adventure shows the first story page once, before its chapter picker.
            game.RunUntil(() => game.Frontend != null && game.Screen.State == Shared.GUI2D.Screen.ScreenState.Normal
                                && (game.Frontend.ActiveScreenIndex == (int)picker
                                    || game.Frontend.ActiveScreenIndex == (int)Screens.ChapterStoryScreen), what: "chapter picker");
            if (game.Frontend.ActiveScreenIndex == (int)Screens.ChapterStoryScreen)
            {
                game.PressKey(Keys.Enter);
                game.RunUntilScreen(picker);
            }
            game.PressKey(Keys.Enter);
            game.RunUntilScreen(Screens.MapSelect);
            ClickLevelButton(game, level);
            game.RunUntil(() => game.GameState != null, 3000, "level loaded");
        }

        /// <summary>
        /// Clicks the middle of the map's level button.
        /// </summary>
        private static void ClickLevelButton(GameHarness game, int level)
        {
            LevelButton[] buttons = (LevelButton[])typeof(MapSelectScreen)
                .GetField("levelButtons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game.Screen);
            game.ClickButton(buttons[level], "level button " + level);
        }

        /// <summary>
        /// From the level's first screen (tips or waiting to start) to playing.
        /// </summary>
        private static void Play(GameHarness game)
        {
            if (UI(game).CurrentState == InGameUI.State.HelpScreen)
                game.PressKey(Keys.Enter);
            Assert.Equal(InGameUI.State.WaitingToStart, UI(game).CurrentState);
            game.RunFrames(30);
            game.PressKey(Keys.Enter);
            Assert.Equal(InGameUI.State.Playing, UI(game).CurrentState);
        }

        private static TutorialStage Stage(GameHarness game)
        {
            return UI(game).TutorialManager.CurrentStage;
        }

        /// <summary>
        /// A tap on the sea. The gesture manager reads the real mouse (Mouse.GetState), which the
        /// harness does not drive, so its tap goes straight to the handler it calls.
        /// </summary>
        private static void Tap(GameHarness game)
        {
            game.Level.PlayerManager.GetPlayer(0).TouchInputManager.OnTapGesture(null, new Shared.Input.GestureEventArgs { X = 640, Y = 400 });
            game.RunFrames(2);
        }

        [Fact]
        public void TheTutorialPlayedToItsEndReturnsToTheMenuAndIsNotOfferedAgain()
        {
            using (GameHarness game = new GameHarness())
            {
                game.GoToMainMenu();
                game.ClickButton("playButton");
                game.RunUntilScreen(Screens.StartTutorialScreen);
                game.ClickButton("yesButton");
                game.RunUntil(() => game.GameState != null, what: "tutorial loaded");
                Assert.True(game.StateMachine.GameSetupInfo.IsTutorial);

                // Stage 1: left idle past its time, its tips show again; then a click on the edge
                // sends the fish there.
                Assert.Equal(InGameUI.State.Tutorial, UI(game).CurrentState);
                game.PressKey(Keys.Enter);
                Assert.Equal(InGameUI.State.Playing, UI(game).CurrentState);
                game.RunUntil(() => UI(game).CurrentState == InGameUI.State.Tutorial, 1500, "stage 1 shown again");
                Assert.Equal(TutorialStage.TapToMove, Stage(game));
                game.PressKey(Keys.Enter);
                // Touches within 0.05 s of the fish's input coming back are dropped.
                game.RunFrames(10);
                game.Click(1100, 4);
                game.RunUntil(() => Stage(game) == TutorialStage.DrawNewLine, what: "stage 2");

                // Stage 2: swimming to a clicked point does not end it; Ctrl and the arrows draw a
                // thread that closes an area.
                game.PressKey(Keys.Enter);
                game.RunFrames(10);
                Vector2 start = game.Level.PlayerManager.GetPlayer(0).ActorPos;
                game.Click(1100, 4);
                game.RunFrames(120);
                Assert.Equal(TutorialStage.DrawNewLine, Stage(game));
                Assert.True(Vector2.Distance(start, game.Level.PlayerManager.GetPlayer(0).ActorPos) > 100);
                game.HoldKeys(Keys.LeftControl, Keys.Down);
                game.RunFrames(40);
                game.ReleaseKeys(Keys.Down);
                game.HoldKeys(Keys.Right);
                game.RunFrames(40);
                game.ReleaseKeys(Keys.Right);
                game.HoldKeys(Keys.Up);
                game.RunUntil(() => Stage(game) == TutorialStage.PauseLine, what: "stage 3");
                game.ReleaseKeys(Keys.LeftControl, Keys.Up);

                // Stage 3: a tap while the fish swims to a clicked point stops it.
                game.PressKey(Keys.Enter);
                game.RunFrames(10);
                game.Click(4, 700);
                game.RunFrames(40);
                Tap(game);
                game.RunUntil(() => Stage(game) == TutorialStage.CancelLine, what: "stage 4");

                // Stage 4: a double tap cancels the move, which ends the tutorial.
                game.PressKey(Keys.Enter);
                game.RunFrames(10);
                game.Click(900, 716);
                game.RunFrames(40);
                Tap(game);
                Tap(game);
                game.RunUntilScreen(Screens.NormalLevelSelect);
                Assert.Equal(GameFinishReason.QuitThroughMenu, game.StateMachine.GameSetupInfo.GameFinishedInfo.FinishReason);

                // Its achievement is earned, shown and kept.
                Assert.True(global::EcoFish.AchievementsManager.AchievementsMgrInstance[global::EcoFish.AchievementType.TutorialFinished].IsAchieved);
                IList shown = (IList)typeof(Shared.GUI2D.NotificationsLayer).GetField("notifications", BindingFlags.Instance | BindingFlags.NonPublic)
                    .GetValue(Shared.GUI2D.NotificationsLayer.Instance);
                Assert.NotEmpty(shown);
                Assert.True(game.ConfigHome.WaitForSavedAchievements(list => list.Contains(global::EcoFish.AchievementType.TutorialFinished)));

                // Back in the main menu, Play goes straight to the game modes.
                game.PressKey(Keys.Escape);
                game.RunUntilScreen(Screens.GameModeScreen);
                game.PressKey(Keys.Escape);
                game.RunUntilScreen(Screens.MainMenu);
                game.ClickButton("playButton");
                game.RunUntilScreen(Screens.GameModeScreen);
            }
        }

        [Fact]
        public void TimeTrialOpensAtOneHundredStarsAndRunningOutOfTimeLosesTheLevel()
        {
            using (GameHarness game = new GameHarness())
            {
                game.GoToMainMenu();
                game.GiveStars(34);
                Assert.True(game.User.IsChapterUnlocked(GameType.TimeTrial, 0));

                LevelDesc level = LevelManager.Instance.NormalGameLevels[0];
                int targetTime = level.TargetTime;
                // A short clock for the test; the level list is shared by the process.
                level.TargetTime = 2;
                try
                {
                    StartLevel(game, "timeTrialButton");
                    Assert.Equal(GameType.TimeTrial, game.Level.GameType);
                    Play(game);
                    float timeLeft = game.Level.TimeLeft;
                    game.RunFrames(30);
                    Assert.True(game.Level.TimeLeft < timeLeft);
                    game.RunUntil(() => UI(game).LoseScreen.Active, what: "lose screen");
                    Assert.Equal(GameFinishReason.PlayerLoses, game.StateMachine.GameSetupInfo.GameFinishedInfo.FinishReason);
                }
                finally
                {
                    level.TargetTime = targetTime;
                }
            }
        }

        [Fact]
        public void TreasureHuntShowsTipsFirstAndCollectingEveryCoinWinsIt()
        {
            using (GameHarness game = new GameHarness())
            {
                game.GoToMainMenu();
                game.GiveStars(17);
                StartLevel(game, "coinsButton");
                Assert.Equal(GameType.CoinsGame, game.Level.GameType);

                // The level's tips come first, then the waiting-to-start screen.
                Assert.Equal(InGameUI.State.HelpScreen, UI(game).CurrentState);
                Play(game);

                // Five coins, alive from the start: (200, 100), (300, -60), (0, 160), (-200, 120)
                // and (-300, -40). The fish takes those its threads enclose or it swims through.
                EnemiesManager enemies = game.Level.EnemiesManager;
                Player fish = game.Level.PlayerManager.GetPlayer(0);
                game.RunUntil(() => fish.CurrentState == Player.State.Playing, what: "enemies in");
                Assert.Equal(5, enemies.NumCollectables);
                Assert.Equal(5, enemies.NumCollectablesAlive);

                // Down from x = 50: the smaller right side, with two coins, is enclosed.
                DrawThread(game, Keys.Right, 50, Keys.Down);
                Assert.Equal(3, enemies.NumCollectablesAlive);
                // Up from x = 0 and down from x = -200: the fish swims through a coin each time.
                DrawThread(game, Keys.Left, 0, Keys.Up);
                DrawThread(game, Keys.Left, -200, Keys.Down);
                Assert.Equal(1, enemies.NumCollectablesAlive);
                Assert.Equal(InGameUI.State.Playing, UI(game).CurrentState);

                // Up from x = -300, through the last coin.
                game.SwimTo(Keys.Left, -300);
                game.HoldKeys(Keys.LeftControl, Keys.Up);
                game.RunUntil(() => UI(game).WinScreen.Active, what: "win screen");
                Assert.True(game.User.GetLevelInfo("Treasure 1").BestScoreCoinsGame > 0);
            }
        }

        /// <summary>
        /// Swims along the border with alongKey to x, then draws a thread with Control and
        /// acrossKey until it closes an area.
        /// </summary>
        private static void DrawThread(GameHarness game, Keys alongKey, float x, Keys acrossKey)
        {
            game.SwimTo(alongKey, x);
            int covered = game.Level.Canvas.CoveredArea;
            game.HoldKeys(Keys.LeftControl, acrossKey);
            game.RunUntil(() => game.Level.Canvas.CoveredArea > covered, maxFrames: 300, what: "area closed");
            game.ReleaseKeys(Keys.LeftControl, acrossKey);
        }

        [Fact]
        public void PauseShowsThePauseScreenAndResumeGoesOnPlaying()
        {
            using (GameHarness game = new GameHarness())
            {
                game.GoToMainMenu();
                StartLevel(game, "normalGameButton");
                Play(game);

                game.PressKey(Keys.Escape);
                Assert.Equal(InGameUI.State.Paused, UI(game).CurrentState);
                Assert.True(UI(game).PauseScreen.Active);
                float elapsed = game.Level.TimeElapsed;
                game.RunFrames(30);
                Assert.Equal(elapsed, game.Level.TimeElapsed);

                game.RunUntil(() => UI(game).PauseScreen.State == Shared.GUI2D.Screen.ScreenState.Normal, what: "pause screen shown");
                game.Click(1024, 360);
                Assert.Equal(InGameUI.State.Playing, UI(game).CurrentState);
                game.RunFrames(30);
                Assert.True(game.Level.TimeElapsed > elapsed);
            }
        }

        [Fact]
        public void RestartFromThePauseScreenReloadsTheLevel()
        {
            using (GameHarness game = new GameHarness())
            {
                game.GoToMainMenu();
                StartLevel(game, "normalGameButton");
                Play(game);
                EcoFishGame.EcoFishGame first = game.Level;

                game.PressKey(Keys.Escape);
                game.RunUntil(() => UI(game).PauseScreen.State == Shared.GUI2D.Screen.ScreenState.Normal, what: "pause screen shown");
                game.Click(640, 360);
                game.RunUntil(() => game.GameState != null && game.Level != first, what: "level reloaded");
                Assert.Equal("Level 1", game.StateMachine.GameSetupInfo.LevelName);
                Assert.Equal(InGameUI.State.WaitingToStart, UI(game).CurrentState);
            }
        }

        [Fact]
        public void QuitFromThePauseScreenReturnsToTheMainMenuWithoutARecord()
        {
            using (GameHarness game = new GameHarness())
            {
                game.GoToMainMenu();
                StartLevel(game, "normalGameButton");
                Play(game);

                game.PressKey(Keys.Escape);
                game.RunUntil(() => UI(game).PauseScreen.State == Shared.GUI2D.Screen.ScreenState.Normal, what: "pause screen shown");
                game.Click(256, 360);
                game.RunUntilScreen(Screens.MainMenu);
                Assert.Equal(ScreenAfterGame.MainMenu, game.StateMachine.GameSetupInfo.GameFinishedInfo.ScreenAfterGame);
                Assert.Equal(0, game.User.GetLevelInfo("Level 1").BestScoreNormal);
            }
        }

        [Fact]
        public void WinningALevelSavesItsRecordAndNextPlaysTheFollowingLevel()
        {
            using (GameHarness game = new GameHarness())
            {
                game.GoToMainMenu();
                StartLevel(game, "normalGameButton");
                Play(game);

                // The level's own finish check, as when the fish has covered enough of the sea.
                UI(game).WinGame();
                Assert.True(UI(game).WinScreen.Active);
                GameFinishedInfo info = game.StateMachine.GameSetupInfo.GameFinishedInfo;
                Assert.Equal(GameFinishReason.PlayerWins, info.FinishReason);

                // The record, stars and doubloons are saved in LevelsInfo.xml.
                UserInfo saved = new UserInfo(Shared.Input.InputType.Keyboard);
                saved.LoadUserData();
                LevelUserRecords record = saved.GetLevelInfo("Level 1");
                Assert.Equal(info.PlayerScore, record.BestScoreNormal);
                Assert.Equal(info.NumStars, record.StarsNormal);
                Assert.Equal(UserInfo.GetCreditsFromScore(info.PlayerScore), saved.EconomyInfo.Credits);

                // Next (Enter) loads the following level of the list.
                game.RunFrames(5);
                game.PressKey(Keys.Enter);
                if (game.GameState != null && UI(game).WinScreen.Active)
                    game.PressKey(Keys.Enter);
                game.RunUntil(() => game.GameState != null && game.StateMachine.GameSetupInfo.LevelName == "Level 2",
                              what: "next level");
            }
        }

        [Fact]
        public void WinningTheLastLevelOfAChapterShowsItsStoryAndUnlocksTheNextPage()
        {
            using (GameHarness game = new GameHarness())
            {
                game.GoToMainMenu();
                StartLevel(game, "normalGameButton", 14);
                Assert.Equal("Level 15", game.StateMachine.GameSetupInfo.LevelName);
                Play(game);

                UI(game).WinGame();
                game.RunFrames(5);
                game.Click(1056, 648);
                if (game.GameState != null && UI(game).WinScreen.Active)
                    game.Click(1056, 648);
                game.RunUntilScreen(Screens.ChapterStoryScreen);
                Assert.Equal(1, game.StateMachine.GameSetupInfo.LevelSet);
                // The next chapter's story page is unlocked and saved at once.
                UserInfo saved = new UserInfo(Shared.Input.InputType.Keyboard);
                saved.LoadUserData();
                Assert.True(saved.RewardsInfo.StoryPagesUnlocked[1]);

                game.PressKey(Keys.Enter);
                game.RunUntilScreen(Screens.NormalLevelSelect);
            }
        }

        [Fact]
        public void LosingTheLastLifeShowsTheLoseScreenAndBackReturnsToTheLevelSelect()
        {
            using (GameHarness game = new GameHarness())
            {
                game.GoToMainMenu();
                StartLevel(game, "normalGameButton");
                Play(game);

                // Each life ends as when an enemy hits the fish.
                Player player = game.Level.PlayerManager.GetPlayer(0);
                BaseEnemy enemy = game.Level.EnemiesManager.GetEnemy(0);
                game.RunUntil(() =>
                {
                    if (player.CurrentState == Player.State.Playing)
                        player.KillPlayer(Player.KillReason.EnemyHitPlayer, player.Pos, enemy);
                    return UI(game).LoseScreen.Active;
                }, what: "lose screen");
                Assert.Equal(0, player.LivesLeft);

                game.RunFrames(5);
                game.Click(320, 648);
                game.RunUntilScreen(Screens.NormalLevelSelect);
                Assert.Equal(0, game.User.GetLevelInfo("Level 1").BestScoreNormal);
            }
        }

        /// <summary>
        /// The hand-off: the menu opens on the screen that GameFinishedInfo.ScreenAfterGame names.
        /// </summary>
        [Fact]
        public void TheMenuOpensOnTheScreenThatTheGameNamed()
        {
            using (GameHarness game = new GameHarness())
            {
                game.GoToMainMenu();
                GameSetupInfo setup = game.StateMachine.GameSetupInfo;
                Assert.Equal((int)Screens.InitialScreen, ScreenAfter(game, ScreenAfterGame.InitialScreen, GameType.NormalGame));
                Assert.Equal((int)Screens.MainMenu, ScreenAfter(game, ScreenAfterGame.MainMenu, GameType.NormalGame));
                Assert.Equal((int)Screens.NormalLevelSelect, ScreenAfter(game, ScreenAfterGame.LevelSection, GameType.TimeTrial));
                Assert.Equal((int)Screens.CoinsLevelSelect, ScreenAfter(game, ScreenAfterGame.LevelSection, GameType.CoinsGame));
                Assert.Equal((int)Screens.SurvivalChapterFinishedScreen, ScreenAfter(game, ScreenAfterGame.SurvivalChapterFinishedScreen, GameType.Survival));
                int levelSet = setup.LevelSet;
                Assert.Equal((int)Screens.ChapterStoryScreen, ScreenAfter(game, ScreenAfterGame.ChapterFinishedScreen, GameType.NormalGame));
                Assert.Equal(levelSet + 1, setup.LevelSet);
            }
        }

        private static int ScreenAfter(GameHarness game, ScreenAfterGame screen, GameType gameType)
        {
            EcoFishFrontendState frontend = game.Frontend;
            frontend.Deactivate(null);
            game.StateMachine.GameSetupInfo.GameType = gameType;
            game.StateMachine.GameSetupInfo.GameFinishedInfo.ScreenAfterGame = screen;
            frontend.Activate(null);
            return frontend.ActiveScreenIndex;
        }
    }
}
