/*
 * Runs a staged tutorial on top of the normal game. Each stage is set up by a PrepareForStageN
 * method, which resets timing and parts of the game and fills the shared TutorialScreen from
 * localized text and images. It also attaches one player event whose handler only sets
 * currentStageFinished, resets player 0 and puts the InGameUI into its Tutorial state. Update,
 * called every frame, advances to the next stage once that flag is set, replays the current stage
 * after a timeout, and on reaching TutorialFinished records a quit result and raises QuitTutorial.
 * LoadResources must run before Update, because it loads the stage images and prepares the first
 * stage.
 */
using Logic;
using Shared.Localization;
using Microsoft.Xna.Framework;
using EcoFishSetupInfo;

using Microsoft.Xna.Framework.Graphics;

namespace EcoFishGame.Tutorial
{
    public class TutorialManager
    {
        #region Public Properties / Variables / Constants

        /// <summary>
        /// Limit on play time per stage, in the units of the dt given to Update. Once it is
        /// exceeded, the current stage is shown again. Only time spent in the Playing state counts.
        /// </summary>
        public const float MaxTimeInStage = 20.0f;

        #endregion

        #region Private variables
        EcoFishGame game;
        InGameUI inGameUI;

        TutorialScreen tutorialScreen;

        /// <summary>
        /// Stage being taught. Update moves it forward by adding 1 to the enum value.
        /// </summary>
        TutorialStage currentStage;
        /// <summary>
        /// Time accumulated in the current stage. Every PrepareForStageN sets it back to zero.
        /// </summary>
        float timeInStage;

        /// <summary>
        /// Set by the stage event handlers and read by the next Update. Each PrepareForStageN
        /// clears it again.
        /// </summary>
        bool currentStageFinished;

        /// <summary>
        /// Two images per stage for stages 1 to 4, in order: stage n uses indexes 2(n-1) and
        /// 2(n-1)+1.
        /// </summary>
        Texture2D[] tutorialImages;
        #endregion

        #region Public Properties / Variables / Constants / Methods
        public TutorialStage CurrentStage
        {
            get { return currentStage; }
            // Setting the stage does not prepare it. The new value only takes effect when Update
            // next advances, replays or checks for TutorialFinished.
            internal set { currentStage = value; }
        }
        #endregion

        /// <summary>
        /// Only stores collaborators. Nothing is loaded or attached until LoadResources.
        /// </summary>
        public TutorialManager(EcoFishGame game, InGameUI inGameUI, TutorialScreen screen)
        {
            this.game = game;
            this.inGameUI = inGameUI;
            tutorialScreen = screen;
        }

        /// <summary>
        /// Loads the eight stage images and then starts the tutorial at stage 1. Player 0, the
        /// enemies manager, the canvas and the UI must therefore already be usable here.
        /// </summary>
        public void LoadResources()
        {
            var content = game.SetupInfo.Content;

            tutorialImages = new Texture2D[8];

            tutorialImages[0] = content.Load<Texture2D>("Frontend/InGameUI/Tutorial1-1");
            tutorialImages[1] = content.Load<Texture2D>("Frontend/InGameUI/Tutorial1-2");
            tutorialImages[2] = content.Load<Texture2D>("Frontend/InGameUI/Tutorial2-1");
            tutorialImages[3] = content.Load<Texture2D>("Frontend/InGameUI/Tutorial2-2");
            tutorialImages[4] = content.Load<Texture2D>("Frontend/InGameUI/Tutorial3-1");
            tutorialImages[5] = content.Load<Texture2D>("Frontend/InGameUI/Tutorial3-2");
            tutorialImages[6] = content.Load<Texture2D>("Frontend/InGameUI/Tutorial4-1");
            tutorialImages[7] = content.Load<Texture2D>("Frontend/InGameUI/Tutorial4-2");

            PrepareForStage1();
        }

        /// <summary>
        /// Detaches whichever stage handler is still attached, so the manager no longer reacts to
        /// player events.
        /// </summary>
        public void UnloadResources()
        {
            CleanUp();
        }

        #region Event handling
        /// <summary>
        /// Raised from Update once the tutorial has reached TutorialFinished and the quit result
        /// has been written to the setup info. It takes no arguments.
        /// </summary>
        public event InGameScreensDelegate QuitTutorial;
        #endregion

