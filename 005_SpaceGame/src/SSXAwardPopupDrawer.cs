/*
 * Draws the popup shown when an award is earned: a background window, a spinning star and the
 * award's translated name. LoadContent must run before Draw, because it loads the textures and
 * font and caches their sizes. Each Draw looks up the name, centres the background on the given
 * position and fades its parts in by alpha.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using torravan.Awards;

namespace SpaceGame
{
    class SSXAwardPopupDrawer : AwardAchievedPopupRenderer
    {
        Dictionary<string, string> my_translation_dict;

        Texture2D my_background;
        Vector2 my_background_size;

        Texture2D my_star;
        Vector2 my_star_size;

        SpriteFont my_font;
        LayoutedText my_text;

        public SSXAwardPopupDrawer(Dictionary<string, string> translation_dictionary)
        {
            my_translation_dict = translation_dictionary;
        }

        public void LoadContent(ContentManager cm)
        {
            my_background = cm.Load<Texture2D>("Content/textures/ahivement_window");
            my_star = cm.Load<Texture2D>("Content/textures/ahivement_star");
            my_font = cm.Load<SpriteFont>("Content/Titillium31_hud");
            my_text = new LayoutedText(my_font);
            my_text.HorizontalAlign = LayoutedText.TextAlignH.Center;
            my_text.VerticalAlign = LayoutedText.TextAlignV.Middle;

            my_background_size = new Vector2((float)my_background.Width, (float)my_background.Height);
            my_star_size = new Vector2((float)my_star.Width, (float)my_star.Height);
        }

        public void Draw(SpriteBatch into, float alpha, float scale, float absolute_time, ref Vector2 position, string which_award_id)
        {
            // Doubles the incoming scale and caps it at 1, so the window reaches full size halfway
            // through; 0.3 gives 0.6, 0.7 gives 1.
            scale = Math.Min(1f, scale * 2f);

            // The dictionary indexer throws KeyNotFoundException when no "awardname_" entry exists
            // for the id.
            string text = my_translation_dict["awardname_" + which_award_id];
            my_text.Text = text;

            // A 400x100 background at (640,360) gives (440,310,400,100); inflating yields
            // (520,320,240,80) and the offset (560,320,240,80), leaving room for the star on the
            // left; scale is not applied to this rectangle.
            Rectangle text_rect = new Rectangle((int)(position.X - my_background_size.X/2),(int)(position.Y - my_background_size.Y/2),(int)my_background_size.X,(int)my_background_size.Y);
            text_rect.Inflate(-80, -10);
            text_rect.Offset(40, 0);
            my_text.LayoutRectangle = text_rect;

            into.Draw(my_background, position, null, new Color(Color.White, alpha), 0.0f, my_background_size * 0.5f , scale, SpriteEffects.None, 0f);

            Vector2 star_offset = new Vector2(-119f, 0f);

            Vector2 star_pos = position + star_offset;
            // The star shrinks as the popup appears: alpha 0 gives size 10, alpha 1 gives size 1.
            float star_size = 9f*(1f - alpha) + 1f;
            into.Draw(my_star, star_pos, null, new Color(Color.White, alpha), absolute_time * 5f, my_star_size * 0.5f, star_size, SpriteEffects.None, 0f);

            // Text stays invisible until alpha passes 0.5, then fades in: alpha 0.75 gives 0.5.
            my_text.Draw(into, new Color(Color.White, Math.Max(0f, alpha*2f - 1f)));
        }
    }
}
