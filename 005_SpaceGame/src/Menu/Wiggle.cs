using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Menu
{
    class Wiggle
    {
        float my_t;

        Vector2 my_wiggle_vector;

        float my_cooldown_time;

        /// <summary>
        /// The current wiggle offset. It oscillates and fades out to zero
        /// over the cooldown time.
        /// </summary>
        public Vector2 Value
        {
            get
            {
                return my_wiggle_vector;
            }
        }

        public Wiggle(float cooldown_time)
        {
            my_cooldown_time = cooldown_time;
        }

        public Wiggle()
            : this(1)
        {
        }


        /// <summary>
        /// The noise generation function. This only works OK. :/
        /// </summary>
        /// <param name="t">The position</param>
        /// <param name="a">A tweek parameter when walking in the noise space</param>
        /// <param name="b">A tweek parameter when walking in the noise space</param>
        /// <param name="c">A tweek parameter when walking in the noise space</param>
        /// <param name="d">A tweek parameter when walking in the noise space</param>
        /// <returns>The noise at position t.</returns>
        protected float Noise(float t, float a ,float b,float c, float d)
        {
            return (float)(Math.Sin(t*a)*Math.Cos(t*t*b)*Math.Sin((a+b)*t) * Math.Cos(d*c+b*t));
        }



        /// <summary>
        /// Update the wiggle.
        /// </summary>
        /// <param name="delta_time">Elapsed time in seconds.</param>
        public void Update(float delta_time)
        {
            // Time is clamped at the cooldown. Once it gets there the offset stays zero until
            // Reset. A cooldown of zero never wiggles, and the division below is never reached.
            my_t = Math.Min(my_cooldown_time, my_t + delta_time);
            if (my_t < my_cooldown_time)
            {
                // The fraction t/cooldown runs from 0 to 1, so the amplitude fades linearly. For
                // example, with cooldown 1 at t = 0.5 the offset is half the sine. The factors 185
                // and 140 give a fast, uneven shake on the two axes.
                my_wiggle_vector.X = MathHelper.Lerp((float)Math.Sin(my_t * 185), 0, (my_t / my_cooldown_time));
                my_wiggle_vector.Y = MathHelper.Lerp((float)Math.Cos(my_t * 140), 0, (my_t / my_cooldown_time));
            } else
            {
                my_wiggle_vector = Vector2.Zero;
            }
        }

        /// <summary>
        /// Reset the wiggle.
        /// </summary>
        public void Reset()
        {
            // Only the clock is rewound. Value changes on the next Update.
            my_t = 0;
        }
    }
}