        #region Update
        public void Update(float dt)
        {
            // Time only counts while the player is playing. The period spent in the Tutorial state
            // reading the screen does not use up MaxTimeInStage.
            if(inGameUI.CurrentState == InGameUI.State.Playing)
                timeInStage += dt;

            // A finished stage wins over a timeout in the same update. Handlers are detached
            // before the stage number changes, so the old stage's event cannot finish the new
            // stage.
            if (currentStageFinished)
            {
                CleanUp();
                currentStage += 1;
                PrepareForCurrentStage();
            }
            else if (MustShowTutorialScreenAgain())
            {
                // Replaying the same stage resets timeInStage and shows its screen again. This
                // branch therefore fires at most once per timeout period.
                CleanUp();
                PrepareForCurrentStage();
            }

            // Quitting waits while the UI is in Finished; PrepareForStage6 sets the
            // Tutorial state, so in most cases the quit happens in the same update that reaches
            // the final stage.
            if (currentStage == TutorialStage.TutorialFinished && inGameUI.CurrentState != InGameUI.State.Finished)
            {
                // Nothing here changes currentStage afterwards. This block runs again on any later
                // Update that still sees TutorialFinished and a UI state other than Finished.
                PrepareToQuitTutorial();

                // With no subscribers, the quit result is still written but nothing else happens.
                if (QuitTutorial != null)
                {
                    QuitTutorial();
                }
            }
        }

        #region Private Method / Properties / Variables

        /// <summary>
        /// True only when more than MaxTimeInStage has been played in this stage and player 0 is
        /// not drawing a thread, so a replay never interrupts a thread in progress. For example,
        /// with 20.5 played while a thread is being created, this stays false until the thread
        /// ends.
        /// </summary>
        private bool MustShowTutorialScreenAgain()
        {
            bool tutorialMessageTimedOut = (timeInStage > MaxTimeInStage);
            PlayerManager playerManager = game.PlayerManager;
            bool playerCreatingThread = playerManager.GetPlayer(0).CreatingThread;

            return (tutorialMessageTimedOut && !playerCreatingThread);
        }

        /// <summary>
        /// Calls the prepare method matching currentStage. A stage value with no case here changes
        /// nothing and attaches no handler.
        /// </summary>
        private void PrepareForCurrentStage()
        {
            switch (currentStage)
            {
                case TutorialStage.TapToMove:
                    PrepareForStage1();
                    break;

                case TutorialStage.DrawNewLine:
                    PrepareForStage2();
                    break;

                case TutorialStage.PauseLine:
                    PrepareForStage3();
                    break;

                case TutorialStage.CancelLine:
                    PrepareForStage4();
                    break;

                case TutorialStage.TutorialFinished:
                    PrepareForStage6();
                    break;
            }
        }

        /// <summary>
        /// Removes every stage's handler, not only the current one, so it needs no record of which
        /// stage was active. Removal with a fresh delegate still matches, because delegates compare
        /// equal by target and method.
        /// </summary>
        private void CleanUp()
        {
            UnregisterEventsForStage1();
            UnregisterEventsForStage2();
            UnregisterEventsForStage3();
            UnregisterEventsForStage4();
            UnregisterEventsForStage5();
        }

        /// <summary>
        /// Used when a stage needs an empty play area. Background actors are kept; every other
        /// enemy is killed.
        /// </summary>
        private void RemoveAllEnemies()
        {
            EnemiesManager enemiesManager = game.EnemiesManager;

            if (enemiesManager.CurrState == EnemiesManager.State.CreatingCharacters)
            {
                enemiesManager.CurrState = EnemiesManager.State.Playing;
            }

            for (int i = 0; i < enemiesManager.NumEnemies; ++i)
            {
                //Don´t destroy background actors
                if (!enemiesManager.GetEnemy(i).IsBackgroundActor)
                {
                    enemiesManager.GetEnemy(i).KillEnemyForTutorial();
                }
            }
        }

        private void PrepareToQuitTutorial()
        {
            GameSetupInfo gameSetupInfo = game.SetupInfo;
            // The tutorial always ends as a quit with no score and no stars, and then returns to
            // the level select.
            gameSetupInfo.GameFinishedInfo.FinishReason = EcoFishSetupInfo.GameFinishReason.QuitThroughMenu;
            gameSetupInfo.GameFinishedInfo.GameType = gameSetupInfo.GameType;
            gameSetupInfo.GameFinishedInfo.PlayerScore = 0;
            gameSetupInfo.GameFinishedInfo.NumStars = 0;
            gameSetupInfo.GameFinishedInfo.ScreenAfterGame = EcoFishSetupInfo.ScreenAfterGame.LevelSection;
        }

