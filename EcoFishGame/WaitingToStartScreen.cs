/*
 * Shows the overlay before a level starts, telling the player how to start and what the level asks
 * of them. The constructor builds every label from localized text chosen by input type, level
 * finish condition and game type. LoadResources darkens the background, and Update blinks the
 * start prompt. Any key release, left mouse release or gamepad A release goes through OnStartGame,
 * which raises StartGameEvent only while the screen is active.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Shared.GUI2D;
using Shared.Input;
using Shared.Localization;

using EcoFishSetupInfo;

namespace EcoFishGame
{
    public class WaitingToStartScreen : Screen
    {
        /// <summary>
        /// Position within the one-unit blink cycle, kept from 0 up to just below 1 by Update.
        /// </summary>
        float time;
        ShadowTextLabel pressAToStartLabel;
        ShadowTextLabel levelObjectiveLabel;
        ShadowTextLabel timeTrialLabel;
        Label enemyTargetIcon;

        public WaitingToStartScreen(GameSetupInfo setupInfo, SpriteBatch spriteBatch, Rectangle windowRect)
            : base(setupInfo.Content, setupInfo.Graphics, spriteBatch, setupInfo.InputManager, windowRect, "Waiting to Start Screen")
        {
            #region Press "A" to start Label
            String LabelText;
            // The prompt key follows the input type. Every type other than keyboard and touch
            // falls to the A-button key.
            if (setupInfo.User.InputType == InputType.Keyboard)
            {
                LabelText = LocalizationManager.Instance["ID_PRESS_ENTER_TO_START"];
            }
            else if (setupInfo.User.InputType == InputType.Touch)
            {
                LabelText = LocalizationManager.Instance["ID_TOUCH_SCREEN_TO_START"];
            }
            else
            {
                LabelText = LocalizationManager.Instance["ID_PRESS_A_TO_START"];
            }
            pressAToStartLabel = new ShadowTextLabel(this, "Fonts/FrontendBigFont", LabelText,
                                                     Color.White, Color.Black, 2, new Vector2(0.5f, 0.65f), GUILocation.Center);

            AddControl(pressAToStartLabel);
            #endregion

            #region Level Objective Label
            // Stays empty if the finish condition matches no case below, giving a label with no
            // text.
            String levelObjectiveString = "";
            var level = setupInfo.Level;
            switch (level.FinishingCondition)
            {
                case LevelFinishCondition.PercentageFilled:
                    // The fraction becomes a whole percentage, e.g. 0.75 becomes 75. The three
                    // parts are joined with no added spaces, so any spacing must come from the
                    // localized strings.
                    int perc = (int)Math.Round(100 * level.PercentageCoveredToFinish);
                    levelObjectiveString = (LocalizationManager.Instance["ID_FILL"] +
                                            perc.ToString() +
                                            LocalizationManager.Instance["ID_PERC_OF_THE_SCREEN_TO_WIN"]);
                    break;

                case LevelFinishCondition.KillAllEnemies:
                    levelObjectiveString = LocalizationManager.Instance["ID_KILL_ALL_ENEMIES_TO_WIN"];
                    break;

                case LevelFinishCondition.KillParticularEnemy:
                    levelObjectiveString = LocalizationManager.Instance["ID_KILL_A_PARTICULAR_ENEMY_TO_WIN"];
                    // The target icon sits to the right of the objective text at the same vertical
                    // value, 0.35.
                    string enemyTargetIconPath = GetTargetEnemyIcon(level.EnemyToKillToFinish);
                    enemyTargetIcon = new Label(this, enemyTargetIconPath, new Vector2(0.75f, 0.35f), GUILocation.Center);
                    AddControl(enemyTargetIcon);
                    break;

                case LevelFinishCondition.CoinsCollected:
                    levelObjectiveString = LocalizationManager.Instance["ID_COLLECT_ALL_COINS_TO_WIN"];
                    break;
            }

            levelObjectiveLabel = new ShadowTextLabel(this, "Fonts/FrontendBigFont", levelObjectiveString,
                                                      Color.White, Color.Black, 2, new Vector2(0.5f, 0.35f), GUILocation.Center);

            levelObjectiveLabel.Scale = 0.8f;
            AddControl(levelObjectiveLabel);
            #endregion

            #region Time Trial Label
            // Only time-trial games get the extra line. Otherwise timeTrialLabel stays null.
            if (setupInfo.GameType == GameType.TimeTrial)
            {
                timeTrialLabel = new ShadowTextLabel(this, "Fonts/FrontendBigFont", LocalizationManager.Instance["ID_FINISH_LEVEL_BEFORE_TIME_RUNS_OUT"],
                                                     Color.White, Color.Black, 2, new Vector2(0.5f, 0.45f), GUILocation.Center);
                AddControl(timeTrialLabel);
            }
            #endregion
        }

        public override void Activate(InputType inputType)
        {
            base.Activate(inputType);
            // Restarting the blink timer makes the prompt visible as soon as the screen becomes
            // active.
            time = 0.0f;
        }

        public override void LoadResources()
        {
            base.LoadResources();

            base.BackgroundImage = Shared.Graphics.BlankTexture.CreateBlankTexture(base.GraphicsDevice);
            // The blank texture is tinted black at 0.5 alpha, giving a half-transparent
            // background.
            BackgroundImageColorMask = new Color(0, 0, 0, 0.5f);
        }

        protected override void RegisterCallbacks()
        {
            base.RegisterCallbacks();
            // Three input sources can start the game. UnregisterCallbacks removes the same three,
            // which works with new delegate instances because delegates compare by target and
            // method.
            InputManager.KeyReleasedEvent += new OnKeyEvent(OnKeyReleasedEvent);
            InputManager.LeftMouseButtonReleasedEvent += new OnMouseEvent(this.OnLeftMouseButtonReleasedEvent);
            InputManager.AGamePadButtonReleasedEvent += new OnGamePadEvent(OnStartGame);
        }

        protected override void UnregisterCallbacks()
        {
            base.UnregisterCallbacks();
            InputManager.KeyReleasedEvent -= new OnKeyEvent(OnKeyReleasedEvent);
            InputManager.LeftMouseButtonReleasedEvent -= new OnMouseEvent(this.OnLeftMouseButtonReleasedEvent);
            InputManager.AGamePadButtonReleasedEvent -= new OnGamePadEvent(OnStartGame);
        }

        /// <summary>
        /// Raised with no arguments when the player asks to start.
        /// </summary>
        public event InGameScreensDelegate StartGameEvent;

        public override void Update(float elapsedInSecs)
        {
            time += elapsedInSecs;
            // Wrapping keeps time below 1, so the prompt shows for the first half of each cycle
            // and hides for the second. For example, 0.9 plus 0.3 gives 0.2, and the prompt
            // reappears.
            time %= 1.0f;
            pressAToStartLabel.Visible = (time < 0.5f);

            base.Update(elapsedInSecs);
        }

        /// <summary>
        /// Maps an enemy type to its target icon asset path. Unlisted types return an empty string,
        /// which the constructor still passes to a Label.
        /// </summary>
        public static string GetTargetEnemyIcon(EnemyType enemyType)
        {
            switch (enemyType)
            {
                case EnemyType.PingPong:
                    return "Icons/Targets/ErizoObjetivos";
                case EnemyType.Jellyfish:
                    return "Icons/Targets/MedusaObjetivos";
                case EnemyType.Worm:
                    return "Icons/Targets/CangrejoObjetivos";
                case EnemyType.Bomber:
                    return "Icons/Targets/BomberObjetivos";
                case EnemyType.Wanderer:
                    return "Icons/Targets/PulpoObjetivos";
                case EnemyType.Hunter:
                    return "Icons/Targets/HunterObjetivos";
                case EnemyType.Kamikaze:
                    return "Icons/Targets/KamikazeObjetivos";
                default:
                    return "";
            }
        }

        #region Event handling

        /// <summary>
        /// Any released key starts the game, not only the one the prompt names. The key arguments
        /// are dropped.
        /// </summary>
        public void OnKeyReleasedEvent(object sender, KeyEventArgs args)
        {
            OnStartGame(sender, null);
        }


        public override void OnLeftMouseButtonReleasedEvent(object sender, MouseEventArgs args)
        {
            OnStartGame(sender, null);
        }

        public void OnStartGame(object sender, EventArgs args)
        {
            // All three input paths end here, and while the screen is inactive they do nothing.
            if (!Active) return;

            if (StartGameEvent != null) { StartGameEvent(); }                
        }
        #endregion
    }
}
