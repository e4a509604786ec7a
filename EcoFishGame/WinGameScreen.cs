/*
 * Shows the end-of-level win screen, counts the game score, reward and survival total up from
 * zero, and then reveals the action buttons and star rating. Activate resets the counters, hides
 * the buttons and stars, clears the dimming mask and plays applause. Each Update then raises one
 * counter at a time and fades the backdrop toward its target alpha. SetFinalScores ends the
 * count-up. Key, mouse, gamepad and button input all lead to the three action handlers: the first
 * input during the count-up only skips to the final values, and a later input raises the matching
 * screen event. TotalScore, Reward, TopScore, SurvivalTotalScore and NumStars are read by
 * Activate, Update and SetFinalScores, so they should be set before the screen is activated.
 */
using System;
using EcoFishSetupInfo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Shared.GUI2D;
using Shared.Graphics;
using Shared.Input;
using Shared.Localization;
using Shared.ResourceManagement;

namespace EcoFishGame
{
    public class WinGameScreen : Screen
    {
        public const string ApplauseSoundFilename = "Sounds/applause";

        public const float TargetBackgroundAlpha = 0.35f;

        public const float TimeToReachTargetBackgroundAlpha = 2.0f;

        /// <summary>
        /// Points added per whole elapsed millisecond. Update truncates elapsed time to whole
        /// milliseconds, so a 16.6 ms frame counts as 16 ms and adds 640 points, and a frame
        /// shorter than 1 ms adds nothing.
        /// </summary>
        private const int NumPointsAddedPerMSecond = 40;
        
        private GameSetupInfo setupInfo;

        private ShadowTextLabel scoreGameTextLabel;

        private ShadowTextLabel scoreSurvivalTotalTextLabel;

        private ShadowTextLabel rewardTextLabel;

        private Label doubloonIcon;

        private ShadowTextLabel scoreGameLabel;

        private ShadowTextLabel scoreSurvivalTotalLabel;

        private ShadowTextLabel rewardLabel;

        private ShadowTextLabel beatenTopScoreLabel;

        private ShadowTextLabel topScoreLabel;

        private Label[] ratingLabels = new Label[4];

        private Button backButton;

        private Button retryButton;

        private Button nextButton;

        private Texture2D starEmpty;

        private Texture2D starFull;

        /// <summary>
        /// The three curr fields hold the values shown during the count-up. Activate resets them,
        /// and each one climbs toward its matching public property.
        /// </summary>
        private int currGameScore = 0;

        private int currReward = 0;

        private int currSurvivalTotalScore = 0;

        /// <summary>
        /// While false, Update keeps counting, and any action input skips straight to
        /// SetFinalScores instead of leaving the screen. SetFinalScores is the only place that sets
        /// it to true.
        /// </summary>
        private bool finishedUpdatingScores = false;

        /// <summary>
        /// Target for the game score count-up. Activate compares it with TopScore to decide whether
        /// the new-high-score label is enabled.
        /// </summary>
        public int TotalScore { get; set; }

        /// <summary>
        /// Target for the survival count-up. Outside Survival games Activate sets it to 0, so that
        /// phase of the count-up is skipped.
        /// </summary>
        public int SurvivalTotalScore { get; set; }

        public int Reward { get; set; }

        public int TopScore { get; set; }

        /// <summary>
        /// Passed to GameConstants.ConvertRatingToStars, which decides which of the three stars
        /// show as full.
        /// </summary>
        public int NumStars { get; set; }