        /// <summary>
        /// Reads six localized strings whose keys embed the stage number. For example, stage 3
        /// reads ID_TUTORIAL_STAGE3_TITLE and ID_TUTORIAL_STAGE3_LINE1 through
        /// ID_TUTORIAL_STAGE3_LINE5. stage must be at least 1, since a lower value gives a negative
        /// image index.
        /// </summary>
        private void FillTutorialScreenForStage(int stage)
        {

            tutorialScreen.Title = LocalizationManager.Instance["ID_TUTORIAL_STAGE" + stage + "_TITLE"];
            tutorialScreen.Line1 = LocalizationManager.Instance["ID_TUTORIAL_STAGE" + stage + "_LINE1"];
            tutorialScreen.Line2 = LocalizationManager.Instance["ID_TUTORIAL_STAGE" + stage + "_LINE2"];
            tutorialScreen.Line3 = LocalizationManager.Instance["ID_TUTORIAL_STAGE" + stage + "_LINE3"];
            tutorialScreen.Line4 = LocalizationManager.Instance["ID_TUTORIAL_STAGE" + stage + "_LINE4"];
            tutorialScreen.Line5 = LocalizationManager.Instance["ID_TUTORIAL_STAGE" + stage + "_LINE5"];

            if (stage < 5) // Show "doing" screenshot
            {
                tutorialScreen.ShowLabelImages = true;
                // Stage 3 gives offset 4, so images 4 and 5, the Tutorial3 pair, are shown. Only
                // eight images exist, which is why stages from 5 on show none.
                int offset = 2*(stage - 1);
                tutorialScreen.LabelImg1 = tutorialImages[0 + offset];
                tutorialScreen.LabelImg2 = tutorialImages[1 + offset];
            }
            else
            {
                tutorialScreen.ShowLabelImages = false;
            }
        }
        #endregion

        #region Stage1

        /// <summary>
        /// Stage 1 clears enemies but, unlike later stages, does not reset the canvas. It is also
        /// the stage LoadResources starts with.
        /// </summary>
        private void PrepareForStage1()
        {
            currentStageFinished = false;
            timeInStage = 0.0f;
            RemoveAllEnemies();
            FillTutorialScreenForStage1();

            RegisterEventsForStage1();
            game.PlayerManager.GetPlayer(0).Reset();
            // Switching to the Tutorial state comes last. While the UI is not Playing, timeInStage
            // does not grow.
            inGameUI.CurrentState = InGameUI.State.Tutorial;
        }

        private void FillTutorialScreenForStage1()
        {
            FillTutorialScreenForStage(1);
        }

        private void RegisterEventsForStage1()
        {
            Player player = game.PlayerManager.GetPlayer(0);
            player.TouchInputManager.FinishedMovementThroughThreads += new PlayerDelegate(OnFinishedMovementThroughThreads);
        }

        private void UnregisterEventsForStage1()
        {
            Player player = game.PlayerManager.GetPlayer(0);
            player.TouchInputManager.FinishedMovementThroughThreads -= new PlayerDelegate(OnFinishedMovementThroughThreads);
        }

        #region Event Handling

        /// <summary>
        /// Finishes stage 1 when player 0 completes a movement through threads. The stage change
        /// itself waits for the next Update.
        /// </summary>
        public void OnFinishedMovementThroughThreads(object sender)
        {
            currentStageFinished = true;
        }

        #endregion
        #endregion

        #region Stage2

        private void PrepareForStage2()
        {
            currentStageFinished = false;
            timeInStage = 0.0f;
            // Every stage from 2 on starts from a reset canvas.
            game.Canvas.Reset();
            FillTutorialScreenForStage2();

            RegisterEventsForStage2();
            game.PlayerManager.GetPlayer(0).Reset();
            inGameUI.CurrentState = InGameUI.State.Tutorial;
        }

        private void FillTutorialScreenForStage2()
        {
            FillTutorialScreenForStage(2);
        }

        private void RegisterEventsForStage2()
        {
            Player player = game.PlayerManager.GetPlayer(0);
            player.PlayerFilledSpaceEvent += new PlayerDelegate(OnPlayerFilledSpaceEvent);
        }

        private void UnregisterEventsForStage2()
        {
            Player player = game.PlayerManager.GetPlayer(0);
            player.PlayerFilledSpaceEvent -= new PlayerDelegate(OnPlayerFilledSpaceEvent);
        }

        #region Event Handling

        /// <summary>
        /// Finishes stage 2 when player 0 raises its filled-space event.
        /// </summary>
        public void OnPlayerFilledSpaceEvent(object sender)
        {
            currentStageFinished = true;
        }

        #endregion

        #endregion
        
        #region Stage3

