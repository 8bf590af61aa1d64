using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace SpaceGame
{
    /// <summary>
    /// Vibration of the player's gamepad: explosions nearby shake the low frequency motor,
    /// collisions and damage the high frequency motor, each for a short time.
    /// </summary>
    public class Rumble
    {
        private const float ExplosionSeconds = 0.6f;
        private const float CollisionSeconds = 0.3f;
        private const float DamageSeconds = 0.25f;
        /// <summary>
        /// Explosions at or beyond this distance produce no shake.
        /// </summary>
        private const float ExplosionRange = 6000f;

        private float my_explosion_strength = 0f;
        private float my_explosion_time = 0f;
        private float my_collision_time = 0f;
        private float my_damage = 0f;
        private float my_damage_time = 0f;
        private float my_left_motor = 0f;
        private float my_right_motor = 0f;

        /// <summary>
        /// True while the pad shakes from a collision.
        /// </summary>
        public bool IsColision
        {
            get { return my_collision_time > 0f; }
            set { my_collision_time = value ? CollisionSeconds : 0f; }
        }

        /// <summary>
        /// The damage the player's ship took last, while the pad still shakes from it.
        /// </summary>
        public float Damage
        {
            get { return my_damage_time > 0f ? my_damage : 0f; }
            set
            {
                my_damage = value;
                my_damage_time = DamageSeconds;
            }
        }

        public void AddExplosion(float distance)
        {
            // Falloff is linear: 1500 units away gives strength 0.75. Negative distances clamp to
            // 1.
            float strength = MathHelper.Clamp(1f - distance / ExplosionRange, 0f, 1f);
            // While a shake is running, a new explosion only raises its strength; a weaker one
            // just extends the time. Once expired, any strength replaces it.
            if (my_explosion_time <= 0f || strength > my_explosion_strength)
                my_explosion_strength = strength;
            my_explosion_time = ExplosionSeconds;
        }

        public void Update(GameTime gameTime)
        {
            float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            my_explosion_time = Math.Max(0f, my_explosion_time - seconds);
            my_collision_time = Math.Max(0f, my_collision_time - seconds);
            my_damage_time = Math.Max(0f, my_damage_time - seconds);

            float left = my_explosion_time > 0f ? my_explosion_strength : 0f;
            // The high frequency motor takes the stronger of collision (0.8) and damage/10 capped
            // at 1. Example: damage 5 gives 0.5.
            float right = Math.Max(IsColision ? 0.8f : 0f, MathHelper.Clamp(Damage * 0.1f, 0f, 1f));
            // SetVibration is called only when a motor value changes. When the timers run out, the
            // zero values stop the motors.
            if (left != my_left_motor || right != my_right_motor)
            {
                my_left_motor = left;
                my_right_motor = right;
                GamePad.SetVibration(globals.playerIndex, left, right);
            }
        }
    }
}
