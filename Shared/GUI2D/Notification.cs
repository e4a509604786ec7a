#region Using Statements

using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

#endregion

namespace Shared.GUI2D
{
	/// <summary>
	/// Notification.
	/// </summary>
	public class Notification
	{
		/// <summary>
		/// Reference to the parent layer.
		/// </summary>
		private NotificationsLayer layer;
		/// <summary>
		/// Icon for this notification.
		/// </summary>
		private Texture2D icon;
		/// <summary>
		/// Size of the notification square.
		/// </summary>
		private Vector2 sizeRel;
		/// <summary>
		/// Size of the notification square.
		/// </summary>
		private Vector2 size;
		/// <summary>
		/// String with the name of the icon.
		/// </summary>
		private string iconFilename;
		/// <summary>
		/// First line to be displayed in the notification.
		/// </summary>
		private string line1;

		/// <summary>
		/// Enum of possible animation states.
		/// </summary>
		public enum NotificationState
		{
			/// <summary>
			/// FadingIn.
			/// </summary>
			FadingIn = 0,
			/// <summary>
			/// Normal.
			/// </summary>
			Normal,
			/// <summary>
			/// FadingOut.
			/// </summary>
			FadingOut,
			/// <summary>
			/// Hidden.
			/// </summary>
			Hidden,
		}

		/// <summary>
		/// Internal state of the notification fading in, fading out...
		/// </summary>
		private NotificationState state;
		/// <summary>
		/// Timer to keep trackof the state of the notification.
		/// </summary>
		/// <value>The timer.</value>
		private float timer;
		/// <summary>
		/// Transparency of the notification.
		/// </summary>
		private float alpha;
		/// <summary>
		/// Horizontal separation of the icon and text in the banner and to each side of the banner. 
		/// </summary>
		private float separationXInPixels;
		/// <summary>
		/// Vertical separation in pixels.
		/// </summary>
		private float separationYInPixels;
		private float textScale = 1.0f;
		private float iconScale = 1.0f;


		/// <summary>
		/// Duration the notification will be displayed on screen in seconds.
		/// </summary>
		private float duration = StandardDuration;
		
		/// <summary>
		/// Offset in the X from the left-top edge of the screen.
		/// </summary>
		private Vector2 offset = new Vector2(0,0);

		/// <summary>
		/// Standard notification size.
		/// </summary>
		/// <returns>0.3 by 0.1</returns>
		public static Vector2 StandardNotificationSize
	    { get { return new Vector2(0.3f,0.1f); } }

		/// <summary>
		/// Gets the Bacgkround color.
		/// </summary>
		/// <value>White</value>
		public static Color BackgroundColor
	    { get { return Color.White; } }

		/// <summary>
		/// Gets the line 1 to be displayed.
		/// </summary>
		/// <value>First line of the text.</value>
		public string Line1
		{
		    get { return line1; }
		}
		
		/// <summary>
		/// Gets the notification's size.
		/// </summary>
		/// <value>The size.</value>
		public Vector2 Size
		{
		    get { return size; }
		}

