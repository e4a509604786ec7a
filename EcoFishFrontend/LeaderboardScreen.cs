using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Shared.Graphics;
using Shared.Input;
using Shared.Utils;
using Shared.ResourceManagement;
using Shared.GUI2D;
using Shared.Localization;

#if XBOX
using Microsoft.Xna.Framework.GamerServices;
#endif

using Shared.Particles;
using EcoFishSetupInfo;

namespace EcoFishFrontend
{
	/// <summary>
	/// The Leaderboards Screen
	/// </summary>
	/// 
	public class LeaderboardScreen : EcoFishScreen
	{
		public const int NumPlayersPerLeaderboard = 10;

        public const float LeaderboardPosX = 0.175f;
		public const float LeaderboardPlayerNameX = 0.325f;
        public const float LeaderboardScoreX = 0.65f;
        public const float LeaderboardTitlesY = 0.213f;

        private Texture2D leaderboardBackground;

        private EcoFishSetupInfo.LevelDesc level;
        private ShadowTextLabel levelName;
        
        public string LevelName
        {
            get 
            { 
                if (level == null)
                    return "";
                return level.Name; 
            }

            set 
            {
                level = LevelManager.Instance.GetLevel(value);
                levelName.Text = LevelName; 
            }
        }

        private ShadowTextLabel backLabel;
        private ShadowTextLabel upDownLabel;
        private ShadowTextLabel[] positionLabels = new ShadowTextLabel[NumPlayersPerLeaderboard];
		private ShadowTextLabel[] playerLabels = new ShadowTextLabel[NumPlayersPerLeaderboard];
		private ShadowTextLabel[] scoreLabels = new ShadowTextLabel[NumPlayersPerLeaderboard];
 
        /// <summary>
        /// Constructor
        /// </summary>
        public LeaderboardScreen(
			ContentManager content,
			GraphicsDevice graphics,
			SpriteBatch spriteBatch,
			InputManager inputManager,
			Rectangle windowRect,
			EcoFishSetupInfo.GameSetupInfo setupInfo,
            SimpleBgScene backgroundScene)
			: base(content, graphics, spriteBatch, inputManager, windowRect, setupInfo, "Map Selection", backgroundScene)
		{
            // don't wait before updating the controlls
			base.ActivationTime = 0;

			ShadowTextLabel title = new ShadowTextLabel(this,
				"Fonts/FrontendBigFont",
				LocalizationManager.Instance["ID_LEADERBOARDS"],
				Color.White,
				Color.Black,
				2,
				new Vector2(0.5f, 0.075f),
				GUILocation.Center);
			AddControl(title);

            levelName = new ShadowTextLabel(this,
				"Fonts/FrontendBigFont",
				"Level Name",
				Color.White,
				Color.Black,
				2,
				new Vector2(0.5f, 0.15f),
				GUILocation.Center);
			AddControl(levelName);

			backLabel = new ShadowTextLabel(this,
				"Fonts/FrontendMediumFont",
				LocalizationManager.Instance["ID_PRESS_B_TO_GO_BACK_TO_MENU"],
				Color.White,
				Color.Black,
				2,
				new Vector2(0.25f, 0.9f),
				GUILocation.Center);

            upDownLabel = new ShadowTextLabel(this,
				"Fonts/FrontendMediumFont",
				LocalizationManager.Instance["ID_USE_LEFT_THUMBSTICK_TO_CHANGE_LEADERBOARD"],
				Color.White,
				Color.Black,
				2,
				new Vector2(0.5f, 0.85f),
				GUILocation.Center);
			AddControl(backLabel);

			ShadowTextLabel PositionLabel = new ShadowTextLabel(this,
				"Fonts/FrontendMediumFont",
				LocalizationManager.Instance["ID_POSITION"],
				Color.White,
				Color.Black,
				2,
				new Vector2(LeaderboardPosX,LeaderboardTitlesY));
			ShadowTextLabel NameLabel = new ShadowTextLabel(this,
				"Fonts/FrontendMediumFont",
				LocalizationManager.Instance["ID_PLAYER_NAME"],
				Color.White,
				Color.Black,
				2,
				new Vector2(LeaderboardPlayerNameX,LeaderboardTitlesY));
			ShadowTextLabel ScoreLabel = new ShadowTextLabel(this,
				"Fonts/FrontendMediumFont",
				LocalizationManager.Instance["ID_SCORE"],
				Color.White,
				Color.Black,
				2,
				new Vector2(LeaderboardScoreX,LeaderboardTitlesY));
			AddControl(PositionLabel);
			AddControl(NameLabel);
			AddControl(ScoreLabel);

			float posY = LeaderboardTitlesY;
			for (int i = 0; i < NumPlayersPerLeaderboard; i++)
			{
				posY += 0.05f;
				positionLabels[i] = new ShadowTextLabel(this,
					"Fonts/FrontendMediumFont",
					"",
					Color.White,
					Color.Black,
					2,
					new Vector2(LeaderboardPosX, posY));
				playerLabels[i] = new ShadowTextLabel(this,
					"Fonts/FrontendMediumFont",
					"",
					Color.White,
					Color.Black,
					2,
					new Vector2(LeaderboardPlayerNameX, posY));
				scoreLabels[i] = new ShadowTextLabel(this,
					"Fonts/FrontendMediumFont",
					"",
					Color.White,
					Color.Black,
					2,
					new Vector2(LeaderboardScoreX, posY));

				AddControl(positionLabels[i]);
				AddControl(playerLabels[i]);
				AddControl(scoreLabels[i]);
			}
		}

