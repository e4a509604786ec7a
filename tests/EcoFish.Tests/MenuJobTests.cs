using System.IO;
using System.Reflection;
using EcoFishFrontend;
using EcoFishSetupInfo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Shared.GUI2D;
using Xunit;
using Screens = EcoFishFrontend.EcoFishFrontendState.ScreenTypes;

namespace EcoFish.Tests
{
    /// <summary>
    /// The menus, played in the running game (GameHarness).
    /// </summary>
    public class MenuJobTests
    {
        #region Helpers
        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>
        /// Main menu Shop, then the shop's button named.
        /// </summary>
        private static void GoToShop(GameHarness game, string shopButton, Screens screen)
        {
            game.ClickButton("shopButton");
            game.RunUntilScreen(Screens.ShopMainScreen);
            game.ClickButton(shopButton);
            game.RunUntilScreen(screen);
        }

        /// <summary>
        /// Clicks entry i of the shop list, then Yes in the "purchase X for N doubloons?" box.
        /// </summary>
        private static void BuyEntry(GameHarness game, int i)
        {
            ListStoreItemsControl list = Field<ListStoreItemsControl>(game.Screen, "listItems");
            Rectangle area = list.GetControlRect();
            game.Click(area.Center.X, area.Y + (int)((i + 0.5f) * list.ItemHeight * 720));
            game.RunFrames(2);
            game.ClickButton("yesButton");
            game.RunFrames(2);
        }

        private static string SavedLevelsInfo(GameHarness game)
        {
            return File.ReadAllText(game.SavePath(UserInfo.LevelsInfoFilename));
        }
        #endregion

        /// <summary>
        /// Left alone, the logo goes on to the main menu after its 4 seconds.
        /// </summary>
        [Fact]
        public void CompanyLogoGoesToTheMainMenuByItself()
        {
            using (GameHarness game = new GameHarness())
            {
                game.RunUntilScreen(Screens.CompanyLogoScreen);
                game.RunFrames(3 * 60);
                Assert.Equal((int)Screens.CompanyLogoScreen, game.Frontend.ActiveScreenIndex);
                game.RunUntilScreen(Screens.MainMenu, 3 * 60);
                Assert.NotNull(game.User);
            }
        }

        /// <summary>
        /// The first start creates the profile, with a record for every level, and saves it
        /// on quitting; the next start loads it.
        /// </summary>
        [Fact]
        public void ProfileCreatedOnFirstStartIsLoadedOnTheNext()
        {
            string levelsInfo;
            using (GameHarness game = new GameHarness())
            {
                game.GoToMainMenu();
                UserInfo user = game.User;
                Assert.All(LevelManager.Instance.NormalGameLevels, level => Assert.NotNull(user.ProgressionInfo.GetLevelInfo(level.Name)));
                Assert.Equal(0, user.EconomyInfo.Credits);
                // Test setup: doubloons as a won level would give them
                user.EconomyInfo.Credits = 250;
                game.Quit();
                levelsInfo = SavedLevelsInfo(game);
            }
            using (GameHarness game = new GameHarness())
            {
                Directory.CreateDirectory(game.SaveFolder);
                File.WriteAllText(game.SavePath(UserInfo.LevelsInfoFilename), levelsInfo);
                game.GoToMainMenu();
                Assert.Equal(250, game.User.EconomyInfo.Credits);
            }
        }

