using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using EcoFishSetupInfo;
using Shared.Input;

namespace EcoFishFrontend
{
    /// <summary>
    /// Story page of the chapter in setupInfo.LevelSet (0 to 4, the last one being the final page),
    /// laid out and left as a postcard: an image and three lines of text. It is shown when
    /// adventure starts, after a chapter is finished and from the story rewards of Extras; leaving
    /// it goes to NextScreen.
    /// </summary>
    public class ChapterStoryScreen : PostcardScreen
    {
        public event ScreenEventDelegate GoToNextScreen
        {
            add { LeaveScreen += value; }
            remove { LeaveScreen -= value; }
        }

        /// <summary>
        /// Screen to go to once the story page is left
        /// </summary>
        public EcoFishFrontendState.ScreenTypes NextScreen { get; set; }

        public ChapterStoryScreen(ContentManager content,
            GraphicsDevice graphics,
            SpriteBatch spriteBatch,
            InputManager inputManager,
            Rectangle windowRect,
            GameSetupInfo setupInfo,
            SimpleBgScene backgroundScene) :
            base(content, graphics, spriteBatch, inputManager, windowRect, setupInfo, backgroundScene, "Chapter Story Screen")
        {
            NextScreen = EcoFishFrontendState.ScreenTypes.MainMenu;
            PostcardFiles = new string[] {
                "Frontend/Rewards/Story/Chapter01",
                "Frontend/Rewards/Story/Chapter02",
                "Frontend/Rewards/Story/Chapter03",
                "Frontend/Rewards/Story/Chapter04",
                "Frontend/Rewards/Story/Chapter05" };
            textIdPrefix = "ID_STORY_CHAPTER";
        }
    }
}
