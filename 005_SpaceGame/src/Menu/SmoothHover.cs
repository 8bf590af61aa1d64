/*
 * Moves Time toward 1 while Hover is set and back toward 0 otherwise, at speed units per second,
 * each time Update runs. Speed 4 gives a full ramp in 0.25 s. The default struct has speed 0, so
 * its Time never changes.
 */
using System;

namespace Menu {
    internal struct SmoothHover {
        private bool my_hover;
        private float my_time;
        private float my_speed;

        public SmoothHover(float speed) {
            my_speed = speed;
            my_hover = false;
            my_time = 0.0f;
        }

        public void Update(Microsoft.Xna.Framework.GameTime gameTime) {
            if(my_hover) {
                my_time = (float)Math.Min(my_time + gameTime.ElapsedGameTime.TotalSeconds * my_speed, 1.0);
            } else {
                my_time = (float)Math.Max(my_time - gameTime.ElapsedGameTime.TotalSeconds * my_speed, 0.0);
            }
        }

        public float Time {
            get { return my_time; }
        }

        public bool Hover {
            get { return my_hover; }
            set { my_hover = value; }
        }
    }
}
