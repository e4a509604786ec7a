/*
 * A full-window overlay that shows a title, five text rows and a continue prompt over a darkened
 * blank background, with the text set afterwards through the string properties. While its
 * callbacks are registered, releasing Enter or Space on the keyboard, or the A button on a
 * gamepad, raises ContinueTutorialEvent with no arguments, and the release is ignored if nothing
 * subscribes. RegisterCallbacks and UnregisterCallbacks add and remove the same two handlers, so
 * each registration needs exactly one matching unregistration, or a single release would raise the
 * event more than once.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Shared.GUI2D;
using Shared.Graphics;
using Shared.Input;
using Shared.Utils;

using SyrovioSetupInfo;

namespace SyrovioGame.iOS
{
    public class TutorialScreen : Screen
    {
        private ShadowTextLabel title         = null;
        private ShadowTextLabel line1         = null;
        private ShadowTextLabel line2         = null;
        private ShadowTextLabel line3         = null;
        private ShadowTextLabel line4         = null;
        private ShadowTextLabel line5         = null;  
        private ShadowTextLabel continueLabel = null;

        /// <summary>
        /// Each text property reads and writes its label directly, so it works as soon as the
        /// constructor has created the labels.
        /// </summary>
        public string Title 
        {
            get { return title.Text; }
            set { title.Text = value; }
        }

        public string Line1 
        {
            get { return line1.Text; }
            set { line1.Text = value; }
        }

        public string Line2 
        {
            get { return line2.Text; }
            set { line2.Text = value; }
        }

        public string Line3 
        {
            get { return line3.Text; }
            set { line3.Text = value; }
        }

        public string Line4 
        {
            get { return line4.Text; }
            set { line4.Text = value; }
        }

        public string Line5 
        {
            get { return line5.Text; }
            set { line5.Text = value; }
        }

        #region Constructors
        /// <summary>
        /// The main constructor for the object.  This will have a background rectangle the same size as the window.
        /// </summary>
        /// <param name="setupInfo">The game setup information providing content, graphics and input.</param>
        /// <param name="spriteBatch">The sprite batch used to draw this screen.</param>
        /// <param name="windowRect">The area the screen occupies.</param>
        public TutorialScreen(GameSetupInfo setupInfo, SpriteBatch spriteBatch, Rectangle windowRect) 
            : base(  setupInfo.Content, 
                     setupInfo.Graphics,
                     spriteBatch,
                     setupInfo.InputManager,
                     windowRect,
                     "Tutorial Screen")
        {
            string xsmallFont = "Fonts/FrontendMediumFont";
            string mediumFont = "Fonts/FrontendBigFont";
            string largeFont  = "Fonts/FrontendVeryBigFont";

            // The rows below step down by 0.1 on the vertical coordinate, from 0.35 to 0.75, with
            // the title above them at 0.15 and the prompt below at 0.9.
            title = new ShadowTextLabel(this, largeFont, "Tap to Move", Color.LightYellow, Color.Black, 2, new Vector2(0.5f, 0.15f), GUILocation.Center);
            AddControl(title);

            // The labels start with placeholder text such as "line1", which stays visible until
            // the matching property is set.
            line1 = new ShadowTextLabel(this, xsmallFont, "line1", Color.White, Color.Black, 2, new Vector2(0.5f, 0.35f), GUILocation.Center);
            AddControl(line1);

            line2 = new ShadowTextLabel(this, xsmallFont, "line2", Color.White, Color.Black, 2, new Vector2(0.5f, 0.45f), GUILocation.Center);
            AddControl(line2);

            line3 = new ShadowTextLabel(this, xsmallFont, "line3", Color.White, Color.Black, 2, new Vector2(0.5f, 0.55f), GUILocation.Center);
            AddControl(line3);

            line4 = new ShadowTextLabel(this, xsmallFont, "line4", Color.White, Color.Black, 2, new Vector2(0.5f, 0.65f), GUILocation.Center);
            AddControl(line4);

            line5 = new ShadowTextLabel(this, xsmallFont, "line5", Color.White, Color.Black, 2, new Vector2(0.5f, 0.75f), GUILocation.Center);
            AddControl(line5);

            continueLabel = new ShadowTextLabel(this, mediumFont, "Press A or Enter to Continue", Color.White, Color.Black, 2, new Vector2(0.5f, 0.9f), GUILocation.Center);
            AddControl(continueLabel);
        }
        #endregion

        override public void LoadResources()
        {
            // The base loads its resources first. The background is then replaced with a blank
            // texture, and the mask Color(0, 0, 0, 0.75f) is black at three-quarters opacity.
            base.LoadResources();

            // populates the window with a blank texture as its background.
            BackgroundImage = BlankTexture.CreateBlankTexture(GraphicsDevice);

            // Set a cool background color mask.
            BackgroundImageColorMask = new Color(0.0f, 0.0f, 0.0f, 0.75f);
        }

        // Register for all events.
        protected override void RegisterCallbacks()
        {
            base.RegisterCallbacks();

            // Key releases go through a filter that checks which key it was. Any gamepad A release
            // goes straight to OnStartTutorial.
            InputManager.KeyReleasedEvent += OnKeyReleasedEvent; 
            InputManager.AGamePadButtonReleasedEvent += OnStartTutorial;
        }

        // Unregister for all events
        protected override void UnregisterCallbacks()
        {
            base.UnregisterCallbacks();

            // The same method groups are removed that were added, so a later registration starts
            // again with one handler per event.
            InputManager.KeyReleasedEvent -= OnKeyReleasedEvent; 
            InputManager.AGamePadButtonReleasedEvent -= OnStartTutorial;
        }

        //event handlers
        public event InGameScreensDelegate ContinueTutorialEvent;

        #region Control Event Handlers

        /// <summary>
        /// Adds no drawing of its own and only defers to the base.
        /// </summary>
        protected override void RenderBackground(float elapsedInSecs)
        {
            base.RenderBackground(elapsedInSecs);
        }

        // Continue the tutorial when Enter or Space is released.
        public void OnKeyReleasedEvent(object sender, KeyEventArgs args)
        {
            // Any other released key returns without raising anything.
            if (args.key == Keys.Enter || args.key == Keys.Space)
            {
                // The key arguments are passed on as plain EventArgs, and OnStartTutorial ignores
                // both sender and args.
                OnStartTutorial(sender, args);
            }
        }

        /// <summary>
        /// Both input paths end here. ContinueTutorialEvent takes no parameters, so nothing about
        /// which input fired is passed on.
        /// </summary>
        public void OnStartTutorial(object sender, System.EventArgs args)
        {
            // With no subscribers the event field is null, so this check turns the release into a
            // no-op.
            if (ContinueTutorialEvent != null)
            {
                ContinueTutorialEvent();
            }
        }    

        #endregion

    }
}   // end of namespace
