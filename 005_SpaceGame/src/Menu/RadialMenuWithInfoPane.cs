/*
 * Extends the radial menu with an information pane to the left of a shifted, fixed-size ring, a
 * title, and a scrolling hint line along the bottom of the title-safe area. Update advances the
 * scroller and the pane wiggle before the base menu logic runs. AfterDraw draws the pane and then
 * calls DrawInfoContent with the pane's size and current centre, so subclasses can place content
 * relative to the pane. Wiggle restarts a short shake of the pane.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Menu
{
    class RadialMenuWithInfoPane : RadialMenu
    {
        public RadialMenuWithInfoPane(GraphicsDevice device, RadialMenuSkin skin) : base(device, skin)
        {
            // The scroller spans the title-safe width and sits one big-font line above its bottom
            // edge.
            my_text_scroller = new SpaceGame.TextScroller(skin.BigFont, "", SpaceGame.globals.TitleSafe.Width);
            my_text_scroller.Position = new Vector2(SpaceGame.globals.TitleSafe.Left, SpaceGame.globals.TitleSafe.Bottom - Skin.BigFont.LineSpacing);
            my_text_scroller.ScrollSpeed = 150.0f;
        }

        protected override Vector2 MenuCenter
        {
            get
            {
                // Moves the ring 250 pixels right of and 40 pixels above the viewport centre,
                // leaving the left side free for the pane.
                return base.MenuCenter + new Vector2(250.0f, -40.0f);
            }
        }

        protected override float MenuRadius
        {
            get
            {
                return 225.0f;
            }
        }

        protected string InfoText
        {
            get { return my_info_text; }
            set 
            { 
                my_info_text = value;
                my_text_scroller.Text = value;
            }
        }

        protected string Title
        {
            get { return my_title; }
            set { my_title = value; }
        }

        protected void Wiggle()
        {
            my_pane_wiggle.Reset();
        }

        protected override void AfterDraw(SpriteBatch into, float transition)
        {
            base.AfterDraw(into, transition);

            Vector2 panel_scale = new Vector2(Skin.InfoBackground.Width, Skin.InfoBackground.Height) * 1.1f;

            // The pane is centred 300 pixels left of and 40 pixels above the screen centre, at 1.1
            // times the size of its background texture.
            Vector2 box_position = new Vector2(SpaceGame.globals.resX, SpaceGame.globals.resY) * 0.5f - new Vector2(300f, 40f);
            Rectangle box = new Rectangle((int)(-panel_scale.X * 0.5f), (int)(-panel_scale.Y * 0.5f), (int)panel_scale.X, (int)panel_scale.Y);
            box.Offset(new Point((int)box_position.X, (int)box_position.Y));

            // The wiggle offset is scaled to pixels and truncated to whole pixels for the
            // rectangle. The same offset moves the centre passed to DrawInfoContent, so the
            // content shakes together with the pane.
            Vector2 wiggle = my_pane_wiggle.Value * 10.0f;
            Rectangle wiggle_on_top = box;
            wiggle_on_top.Offset(new Point((int)wiggle.X, (int)wiggle.Y));

            Color transition_color = Color.Lerp(new Color(Color.White, 0f), Color.White, transition);
            into.Draw(Skin.InfoBackground, wiggle_on_top, null, transition_color, 0.0f, Vector2.Zero, SpriteEffects.None, 0.9f);

            my_text_scroller.TextColor = transition_color;

            DrawInfoContent(into, transition, panel_scale, box_position + wiggle);

            my_text_scroller.Draw(into, SpaceGame.globals.graphics.GraphicsDevice);
            into.DrawString(Skin.HeadlineFont, Title, new Vector2(SpaceGame.globals.TitleSafe.Left + 40.0f, SpaceGame.globals.TitleSafe.Top - 14.4f), transition_color, 0.0f, Vector2.Zero, 0.6f, SpriteEffects.None, 0.0f);
        }

        protected virtual string CancelText
        {
            get { return SpaceGame.globals.strings["radial_menu_w_info_pane_close"]; }
        }

        protected virtual string AcceptText
        {
            get { return SpaceGame.globals.strings["radial_menu_w_info_pane_accept"]; }
        }

        /// <summary>
        /// Advances the scroller and wiggle by the elapsed seconds before base.Update, so a wiggle
        /// restarted by a selection change this frame begins animating on the next frame.
        /// </summary>
        public override void Update(GameTime time)
        {
            float seconds = (float)time.ElapsedGameTime.TotalSeconds;
            my_text_scroller.Update(seconds);
            my_pane_wiggle.Update(seconds);

            base.Update(time);
        }

        /// <summary>
        /// Empty hook that subclasses override. box_size is the pane's pixel size and box_center
        /// includes the current wiggle offset.
        /// </summary>
        protected virtual void DrawInfoContent(SpriteBatch into, float transition, Vector2 box_size, Vector2 box_center)
        {

        }
        

        private string my_info_text = "";
        private string my_title = "";

        private SpaceGame.TextScroller my_text_scroller;

        private Wiggle my_pane_wiggle = new Wiggle(0.1f);
    }
}