        /// <summary>
        /// Builds every label, icon and button once. Positions are Vector2 pairs between 0 and 1,
        /// and titles come from LocalizationManager by string ID. Value labels start at "0" and are
        /// filled in by Update and SetFinalScores.
        /// </summary>
        public WinGameScreen(GameSetupInfo setupInfo, SpriteBatch spriteBatch, Microsoft.Xna.Framework.Rectangle windowRect)
            : base(setupInfo.Content, setupInfo.Graphics, spriteBatch, setupInfo.InputManager, windowRect, "Win Screen")
        {
            this.setupInfo = setupInfo;

            string scoreLabelFont = "Fonts/FrontendBigFont";
            string titleLabelFont = "Fonts/FrontendVeryBigFont";
            
            ShadowTextLabel winLabel =
                new ShadowTextLabel(this, titleLabelFont, LocalizationManager.Instance["ID_YOU_WIN"], Color.White, Color.Black, 2,
                                    new Vector2(0.5f, 0.15f), GUILocation.Center);
            AddControl(winLabel);

            scoreGameTextLabel =
                new ShadowTextLabel(this, scoreLabelFont, LocalizationManager.Instance["ID_GAME_SCORE"], Color.White,
                                Color.Black, 2, new Vector2(0.2f, 0.3f));
            scoreGameLabel =
                new ShadowTextLabel(this, scoreLabelFont, "0", Color.White, Color.Black, 2, new Vector2(0.6f, 0.3f),
                                    GUILocation.TopLeft);
            rewardTextLabel =
                new ShadowTextLabel(this, scoreLabelFont, LocalizationManager.Instance["ID_REWARD"], Color.White, Color.Black, 2,
                                new Vector2(0.2f, 0.4f));
            rewardLabel =
                new ShadowTextLabel(this, scoreLabelFont, "0", Color.White, Color.Black, 2, new Vector2(0.6f, 0.4f), GUILocation.TopLeft);
                
            // Placed just right of and below the reward value's position at (0.6, 0.4).
            doubloonIcon =
                    new Label(this, "Icons/Doubloon_Small", new Vector2(0.61f, 0.41f));

            scoreSurvivalTotalTextLabel =
                new ShadowTextLabel(this, scoreLabelFont, LocalizationManager.Instance["ID_SURVIVAL_TOTAL_SCORE"], Color.White,
                                Color.Black, 2, new Vector2(0.15f, 0.5f));
            scoreSurvivalTotalLabel =
                new ShadowTextLabel(this, scoreLabelFont, "0", Color.White, Color.Black, 2, new Vector2(0.6f, 0.5f),
                                    GUILocation.TopLeft);

            AddControl(scoreGameTextLabel);
            AddControl(scoreGameLabel);
            AddControl(scoreSurvivalTotalTextLabel);
            AddControl(scoreSurvivalTotalLabel);
            AddControl(rewardTextLabel);
            AddControl(rewardLabel);
            AddControl(doubloonIcon);
            
            beatenTopScoreLabel =
                new ShadowTextLabel(this, scoreLabelFont, LocalizationManager.Instance["ID_NEW_HIGH_SCORE"], Color.White, Color.Black, 2,
                                new Vector2(0.5f, 0.25f), GUILocation.Center);
            ShadowTextLabel topScoreTextLabel =
                new ShadowTextLabel(this, scoreLabelFont, LocalizationManager.Instance["ID_TOP_SCORE"], Color.White, Color.Black, 2,
                                new Vector2(0.2f, 0.65f));
            topScoreLabel =
                new ShadowTextLabel(this, scoreLabelFont, "0", Color.White, Color.Black, 2, new Vector2(0.6f, 0.65f),
                                    GUILocation.TopLeft);
            
            AddControl(beatenTopScoreLabel);
            AddControl(topScoreTextLabel);
            AddControl(topScoreLabel);

            // All three stars start with the full-star image. SetFinalScores swaps in the loaded
            // starFull or starEmpty texture for each one.
            ratingLabels[0] =
                new Label(this, "Frontend/Labels/StarFull", 
                          new Vector2(0.7f, 0.475f), GUILocation.Center);
            ratingLabels[1] =
                new Label(this, "Frontend/Labels/StarFull", 
                          new Vector2(0.8f, 0.475f), GUILocation.Center);
            ratingLabels[2] =
                new Label(this, "Frontend/Labels/StarFull", 
                          new Vector2(0.9f, 0.475f), GUILocation.Center);
                          
            // The controls are added in the order 0, 2, 1, so the larger middle star is added
            // last.
            AddControl(ratingLabels[0]);
            AddControl(ratingLabels[2]);
            AddControl(ratingLabels[1]);
	        // Star sizes scale with window width against 1280. For example, at 1920 wide the
	        // factor is 1.5, so the side stars get scale 1.125 and the middle star gets 2.25.
	        float scaleFactor = windowRect.Width / 1280.0f;
	        ratingLabels[0].Scale = 0.75f * scaleFactor;
	        ratingLabels[1].Scale = 1.5f * scaleFactor;
	        ratingLabels[2].Scale = 0.75f * scaleFactor;

            // Each button takes three texture names. The second and third names are the same
            // pressed image.
            string[] backButtonTextures = new string[3] { "Frontend/Buttons/iconoAtras", "Frontend/Buttons/iconoAtrasPressed", "Frontend/Buttons/iconoAtrasPressed" };
            string[] retryButtonTextures = new string[3] { "Frontend/Buttons/iconoReplay", "Frontend/Buttons/iconoReplaypressed", "Frontend/Buttons/iconoReplaypressed"  };
            string[] nextButtonTextures = new string[3] { "Frontend/Buttons/iconoSiguiente", "Frontend/Buttons/iconoSiguientepressed", "Frontend/Buttons/iconoSiguientepressed"  };
            
            backButton = new Button(this, backButtonTextures, new Vector2(0.175f, 0.9f), GUILocation.Center);
            retryButton = new Button(this, retryButtonTextures, new Vector2(0.5f, 0.9f), GUILocation.Center);
            nextButton = new Button(this, nextButtonTextures, new Vector2(0.825f, 0.9f), GUILocation.Center);

            AddControl(backButton);
            AddControl(retryButton);
            AddControl(nextButton);
        }
   
