/*
 * Places a string inside a rectangle with a given font. It breaks the text into lines that fit the
 * width, drops lines beyond the rectangle's height, and aligns the block and each line
 * horizontally and vertically. Results are cached: each property setter marks the layout dirty,
 * and Draw or ActualTextBounds redoes the layout lazily on next use.
 */
using Microsoft.Xna.Framework.Graphics;
using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace SpaceGame
{
    public class LayoutedText
    {
        public enum TextAlignH { Left, Right, Center };
        public enum TextAlignV { Top, Bottom, Middle };

        TextAlignH my_h_align = TextAlignH.Left;
        TextAlignV my_v_align = TextAlignV.Top;
        SpriteFont my_font = null;

        /// <summary>
        /// True whenever the text, alignment or rectangle has changed since the last Layout; it
        /// starts true so that the first use lays out the text.
        /// </summary>
        bool my_is_dirty = true;
        Rectangle my_layout_rect = Rectangle.Empty;
        /// <summary>
        /// Screen-space bounds of the laid-out lines, read through ActualTextBounds.
        /// </summary>
        Rectangle my_actual_text_rect = Rectangle.Empty;
        List<AlignedTextLine> my_text_lines = new List<AlignedTextLine>();
        string my_original_text = "";

        private struct AlignedTextLine
        {
            public string text;
            public Vector2 position;
        }

        public LayoutedText(SpriteFont font)
        {
            my_font = font;
        }

        /// <summary>
        /// Computes each line's position. Every line is LineSpacing tall, whatever MeasureString
        /// returns, and lines stack from offset 0. The block, total_width wide, is aligned in the
        /// rectangle, then each line is aligned inside that block. With a rectangle 800 wide at X
        /// 0, a block of 300 and a line of 100, centering puts the block at X 250 and the line at X
        /// 250 + 100 = 350.
        /// </summary>
        private void Layout()
        {
            SpriteFont font = my_font;
            string[] lines = BreakTextIntoFittingLines(my_original_text);
            Vector2[] sizes = new Vector2[lines.Length];
            float[] offsets = new float[lines.Length];
            float total_height = 0;
            float total_width = 0;
            for(int i = 0; i < lines.Length; i++)
            {
                sizes[i] = font.MeasureString(lines[i]);
                sizes[i].Y = font.LineSpacing;
				total_height += sizes[i].Y;
				total_width = Math.Max(total_width, sizes[i].X);
				if (i > 0)
					offsets[i] = offsets[i-1] + sizes[i-1].Y;
				else
					offsets[i] = 0;
			}

            my_text_lines.Clear();

            Vector2 init_position = Vector2.Zero;
            switch(my_v_align)
            {
                case TextAlignV.Bottom:
                    init_position.Y = my_layout_rect.Height - total_height;
                    break;
                case TextAlignV.Middle:
                    // Height / 2 is integer division, so an odd height rounds down before the
                    // block is centered.
                    init_position.Y = my_layout_rect.Height / 2 - (total_height / 2);
                    break;
            }
            switch(my_h_align)
            {
                case TextAlignH.Right:
                    init_position.X = my_layout_rect.Width - total_width;
                    break;
                case TextAlignH.Center:
                    init_position.X = my_layout_rect.Width / 2 - (total_width / 2);
                    break;
            }
            // Positions up to here are relative to the rectangle; adding its X and Y turns them
            // into screen positions.
            init_position.X += my_layout_rect.X;
            init_position.Y += my_layout_rect.Y;

            for (int i = 0; i < lines.Length; i++)
            {
                var aligned_line = new AlignedTextLine();
                aligned_line.text = lines[i];
                switch (my_v_align)
                {
                    case TextAlignV.Top:
                        aligned_line.position.Y = offsets[i] + init_position.Y;
                        break;
                    case TextAlignV.Middle:
                        aligned_line.position.Y = offsets[i] + init_position.Y;
                        break;
                    case TextAlignV.Bottom:
                        aligned_line.position.Y = offsets[i] + init_position.Y;
                        break;
                }
                switch(my_h_align)
                {
                    case TextAlignH.Left:
                        aligned_line.position.X = init_position.X;
                        break;
                    case TextAlignH.Center:
                        aligned_line.position.X = init_position.X + (total_width - sizes[i].X) / 2;
                        break;
                    case TextAlignH.Right:
                        aligned_line.position.X = init_position.X + (total_width - sizes[i].X);
                        break;
                }
                my_text_lines.Add(aligned_line);
            }

            // Now update the bounding rectangle
            int max_x = int.MinValue;
            int max_y = int.MinValue;
            int min_x = int.MaxValue;
            int min_y = int.MaxValue;
            // The bounds cover every placed line and use the full LineSpacing height for each one.
            for(int i = 0; i < my_text_lines.Count; i++)
            {
                max_x = Math.Max(max_x, (int)(my_text_lines[i].position.X + sizes[i].X));
                max_y = Math.Max(max_y, (int)(my_text_lines[i].position.Y + sizes[i].Y));
                min_x = Math.Min(min_x, (int)my_text_lines[i].position.X);
                min_y = Math.Min(min_y, (int)my_text_lines[i].position.Y);
            }
            my_actual_text_rect = new Rectangle(min_x, min_y, max_x-min_x, max_y-min_y);

            my_is_dirty = false;
        }

        /// <summary>
        /// Breaks the input text into lines that fit within the specified rectangle using the
        /// current font.
        /// </summary>
        private string[] BreakTextIntoFittingLines(string text)
        {
            // Lines beyond what the rectangle's height holds are dropped: a height of 200 with a
            // line spacing of 45 allows floor(4.44) = 4 lines.
            int max_lines = (int)Math.Floor((double)my_layout_rect.Height / my_font.LineSpacing);

            List<string> result = new List<string>();
            int last_spacer = -1;

            int line_start = 0;
            // Runs up to text.Length inclusive so that the last line is flushed; empty text yields
            // one empty line when the rectangle holds at least one line.
            for(int i = 0; i <= text.Length; i++)
            {
                if (result.Count == max_lines)
                    break;

                // The candidate covers the characters from line_start up to, but not including, i.
                string line_candidate = text.Substring(line_start, i - line_start);
                if (i == text.Length || text[i] == '\n')
                {
                    result.Add(line_candidate);
                    line_start = i + 1;
                }
                else
                {
                    if (text[i] == '\n' || text[i] == ' ' || text[i] == '\t'
                        || text[i] == '-' || text[i] == '.' || text[i] == ':')
                    {
                        // Remembers the latest position where a line may break; the check against
                        // line_start below ignores spacers left over from earlier lines.
                        last_spacer = i;
                    }

                    // On overflow the line ends just before the last spacer, and the next line
                    // starts just after it.
                    if (my_font.MeasureString(line_candidate).X > my_layout_rect.Width)
                    {
                        if (last_spacer > line_start)
                        {
                            line_candidate = text.Substring(line_start, last_spacer - line_start);
                            result.Add(line_candidate);
                            line_start = last_spacer + 1;
                        }
                        else
                        {
                            // Token too long, have to cut the line in place
                            result.Add(line_candidate);
                            // With no usable spacer, the overlong candidate is kept whole and the
                            // next line starts at i.
                            line_start = i;
                        }
                    }
                }
            }

            return result.ToArray();
        }

        public void Draw(SpriteBatch into, Color text_color)
        {
            // Lays out first if anything has changed, so callers never need to trigger Layout
            // themselves.
            if (my_is_dirty)
                Layout();

            var font = my_font;
            var sprite_batch = into;

            for (int i = 0; i < my_text_lines.Count; i++)
            {
                sprite_batch.DrawString(font, my_text_lines[i].text, my_text_lines[i].position, text_color);
            }
        }

        public void Draw(SpriteBatch into)
        {
            Draw(into, Color.White);
        }

        public String Text { get { return my_original_text; } set { my_original_text = value; my_is_dirty = true; } }
        public TextAlignH HorizontalAlign { get { return my_h_align; } set { my_h_align = value; my_is_dirty = true; } }
        public TextAlignV VerticalAlign { get { return my_v_align; } set { my_v_align = value; my_is_dirty = true; } }
        public Rectangle LayoutRectangle { get { return my_layout_rect; } set { my_layout_rect = value; my_is_dirty = true; } }
        /// <summary>
        /// Reading the bounds also lays out the text when dirty, which is what lets CreditsView
        /// place its headline right after setting the text.
        /// </summary>
        public Rectangle ActualTextBounds { get { if (my_is_dirty) Layout(); return my_actual_text_rect; } }
    }
}