		/// <summary>
		/// Gets the relative size of the notification.
		/// </summary>
		/// <value>Size in 0-1 space of the screen.</value>
		public Vector2 SizeRelative
		{
		    get { return sizeRel; }
		}

	  
		/// <summary>
		/// Gets the notification's state.
		/// </summary>
		/// <value>The state.</value>
		public NotificationState State
		{
		    get { return state; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Shared.GUI2D.Notification"/> class.
		/// </summary>
		/// <param name="layer">Notification layer.</param>
		/// <param name="iconFilename">Icon filename.</param>
		/// <param name="line1">Text line.</param>
		/// <param name="offset">Offset.</param>
		internal Notification(NotificationsLayer layer, string iconFilename, string line1, Vector2 offset)			
		    : this(	layer, iconFilename, line1, 
				StandardDuration, new Vector2(0.0f,0.0f), offset)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Shared.GUI2D.Notification"/> class.
		/// </summary>
		/// <param name="layer">Notification layer.</param>
		/// <param name="iconFilename">Icon filename.</param>
		/// <param name="line1">Text line.</param>
		/// <param name="duration">Duration.</param>
		/// <param name="size">Size.</param>
		/// <param name="offset">Offset.</param>
		internal Notification(NotificationsLayer layer, string iconFilename, string line1, 
	    			float duration, Vector2 size, Vector2 offset)
		{
		    this.layer = layer;
		    this.iconFilename = iconFilename;
		    // The icon is null until LoadContent has run.
		    this.icon = null;
		    this.line1 = line1;
		    this.duration = duration;
		    this.sizeRel = size;
		    this.offset = offset;

		    // The constructor loads content immediately, so the layer's Content, Font and
		    // WindowRect must be ready before a notification is created.
		    LoadContent();
		}

		/// <summary>
		/// Loads the content.
		/// </summary>
		public void LoadContent()
		{
		    icon = layer.Content.Load<Texture2D>(iconFilename);

		    // in case the window size changed we have to recalculate the rectangle position
		    separationXInPixels = SeparationX * layer.WindowRect.Width;
		    separationYInPixels = SeparationY * layer.WindowRect.Height;

		    float textHeight;
		    Vector2 realSize = CalculateRealSize( out textHeight );
		    Vector2 minSizeRel = new Vector2( realSize.X / layer.WindowRect.Width, realSize.Y / layer.WindowRect.Height );

		    // calculate size of the notification
		    if (sizeRel.X <= 0.0f)
		    {
				// A width or height of zero or less means "fit the content". The constructor
				// without a size passes (0, 0).
				sizeRel.X = minSizeRel.X;
			}
		    if (sizeRel.Y <= 0.0f)
		    {
				sizeRel.Y = minSizeRel.Y;
			}
		    else if (sizeRel.Y < minSizeRel.Y)
		    {
				// If the given height is below the content height, the icon and text are shrunk
				// instead of growing the box. Example: window 720 and sizeRel.Y 0.05 give 36 px;
				// an icon 64 tall plus 2 x 5.4 padding gives 74.8, so iconScale is about 0.48.
				float realHeight = layer.WindowRect.Height * sizeRel.Y;
				float iconHeight = icon.Height + 2.0f * separationYInPixels;
				if( iconHeight > realHeight )
				{
					iconScale = realHeight / iconHeight;
				}
				if( textHeight > realHeight )
				{
					textScale = realHeight / textHeight;
				}
		    }

		    // convert relative size of notification into real size
		    size = new Vector2(sizeRel.X * layer.WindowRect.Width, sizeRel.Y * layer.WindowRect.Height);
		}

		/// <summary>
		/// Returns the size of the notification calculated with the theoretical and pre-calculated font sizes.
		/// </summary>
		/// <returns>The real size.</returns>
		/// <param name="textHeight">Text height.</param>
		Vector2 CalculateRealSize(out float textHeight)
		{
		    SpriteFont font = layer.Font;

		    Vector2 realSize = new Vector2(0.0f, 0.0f);

		    // calculate minimum x size
		    textHeight = separationYInPixels;
		    float line1Height = 0.0f;
		    // Measured at the same window-width scale that Render applies to the text.
		    Vector2 line1FontSize = font.MeasureString(line1) * (layer.WindowRect.Width / (float)BasicControl.ReferenceScreenWidth);
		    {
				realSize.X = Math.Max(realSize.X, line1FontSize.X);
				line1Height = Math.Max(line1Height, line1FontSize.Y);
		    }
		    // textHeight includes the padding above and below, so it can be compared directly with
		    // the box height.
		    textHeight = 2.0f * separationYInPixels + line1Height;
		    // calculate minimum ysize
		    realSize.Y = Math.Max(textHeight, icon.Height + 2.0f * separationYInPixels);

		    // add sizes of other components
		    realSize.X += icon.Width + 3.0f * separationXInPixels; // two for the banner, one for horizontal icon-text spearation

		    return realSize;
		}

		/// <summary>
		/// Adds a listener to know when the notification container has finished being onscreen.
		/// </summary>
		/// <value>The notification finished.</value>
		public event NotificationDelegate NotificationFinished;

		/// <summary>
		/// Update the specified notification and its component items.
		/// </summary>
		/// <param name="deltaTime">Change in seconds.</param>
		public void Update(float deltaTime)
		{
		    // state defaults to FadingIn (0), so every new notification starts by fading in.
		    switch (state)
		    {
				case NotificationState.FadingIn:
				    UpdateFadingIn(deltaTime);
				    break;
				case NotificationState.Normal:
				    UpdateNormal(deltaTime);
				    break;
				case NotificationState.FadingOut:
				    UpdateFadingOut(deltaTime);
				    break;
				case NotificationState.Hidden:
				    alpha = 0.0f;
				    break;
		    }
		}

		/// <summary>
		/// Draws the notification and its component items.
		/// </summary>
		public void Render(float deltaTime)
		{
		    SpriteBatch spriteBatch = layer.SpriteBatch;

		    // color with alpha to fade in/out
		    Color colorWithAlpha = new Color(alpha, alpha, alpha, alpha);
		    // All four channels are multiplied by alpha, as premultiplied blending needs for a
		    // fade.
		    Color backgroundColorWithAlpha = new Color(BackgroundColor.ToVector4() * alpha);

		    // Background rectangle
		    Rectangle rect = new Rectangle((int)(offset.X - size.X),(int)(offset.Y - size.Y),(int)(size.X),(int)(size.Y));
		    spriteBatch.Draw(layer.BackgroundTexture, rect, backgroundColorWithAlpha);

		    // icon
		    float yOffset = 0.5f * (size.Y - iconScale * icon.Height);
		    Vector2 iconPos = new Vector2(rect.X + separationXInPixels, rect.Y + yOffset);
		    Rectangle iconRect = new Rectangle((int)iconPos.X, (int)iconPos.Y, (int)(iconScale * icon.Width), (int)(iconScale * icon.Height));
		    spriteBatch.Draw(icon, iconRect, colorWithAlpha);

		    // text
		    float localTextScale = textScale;
		    float textX = rect.X + 2.0f * separationXInPixels + iconScale * icon.Width;
		    Vector2 line1FontSize = layer.Font.MeasureString(line1);
		    // Text scales with window width against a 1280 base. At 1920 wide the scale becomes
		    // 1.5.
		    float relativeWidth = layer.WindowRect.Width / (float)BasicControl.ReferenceScreenWidth;
		    localTextScale *= relativeWidth;
		    line1FontSize *= localTextScale;
		    
		    float maxTextWidth = rect.Width - 3.0f * separationXInPixels - iconScale * icon.Width;
		    // Text wider than the space beside the icon is split into two lines around the middle
		    // space.
		    if( line1FontSize.X > maxTextWidth )
		    {
		    	string line1Splitted, line2;
		    	SplitText( out line1Splitted, out line2 );
				// Draw centered text in two lines adding the vertical size of the font
				float textY1 = rect.Y + 0.5f * rect.Height - line1FontSize.Y;
				float textY2 = rect.Y + 0.5f * rect.Height;
				spriteBatch.DrawString( layer.Font, line1Splitted, new Vector2(textX, textY1), colorWithAlpha, 0.0f, Vector2.Zero, localTextScale, SpriteEffects.None, 0.0f );
				spriteBatch.DrawString( layer.Font, line2, new Vector2(textX, textY2), colorWithAlpha, 0.0f, Vector2.Zero, localTextScale, SpriteEffects.None, 0.0f );
		    }
		    else
		    {
				// Draw centered text
				float textY = rect.Y + 0.5f * rect.Height - 0.5f * line1FontSize.Y;
				spriteBatch.DrawString(layer.Font, line1, new Vector2(textX, textY), colorWithAlpha, 0.0f, Vector2.Zero, localTextScale, SpriteEffects.None, 0.0f);
			}
		}
		
		/// <summary>
		/// Splits the text into two lines.
		/// </summary>
		/// <param name="l1">Line 1.</param>
		/// <param name="l2">Line 2.</param>
		void SplitText( out string l1, out string l2 )
		{
			l1 = line1;
			l2 = "";
			
			// The split happens at the space nearest the middle. Example: "ab cd ef" has length 8,
			// so the middle is 4; spaces at 2 and 5 are 2 and 1 away, so it splits at 5 into "ab
			// cd" and "ef".
			int midLength = line1.Length / 2;
			
			// Find nearest space character
			int closestDistance = (midLength + 1);
			// The starting distance is midLength + 1, so any space in the string beats it. With no
			// space, l1 keeps the whole text and l2 stays empty.
			int closestSpaceIndex = -1;
			for( int i = 0; i < line1.Length; ++i )
			{
				if( ' ' == line1[i] )
				{
					if( Math.Abs( i - midLength ) < closestDistance )
					{
						closestSpaceIndex = i;
						closestDistance = Math.Abs( i - midLength );
					}
				}
			}
			
			if( closestSpaceIndex >= 0 )
			{
				// The original string with no longer the original space character that now has gone to the second chain
				l1 = line1.Substring( 0, closestSpaceIndex );
				// The second line without the space character
				l2 = line1.Substring( closestSpaceIndex + 1 );
			}
		}

		/// <summary>
		/// Updates the notification which is fading in.
		/// </summary>
		/// <param name="dt">Change in seconds.</param>
		private void UpdateFadingIn(float dt)
		{
		    timer += dt;
		    // Time past FadingTime is dropped when the state changes, because the timer restarts
		    // at zero.
		    if (timer >= FadingTime)
		    {
				state = NotificationState.Normal;
				timer = 0.0f;
		    }
		    else
		    {
				float percentage = (timer / FadingTime);
				alpha = MathHelper.Clamp(percentage, 0.0f, 1.0f);
		    }
		}

		/// <summary>
		/// Updates the notification which is fading out.
		/// </summary>
		/// <param name="dt">Change in seconds.</param>
		private void UpdateFadingOut(float dt)
		{
		    timer += dt;
		    if (timer >= FadingTime)
		    {
				state = NotificationState.Hidden;
				timer = 0.0f;
				// NotificationFinished is raised only once, when fading out ends. Hidden does
				// nothing more except keep alpha at 0.
				if( null != NotificationFinished )
				{
				    // if somebody is listening the event, report it to that entity
				    NotificationFinished(this);
				}
		    }
		    else
		    {
				// correct the calculation of the alpha to avoid lighting up
				float percentage = 1.0f - (timer / FadingTime);
				alpha = MathHelper.Clamp(percentage, 0.0f, 1.0f);
			}
		}

		/// <summary>
		/// Updates the normal notification.
		/// </summary>
		/// <param name="dt">Change in seconds.</param>
		private void UpdateNormal(float dt)
		{
			timer += dt;
		    alpha = 1.0f;
		    // duration counts only the fully visible phase. The total time on screen is duration +
		    // 2 x FadingTime, which is 7 s by default.
		    if (timer >= duration)
		    {
				state = NotificationState.FadingOut;
				timer = 0.0f;
		    }
		}

		/// <summary>
		/// How long the aminations of notifications take to fade in and out.
		/// </summary>
		public const float FadingTime = 1.0f; // s

		/// <summary>
		/// Horizontal separation.
		/// </summary>
		public const float SeparationX = 0.01f;

		/// <summary>
		/// Vertical separation.
		/// </summary>
		public const float SeparationY = 0.0075f;

		/// <summary>
		/// Standard duration of a notification.
		/// </summary>
		public const float StandardDuration = 5.0f;
	} // class Notification
}