        /// <summary>
        /// "Press Start" (shown only after a sign-in change, which never comes here): Enter
        /// loads the profile again and goes to the main menu; Esc asks to quit.
        /// </summary>
        [Fact]
        public void InitialScreenEnterGoesToTheMainMenuAndEscAsksToQuit()
        {
            using (GameHarness game = new GameHarness())
            {
                game.GoToMainMenu();
                UserInfo before = game.User;
                EcoFishScreen[] screens = Field<EcoFishScreen[]>(game.Frontend, "screens");
                MethodInfo changeScreen = typeof(EcoFishFrontendState).GetMethod("ChangeScreen", BindingFlags.Instance | BindingFlags.NonPublic);
                changeScreen.Invoke(game.Frontend, new object[] { screens[(int)Screens.InitialScreen] });
                game.RunUntilScreen(Screens.InitialScreen);
                game.PressKey(Keys.Enter);
                game.RunUntilScreen(Screens.MainMenu);
                Assert.NotSame(before, game.User);

                changeScreen.Invoke(game.Frontend, new object[] { screens[(int)Screens.InitialScreen] });
                game.RunUntilScreen(Screens.InitialScreen);
                game.RunFrames(15);
                game.PressKey(Keys.Escape);
                game.RunUntilScreen(Screens.ConfirmQuit);
            }
        }

        /// <summary>
        /// Esc on the main menu asks to quit; No goes back to the menu; Yes ends the game,
        /// which saves the profile.
        /// </summary>
        [Fact]
        public void EscAsksToQuitNoGoesBackYesExits()
        {
            using (GameHarness game = new GameHarness())
            {
                game.GoToMainMenu();
                game.PressKey(Keys.Escape);
                game.RunUntilScreen(Screens.ConfirmQuit);
                game.ClickButton("noButton");
                game.RunUntilScreen(Screens.MainMenu);

                game.PressKey(Keys.Escape);
                game.RunUntilScreen(Screens.ConfirmQuit);
                game.ClickButton("yesButton");
                game.RunUntil(() => game.Exited, 5, "the game exits");
                Assert.True(File.Exists(game.SavePath(UserInfo.LevelsInfoFilename)));
            }
        }

        /// <summary>
        /// With no stars Time Trial (100) and Treasure Hunt (50) show the stars they need
        /// and stay shut; with 50 stars Treasure Hunt opens its level select.
        /// </summary>
        [Fact]
        public void GameModeLocksRefuseUntilEnoughStars()
        {
            using (GameHarness game = new GameHarness())
            {
                game.GoToMainMenu();
                game.GoToGameModes();
                ShadowTextLabel label = Field<ShadowTextLabel>(game.Screen, "unlockedLabel");
                game.ClickButton("timeTrialButton");
                Assert.True(label.Visible);
                Assert.StartsWith("100 ", label.Text);
                game.ClickButton("coinsButton");
                Assert.StartsWith("50 ", label.Text);
                game.RunFrames(30);
                Assert.Equal((int)Screens.GameModeScreen, game.Frontend.ActiveScreenIndex);

                // Test setup: 17 levels won with 3 stars, then the unlock the menu runs on loading
                game.GiveStars(17);
                game.ClickButton("timeTrialButton");
                game.RunFrames(30);
                Assert.Equal((int)Screens.GameModeScreen, game.Frontend.ActiveScreenIndex);
                game.ClickButton("coinsButton");
                game.RunUntilScreen(Screens.CoinsLevelSelect);
                Assert.Equal(GameType.CoinsGame, game.StateMachine.GameSetupInfo.GameType);
            }
        }