		#region Base methods
		public override void Activate(InputType inputType)
		{
			base.Activate(inputType);

			if (inputType == InputType.Keyboard)
			{
				backLabel.Text = LocalizationManager.Instance["ID_PRESS_ESC_TO_GO_BACK_TO_MENU"];
				upDownLabel.Text = LocalizationManager.Instance["ID_USE_KEYS_TO_CHANGE_LEADERBOARD"];
			}
			else
			{
				backLabel.Text = LocalizationManager.Instance["ID_PRESS_B_TO_GO_BACK_TO_MENU"];
				upDownLabel.Text = LocalizationManager.Instance["ID_USE_LEFT_THUMBSTICK_TO_CHANGE_LEADERBOARD"];
			}

            FillLeaderboardList();
		}

		public override void Deactivate()
		{
			base.Deactivate();
		}

		protected override void RegisterCallbacks()
		{
			InputManager.KeyReleasedEvent += new OnKeyEvent(OnKeyReleased);
			InputManager.BGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadGoBackEvent);
			InputManager.BackGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadGoBackEvent);
            InputManager.GamePadUpdateEvent += new OnGamePadEvent(OnGamePadUpdateEvent);
		}

		protected override void UnregisterCallbacks()
		{
			InputManager.KeyReleasedEvent -= new OnKeyEvent(OnKeyReleased);
			InputManager.BGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadGoBackEvent);
			InputManager.BackGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadGoBackEvent);
            InputManager.GamePadUpdateEvent -= new OnGamePadEvent(OnGamePadUpdateEvent);
		}

        public override void LoadResources()
        {
            base.LoadResources();

            try
            {
                leaderboardBackground = ContentManager.Load<Texture2D>("Frontend/Leaderboards/LeaderboardBackground");
            }
            catch (Exception e)
            {
                Log.WriteLine("Error loading leaderboards background image:");
                Log.WriteLine(e.ToString());
            }
        }
		#endregion

		public event ScreenEventDelegate GoBackToMapSelect;

        protected override void RenderBackground(float elapsedInSecs)
        {
            base.RenderBackground(elapsedInSecs);

            // draw background image
            SpriteBatch.Draw(leaderboardBackground, WindowRect, Color.White);
        }

        protected void FillLeaderboardList()
        {
			// clear contents and show empty list while waiting for downloads
			for (int i = 0; i < NumPlayersPerLeaderboard; i++)
			{
				positionLabels[i].Text = "";
				playerLabels[i].Text = "";
				scoreLabels[i].Text = "";
			}
			playerLabels[NumPlayersPerLeaderboard / 2 - 1].Text = "Downloading scores...";
			
			LevelDesc level = setupInfo.Level;
        }
		
		#region Input events handlers
		public void OnKeyReleased(object sender, KeyEventArgs args)
		{
			// Avoid this if the Input isn't keyboard
			if (activeInputType != InputType.Keyboard)
				return;

			if (args.key == Keys.Escape)
			{
				if (GoBackToMapSelect != null)
					GoBackToMapSelect(this);

                return;
			}
			else if (args.key == Keys.Up)
			{
				return;
			}
		}

		public void OnGamePadGoBackEvent(object sender, GamePadEventArgs args)
		{
			if ((int)activeInputType != (int)args.playerIndex)
				return;

			if (GoBackToMapSelect != null)
				GoBackToMapSelect(this);
		}

		public override void OnGamePadUpdateEvent(object sender, GamePadEventArgs args)
        {

        }
        #endregion
    }
}
