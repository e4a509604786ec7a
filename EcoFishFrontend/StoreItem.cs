/*
 * A store list entry drawn as a button: a slot background tinted by state, the item icon on the
 * left, the item name with a shadow, and the price in the bottom-right corner. One constructor
 * builds coin-priced items, the other builds real-money items. LoadResources must run before
 * Render, since it fetches the textures, the font and the sprite batch that Render uses. Render
 * and the mouse handlers both get the item rectangle from GetControlRect, so what is drawn and
 * what is hit-tested stay aligned. The mouse handlers also shift the cursor by the owner's
 * rectangle before hit testing.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Shared.Input;
using Shared.GUI2D;
using Shared.Graphics;

namespace EcoFishFrontend
{
    public class StoreItem: Button
    {
        /// <summary>
        /// The price is drawn at this fraction of the name's scale; RenderPrice multiplies its
        /// scale by this value.
        /// </summary>
        public const float PriceTextScale = 0.5f;

        public Texture2D Icon{ get{ return icon; } }
        public Texture2D CoinIcon{ get{ return coinIcon; } }

        public string Id { get; internal set; }

        public string Name{ get{ return name; } set{ name = value; } }

        public string Cost{ get{ return cost; } set{ cost = value; } }

        public bool CostsRealMoney{ get{ return costsRealMoney; } set{ costsRealMoney = value; } }

        public string RealMoneyStr{ get{ return realMoneyStr; } set{ realMoneyStr = value; } }

        /* The size of this control */
        public Vector2 Size
        {
            get { return size; }
            set{ size= value; }
        }

        /* How tall the coin and icon should be, proportional to the control's height */
        public float IconHeightProp
        {
            get{ return iconHeightProp; }
            set{ iconHeightProp= value; }
        }

        public Color NormalColor
        {
            get { return normalColor; }
            set { normalColor = value; }
        }

        public Color FocusedColor
        {
            get { return focusedColor; }
            set { focusedColor = value; }
        }

        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
            set { spriteBatch = value; }
        }

        public Vector2 DrawingOffset
        {
            get { return drawingOffset; }
            set { drawingOffset = value; }
        }

        /// <summary>
        /// Fraction of the control's height taken by the icon; the rest is split evenly into top
        /// and left margins, so 0.8 leaves 0.1 of the height on each side.
        /// </summary>
        private float iconHeightProp = 0.8f;
        private Vector2 drawingOffset = Vector2.Zero;

        private Texture2D slotTexture;
        private Texture2D icon;
        private Texture2D coinIcon;
        private SpriteFont font;

        private Color normalColor = new Color(0.75f, 0.75f, 0.75f);
        private Color focusedColor = new Color(1.0f, 1.0f, 1.0f);
        private Color disabledColor = new Color(0.3f, 0.3f, 0.3f);

        private string name;
        private string cost;
        private bool costsRealMoney;
        private string realMoneyStr;

        private string fontName;
        private string iconFilename;
        private string coinIconFilename;

        private Vector2 size;

        private SpriteBatch spriteBatch;

        private ListStoreItemsControl owner;

        /// <summary>
        /// Static, so one blank texture is shared by every StoreItem and created by whichever item
        /// loads its resources first.
        /// </summary>
        private static Texture2D plainTexture;

        /// <summary>
        /// Coin-priced item: the integer cost is stored as text, and a coin icon filename is
        /// expected because RenderPrice draws coinIcon for items that are not real-money items.
        /// </summary>
        public StoreItem (Screen screen,
                          ListStoreItemsControl owner, string fontName,
                          string iconFilename, string name, string id, int cost, string coinIconFilename,
                          Vector2 size, Vector2 pos, GUILocation location)
                : base(screen, iconFilename, pos)
        {
            this.owner = owner;

            this.fontName = fontName;
            this.iconFilename = iconFilename;
            this.name = name;
            this.cost = cost.ToString();
            this.coinIconFilename = coinIconFilename;
            this.size = size;
            this.pos = pos;
            this.location = location;
            this.Id = id;

            this.costsRealMoney = false;
            this.realMoneyStr = null;
        }

        /// <summary>
        /// Real-money item: coinIconFilename is null, so LoadResources leaves coinIcon null and
        /// RenderPrice appends realMoneyStr instead of drawing a coin.
        /// </summary>
        public StoreItem (Screen screen,
                          ListStoreItemsControl owner, string fontName,
                          string iconFilename, string name, string id, string cost, string realMoneyStr,
                          Vector2 size, Vector2 pos, GUILocation location)
                : base(screen, iconFilename, pos)
        {
            this.owner = owner;

            this.fontName = fontName;
            this.iconFilename = iconFilename;
            this.name = name;
            this.cost = cost;
            this.realMoneyStr = realMoneyStr;
            this.size = size;
            this.pos = pos;
            this.location = location;
            this.Id = id;

            this.costsRealMoney = true;
            this.coinIconFilename = null;
        }

        public override void LoadResources()
        {
            slotTexture = screen.ContentManager.Load<Texture2D>("Frontend/Labels/ListBoxSlot");

            icon = screen.ContentManager.Load<Texture2D>(iconFilename);

            if (coinIconFilename != null)
            {
                coinIcon = screen.ContentManager.Load<Texture2D>(coinIconFilename);
            }
            else
            {
                coinIcon = null;
            }

            font = screen.ContentManager.Load<SpriteFont>(fontName);

            // Created only once, on the first call from any instance, and then reused.
            if (plainTexture == null)
            {
                plainTexture = BlankTexture.CreateBlankTexture(screen.GraphicsDevice);
            }

            spriteBatch = screen.SpriteBatch;

            // Only one icon
            images[0]= icon;
            // The same texture goes into each entry of the base button's images, so the state
            // shows only through the slot tint from GetBackgroundColor.
            images[1]= icon;
            images[2]= icon;
        }

        public override void Activate(InputType inputType)
        {
            base.Activate(inputType);
        }

        public override void Deactivate()
        {
            base.Deactivate();
        }

        /// <summary>
        /// Nothing changes per frame; Render works out the layout again from the current window
        /// size each time.
        /// </summary>
        public override void Update(float elapsedInSecs)
        {
        }

        public override void Render(float elapsedInSecs)
        {
            Vector2 topLeft, botRight;
            Rectangle rect= GetControlRect(out topLeft, out botRight);

            Color bgColor= GetBackgroundColor();
            spriteBatch.Draw(slotTexture, rect, bgColor);

            Rectangle iconRect= CalcIconRect(rect, topLeft, botRight);
            spriteBatch.Draw(icon, iconRect, Color.White);

            // Text scale is relative to an 800-pixel-wide window, so a 1280-wide window gives 1.6.
            scale= screen.WindowRect.Width / 800.0f;
            // The left margin is the icon's margin counted twice plus the icon width, so the name
            // starts one margin to the right of the icon. A 6-pixel margin and a 48-pixel icon put
            // it 60 pixels from the slot's left edge.
            Vector2 textPos= CalcTextPos(rect, topLeft, botRight, 2 * (iconRect.X - rect.X) + iconRect.Width, scale);

            // Render text with shadow

            spriteBatch.DrawString(font, name, textPos + new Vector2(1, 1), Color.Black, 0, Vector2.Zero, scale, SpriteEffects.None, 0);

            // The black copy at +1,+1 goes down first and the white copy at -1,-1 is drawn over
            // it, so the shadow falls two pixels down and to the right.
            spriteBatch.DrawString(font, name, textPos - new Vector2(1, 1), Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 0);

            // Price
            RenderPrice(rect, topLeft, botRight, scale);
        }

        /*
         * Icon to the left, within its slot
         */
        private Rectangle CalcIconRect(Rectangle rect, Vector2 topLeft, Vector2 botRight)
        {
            // size is given as a proportion of window height, and both sides of the square come
            // from the height. With size.Y 0.1, a proportion of 0.8 and a 600-pixel window, the
            // icon is 48 pixels and the margin 6.
            float lengthProp= iconHeightProp * size.Y; // Will be the same, since the icon has the same x and y

            int length= (int)(screen.WindowRect.Height * lengthProp);

            float marginProp= 0.5f * (1 - iconHeightProp) * size.Y;
            int margin= (int)(screen.WindowRect.Height * marginProp);

            Rectangle iconRect= new Rectangle(rect.X + margin, rect.Y + margin, length, length);
            return iconRect;
        }

        /*
         * Center the Y pos, add a margin in X from the left
         */
        private Vector2 CalcTextPos(Rectangle rect, Vector2 topLeft, Vector2 botRight, int leftPixlesMargin, float scale)
        {
            float x= leftPixlesMargin + rect.X;

            // topLeft and botRight are proportions of the window height, so their midpoint is
            // turned into pixels; the text is then raised by half its scaled height so it sits
            // centred.
            float centerY= 0.5f * (topLeft.Y + botRight.Y);
            float lengthY= centerY * screen.WindowRect.Height;

            // This local size is the scaled text size and hides the control's size field.
            Vector2 size= scale * font.MeasureString(name);
            float y= lengthY - 0.5f * size.Y;

            return new Vector2(x, y);
        }

        /*
         * Center in Y, with a margin from the right
         */
        private void RenderPrice(Rectangle rect, Vector2 topLeft, Vector2 botRight, float scale)
        {
            // The trailing space keeps coin-priced text clear of the coin icon; for real-money
            // items it separates cost from realMoneyStr.
            string priceText= cost + " ";
            scale *= PriceTextScale;

            if (costsRealMoney)
            {
                priceText+= realMoneyStr;
            }

            // One margin, 1% of the window width (8 pixels at 800), is used for both the right and
            // the bottom gap.
            int marginX= (int)Math.Round(0.010f * screen.WindowRect.Width);

            Vector2 size= scale * font.MeasureString(priceText);
            // x is the right-hand anchor; the text is right-aligned by subtracting its width from
            // x.
            int x= rect.Right - marginX;

            // Draw the coin icon before the numbers
            if (!costsRealMoney)
            {
                // For the icons, we make them squares with the same height as the text

                int iconSize= (int)size.Y;

                // The coin is a square as tall as the text, bottom-aligned with it at the right
                // edge; x then moves left so the text ends just before the coin.
                Rectangle coinRect= new Rectangle(x - iconSize, rect.Bottom - marginX - iconSize, iconSize, iconSize);
                x-= iconSize;
                spriteBatch.Draw(coinIcon, coinRect, Color.White);
            }

            // Shadow
            Vector2 pos= new Vector2(x - size.X, rect.Bottom - marginX - size.Y);
            // Unlike the name, the main price text stays at pos and only the shadow is offset.
            spriteBatch.DrawString(font, priceText, pos + new Vector2(1, 1), Color.Black, 0, Vector2.Zero, scale, SpriteEffects.None, 0);

            // Text
            spriteBatch.DrawString(font, priceText, pos, Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
        }

        private Color GetBackgroundColor()
        {
            // Disabled overrides every button state.
            if (!enabled)
            {
                return disabledColor;
            }

            switch (buttonState)
            {
                case GUIButtonState.Idle: return normalColor;
                case GUIButtonState.Focused: return focusedColor;
                // Pressed looks the same as focused.
                case GUIButtonState.Pressed: return focusedColor;
            }
            // Any state not listed above falls back to the normal tint.
            return normalColor;
        }

        protected Rectangle GetControlRect(out Vector2 topLeft, out Vector2 botRight)
        {
            // drawingOffset moves the drawn rectangle and the hit-test rectangle by the same
            // amount, because both come from this method.
            Vector2 pos= this.pos + drawingOffset;

            return GetControlRect(pos, size, location, out topLeft, out botRight);
        }

        public override bool PointInButton(int x, int y)
        {
            Vector2 topLeft, botRight;
            Rectangle rect= GetControlRect(out topLeft, out botRight);

            // The test includes every edge, so a point on Right or Bottom still counts as inside.
            bool result= (x >= rect.Left) && (x <= rect.Right) && (y >= rect.Top) && (y <= rect.Bottom);
            return result;
        }

        public override void OnMouseUpdateEvent(object sender, MouseEventArgs args)
        {
            if (!enabled || !ValidInputType (InputType.Keyboard))
            {
                return;
            }

            // The cursor is shifted by the owner's position before hit testing; without an owner
            // the empty rectangle leaves the coordinates unchanged.
            Rectangle ownerRect= (owner != null) ? owner.GetControlRect() : new Rectangle();
            int x = args.X - ownerRect.X;
            int y = args.Y - ownerRect.Y;

            bool result= PointInButton(x, y);

            // Focus changes only when the cursor crosses the edge, so repeated moves inside or
            // outside do nothing.
            if (!focused && result) // We don't do anything if the button was already focused
            {
                this.GainFocus();
            }
            else if (focused && !result)
            {
                this.LoseFocus();
            }

            // Only the pressed look is set while the left button is held inside; the action itself
            // runs on release.
            if (result && args.leftButton)
            {
                ButtonState = GUIButtonState.Pressed;
            }
        }

        public override void OnLeftMouseButtonReleasedEvent(object sender, MouseEventArgs args)
        {
            if (!enabled || !ValidInputType (InputType.Keyboard))
            {
                return;
            }

            // A release outside the owner's area is ignored, even if it falls within this item's
            // own rectangle.
            if ((owner != null) && !owner.PointInControl(args.X, args.Y))
            {
                return;
            }

            Rectangle ownerRect= (owner != null) ? owner.GetControlRect() : new Rectangle();
            int x = args.X - ownerRect.X;
            int y = args.Y - ownerRect.Y;

            bool result= PointInButton(x, y);

            if (result)
            {
                // The action fires on any release inside the item, whether or not a press was
                // recorded earlier.
                ButtonPressed();
            }
        }
    }
}
