using System.IO;
using Microsoft.Xna.Framework.Input;
using EcoFishFrontend;
using EcoFishSetupInfo;
using Shared.GUI2D;
using Xunit;

namespace EcoFish.Tests
{
    /// <summary>
    /// The start-up session, played in the running game (GameHarness).
    /// </summary>
    public class SessionJobTests
    {
        /// <summary>
        /// Launch → the loading bar runs to 100% → the company logo → a key skips it →
        /// the main menu, with the profile "User" set up; quitting saves it.
        /// </summary>
        [Fact]
        public void LaunchShowsLoadingThenLogoAndAKeyGoesToTheMainMenu()
        {
            using (GameHarness game = new GameHarness())
            {
                Assert.True(game.Loading);
                game.RunUntil(() => !game.Loading, what: "loading finished");
                Assert.Equal(100f, game.LoadingScreen.ProgressManager.FinishPercentage);

                Assert.IsType<CompanyLogoScreen>(game.Screen);
                Assert.Null(game.User);
                game.RunUntilScreen(EcoFishFrontendState.ScreenTypes.CompanyLogoScreen);
                game.PressKey(Keys.Enter);
                // The key starts the change at once; the logo alone would stay for 4 seconds.
                Assert.NotEqual(Screen.ScreenState.Normal, game.Screen.State);
                game.RunUntilScreen(EcoFishFrontendState.ScreenTypes.MainMenu);

                UserInfo user = game.User;
                Assert.Equal("User", user.Name);
                Assert.False(user.HasPlayedTutorial);

                game.Quit();
                Assert.True(File.Exists(game.SavePath(UserInfo.OptionsFilename)));
                Assert.True(File.Exists(game.SavePath(UserInfo.LevelsInfoFilename)));
            }
        }
    }
}
