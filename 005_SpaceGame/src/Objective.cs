using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SpaceGame {
    /// <summary>
    /// A goal of a scenario. Scenario.update calls update() every frame. While the objective is unresolved and its
    /// condition is met, it waits successDelay milliseconds (succeeding) and then calls its Success listeners;
    /// the scenario's listener sets the state that follows.
    /// </summary>
    public abstract class Objective {
        public enum ObjectiveState {
            _ADDED,
            _UNRESOLVED,
            _SUCCEEDING,
            _SUCCESS,
            _FAILURE,
            _CLOSED,
        }

        public delegate void ObjectiveSuccessListener(object sender, EventArgs args);

        public string name;
        public string description;
        public bool isPrimary;
        /// <summary>
        /// update() does nothing until the scenario moves the objective to _UNRESOLVED.
        /// </summary>
        public ObjectiveState state = ObjectiveState._ADDED;
        public List<Texture2D> images;

        /// <summary>
        /// Milliseconds between the condition being met and the Success event.
        /// </summary>
        public int successDelay = 0;
        private float remainingDelay;
        private ObjectiveSuccessListener success;

        protected Objective(string pName, bool pIsPrimary) {
            name = pName;
            isPrimary = pIsPrimary;
        }

        /// <summary>
        /// Mission01 subscribes its listener again when it activates an objective; a listener is called once all the same.
        /// </summary>
        public event ObjectiveSuccessListener Success {
            // Removing first keeps each delegate in the list at most once; removing one that is
            // not there changes nothing, so the first add works too.
            add { success -= value; success += value; }
            remove { success -= value; }
        }

        /// <summary>
        /// Checks the condition; called every frame while the objective is unresolved.
        /// </summary>
        protected abstract bool isMet();

        /// <summary>
        /// The ship the objective is about, if any.
        /// </summary>
        public virtual GameObject getTargetInfo() {
            return null;
        }

        /// <summary>
        /// The position the objective tracker points to; Vector3.Zero for none.
        /// </summary>
        public virtual Vector3 getTrackerInfo() {
            GameObject target = getTargetInfo();
            return target == null ? Vector3.Zero : target.Position;
        }

        /// <summary>
        /// Success is raised every frame until a listener changes state. With successDelay 0 it
        /// fires on the same frame isMet first returns true, and again on the next frames while the
        /// state stays _UNRESOLVED and the condition holds.
        /// </summary>
        public void update() {
            if(state == ObjectiveState._UNRESOLVED) {
                if(!isMet())
                    return;
                // The delay starts when the condition is first met. It is not checked again while
                // succeeding, so the objective succeeds even if the condition no longer holds.
                // With successDelay 2000 at 60 fps that is about 120 frames.
                remainingDelay = successDelay;
                if(successDelay > 0) {
                    state = ObjectiveState._SUCCEEDING;
                    return;
                }
            }
            else if(state == ObjectiveState._SUCCEEDING) {
                // The event fires on the first frame the remaining time reaches 0 or less; the
                // overshoot is not carried over.
                remainingDelay -= (float)globals.gameTime.ElapsedGameTime.TotalMilliseconds;
                if(remainingDelay > 0)
                    return;
            }
            else
                return;

            // update never changes the state after this point; that is left to the listeners.
            if(success != null)
                success(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Met when every target ship is destroyed.
    /// </summary>
    public class Objective_Destroy : Objective {
        public List<SpaceShip> targets;

        public Objective_Destroy(string pName, bool pIsPrimary, List<SpaceShip> pTargets)
            : base(pName, pIsPrimary) {
            targets = pTargets;
        }

        public Objective_Destroy(string pName, bool pIsPrimary, SpaceShip pTarget)
            : this(pName, pIsPrimary, new List<SpaceShip>() { pTarget }) {
        }

        protected override bool isMet() {
            // TrueForAll is true for an empty list, so an objective with no targets is met at
            // once.
            return targets.TrueForAll(s => !s.isAlive);
        }

        public override GameObject getTargetInfo() {
            // Find returns null once every target is dead, and the tracker then shows
            // Vector3.Zero.
            return targets.Find(s => s.isAlive);
        }
    }

    /// <summary>
    /// Met when the target has lost the given part (0..1) of its armor, or is destroyed.
    /// </summary>
    public class Objective_Damage : Objective {
        private SpaceShip target;
        private float damage;

        public Objective_Damage(string pName, bool pIsPrimary, SpaceShip pTarget, float pDamage)
            : base(pName, pIsPrimary) {
            target = pTarget;
            damage = pDamage;
        }

        protected override bool isMet() {
            // The lost part of the armor is 1 minus the remaining total over the maximum of all
            // sections. With 4 sections of MaxValue 100 and a total of 300 left, 0.25 is lost,
            // which meets any damage up to 0.25.
            return !target.isAlive
                || 1f - target.curArmor.GetTotal() / (target.curArmor.MaxValue * SpaceShip.Armor._ArraySize) >= damage;
        }

        public override GameObject getTargetInfo() {
            return target;
        }
    }

    /// <summary>
    /// Met when the player's ship is within the radius around the position.
    /// </summary>
    public class Objective_GoTo : Objective {
        public Vector3 position;
        private float radius;
        private bool showWayPoint;

        public Objective_GoTo(string pName, bool pIsPrimary, Vector3 pPosition, float pRadius, bool pShowWayPoint)
            : base(pName, pIsPrimary) {
            position = pPosition;
            radius = pRadius;
            showWayPoint = pShowWayPoint;
        }

        protected override bool isMet() {
            // Inclusive: a ship exactly on the radius counts.
            return Vector3.Distance(globals.players[0].ship.Position, position) <= radius;
        }

        public override Vector3 getTrackerInfo() {
            // Vector3.Zero means no tracker, so a hidden way point still counts for isMet.
            return showWayPoint ? position : Vector3.Zero;
        }
    }

    /// <summary>
    /// Shows a way point; the scenario decides itself when it is reached.
    /// </summary>
    public class Objective_None : Objective {
        private Vector3 position;

        public Objective_None(string pName, bool pIsPrimary, Vector3 pPosition)
            : base(pName, pIsPrimary) {
            position = pPosition;
        }

        protected override bool isMet() {
            // Never met, so Success never fires from update; the scenario sets the state itself.
            return false;
        }

        public override Vector3 getTrackerInfo() {
            return position;
        }
    }

    /// <summary>
    /// Met when each of the keys has been pressed.
    /// </summary>
    public class Objective_PressKey : Objective {
        private List<Keys> keys;
        private List<Keys> pressed = new List<Keys>();

        public Objective_PressKey(string pName, bool pIsPrimary, List<Keys> pKeys, List<Texture2D> pImages)
            : base(pName, pIsPrimary) {
            keys = pKeys;
            images = pImages;
        }

        protected override bool isMet() {
            // The keys need not be held together; each counts from the frame it is first seen
            // down. A key listed twice is stored once, so such a list never reaches keys.Count.
            foreach(Keys key in keys)
                if(globals.curKeyState.IsKeyDown(key) && !pressed.Contains(key))
                    pressed.Add(key);
            // An empty key list is met on the first check.
            return pressed.Count == keys.Count;
        }
    }

    /// <summary>
    /// Met when the player has turned his ship by each of the angles (radians, either way) in turn.
    /// </summary>
    public class Objective_RotateShip : Objective {
        private List<float> rotations;
        private int rotationsDone = 0;
        private float turned = 0;
        private float? lastRotation;

        public Objective_RotateShip(string pName, bool pIsPrimary, List<float> pRotations, List<Texture2D> pImages)
            : base(pName, pIsPrimary) {
            rotations = pRotations;
            images = pImages;
        }

        protected override bool isMet() {
            float rotation = globals.players[0].ship.rotation.Y;
            // The first call only records the starting angle.
            if(lastRotation.HasValue)
                turned += rotation - lastRotation.Value;
            lastRotation = rotation;
            // At most one angle completes per frame, and any turn past it is dropped when turned
            // resets to 0.
            if(rotationsDone < rotations.Count && Math.Abs(turned) >= Math.Abs(rotations[rotationsDone])) {
                rotationsDone++;
                turned = 0;
            }
            // An empty list is met on the first check.
            return rotationsDone >= rotations.Count;
        }
    }

    /// <summary>
    /// Met when the given time (milliseconds) has passed while the objective is unresolved.
    /// </summary>
    public class Objective_Survive : Objective {
        /// <summary>
        /// Milliseconds left.
        /// </summary>
        public float time;

        public Objective_Survive(string pName, bool pIsPrimary, float pTime)
            : base(pName, pIsPrimary) {
            time = pTime;
        }

        protected override bool isMet() {
            // Counts down only while isMet is called, that is while unresolved; the clamp keeps
            // the shown time from going below 0.
            time = Math.Max(0, time - (float)globals.gameTime.ElapsedGameTime.TotalMilliseconds);
            return time <= 0;
        }
    }

    /// <summary>
    /// Met when the player has one of the ships as his target.
    /// </summary>
    public class Objective_TargetShip : Objective {
        private List<SpaceShip> targets;

        public Objective_TargetShip(string pName, bool pIsPrimary, List<SpaceShip> pTargets)
            : base(pName, pIsPrimary) {
            targets = pTargets;
        }

        protected override bool isMet() {
            SpaceShip target = globals.players[0].ship.curTarget;
            // A target that is already dead does not count, even if it is still selected.
            return target != null && target.isAlive && targets.Contains(target);
        }

        public override GameObject getTargetInfo() {
            return targets.Find(s => s.isAlive);
        }
    }
}
