/*
 * Keeps a list of KeyChecker objects and passes each Update, with the same elapsed time, to every
 * checker in the order they were added.
 */
using System.Collections.Generic;

namespace SpaceGame {
    public class KeyCheckers {

        List<KeyChecker> my_checkers = new List<KeyChecker>();

        public KeyCheckers() {
        }

        public void AddKeyChecker(KeyChecker checker) {
            my_checkers.Add(checker);
        }

        public void Update(float dt) {
            for (int i = 0; i < my_checkers.Count; i++) {
                my_checkers[i].Update(dt);
            }
        }

    }
}
