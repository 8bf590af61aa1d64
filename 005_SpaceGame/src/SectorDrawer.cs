/*
 * Draws a seven-piece curved gauge from a strip of four square frames and flashes it red when its
 * value falls below a threshold. The three top pieces repeat the three bottom pieces vertically
 * flipped, mirrored around a centre piece. A piece is lit when the value reaches its threshold.
 * Update advances the flash pulse and Draw blends every piece, plus an optional glow texture,
 * toward red by the current flash amount.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
    class SectorDrawer
    {
        Texture2D my_sector_texture;
        Texture2D my_warning_flash_texture;

        /// <summary>
        /// my_draw_indices maps each of the seven draw slots to one of four frames: thresholds and
        /// horizontal offsets are per frame, while vertical offsets and sprite effects are per
        /// slot.
        /// </summary>
        Rectangle[] my_source_rectangles;
        int[] my_draw_indices;
        public float[] my_horizontal_offsets;
        public float[] my_vertical_offsets;
        float[] my_value_thresholds;
        SpriteEffects[] my_sprite_effects;
        Vector2 my_sector_center;

        Color my_full_color = Color.White;
        Color my_inactive_color = new Color(Color.White, 0f);
        Color my_red = Color.Red;
        Color my_alpha_red = new Color(Color.Red, 0f);

        float my_value = 1;
        float my_value_threshold = 0.1f;

        bool my_do_flash;
        bool my_flash_increase;
        float my_flash;
        Vector2 my_flash_offset = Vector2.Zero;

        public float ValueThreshold
        {
            get { return my_value_threshold; }
            // Clamped to 0..1; the default 0.1 starts the flash once the value is under 10%.
            set { my_value_threshold = MathHelper.Clamp(value, 0, 1); }
        }

        bool my_is_flash_enabled = true;

        public bool FlashEnabled
        {
            get { return my_is_flash_enabled; }
            set { my_is_flash_enabled = value; }
        }

        public float Value
        {
            set { my_value = value; }
        }

        public SectorDrawer(Texture2D sector_texture, Texture2D flash_texture, bool flip_y, Color color)
        {
            my_full_color = color;
            my_inactive_color = new Color(Color.DimGray, 0.5f);
            my_red = Color.IndianRed;

            my_sector_texture = sector_texture;
            my_warning_flash_texture = flash_texture;
            my_source_rectangles = new Rectangle[4];
            // Frames are squares as wide as the texture is tall, laid side by side, so the texture
            // must be at least four heights wide.
            int sector_stride = sector_texture.Height;

            my_flash_offset = new Vector2(-8, 0);

            if (flip_y)
            {
                // The mirrored variant negates the glow offset, changing its direction from -8 to
                // +8.
                my_flash_offset *= -1;
            }

            for (int i = 0; i < 4; i++)
            {
                my_source_rectangles[i] = new Rectangle(sector_stride * i, 0, sector_stride, sector_stride);
            }
            my_sector_center = new Vector2(sector_stride / 2f, sector_stride / 2f);

            // Slot order 3,2,1,0,1,2,3 puts frame 0 in the middle and frame 3 at both ends; the
            // frame-3 offset of 16.7 pushes the ends sideways to form the curve.
            my_draw_indices = new int[] { 3, 2, 1, 0, 1, 2, 3 };
            my_horizontal_offsets = new float[] { 0, 1.9f, 7.7f, 16.7f };
            my_vertical_offsets = new float[] { 10.8f, 13.3f, 13.3f, 15f, 12.9f, 11f, 6f };
            // Frame k is lit when value >= my_value_thresholds[k]; at 0.5, frames 0 and 1 (0.2,
            // 0.4) are lit and frames 2 and 3 are dim.
            my_value_thresholds = new float[] { 0.2f, 0.4f, 0.6f, 0.8f };
            my_sprite_effects = new SpriteEffects[] {
                SpriteEffects.None, SpriteEffects.None, SpriteEffects.None, SpriteEffects.None,
                SpriteEffects.FlipVertically, SpriteEffects.FlipVertically, SpriteEffects.FlipVertically
            };

            if(flip_y)
            {
                for(int i = 0; i < my_sprite_effects.Length;i++)
                {
                    // The mirrored variant adds a horizontal flip to every slot and negates the
                    // frame offsets, editing the public offset arrays in place.
                    my_sprite_effects[i] |= SpriteEffects.FlipHorizontally;
                }
                for (int i = 0; i < my_horizontal_offsets.Length; i++)
                {
                    my_horizontal_offsets[i] *= -1;
                }
            }
        }

        public void Draw(Vector2 position, SpriteBatch into)
        {
            Vector2 sector_position = Vector2.Zero;
            float draw_offset = 0;
            // Starts at -(10.8 + 13.3 + 13.3) = -37.4 so slot 3, the centre frame, lands at
            // position.Y; slots then fall at -37.4, -26.6, -13.3, 0, 15, 27.9 and 38.9.
            for (int i = 0; i < 3; i++)
            {
                draw_offset -= my_vertical_offsets[i];
            }

            if (my_flash > 0 && my_is_flash_enabled)
            {
                // The glow fades from transparent red to red with the flash amount and is centred
                // on the position, shifted by my_flash_offset.
                into.Draw(
                    my_warning_flash_texture,
                        position, null,
                        Color.Lerp(my_alpha_red, my_red, my_flash), 0,
                        new Vector2(my_warning_flash_texture.Width / 2.0f, my_warning_flash_texture.Height / 2.0f)
                            + my_flash_offset,
                        1f, my_sprite_effects[0], 0);
            }

            for (int i = 0; i < 7; i++)
            {
                int sector_index = my_draw_indices[i];

                Color draw_color;
                if (my_value < my_value_thresholds[sector_index])
                {
                    draw_color = my_inactive_color;
                }
                else
                {
                    draw_color = my_full_color;
                }

                if (my_is_flash_enabled)
                {
                    draw_color = Color.Lerp(draw_color, my_red, my_flash);
                }

                sector_position.X = position.X + my_horizontal_offsets[sector_index];
                sector_position.Y = position.Y + draw_offset;
                // Each slot's offset is read before it is advanced, so the running sum positions
                // the next slot.
                draw_offset += my_vertical_offsets[i];

                into.Draw(
                    my_sector_texture,
                        sector_position, my_source_rectangles[sector_index],
                        draw_color, 0, my_sector_center, 1f, my_sprite_effects[i], 0);
            }
        }

        public void Update(float delta_time)
        {
            // Going below the threshold starts a pulse at full red that first fades out.
            if (my_value < my_value_threshold && !my_do_flash)
            {
                my_do_flash = true;
                my_flash = 1;
                my_flash_increase = false;
            }
            if (my_do_flash || my_flash != 0)
            {
                if (my_flash_increase)
                {
                    // Flash moves 5 units per second, so each half of a pulse takes 0.2 s; e.g. a
                    // delta of 0.1 takes it from 1 to 0.5.
                    my_flash += delta_time * 5;
                    if (my_flash > 1)
                    {
                        my_flash = 1;
                        my_flash_increase = false;
                    }
                }
                else
                {
                    my_flash -= delta_time * 5;
                    if (my_flash < 0)
                    {
                        my_flash = 0;
                        // At zero the pulse repeats while the value is still low; otherwise
                        // flashing stops until the value drops again.
                        if (my_value < my_value_threshold)
                        {
                            my_flash_increase = true;
                        }
                        else
                        {
                            my_do_flash = false;
                        }
                    }
                }
            }
        }
    }
}
