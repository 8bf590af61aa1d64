/*
 * Turns polled keyboard and gamepad state into calls to one action. A press fires the action once,
 * when the input first goes down. While the input stays held, Update can fire it again on a
 * countdown whose interval shrinks the longer the hold lasts. Held state lives in my_was_pressed,
 * so Update has to be called every frame with the elapsed seconds.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace SpaceGame {
    public class KeyChecker {

        /// <summary>
        /// Base interval in seconds between repeats at step level 1, divided by the step level as a
        /// hold goes on.
        /// </summary>
        private const float key_repeat_rate = 0.1f;
        private const float initial_delay = 0.5f;
        /// <summary>
        /// Seconds of continuous holding before the step level rises by one.
        /// </summary>
        private const float increase_time = 1.0f;
        /// <summary>
        /// Floor on the repeat interval: 0.1 / level falls to 0.02 at level 5, and from level 6 on
        /// (0.0167) this floor is used.
        /// </summary>
        private const float max_repeat_rate = 0.02f;

        /// <summary>
        /// NoRepeat fires once per press, Repeat first repeats after 0.1 s, and RepeatWithDelay
        /// first repeats after 0.5 s.
        /// </summary>
        public enum RepeatMode {
            Repeat, RepeatWithDelay, NoRepeat
        }

        private RepeatMode my_repeat_mode = RepeatMode.NoRepeat;

        Keys? my_key;
        GamePadButtons? my_button;
        GamePadDPad? my_dpad;

        private float my_next_trigger_countdown;

        private float my_increase_countdown;
        private int my_step_level;

        bool my_was_pressed;
        Action my_action;

        PlayerIndex my_controlling_player;


        /// <summary>
        /// Any of key, buttons and dpad may be null to leave that input unchecked; the countdowns
        /// are set again on each new press.
        /// </summary>
        public KeyChecker(PlayerIndex player, Keys? key, GamePadButtons? buttons, GamePadDPad? dpad, Action action, RepeatMode repeat_mode) {
            my_key = key;
            my_action = action;
            my_was_pressed = false;
            my_next_trigger_countdown = key_repeat_rate;
            my_repeat_mode = repeat_mode;
            my_button = buttons;
            my_dpad = dpad;
            my_controlling_player = player;
        }

        /// <summary>
        /// Binds the checker to the first player.
        /// </summary>
        public KeyChecker (Keys? key, GamePadButtons? buttons, GamePadDPad? dpad,  Action action, RepeatMode repeat_mode) : this(PlayerIndex.One, key, buttons, dpad, action, repeat_mode) {
        }

        /// <summary>
        /// Returns true if any configured input matches; the button and d-pad checks compare whole
        /// structs, so the pad must show exactly that set, not merely include it.
        /// </summary>
        private bool IsDown() {
            bool result = false;
            if (my_dpad != null) {
                GamePadState gpad = GamePad.GetState(my_controlling_player);
                if (gpad.DPad == my_dpad.Value) {
                    result = true;
                }
            }
            if (my_button != null) {
                if (GamePad.GetState(my_controlling_player).Buttons == my_button) {
                    result = true;
                }
            }
            if (my_key != null) {
                if (Keyboard.GetState(my_controlling_player).IsKeyDown(my_key.Value)) {
                    result = true;
                }
            }
            return result;
        }

        private bool IsUp() {
            return !IsDown();
        }

        public void Update(float dt) {

            // On the first frame of a press, fire once and restart the repeat timing at level 1.
            if (!my_was_pressed && IsDown()) {
                my_was_pressed = true;
                my_action();
                my_step_level = 1;
                my_increase_countdown = increase_time;
                if (my_repeat_mode == RepeatMode.RepeatWithDelay) {
                    my_next_trigger_countdown = initial_delay;
                }
                else {
                    my_next_trigger_countdown = key_repeat_rate;
                }
            }

            if (my_was_pressed) {


                // Release ends the hold, so the next press is treated as a new first press.
                if (IsUp()) {
                    my_was_pressed = false;
                }
                else {
                    if (my_repeat_mode != RepeatMode.NoRepeat) {
                        // The frame that registered the press also subtracts dt here, so the first
                        // repeat comes dt earlier than the set delay.
                        my_next_trigger_countdown -= dt;
                        my_increase_countdown -= dt;

                        if (my_increase_countdown < 0) {
                            my_increase_countdown = increase_time;
                            my_step_level++;
                        }

                        // A loop rather than a single check, so a long frame can fire several
                        // repeats: at level 1 with 0.1 left and dt 0.25, the countdown goes to
                        // -0.15, two actions run and 0.05 remains.
                        while (my_next_trigger_countdown < 0) {
                            my_next_trigger_countdown += Math.Max(max_repeat_rate, key_repeat_rate / my_step_level);
                            my_action();
                        }
                    }

                }


            }

        }


    }
}