        private void PrepareForStage3()
        {
            currentStageFinished = false;
            timeInStage = 0.0f;
            game.Canvas.Reset();
            FillTutorialScreenForStage3();

            RegisterEventsForStage3();
            game.PlayerManager.GetPlayer(0).Reset();
            inGameUI.CurrentState = InGameUI.State.Tutorial;
        }

        private void FillTutorialScreenForStage3()
        {
            FillTutorialScreenForStage(3);
        }

        private void RegisterEventsForStage3()
        {
            Player player = game.PlayerManager.GetPlayer(0);
            player.TouchInputManager.PlayerPausesMovement += new PlayerDelegate(OnPlayerPausesMovement);
        }

        private void UnregisterEventsForStage3()
        {
            Player player = game.PlayerManager.GetPlayer(0);
            player.TouchInputManager.PlayerPausesMovement -= new PlayerDelegate(OnPlayerPausesMovement);
        }

        #region Event Handling

        /// <summary>
        /// Finishes stage 3 when player 0 pauses a movement.
        /// </summary>
        public void OnPlayerPausesMovement(object sender)
        {
            currentStageFinished = true;
        }

        #endregion

        #endregion


        #region Stage4

        private void PrepareForStage4()
        {
            currentStageFinished = false;
            timeInStage = 0.0f;
            game.Canvas.Reset();
            FillTutorialScreenForStage4();

            RegisterEventsForStage4();
            game.PlayerManager.GetPlayer(0).Reset();
            inGameUI.CurrentState = InGameUI.State.Tutorial;
        }

        private void FillTutorialScreenForStage4()
        {
            FillTutorialScreenForStage(4);
        }

        private void RegisterEventsForStage4()
        {
            Player player = game.PlayerManager.GetPlayer(0);
            player.TouchInputManager.PlayerCancelsMovement += new PlayerDelegate(OnPlayerCancelsMovement);
        }

        private void UnregisterEventsForStage4()
        {
            Player player = game.PlayerManager.GetPlayer(0);
            player.TouchInputManager.PlayerCancelsMovement -= new PlayerDelegate(OnPlayerCancelsMovement);
        }

        #region Event Handling

        /// <summary>
        /// Finishes stage 4 when player 0 cancels a movement.
        /// </summary>
        public void OnPlayerCancelsMovement(object sender)
        {
            currentStageFinished = true;
        }

        #endregion

        #endregion

        #region Stage5

        /// <summary>
        /// Besides clearing enemies and the canvas, this stage spawns a power-up and completes when
        /// player 0 acquires one.
        /// </summary>
        private void PrepareForStage5()
        {
            currentStageFinished = false;
            timeInStage = 0.0f;
            game.Canvas.Reset();
            RemoveAllEnemies();

            EnemiesManager enemiesManager = game.EnemiesManager;
            enemiesManager.SpawnPowerUp();

            FillTutorialScreenForStage5();

            RegisterEventsForStage5();
            game.PlayerManager.GetPlayer(0).Reset();
            inGameUI.CurrentState = InGameUI.State.Tutorial;
        }

        private void FillTutorialScreenForStage5()
        {
            FillTutorialScreenForStage(5);
        }

        private void RegisterEventsForStage5()
        {
            Player player = game.PlayerManager.GetPlayer(0);
            player.PlayerAcquiredPowerUpEvent += new PlayerDelegate(OnPlayerAcquiresPowerUp);
        }

        private void UnregisterEventsForStage5()
        {
            Player player = game.PlayerManager.GetPlayer(0);
            player.PlayerAcquiredPowerUpEvent -= new PlayerDelegate(OnPlayerAcquiresPowerUp);
        }

        #region Event Handling

        /// <summary>
        /// Finishes stage 5 once player 0 acquires a power-up.
        /// </summary>
        public void OnPlayerAcquiresPowerUp(object sender)
        {
            currentStageFinished = true;
        }

        #endregion
        #endregion

        #region Stage6

        /// <summary>
        /// No handler is attached here, so currentStageFinished stays false. Update's
        /// TutorialFinished check ends the tutorial instead.
        /// </summary>
        private void PrepareForStage6()
        {
            currentStageFinished = false;
            timeInStage = 0.0f;
            RemoveAllEnemies();
            game.Canvas.Reset();
            FillTutorialScreenForStage6();

            game.PlayerManager.GetPlayer(0).Reset();
            inGameUI.CurrentState = InGameUI.State.Tutorial;
        }

        private void FillTutorialScreenForStage6()
        {
            // Stage 6 shows text only, like every stage above 4.
            FillTutorialScreenForStage(6);
        }

        #endregion
        #endregion
    }
}
