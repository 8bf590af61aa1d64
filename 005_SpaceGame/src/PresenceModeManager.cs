/*
 * Tracks a stack of presence modes for one signed-in gamer and mirrors the top of the stack into
 * the gamer's Presence. Push makes the given mode current and applies it. Pop drops the top and,
 * if an entry remains, restores and reapplies the one beneath. Nothing is written while the stack
 * is empty or the gamer is null, so the initial None mode is never applied and popping the last
 * entry leaves the previous presence in place.
 */
using Microsoft.Xna.Framework.GamerServices;
using System.Collections.Generic;

namespace SpaceGame {
    public class PresenceModeManager {

        private SignedInGamer my_gamer;
        private Stack<PresenceMode> my_presence_mode_stack;
        private PresenceMode my_current_mode;

        public PresenceModeManager(SignedInGamer for_gamer) {
            my_presence_mode_stack = new Stack<PresenceMode>();
            PresenceMode default_mode = new PresenceMode();
            default_mode.mode = GamerPresenceMode.None;
            default_mode.value = 0;
            my_current_mode = default_mode;
            my_gamer = for_gamer;
        }

        public SignedInGamer Gamer {
            get {
                return my_gamer;
            }
        }

        /// <summary>
        /// The struct is copied into the stack, so later changes to the caller's variable do not
        /// affect the stored entry.
        /// </summary>
        public void PushPresenceMode(ref PresenceMode mode) {
            my_current_mode = mode;
            my_presence_mode_stack.Push(mode);
            SetPresenceMode();
        }

        public void PopPresenceMode() {
            if (my_presence_mode_stack.Count > 0) {
                my_presence_mode_stack.Pop();
                if (my_presence_mode_stack.Count > 0) {
                    my_current_mode = my_presence_mode_stack.Peek();
                }
            }

            SetPresenceMode();
        }

        private void SetPresenceMode() {
            if (my_presence_mode_stack.Count > 0 && my_gamer != null) {
                my_gamer.Presence.PresenceMode = my_current_mode.mode;
                my_gamer.Presence.PresenceValue = my_current_mode.value;
            }
        }

        public enum MissionState { _Mission = (int)GamerPresenceMode.Mission }

        public struct PresenceMode {
            public GamerPresenceMode mode;
            public int value;
        }
    }
}