        /// <summary>
        /// Resets the screen for a new result, so it can be shown again after an earlier win. All
        /// counters restart, and the buttons and stars stay hidden until SetFinalScores runs.
        /// </summary>
        public override void Activate(InputType inputType)
        {
            this.finishedUpdatingScores = false;
            topScoreLabel.Text = TopScore.ToString();

            this.currGameScore = 0;
            this.currReward = 0;
            // The high-score label is enabled only when the two values are equal. For example,
            // TopScore 500 and TotalScore 500 show it, while 600 and 500 do not.
            this.beatenTopScoreLabel.Enabled = this.TopScore == this.TotalScore;

            if (this.setupInfo.GameType == GameType.Survival && this.setupInfo.SurvivalInfo != null)
            {
                // In Survival games, the survival counter starts from SurvivalInfo.TotalScore
                // rather than from 0, and then climbs to SurvivalTotalScore.
                this.currSurvivalTotalScore = this.setupInfo.SurvivalInfo.TotalScore;
                this.scoreSurvivalTotalLabel.Enabled = true;
                this.scoreSurvivalTotalTextLabel.Enabled = true;
            }
            else
            {
                this.scoreSurvivalTotalLabel.Enabled = false;
                this.scoreSurvivalTotalTextLabel.Enabled = false;
                this.currSurvivalTotalScore = 0;
                // With both values at 0, Update's survival branch can never run, so the count-up
                // ends right after the reward.
                this.SurvivalTotalScore = 0;
            }

            // Hiding the buttons and disabling them together keeps them from being drawn or
            // clicked during the count-up.
            this.backButton.Visible = false;
            this.retryButton.Visible = false;
            this.nextButton.Visible = false;

            this.backButton.Enabled = false;
            this.retryButton.Enabled = false;
            this.nextButton.Enabled = false;

            this.ratingLabels[0].Visible = false;
            this.ratingLabels[1].Visible = false;
            this.ratingLabels[2].Visible = false;

            // remove shadow background
            BackgroundImageColorMask = new Color(0f, 0f, 0f, 0f);

            // The base activation is called only after all the state above has been reset.
            base.Activate(inputType);

            // play sound effect
            if (SoundFXManager.Instance.SoundAvailable(ApplauseSoundFilename))
            {
                SoundEffect soundEffect = SoundFXManager.Instance[ApplauseSoundFilename];

                // play sound
                float adjustedSoundEffectsVolume = setupInfo.User.Options.FXVolume / 100.0f;
                // FXVolume is divided by 100 on the line above, so a setting of 80 plays at 0.8.
                // The clamp keeps out-of-range settings within SoundEffect's 0 to 1 volume range.
                adjustedSoundEffectsVolume = MathHelper.Clamp(adjustedSoundEffectsVolume, 0.0f, 1.0f);
                // Plays with no pitch shift and centred pan.
                soundEffect.Play(adjustedSoundEffectsVolume, 0.0f, 0.0f);
            }
        }

