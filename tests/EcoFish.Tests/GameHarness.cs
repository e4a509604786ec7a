using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using EcoFishFrontend;
using EcoFishGame;
using EcoFishSetupInfo;
using Xunit;

namespace EcoFish.Tests
{
    /// <summary>
    /// Runs the real game as Program.Main starts it (graphics settings, then EcoFish) on the X
    /// display in DISPLAY, one fixed step per frame, with saves in a fresh temporary folder.
    /// Input: the game polls its InputManager each frame as usual, which reads the keys and the
    /// mouse that the test holds (InputManager.PollKeyboard/PollMouse) instead of the devices.
    /// Each test makes its own game (using), so it starts at launch with a fresh profile; games
    /// made one after another in one process run fine.
    /// </summary>
    public sealed class GameHarness : IDisposable
    {
        public const int DefaultMaxFrames = 1200;

        public global::EcoFish.EcoFish Game { get; private set; }

        /// <summary>
        /// The temporary XDG_CONFIG_HOME; the game saves into its EcoFish folder (SaveFolder).
        /// </summary>
        public TempConfigHome ConfigHome { get; } = new TempConfigHome();

        /// <summary>
        /// True once the game has exited (its Exiting event).
        /// </summary>
        public bool Exited { get; private set; }

        public string SaveFolder
        {
            get { return Path.Combine(ConfigHome.Path, "EcoFish"); }
        }

        /// <summary>
        /// The path of a save file of the game (e.g. UserInfo.LevelsInfoFilename).
        /// </summary>
        public string SavePath(string file)
        {
            return Path.Combine(SaveFolder, file);
        }

        public EcoFishStateMachine StateMachine
        {
            get { return Game.StateMachine; }
        }

        /// <summary>
        /// True while the loading screen runs (a state loads on a background worker).
        /// </summary>
        public bool Loading
        {
            get { return StateMachine.Loading; }
        }

        public LoadingScreen LoadingScreen
        {
            get { return (LoadingScreen)LoadingScreenField.GetValue(StateMachine); }
        }

        /// <summary>
        /// The menu state while it is the active one and loaded, else null.
        /// </summary>
        public EcoFishFrontendState Frontend
        {
            get { return Loading ? null : StateMachine.ActiveState as EcoFishFrontendState; }
        }

        /// <summary>
        /// The game state while it is the active one and loaded, else null.
        /// </summary>
        public EcoFishGameState GameState
        {
            get { return Loading ? null : StateMachine.ActiveState as EcoFishGameState; }
        }

        /// <summary>
        /// The menu's active screen (null during a load or in game).
        /// </summary>
        public EcoFishScreen Screen
        {
            get { return Frontend == null ? null : Frontend.ActiveScreen; }
        }

        /// <summary>
        /// The profile (null until the menu has loaded it).
        /// </summary>
        public UserInfo User
        {
            get { return StateMachine.GameSetupInfo.User; }
        }

        /// <summary>
        /// The level being played (the game state's game).
        /// </summary>
        public EcoFishGame.EcoFishGame Level
        {
            get { return GameState.Game; }
        }

        // The keyboard and mouse the game polls each frame, in place of the real devices.
        private readonly List<Keys> heldKeys = new List<Keys>();
        private MouseState mouse = new MouseState(640, 360, 0, ButtonState.Released, ButtonState.Released,
                                                  ButtonState.Released, ButtonState.Released, ButtonState.Released);

        private static readonly FieldInfo LoadingScreenField =
            typeof(EcoFishStateMachine).GetField("loadingScreen", BindingFlags.Instance | BindingFlags.NonPublic);

        private static readonly MethodInfo RunQueuedGraphicsWork = typeof(Microsoft.Xna.Framework.Game).Assembly
            .GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

        public GameHarness()
        {
            // The data files are read as Content/... from the working folder; the test output
            // holds them and the built placeholders (EcoFish.Tests.csproj copies them).
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);