        /// <summary>
        /// The shop shows the balance; Yes on a character, with enough doubloons,
        /// takes its price, owns it (the entry is shut) and saves.
        /// </summary>
        [Fact]
        public void ShopBuysACharacterWithEnoughDoubloons()
        {
            using (GameHarness game = new GameHarness())
            {
                game.GoToMainMenu();
                game.User.EconomyInfo.Credits = 150;
                GoToShop(game, "shopCharactersButton", Screens.ShopItemsScreen);
                ShadowTextLabel balance = (ShadowTextLabel)typeof(EcoFishScreen)
                    .GetField("creditsLabel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game.Screen);
                Assert.Equal("150", balance.Text);

                BuyEntry(game, 0);
                Assert.Equal(50, game.User.EconomyInfo.Credits);
                Assert.Equal("50", balance.Text);
                Assert.True(game.User.EconomyInfo.IsCharacterPurchased("ID_SKIN_1"));
                Assert.Contains("<string>ID_SKIN_1</string>", SavedLevelsInfo(game));
            }
        }

        /// <summary>
        /// An item is refused with too few doubloons, and bought with enough.
        /// </summary>
        [Fact]
        public void ShopRefusesAnItemWithTooFewDoubloonsAndBuysItWithEnough()
        {
            using (GameHarness game = new GameHarness())
            {
                game.GoToMainMenu();
                UserInfo user = game.User;
                user.EconomyInfo.Credits = 40;
                GoToShop(game, "shopItemsButton", Screens.ShopItemsScreen);
                BuyEntry(game, 0);
                Assert.Equal(40, user.EconomyInfo.Credits);
                Assert.Empty(user.EconomyInfo.ItemsPurchased);

                user.EconomyInfo.Credits = 60;
                BuyEntry(game, 0);
                Assert.Equal(10, user.EconomyInfo.Credits);
                Assert.Equal(new[] { "ID_HAT_1" }, user.EconomyInfo.ItemsPurchased);
                Assert.Contains("<Credits>10</Credits>", SavedLevelsInfo(game));
            }
        }

        /// <summary>
        /// Real money and the Facebook bonus stay stubs: the shop has no credits button,
        /// and the like button is hidden, so a click where it sits gives nothing.
        /// </summary>
        [Fact]
        public void RealMoneyAndFacebookStubsGiveNothing()
        {
            using (GameHarness game = new GameHarness())
            {
                game.GoToMainMenu();
                game.ClickButton("shopButton");
                game.RunUntilScreen(Screens.ShopMainScreen);
                Assert.Null(Field<ButtonWithText>(game.Screen, "buyCreditsButton"));
                game.ClickButton("shopCharactersButton");
                game.RunUntilScreen(Screens.ShopItemsScreen);
                Assert.False(Field<Button>(game.Screen, "likeOnFacebookButton").Visible);
                game.Click(640, 72);
                game.RunFrames(5);
                Assert.Equal(0, game.User.EconomyInfo.Credits);
                Assert.False(game.User.EconomyInfo.LikedUsOnFacebookAlready);
            }
        }

        /// <summary>
        /// Configure player cycles through the owned skin and hat; the choice is the
        /// config the game's player is built from, saved with the profile when the menu is left.
        /// </summary>
        [Fact]
        public void DressingUpWearsOwnedSkinAndHatAndIsSaved()
        {
            using (GameHarness game = new GameHarness())
            {
                game.GoToMainMenu();
                UserInfo user = game.User;
                // Test setup: a skin and a hat bought earlier
                user.EconomyInfo.CharactersPurchased.Add("ID_SKIN_1");
                user.EconomyInfo.ItemsPurchased.Add("ID_HAT_1");
                GoToShop(game, "configPlayerButton", Screens.ConfigurePlayerScreen);
                game.ClickButton("characterButton");
                game.ClickButton("hatButton");
                Assert.Equal("ID_SKIN_1", user.CharacterConfig.CurrentSkin);
                Assert.Equal("ID_HAT_1", user.CharacterConfig.HatItem);
                Assert.Equal(UserCharacterConfig.DefaultItem, user.CharacterConfig.FaceItem);

                PlayerSetupInfo player = game.StateMachine.GameSetupInfo.PlayerSetupInfo;
                CharacterRenderDesc skin;
                player.Skins.TryGetValue("ID_SKIN_1", out skin);
                Assert.Same(skin, user.CharacterConfig.GetSkin(player));
                Assert.Equal("ID_HAT_1", user.CharacterConfig.GetHatItem(player).Name);

                game.ClickButton("backButton");
                game.RunUntilScreen(Screens.MainMenu);
                game.Quit();
                Assert.Contains("<HatItem>ID_HAT_1</HatItem>", SavedLevelsInfo(game));
            }
        }
    }
}