        public override void LoadResources()
        {
            base.LoadResources();

            // A blank texture tinted by BackgroundImageColorMask dims the scene behind the screen.
            // The 0.35 alpha set here is overwritten with 0 in Activate and then faded back in by
            // Update.
            BackgroundImage = BlankTexture.CreateBlankTexture(GraphicsDevice);
            BackgroundImageColorMask = new Color(0f, 0f, 0f, TargetBackgroundAlpha);

            starEmpty = ContentManager.Load<Texture2D>("Frontend/Labels/StarEmpty");
            starFull = ContentManager.Load<Texture2D>("Frontend/Labels/StarFull");
        }

        /// <summary>
        /// Gamepad B and Start map to going back, Y to playing again, and A to the next level. B
        /// and Start fire on release, while Y and A fire on press. Each subscription here has a
        /// matching removal in UnregisterCallbacks, and the two lists must stay paired.
        /// </summary>
        protected override void RegisterCallbacks()
        {
            base.RegisterCallbacks();

            InputManager.LeftMouseButtonReleasedEvent += OnLeftMouseButtonReleasedEvent;
            InputManager.KeyReleasedEvent += OnKeyReleasedEvent;
            InputManager.BGamePadButtonReleasedEvent += OnGoBackToMenu;
            InputManager.StartGamePadButtonReleasedEvent += OnGoBackToMenu;
            InputManager.YGamePadButtonPressedEvent += OnPlayAgain;
            InputManager.AGamePadButtonPressedEvent += OnGoToNextLevel;

            this.backButton.ButtonPressedEvent += this.OnGoBackToMenu;
            this.retryButton.ButtonPressedEvent += this.OnPlayAgain;
            this.nextButton.ButtonPressedEvent += this.OnGoToNextLevel;
        }

        protected override void UnregisterCallbacks()
        {
            base.UnregisterCallbacks();

            InputManager.LeftMouseButtonReleasedEvent -= OnLeftMouseButtonReleasedEvent;
            InputManager.KeyReleasedEvent -= OnKeyReleasedEvent;
            InputManager.BGamePadButtonReleasedEvent -= OnGoBackToMenu;
            InputManager.StartGamePadButtonReleasedEvent -= OnGoBackToMenu;
            InputManager.YGamePadButtonPressedEvent -= OnPlayAgain;
            InputManager.AGamePadButtonPressedEvent -= OnGoToNextLevel;

            this.backButton.ButtonPressedEvent -= this.OnGoBackToMenu;
            this.retryButton.ButtonPressedEvent -= this.OnPlayAgain;
            this.nextButton.ButtonPressedEvent -= this.OnGoToNextLevel;
        }

        /// <summary>
        /// These three events are raised only after the count-up has finished. Each one is checked
        /// for null, so raising it with no subscriber does nothing.
        /// </summary>
        public event InGameScreensDelegate GoBackToMenuEvent;

        public event InGameScreensDelegate PlayAgainEvent;

        public event InGameScreensDelegate PlayNextLevelEvent;