            // The game makes its singletons once (Create keeps one made before); those of an
            // earlier game are dropped so that each game starts as in a new process.
            Shared.Localization.LocalizationManager.Destroy();
            global::EcoFish.AchievementsManager.Destroy();
            EcoFishSetupInfo.EnemyDescManager.Destroy();
            EcoFishSetupInfo.LevelManager.Destroy();
            EcoFishSetupInfo.RewardsSetupInfo.Destroy();

            Graphics.GraphicsSettings.LoadGraphicsSettings();
            Game = new global::EcoFish.EcoFish();
            Game.Exiting += (sender, args) => Exited = true;
            // The test window may never have focus: no sleeping as an inactive window would.
            Game.InactiveSleepTime = TimeSpan.Zero;
            // One fixed step per frame, also for the Low detail level (variable step there).
            Game.IsFixedTimeStep = true;
            // The first frame opens the window, loads the content and starts the loading worker.
            RunFrames(1);
            Game.InputManager.PollKeyboard = () => new KeyboardState(heldKeys.ToArray());
            Game.InputManager.PollMouse = () => mouse;
        }

        /// <summary>
        /// Quits as the game does (EcoFish.Quit; the next frame unloads the content and the
        /// states, and the menu saves the profile).
        /// </summary>
        public void Quit()
        {
            Game.Quit();
            RunFrames(1);
            Assert.True(Exited, "The game did not exit");
        }

