using Microsoft.Xna.Framework.Input;
using EcoFishFrontend;
using EcoFishGame;
using Logic;
using Xunit;
using Screens = EcoFishFrontend.EcoFishFrontendState.ScreenTypes;

namespace EcoFish.Tests
{
    /// <summary>
    /// Played in the running game (GameHarness): level 1 of the first chapter
    /// (a 1000x562 canvas, the fish starting at the middle of the top border, one Ping Pong at
    /// (200, 100) heading down-right). The fish swims 3 units per 1/60 s frame.
    /// </summary>
    public class PlayJobTests
    {
        private static Player Fish(GameHarness game)
        {
            return game.Level.PlayerManager.GetPlayer(0);
        }

        private static float Covered(GameHarness game)
        {
            return (float)game.Level.Canvas.CoveredArea / game.Level.Canvas.TotalArea;
        }

        /// <summary>
        /// Main menu → Play → no tutorial → Adventure → story page → chapter → a click on level 1, then Enter
        /// on the waiting-to-start screen.
        /// </summary>
        private static void StartLevelOne(GameHarness game)
        {
            game.GoToMainMenu();
            game.GoToGameModes();
            game.ClickButton("normalGameButton");
            game.RunUntilScreen(Screens.ChapterStoryScreen);
            game.PressKey(Keys.Enter);
            game.RunUntilScreen(Screens.NormalLevelSelect);
            game.PressKey(Keys.Enter);
            game.RunUntilScreen(Screens.MapSelect);
            // Level 1's button, top left of the grid.
            game.Click(256, 216);
            game.RunUntil(() => game.GameState != null, maxFrames: 4000, what: "level loaded");
            Assert.Equal(InGameUI.State.WaitingToStart, game.Level.InGameUI.CurrentState);
            game.RunFrames(30);
            game.PressKey(Keys.Enter);
            Assert.Equal(InGameUI.State.Playing, game.Level.InGameUI.CurrentState);
            game.RunUntil(() => Fish(game).CurrentState == Player.State.Playing, what: "enemies in");
        }

        [Fact]
        public void ThreadsDrawnWithControlCoverTheEnemySideKillingItAndFillingSeventyPercentWins()
        {
            using (GameHarness game = new GameHarness())
            {
                StartLevelOne(game);
                BaseEnemy pingPong = game.Level.EnemiesManager.GetEnemy(0);

                // Along the top border to x = 50, then Control and Down draw a thread to the
                // bottom border: the right side (450 wide, with the enemy) is the smaller one.
                game.SwimTo(Keys.Right, 50);
                game.HoldKeys(Keys.LeftControl, Keys.Down);
                game.RunFrames(60);
                Assert.True(Fish(game).CreatingThread);
                Assert.Equal(0, game.Level.Canvas.CoveredArea);
                game.RunUntil(() => game.Level.Canvas.CoveredArea > 0, maxFrames: 300, what: "area closed");
                game.ReleaseKeys(Keys.LeftControl, Keys.Down);
                Assert.False(Fish(game).CreatingThread);
                Assert.InRange(Covered(game), 0.44f, 0.46f);
                Assert.True(pingPong.Dead);
                Assert.True(Fish(game).Score > 0);
                Assert.Equal(3, Fish(game).LivesLeft);

                // Along the bottom to x = -230 and up: the left 270 of the 550 left is covered too.
                game.SwimTo(Keys.Left, -230);
                game.HoldKeys(Keys.LeftControl, Keys.Up);
                game.RunUntil(() => game.Level.InGameUI.WinScreen.Active, maxFrames: 300, what: "win screen");
                game.ReleaseKeys(Keys.LeftControl, Keys.Up);
                Assert.True(Covered(game) >= 0.7f);
            }
        }

        [Fact]
        public void DraggingTheMouseFromTheFishToTheBorderDrawsAThreadThatCoversAnArea()
        {
            using (GameHarness game = new GameHarness())
            {
                StartLevelOne(game);

                // The fish is at the top middle, window (640, 0); world units are 1.28 pixels.
                game.MoveMouse(640, 4);
                game.SetLeftButton(true);
                for (int y = 20; y <= 200; y += 20)
                {
                    game.MoveMouse(640, y);
                    game.RunFrames(5);
                }
                Assert.True(Fish(game).CreatingThread);
                for (int x = 600; x >= 0; x -= 40)
                {
                    game.MoveMouse(x, 200);
                    game.RunFrames(5);
                }
                game.SetLeftButton(false);
                game.RunUntil(() => game.Level.Canvas.CoveredArea > 0, maxFrames: 600, what: "area closed");
                Assert.False(Fish(game).CreatingThread);
            }
        }
    }
}