        /// <summary>
        /// Only one counter moves per frame, in a fixed order: game score first, then reward at a
        /// tenth of the speed, then survival total. The labels are written before the increment, so
        /// they show the previous frame's value. When all three counters reach their targets,
        /// SetFinalScores writes the exact totals. For example, a 16 ms frame adds 640 to the score
        /// or 64 to the reward.
        /// </summary>
        public override void Update(float elapsedInSecs)
        {
            if (!this.finishedUpdatingScores)
            {
                int scoreIncrease = (int)(elapsedInSecs * 1000) * NumPointsAddedPerMSecond;
                this.scoreGameLabel.Text = this.currGameScore.ToString();
                this.rewardLabel.Text = this.currReward.ToString();
                this.scoreSurvivalTotalLabel.Text = this.currSurvivalTotalScore.ToString();

                if (this.currGameScore < this.TotalScore)
                {
                    this.currGameScore = Math.Min(this.TotalScore, this.currGameScore + scoreIncrease);
                }
                else if (this.currReward < this.Reward)
                {
                    // add reward 10x slower
                    this.currReward = Math.Min(this.Reward, this.currReward + scoreIncrease/10);
                }
                else if (this.currSurvivalTotalScore < this.SurvivalTotalScore)
                {
                    this.currSurvivalTotalScore = Math.Min(this.SurvivalTotalScore, this.currSurvivalTotalScore + scoreIncrease);
                }
                else
                {
                    this.SetFinalScores();
                }
            }

            // up-shadow background
            Color bgColor = this.BackgroundImageColorMask;
            // 89 is TargetBackgroundAlpha as a byte (0.35 × 255 = 89.25, stored as 89). Once the
            // mask reaches it, the fade stops.
            if (bgColor.A < 89)
            {
                // Alpha rises by 0.35/2 per second, so it reaches 0.35 in about 2 seconds. At 60
                // fps this is about 0.0029 per frame, capped by Math.Min on the next lines.
                float alphaStep = elapsedInSecs * TargetBackgroundAlpha / TimeToReachTargetBackgroundAlpha;
                Vector4 v = this.BackgroundImageColorMask.ToVector4();
                v.W = Math.Min(TargetBackgroundAlpha, v.W + alphaStep);
                this.BackgroundImageColorMask = new Color(v);
            }

            base.Update(elapsedInSecs);
        }

        /// <summary>
        /// Shows the exact target values and ends the count-up. It is called from Update when the
        /// count completes, or early from any action handler. The next button appears in every
        /// mode, while back, retry and the stars appear only outside Survival games.
        /// </summary>
        private void SetFinalScores()
        {
            this.scoreGameLabel.Text = TotalScore.ToString();
            this.rewardLabel.Text = Reward.ToString();
            this.scoreSurvivalTotalLabel.Text = SurvivalTotalScore.ToString();
            this.nextButton.Visible = true;
            this.nextButton.Enabled = true;

            if (this.setupInfo.GameType != EcoFishSetupInfo.GameType.Survival)
            {
                this.backButton.Visible = true;
                this.retryButton.Visible = true;

                this.backButton.Enabled = true;
                this.retryButton.Enabled = true;
            }

            if (this.setupInfo.GameType != EcoFishSetupInfo.GameType.Survival)
            {
	            this.ratingLabels[0].Visible = true;
    	        this.ratingLabels[1].Visible = true;
        	    this.ratingLabels[2].Visible = true;

	            // Only the first three entries of the returned array are read, one for each star
	            // label.
	            bool[] starsEnabled = EcoFishSetupInfo.GameConstants.ConvertRatingToStars(NumStars);

	            if (starsEnabled[0])
	            	ratingLabels[0].Texture = starFull;
	            else
	            	ratingLabels[0].Texture = starEmpty;

	            if (starsEnabled[1])
	            	ratingLabels[1].Texture = starFull;
	            else
	            	ratingLabels[1].Texture = starEmpty;

	            if (starsEnabled[2])
	            	ratingLabels[2].Texture = starFull;
	            else
	            	ratingLabels[2].Texture = starEmpty;
            }
            else
            {
                // In Survival games the stars stay hidden, as Activate left them.
                this.ratingLabels[0].Visible = false;
    	        this.ratingLabels[1].Visible = false;
        	    this.ratingLabels[2].Visible = false;
            }


            this.finishedUpdatingScores = true;
        }