        /// <summary>
        /// Quits if the game still runs, then disposes it as Program.Main does.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (!Exited)
                {
                    Game.Quit();
                    RunFrames(1);
                }
            }
            finally
            {
                Game.Dispose();
                ConfigHome.Dispose();
            }
        }

        #region Frames

        /// <summary>
        /// Runs n frames, each one Update of the game's fixed step and one Draw.
        /// </summary>
        public void RunFrames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                // With no time left over, Tick waits one step and then updates once.
                Game.ResetElapsedTime();
                Game.RunOneFrame();
                // The rest of one turn of MonoGame's own loop (SdlGamePlatform.RunLoop): run the
                // graphics work that other threads (the loading worker) queued for this one.
                // While a state loads, the worker queues one piece at a time: give it a few
                // turns per frame so a level loads in fewer frames.
                bool loading = !Exited && StateMachine != null && Loading;
                for (int turn = 0; turn < (loading ? 20 : 1); turn++)
                {
                    RunQueuedGraphicsWork.Invoke(null, null);
                    if (loading)
                        System.Threading.Thread.Sleep(1);
                }
            }
        }

        /// <summary>
        /// Runs frames until done() holds (checked before each frame); fails after maxFrames.
        /// </summary>
        public void RunUntil(Func<bool> done, int maxFrames = DefaultMaxFrames, string what = "condition")
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done())
                    return;
                RunFrames(1);
            }
            Assert.True(done(), "Not reached within " + maxFrames + " frames: " + what);
        }

        /// <summary>
        /// Runs until the menu shows the given screen and it has finished its transition.
        /// </summary>
        public void RunUntilScreen(EcoFishFrontendState.ScreenTypes screen, int maxFrames = DefaultMaxFrames)
        {
            RunUntil(() => Frontend != null && Frontend.ActiveScreenIndex == (int)screen
                           && Screen.State == Shared.GUI2D.Screen.ScreenState.Normal,
                     maxFrames, "screen " + screen);
        }

        /// <summary>
        /// From launch: waits for the logo, skips it with a key and waits for the main menu.
        /// </summary>
        public void GoToMainMenu()
        {
            RunUntilScreen(EcoFishFrontendState.ScreenTypes.CompanyLogoScreen);
            PressKey(Keys.Enter);
            RunUntilScreen(EcoFishFrontendState.ScreenTypes.MainMenu);
        }

        /// <summary>
        /// Main menu Play; a first run offers the tutorial first, answered No.
        /// </summary>
        public void GoToGameModes()
        {
            ClickButton("playButton");
            RunUntilScreen(EcoFishFrontendState.ScreenTypes.StartTutorialScreen);
            ClickButton("noButton");
            RunUntilScreen(EcoFishFrontendState.ScreenTypes.GameModeScreen);
        }

        #endregion

        #region Profile

        /// <summary>
        /// Gives the profile stars (3 on levels 1..count of the normal list, with a score) and
        /// unlocks what they open, as wins would.
        /// </summary>
        public void GiveStars(int count)
        {
            for (int i = 0; i < count; i++)
            {
                LevelUserRecords record = User.GetLevelInfo(LevelManager.Instance.NormalGameLevels[i].Name);
                record.BestScoreNormal = 60000;
                record.StarsNormal = 3;
            }
            User.UnlockLevelsAccordingToStars(false);
        }

        #endregion

        #region Input

        /// <summary>
        /// Holds the keys down from the next frame on (e.g. LeftControl and an arrow to draw a
        /// thread), until ReleaseKeys.
        /// </summary>
        public void HoldKeys(params Keys[] keys)
        {
            foreach (Keys key in keys)
                if (!heldKeys.Contains(key))
                    heldKeys.Add(key);
        }

        public void ReleaseKeys(params Keys[] keys)
        {
            foreach (Keys key in keys)
                heldKeys.Remove(key);
        }

        /// <summary>
        /// A key held for one frame and released in the next (the game acts on the release).
        /// </summary>
        public void PressKey(Keys key)
        {
            HoldKeys(key);
            RunFrames(1);
            ReleaseKeys(key);
            RunFrames(1);
        }

        /// <summary>
        /// Holds Left or Right until the level's fish has swum along a thread to x.
        /// </summary>
        public void SwimTo(Keys key, float x)
        {
            Logic.Player fish = Level.PlayerManager.GetPlayer(0);
            HoldKeys(key);
            RunUntil(() => key == Keys.Right ? fish.Pos.X >= x : fish.Pos.X <= x, what: "fish at x " + x);
            ReleaseKeys(key);
        }

        /// <summary>
        /// Moves the pointer (window coordinates, 1280x720) and runs one frame (hover).
        /// </summary>
        public void MoveMouse(int x, int y)
        {
            mouse = new MouseState(x, y, 0, mouse.LeftButton, ButtonState.Released, ButtonState.Released,
                                   ButtonState.Released, ButtonState.Released);
            RunFrames(1);
        }

        /// <summary>
        /// Sets the left button from the next frame on, until changed again.
        /// </summary>
        public void SetLeftButton(bool pressed)
        {
            mouse = new MouseState(mouse.X, mouse.Y, 0, pressed ? ButtonState.Pressed : ButtonState.Released,
                                   ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
        }

        /// <summary>
        /// Moves the pointer to (x, y) (one frame of hover), presses the left button for one frame
        /// and releases it in the next.
        /// </summary>
        public void Click(int x, int y)
        {
            MoveMouse(x, y);
            SetLeftButton(true);
            RunFrames(1);
            SetLeftButton(false);
            RunFrames(1);
        }

        /// <summary>
        /// Clicks the middle of a button of the menu's active screen, named by its field in the
        /// screen's class (e.g. "playButton" of MainMenuScreen).
        /// </summary>
        public void ClickButton(string buttonField)
        {
            ClickButton((Shared.GUI2D.Button)Screen.GetType()
                .GetField(buttonField, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Screen),
                buttonField);
        }

        /// <summary>
        /// Clicks the middle of a button (e.g. a map's LevelButton); name is for the failure message.
        /// </summary>
        public void ClickButton(Shared.GUI2D.Button button, string name = "The button")
        {
            // The button's hit area, found by sampling the window every 4 pixels.
            Rectangle area = Rectangle.Empty;
            for (int y = 0; y < global::Graphics.GraphicsSettings.DefaultScreenResolutionY; y += 4)
                for (int x = 0; x < global::Graphics.GraphicsSettings.DefaultScreenResolutionX; x += 4)
                    if (button.PointInButton(x, y))
                        area = area == Rectangle.Empty ? new Rectangle(x, y, 1, 1) : Rectangle.Union(area, new Rectangle(x, y, 1, 1));
            Assert.True(area != Rectangle.Empty, name + " is not in the window");
            Click(area.Center.X, area.Center.Y);
        }

        #endregion
    }
}
