#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Shared.Graphics;
#endregion

namespace Shared.GUI2D
{
	/// GUI button
	/// Unity
	public class ButtonWithText : Button
	{
		/// General purpose members
		/// Font name
		string		fontName;

		/// <summary>
		/// Font is null until LoadResources has run.
		/// </summary>
		public SpriteFont Font
		{ get { return font; } }
		/// Font used in the menu
		SpriteFont	font;
		/// Button's text (it is required that text is not null although it can be an empty string)
		string		text;
		/// Position of textlabel relative to button
		Vector2		textLocalPos;
		/// Scale
		float		textScale = 1.0f;
		/// Text color
		Color		textColor = Color.White;
		/// Shadow text color
		Color		shadowTextColor = Color.Black;
		/// Text has shadow so that it can be easier to read on some backgrounds
		int			shadowDisplacement;

		public string Text
		{
			get { return text; }
			set { text = value; }
		}
		public Vector2 TextLocalPos
		{
			get { return textLocalPos; }
			set { textLocalPos = value; }
		}
		public float TextScale
		{
			get { return textScale; }
			set { textScale = value; }
		}
		public Color TextColor
		{
			get { return textColor; }
			set { textColor = value; }
		}
		public Color ShadowTextColor
		{
			get { return shadowTextColor; }
			set { shadowTextColor = value; }
		}
		public int ShadowTextDisplacement
		{
			get { return shadowDisplacement; }
			set { shadowDisplacement = value; }
		}

		// ******************************************************************************
		// Constructor and destructor
		/// Button with text
		public ButtonWithText(Screen screen, string imageName, Vector2 pos, string text, Vector2 textLocalPos, string fontName )
			: this (screen, imageName, pos, text, textLocalPos, fontName, GUILocation.Center)
		{
		}
		/// <summary>
		/// text must not be null, because RenderText measures it every frame. An empty string draws
		/// nothing.
		/// </summary>
		public ButtonWithText(Screen screen, string imageName, Vector2 pos, string text, Vector2 textLocalPos, string fontName, GUILocation location )
			: base( screen, imageName, pos, location )
		{
			// Keep parameters
			this.text = text;
			this.textLocalPos = textLocalPos;
			this.fontName = fontName;
		}

		public ButtonWithText(Screen screen, string[] imageNames, Vector2 pos, string text, Vector2 textLocalPos, string fontName )
			: this (screen, imageNames, pos, text, textLocalPos, fontName, GUILocation.Center)
		{
		}
		public ButtonWithText(Screen screen, string[] imageNames, Vector2 pos, string text, Vector2 textLocalPos, string fontName, GUILocation location )
			: base( screen, imageNames, pos, location )
		{
			// Keep parameters
			this.text = text;
			this.textLocalPos = textLocalPos;
			this.fontName = fontName;
		}

		/// Load the image components of this button
		public override void LoadResources()
		{
			// Image components of this button
			base.LoadResources();

			// Load font
			font = screen.ContentManager.Load<SpriteFont>( fontName );
		}

		/// Draw the button and its image
		public override void Render(float elapsedInSecs)
		{
			// don't even draw if we're not currently visible
			if(!visible)
				return;

			// The text is drawn after the base image so it appears on top of the button.
			base.Render(elapsedInSecs);

			RenderText();
		}

		/// --------------------------------------------------------------------------------------
		/// PRIVATE
		/// Renders only the button text in the screen
		private void RenderText()
		{
			// Canculate the size of the base button depending on the resolution of the screen
			Vector2 imgSize = new Vector2( images[0].Width, images[0].Height );
			// Example: scale 1.0 with a scale factor of 1.5 turns a 200x80 image into 300x120
			// pixels.
			float finalScale = scale;
			// Scale factor is calculated taking into account that the button should be a little be larger in big resolution displays
			float scalefactor = GetScaleFactor();
			finalScale *= scalefactor;

			//Scale the textures
			imgSize *= finalScale;

			// Calculate the position of the button in pixels (it can be topleft, center or topright alligned
			Vector2	realPos = pos + hidingProportion * hidingOffset;
			// pos is in 0-1 screen space, and the hiding offset is added first so the text slides
			// together with the button.
			float	windowWidth = screen.WindowRect.Width;
			float	windowHeight = screen.WindowRect.Height;
			switch( location )
			{
				case GUILocation.TopLeft:
					{
						realPos = new Vector2( windowWidth * realPos.X, windowHeight * realPos.Y );
					}
					break;
				case GUILocation.TopRight:
					{
						realPos = new Vector2( windowWidth * realPos.X - imgSize.X, windowHeight * realPos.Y );
					}
					break;
				case GUILocation.Center:
					{
						// Example: a 1280-wide window, pos.X 0.5 and an image 300 wide give a left
						// edge of 640 - 150 = 490.
						realPos = new Vector2( windowWidth * realPos.X - 0.5f * imgSize.X, windowHeight * realPos.Y - 0.5f * imgSize.Y );
					}
					break;
			}

			// Calculate the center of the text
			Vector2 textPos = new Vector2( realPos.X + textLocalPos.X * imgSize.X, realPos.Y + textLocalPos.Y * imgSize.Y );

			// A text with color depending on if the button is focused or not
			Vector2 textSize = font.MeasureString( text );

			// Again we need to substract half the size of the text and correct the scale factor
			finalScale = textScale * scalefactor;
			// The text uses textScale together with the button's resolution scale factor.
			textSize *= finalScale;
			textPos -= 0.5f * textSize;

			// Shadow text
			if( shadowDisplacement != 0 )
			{
				// The shadow is drawn first, offset down and right, so the main text covers it.
				screen.SpriteBatch.DrawString( font, text, new Vector2( textPos.X + shadowDisplacement, textPos.Y + shadowDisplacement ), shadowTextColor, 0.0f, Vector2.Zero, finalScale, SpriteEffects.None, 0.0f );
			}
			// Normal text display
			screen.SpriteBatch.DrawString( font, text, textPos, textColor, 0.0f, Vector2.Zero, finalScale, SpriteEffects.None, 0.0f );
		}
	} // class ButtonWithText
}