        /// <summary>
        /// Maps a rating letter to a text colour. Any value outside A to D falls through the switch
        /// and stays red.
        /// </summary>
        private Color GetColorForRating(EcoFishSetupInfo.GameRating rating)
        {
            Color ratingColor = Color.Red;
            switch (rating)
            {
                case EcoFishSetupInfo.GameRating.A:
                    ratingColor = Color.LightGreen;
                    break;
                case EcoFishSetupInfo.GameRating.B:
                    ratingColor = Color.Lavender;
                    break;
                case EcoFishSetupInfo.GameRating.C:
                    ratingColor = Color.Violet;
                    break;
                case EcoFishSetupInfo.GameRating.D:
                    ratingColor = Color.Red;
                    break;
            }
            return ratingColor;
        }

        /// <summary>
        /// Enter goes to the next level, Escape goes back and Space plays again. Each handler
        /// receives null event args, which none of them read.
        /// </summary>
        public void OnKeyReleasedEvent(object sender, KeyEventArgs args)
        {
            switch (args.key)
            {
                case Keys.Enter:
                    this.OnGoToNextLevel(sender, null);
                    break;
                case Keys.Escape:
                    this.OnGoBackToMenu(sender, null);
                    break;
                case Keys.Space:
                    this.OnPlayAgain(sender, null);
                    break;
            }
        }

        /// <summary>
        /// The first call during the count-up only finishes it. After that, Survival games return
        /// without raising anything, so the back action does nothing there. Other modes raise
        /// GoBackToMenuEvent.
        /// </summary>
        public void OnGoBackToMenu(object sender, EventArgs args)
        {
            if (!this.finishedUpdatingScores)
            {
                this.SetFinalScores();
                return;
            }

            // hack for survival, don't know why it's triggering on keypad 2 go back
            if (this.setupInfo.GameType == GameType.Survival)
            {
                return;
            }
            if (this.GoBackToMenuEvent != null)
            {
                this.GoBackToMenuEvent();
            }
        }

        /// <summary>
        /// This handler only skips the count-up; it never raises a screen event.
        /// </summary>
        public void OnTapEvent(object sender, GestureEventArgs args)
        {
            if (!this.finishedUpdatingScores)
            {
                this.SetFinalScores();
                return;
            }
        }

        /// <summary>
        /// Follows the same rules as OnGoBackToMenu: the first input finishes the count-up, and
        /// nothing is raised in Survival games.
        /// </summary>
        public void OnPlayAgain(object sender, EventArgs args)
        {
            if (!this.finishedUpdatingScores)
            {
                this.SetFinalScores();
                return;
            }

            // hack for survival, don't know why it's triggering on keypad 2 go back
            if (this.setupInfo.GameType == GameType.Survival)
            {
                return;
            }
            if (this.PlayAgainEvent != null)
            {
                this.PlayAgainEvent();
            }
        }

        /// <summary>
        /// Unlike back and retry, this raises its event in every game type, including Survival,
        /// once the count-up has finished.
        /// </summary>
        public void OnGoToNextLevel(object sender, EventArgs args)
        {
            if (!this.finishedUpdatingScores)
            {
                this.SetFinalScores();
                return;
            }

            if (this.PlayNextLevelEvent != null)
            {
                this.PlayNextLevelEvent();
            }
        }

        /// <summary>
        /// A mouse release anywhere only skips the count-up. Clicks on the three buttons arrive
        /// through their ButtonPressedEvent handlers instead.
        /// </summary>
        public override void OnLeftMouseButtonReleasedEvent(object sender, MouseEventArgs args)
        {
            if (!this.finishedUpdatingScores)
            {
                this.SetFinalScores();
                return;
            }
        }
    }
}
