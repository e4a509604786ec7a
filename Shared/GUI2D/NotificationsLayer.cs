/*
 * Keeps one shared layer, made by Create and reached through Instance, that draws notifications
 * over everything else. CreateNotification places each new notification above those already shown
 * and subscribes to its NotificationFinished event. Update advances every notification. The finish
 * handler unsubscribes and drops the notification from the list, so Render only draws live ones.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Shared.Input;

namespace Shared.GUI2D
{
    /// <summary>
    /// Shows notifications over everything else, stacked upwards from the bottom right corner of
    /// the safe area. A new notification goes above those still shown; each one is removed when it
    /// has faded out.
    /// </summary>
    public class NotificationsLayer
    {
        #region Constants

        public const string FontName = "Fonts/FrontendMediumFont";

        #endregion

        #region Fields

        /// <summary>
        /// Stays null until Create runs. Each call to Create replaces the previous instance.
        /// </summary>
        private static NotificationsLayer instance = null;

        private ContentManager content;
        private SpriteBatch spriteBatch;
        private SpriteFont font;
        private Texture2D backgroundTexture;
        private Rectangle windowRect;
        /// <summary>
        /// In creation order. Index 0 is the lowest on screen.
        /// </summary>
        private List<Notification> notifications = new List<Notification>();

        #endregion

        #region Properties

        public static NotificationsLayer Instance
        {
            get { return instance; }
        }

        public ContentManager Content
        {
            get { return content; }
        }

        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        public SpriteFont Font
        {
            get { return font; }
        }

        public Texture2D BackgroundTexture
        {
            get { return backgroundTexture; }
        }

        /// <summary>
        /// The safe area, in pixels.
        /// </summary>
        public Rectangle WindowRect
        {
            get { return windowRect; }
        }

        #endregion

        #region Methods

        private NotificationsLayer(GraphicsDevice graphics, ContentManager content, InputManager inputManager,
                                   Rectangle safeArea, string backgroundTextureName)
        {
            this.content = content;
            this.windowRect = safeArea;
            spriteBatch = new SpriteBatch(graphics);
            // The font and the background texture are loaded once here and shared by every
            // notification through the properties.
            font = content.Load<SpriteFont>(FontName);
            backgroundTexture = content.Load<Texture2D>(backgroundTextureName);
        }

        public static void Create(GraphicsDevice graphics, ContentManager content, InputManager inputManager,
                                  Rectangle safeArea, string backgroundTextureName)
        {
            instance = new NotificationsLayer(graphics, content, inputManager, safeArea, backgroundTextureName);
        }

        /// <summary>
        /// Shows a notification with the standard duration, above those already shown.
        /// </summary>
        public void CreateNotification(string iconFilename, string line1)
        {
            // Offset is the bottom right corner of the new notification.
            Vector2 offset = new Vector2(windowRect.Right - Notification.SeparationX * windowRect.Width,
                                         windowRect.Bottom - Notification.SeparationY * windowRect.Height);
            // Each notification still shown raises the offset by its height plus one vertical gap.
            // With two shown, the new one sits two heights and three gaps above the safe area's
            // bottom. The offset is worked out only here, from the notifications shown at this
            // moment.
            for (int i = 0; i < notifications.Count; ++i)
            {
                offset.Y -= notifications[i].Size.Y + Notification.SeparationY * windowRect.Height;
            }
            Notification notification = new Notification(this, iconFilename, line1, offset);
            // The matching unsubscribe in OnNotificationFinished keeps the layer from holding on
            // to finished notifications.
            notification.NotificationFinished += OnNotificationFinished;
            notifications.Add(notification);
        }

        public void Update(float deltaTime)
        {
            // Backwards, because a notification that finishes removes itself from the list.
            for (int i = notifications.Count - 1; i >= 0; --i)
            {
                notifications[i].Update(deltaTime);
            }
        }

        public void Render(float deltaTime)
        {
            // Skips Begin/End entirely when there is nothing to draw.
            if (notifications.Count == 0)
                return;

            // One Begin/End wraps every notification, so each Render call inside draws into this
            // batch.
            spriteBatch.Begin();
            for (int i = 0; i < notifications.Count; ++i)
            {
                notifications[i].Render(deltaTime);
            }
            spriteBatch.End();
        }

        private void OnNotificationFinished(Notification sender)
        {
            sender.NotificationFinished -= OnNotificationFinished;
            notifications.Remove(sender);
        }

        #endregion
    }
}
