/*
 * Steers one SpaceShip according to a mode code chosen by the set... methods. The targets list is
 * shared by every mode, and index 0 is the current target. Each frame update counts down its
 * timers. About every 100 ms it checks the first live target for proximity and may start an
 * evasion. While isEvading is set, evasion replaces the mode's routine until the ship is far
 * enough away. All steering ends in setRotation, and all attacking goes through destroyTarget's
 * chase, attack and evade state machine.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Velronor.GUI.DebugMenu;

namespace SpaceGame
{
    public class AIBehaviour
    {
        /// <summary>
        /// Debug-menu switch: while true, update returns at once and writes nothing to the ship, so
        /// throttle and fire flags keep their last values.
        /// </summary>
        [DebugMenuItemBoolean("AI.Update", DefaultBooleanNames.YesNo)]
        public static bool NoAIUpdate = false;
        /// <summary>
        /// Period in milliseconds of update's proximity checks and of the nearest-target re-sort in
        /// updateDestroyTarget.
        /// </summary>
        private const double checkInterval = 100;
        public WeaponTypes usedWeapons;
        /// <summary>
        /// One entry of the target list; every entry created in this class gets aggro 1.
        /// </summary>
        public struct Target
        {
            public SpaceShip target;
            public int aggro;
            public Target(SpaceShip pTarget, int pAggro)
            {
                target = pTarget;
                aggro = pAggro;
            }
        }
        /// <summary>
        /// The ship this behaviour drives; every throttle, rotation and fire setting in this class
        /// is written to it.
        /// </summary>
        private SpaceShip aiTarget;
        /// <summary>
        /// Ordered target list with index 0 as the current target; most mode routines read
        /// targets[0] without checking the count, so those modes need at least one entry.
        /// </summary>
        public List<Target> targets = new List<Target>();
        /// <summary>
        /// Mode code: -1 none, 0 move, 1 escort, 2 destroy, 3 lurk, 4 wait, 5 flee, 6 suicide;
        /// update dispatches on it.
        /// </summary>
        public int behaviour;
        public const int BEHAVIOUR_NONE = -1;
        /// <summary>
        /// Target point for mode 0; in escort mode it is passed to the escorted ship's
        /// getDisplacedPosition instead.
        /// </summary>
        public Vector3 destination;
        /// <summary>
        /// Stop radius for move-to and follow radius for escort; zero makes move-to slow down in
        /// proportion to distance inside 400 units.
        /// </summary>
        private float distance;
        /// <summary>
        /// While set, update runs the evasion branch against evadeFrom instead of the mode routine;
        /// evade, evadeCapital and backup set it.
        /// </summary>
        private bool isEvading;
        private GameObject evadeFrom;
        /// <summary>
        /// Scales the lead used when aiming and the spread of evade's random turn offset.
        /// </summary>
        public float aiSkill = .75f;
        public int state; // 0: Chase, 1: Attack, 2: Evade
        private Random rnd = new Random();
        /// <summary>
        /// Shared by destroyTarget's attack state and evade: curRndNumber is a random angle offset
        /// and elapsedTime counts milliseconds until it is redrawn, so each of them resets the
        /// other's timer.
        /// </summary>
        private float curRndNumber;
        private float elapsedTime;
        public bool waitForAttack;
        public bool isBoss;
        private bool hasTaunted;
        /// <summary>
        /// Milliseconds left until the next check tick; update lets it reach zero or below for
        /// exactly one frame, then reloads it.
        /// </summary>
        private double remainingInterval = checkInterval;
        /// <summary>
        /// Dead band for setRotation in radians, both 0.1°: the first applies when the ship last
        /// turned in the needed direction, the second otherwise.
        /// </summary>
        private float rotation_last_same_rotation = MathHelper.ToRadians(.1f);
        private float rotation_last_not_same_rotation = MathHelper.ToRadians(.1f);
        /// <summary>
        /// Named by another ship's evade through blockEvading; for blockEvadingDuration seconds
        /// this ship will not evade that object.
        /// </summary>
        private GameObject blockEvadingObject;
        private float blockEvadingDuration;
        /// <summary>
        /// Milliseconds until evadeFromTarget recomputes its cached escape angle.
        /// </summary>
        private float next_evading_update = 0f;
        /// <summary>
        /// Countdown in milliseconds, reduced in each update while positive.
        /// </summary>
        public float emergencyCallDelay = 0f;
        /// <summary>
        /// Only the three-argument setDestroyTarget sets this; when true, updateDestroyTarget moves
        /// the nearest target to the front on each check tick.
        /// </summary>
        private bool sortByDistance;

        /// <summary>
        /// Starts with no mode, so update only runs its timers and the boss taunt until a set...
        /// method is called.
        /// </summary>
        public AIBehaviour(SpaceShip pAITarget, int pTauntRate)
        {
            aiTarget = pAITarget;
            behaviour = BEHAVIOUR_NONE;
        }

        /// <summary>
        /// The stop radius keeps whatever an earlier call stored, so after the two-argument
        /// overload its radius still applies here.
        /// </summary>
        public void setMoveToTarget(Vector3 pDestination)
        {
            behaviour = 0;
            destination = pDestination;
        }

        public void setMoveToTarget(Vector3 pDestination, float pDistance)
        {
            behaviour = 0;
            destination = pDestination;
            distance = pDistance;
        }

        /// <summary>
        /// waitForAttack true keeps updateEscortTarget from breaking off to attack enemies.
        /// </summary>
        public void setEscortTarget(SpaceShip pTarget, float pDistance, Vector3 pEscortPosition, bool pWaitforAttack)
        {
            targets.Clear();
            behaviour = 1;
            targets.Add(new Target(pTarget, 1));
            distance = pDistance;
            destination = pEscortPosition;
            waitForAttack = pWaitforAttack;
        }

        /// <summary>
        /// Leaves waitForAttack as it was set before.
        /// </summary>
        public void setEscortTarget(List<SpaceShip> pTargets, float pDistance, Vector3 pEscortPosition)
        {
            targets.Clear();
            behaviour = 1;
            foreach(SpaceShip pTarget in pTargets)
            {
                targets.Add(new Target(pTarget, 1));
            }
            distance = pDistance;
            destination = pEscortPosition;
        }

        /// <summary>
        /// sortByDistance keeps its previous value; only the three-argument overload changes it.
        /// </summary>
        public void setDestroyTarget(SpaceShip pTarget, WeaponTypes useWeaponTypes)
        {
            targets.Clear();
            behaviour = 2;
            targets.Add(new Target(pTarget, 1));
            usedWeapons = useWeaponTypes;
        }

        public void setDestroyTarget(List<SpaceShip> pTargets, WeaponTypes useWeaponTypes)
        {
            targets.Clear();
            behaviour = 2;
            foreach (SpaceShip pTarget in pTargets)
            {
                targets.Add(new Target(pTarget, 1));
            }
            usedWeapons = useWeaponTypes;
        }
        public void setDestroyTarget(List<SpaceShip> pTargets, WeaponTypes useWeaponTypes, bool pSortByDistance)
        {
            targets.Clear();
            behaviour = 2;
            sortByDistance = pSortByDistance;
            foreach (SpaceShip pTarget in pTargets)
            {
                targets.Add(new Target(pTarget, 1));
            }
            usedWeapons = useWeaponTypes;
        }

        /// <summary>
        /// Appends without changing the mode; the new entry only becomes current once earlier
        /// entries are removed or re-sorted behind it.
        /// </summary>
        public void addTarget(SpaceShip pTarget)
        {
            targets.Add(new Target(pTarget, 1));
        }

        public void setLurk(SpaceShip pTarget)
        {
            targets.Clear();
            behaviour = 3;
            targets.Add(new Target(pTarget, 1));
        }

        public void setLurk(List<SpaceShip> pTargets)
        {
            targets.Clear();
            behaviour = 3;
            foreach (SpaceShip pTarget in pTargets)
            {
                targets.Add(new Target(pTarget, 1));
            }
        }

        /// <summary>
        /// update skips its evasion checks in this mode, so the ship never veers away from what it
        /// rams.
        /// </summary>
        public void setSuicide(SpaceShip pTarget)
        {
            targets.Clear();
            behaviour = 6;
            targets.Add(new Target(pTarget, 1));
        }

        /// <summary>
        /// update also falls into this mode on a check tick when the target list is empty;
        /// updateWait then does nothing.
        /// </summary>
        public void setWait()
        {
            isEvading = false;
            evadeFrom = null;
            targets.Clear();
            aiTarget.Throttle = 0.0f;
            Afterburner system = (Afterburner)aiTarget.searchSystem("Afterburner");
            if (system != null)
                system.deactivate();
            behaviour = 4;
        }

        public void setFlee(SpaceShip pTarget)
        {
            behaviour = 5;
            targets.Clear();
            targets.Add(new Target(pTarget, 1));
        }

        public void update()
        {
            if (NoAIUpdate) return;
            // Counts down by frame milliseconds, then reloads to 100 on the frame after reaching
            // zero or below, so the tick code below sees remainingInterval <= 0 on one frame. With
            // 16 ms frames: 100, 84, … 4, -12 (tick), then 100 again.
            if (remainingInterval > 0.0)
                remainingInterval -= globals.gameTime.ElapsedGameTime.Milliseconds;
            else
                remainingInterval = checkInterval;

            if(emergencyCallDelay>0)
                emergencyCallDelay -= globals.gameTime.ElapsedGameTime.Milliseconds;


            // Boss ships taunt once, the first time an update sees the player's ship as the last
            // source of damage; drones and mines never taunt.
            if (this.isBoss && !this.hasTaunted && this.aiTarget.lastDamageFrom == globals.players[0].ship && aiTarget.shipType != ShipType.Drone && aiTarget.shipType != ShipType.Mine)
            {
                aiTarget.playRadioMessage("taunt", true);
                this.hasTaunted = true;
            }
            // Counted in seconds, unlike the millisecond timers above.
            if (blockEvadingDuration > 0)
                blockEvadingDuration -= (float)globals.gameTime.ElapsedGameTime.TotalSeconds;
            if (behaviour != BEHAVIOUR_NONE)
            {
                // Fire flags are cleared every frame, and only destroyTarget's attack state raises
                // them again, so firing lasts only while that state runs.
                aiTarget.PrimaryFire = false;
                aiTarget.SecondaryFire = false;
                // Proximity checks run only on check ticks and never in move-to mode or with no
                // mode.
                if (behaviour > 0 && remainingInterval <= 0)
                {
                    // An empty list turns the mode into wait; otherwise the ship's own current
                    // target follows targets[0].
                    if (targets.Count == 0)
                    {
                        setWait();
                    }
                    else
                    {
                        aiTarget.curTarget = targets[0].target;
                    }
                    // Only the first non-null, alive target is tested, because every branch
                    // breaks; a far first target hides nearer ones. Ships with radius 100 or more,
                    // and suicide mode, skip the test. A target with radius of at least 100
                    // triggers evadeCapital within 1250 units, and any other target triggers evade
                    // within 550.
                    for (int i = 0; i < targets.Count; i++)
                    {
                        if (targets[i].target  != null && targets[i].target.isAlive && behaviour != 6 && aiTarget.BS_Radius < 100)
                        {
                            if (targets[i].target.BS_Radius >= 100 && Vector3.Distance(aiTarget.Position, targets[i].target.Position) <= 1250)
                            {
                                evadeCapital(targets[i].target);
                                break;
                            }
                            else if (Vector3.Distance(aiTarget.Position, targets[i].target.Position) <= 550)
                            {
                                evade(targets[i].target);
                                break;
                            }
                            else break;
                        }
                    }
                }
                // Evasion goes on until the ship is 5000 units from a large object or 2500 from a
                // small one, with the afterburner on. Both branches return, so the mode routine is
                // skipped on every evasion frame, including the one that ends it.
                if (isEvading && evadeFrom.BS_Radius >= 100)
                {
                    use_boost();
                    if (Vector3.Distance(aiTarget.Position, evadeFrom.Position) < 5000)
                    {
                        evadeCapital(evadeFrom);
                        return;
                    }
                    else
                    {
                        isEvading = false;
                        return;
                    }
                }
                else if (isEvading)
                {
                    use_boost();
                    if (Vector3.Distance(aiTarget.Position, evadeFrom.Position) < 2500)
                    {
                        evade(evadeFrom);
                        return;
                    }
                    else
                    {
                        isEvading = false;
                        return;
                    }
                }
                stop_boost();
                switch (behaviour)
                {
                    case 0: updateMoveToTarget(); break;
                    case 1: updateEscortTarget(); break;
                    case 2: updateDestroyTarget(); break;
                    case 3: updateLurk(); break;
                    case 4: updateWait(); break;
                    case 5: updateFlee(); break;
                    case 6: updateSuicide(); break;
                    default: break;
                }
            }
        }

        /// <summary>
        /// The angle from getTurningAngle goes to setRotation, which takes its sign as the turn
        /// direction.
        /// </summary>
        public void rotateToTarget(SpaceShip pAITarget, Vector3 pDestination)
        {
            float dummy = GameObject.getTurningAngle(pAITarget.Position, pDestination, pAITarget.rotation.Y);
            setRotation(pAITarget, dummy);
        }

        /// <summary>
        /// Escape angle cached by evadeFromTarget between its 500 ms recomputations.
        /// </summary>
        private float last_evade_angel = 0f;
        private void use_boost()
        {
            // Looked up on each call; a ship without an afterburner is left unchanged.
            Afterburner afterburner = (Afterburner)aiTarget.GetSystem<Afterburner>();
            if (afterburner != null)
                afterburner.isActive = true;
        }
        private void stop_boost()
        {
            Afterburner afterburner = (Afterburner)aiTarget.GetSystem<Afterburner>();
            if (afterburner != null)
                afterburner.isActive = false;
        }

        /// <summary>
        /// Scratch fields reused by updateDestroyTarget and destroyTarget.
        /// </summary>
        int nearestTarget;

        Vector3 velocityAdd;

        private void evadeFromTarget(SpaceShip pAITarget, Vector3 pDestination, float pDirection)
        {
            // Every 500 ms the turning angle is taken against the heading shifted by pDirection,
            // then turned 180° to point away from pDestination. Example: 0.5 rad becomes
            // WrapAngle(0.5 + π) ≈ -2.64 rad. The cached angle is applied again on each frame in
            // between.
            if (next_evading_update <= 0)
            {
                last_evade_angel = MathHelper.WrapAngle(GameObject.getTurningAngle(pAITarget.Position, pDestination, pAITarget.rotation.Y + pDirection) + MathHelper.ToRadians(180));
                next_evading_update = 500;
            }
            else
                next_evading_update -= globals.gameTime.ElapsedGameTime.Milliseconds;
            setRotation(pAITarget, last_evade_angel);
        }

        public void setRotation(SpaceShip pAITarget, float dummy)
        {
            // Outside the dead band the ship turns at full rate (a = ±1), unless one full-rate
            // frame would pass the angle; then a = angle/(RotationSpeed·dt). Example: 2 rad/s at
            // dt 0.016 gives a 0.032 rad step, and an angle of 0.01 rad gives a = 0.3125. Inside
            // the band the ship stops turning, except that a ship last turning negative takes the
            // second branch with that proportional a.
            if (((dummy > rotation_last_same_rotation && pAITarget.LastRotation > 0) || (dummy > rotation_last_not_same_rotation)))
            {
                float a = 1f;
                if (pAITarget.RotationSpeed * a * (float)globals.gameTime.ElapsedGameTime.TotalSeconds > dummy)
                    a = dummy / (pAITarget.RotationSpeed * (float)globals.gameTime.ElapsedGameTime.TotalSeconds);
                pAITarget.rotate(a);
            }
            else if ((dummy > -rotation_last_same_rotation && pAITarget.LastRotation < 0) || (dummy < -rotation_last_not_same_rotation))
            {
                float a = -1f;
                if (pAITarget.RotationSpeed * a * (float)globals.gameTime.ElapsedGameTime.TotalSeconds < dummy)
                    a = dummy / (pAITarget.RotationSpeed * (float)globals.gameTime.ElapsedGameTime.TotalSeconds);
                pAITarget.rotate(a);
            }
            else
                pAITarget.rotate(0f);
        }

        private void updateMoveToTarget()
        {
            distanceBuffer = Vector3.Distance(aiTarget.Position, destination);
            // && binds before ||, so throttle is full whenever the point is beyond a set stop
            // radius or beyond 400 units. With no radius, throttle scales with distance between 50
            // and 400 units (200 → 0.5). Otherwise the ship stops, even within a set radius.
            if (distance > 0 && distanceBuffer > distance || distanceBuffer > 400)
            {
                   aiTarget.Throttle = 1f;
                   rotateToTarget(aiTarget, destination);
            }
            else if (distance == 0 && distanceBuffer > 50 && distanceBuffer < 400)
            {
                aiTarget.Throttle = distanceBuffer * 0.0025f;                    
                rotateToTarget(aiTarget, destination);
            }
            else
                aiTarget.Throttle = 0f;
        }

        private void updateSuicide()
        {
            aiTarget.Throttle = 1f;
            rotateToTarget(aiTarget, targets[0].target.Position);
            // The generator drains by 0.0001 per millisecond, which is 0.1 per second. Within 150
            // units it is set to zero and the target takes 400 damage from this ship's position.
            aiTarget.generator.status -= (float)globals.gameTime.ElapsedGameTime.TotalMilliseconds * 0.0001f;
            if (Vector3.Distance(aiTarget.Position, targets[0].target.Position) < 150)
            {
                aiTarget.generator.status = 0;
                targets[0].target.inflictDamage(400f, 0f, aiTarget.Position, aiTarget);
            }
        }

        private void updateEscortTarget()
        {
            // Scans the ship's own targets list, not this.targets. Unless waitForAttack is set,
            // the first entry of exact type SpaceShip that belongs to another faction and is
            // inside sensor range is attacked this frame instead of escorted.
            for (int i = 0; i < aiTarget.targets.Count; i++)
            {
                if (!waitForAttack && aiTarget.targets[i].GetType().Equals(typeof(SpaceShip)) && ((SpaceShip)aiTarget.targets[i]).faction != aiTarget.faction && Vector3.Distance(aiTarget.targets[i].Position, aiTarget.Position) < aiTarget.sensorRange)
                {
                    destroyTarget((SpaceShip)aiTarget.targets[i]);
                    return;
                }
            }
            // Beyond the follow radius the ship closes at full throttle. Inside it, the ship
            // matches the escorted ship's speed as a fraction of its own maximum (50 / 200 → 0.25)
            // and keeps steering to the escort point.
            if (Vector3.Distance(aiTarget.Position, targets[0].target.getDisplacedPosition(destination)) > distance)
            {
                aiTarget.Throttle = 1f;
                rotateToTarget(aiTarget, targets[0].target.getDisplacedPosition(destination));
            }
            else if (Vector3.Distance(aiTarget.Position, targets[0].target.getDisplacedPosition(destination)) > distance * .1f)
            {
                // wait for the target
                aiTarget.Throttle = targets[0].target.CurVel / aiTarget.MaxVel;
                rotateToTarget(aiTarget, targets[0].target.getDisplacedPosition(destination));
            }
            else
            {
                // turn into the same direction & speed of target!
                aiTarget.Throttle = targets[0].target.CurVel / aiTarget.MaxVel;
                rotateToTarget(aiTarget, targets[0].target.getDisplacedPosition(destination));
            }
        }
        
        private float distanceBuffer;

        private void updateDestroyTarget()
        {
            // On check ticks the nearest target is moved to index 0; ties keep the earlier entry
            // because the comparison is strict.
            if (sortByDistance && remainingInterval <= 0)
            {
                nearestTarget = -1;
                for (int i = 0; i < targets.Count; i++)
                {
                    if (nearestTarget == -1 || Vector3.Distance(targets[i].target.Position, aiTarget.Position) < Vector3.Distance(targets[nearestTarget].target.Position, aiTarget.Position))
                    {
                        nearestTarget = i;
                    }
                }
                if (nearestTarget > -1)
                {
                    setPrimaryTarget(nearestTarget);
                }
            }
            // At most one dead head is dropped per frame; if the next head is also dead, the
            // attack waits until a later frame.
            if (targets.Count > 0 && !targets[0].target.isAlive)
            {
                targets.RemoveAt(0);
            }
            if (targets.Count > 0 && targets[0].target.isAlive)
            {
                destroyTarget(targets[0].target);
            }
        }

        /// <summary>
        /// Moves entry pID to the front and keeps the others in order: [A, B, C] with pID 2 becomes
        /// [C, A, B].
        /// </summary>
        public void setPrimaryTarget(int pID)
        {
            Target nextTarget = targets[pID];
            targets.RemoveAt(pID);
            targets.Insert(0, nextTarget);
        }

        private void updateLurk()
        {
            // Until the first target is within sensor range nothing is written to the ship, so
            // throttle and turn keep their previous values.
            if (Vector3.Distance(targets[0].target.Position, aiTarget.Position) < aiTarget.sensorRange)
            {
                destroyTarget(targets[0].target);
            }
        }

        private void updateWait()
        {
        }

        private void updateFlee()
        {
            // evade sets isEvading, so update's evasion branch runs until the ships are 2500 units
            // apart (5000 for large objects); then this runs again and restarts the evasion.
            evade(targets[0].target);
        }

        private void destroyTarget(SpaceShip pTarget)
        {
            // The target's velocity vector, built from its heading and speed.
            velocityAdd = Functions.getDirectionVector(pTarget.rotation.Y) * pTarget.CurVel;
            distanceBuffer = Vector3.Distance(aiTarget.Position, pTarget.Position);
            // Small ships of the player's faction play the combat radio message on every call.
            if (aiTarget.BS_Radius < 100 && aiTarget.faction == globals.players[0].ship.faction)
                aiTarget.playRadioMessage("combat", false);
            aiTarget.Throttle = 1.0f;
            switch(state)
            {
                case 0:
                    // The aim point leads the target by the distance it covers while a primary
                    // shot flies, scaled by aiSkill, plus one more velocity vector. Example: speed
                    // 100, distance 600, shot speed 300 gives a lead of 100·600/300·0.75 = 150,
                    // plus 100, so the aim is 250 units ahead.
                    rotateToTarget(aiTarget,
                                Vector3.Add(pTarget.Position +
                                Functions.getDirectionVector(pTarget.rotation.Y) * (pTarget.CurVel *
                                distanceBuffer / aiTarget.getPrimaryWeaponSpeed()) * aiSkill, velocityAdd)
                                );
                    if (distanceBuffer <= aiTarget.getMaxWeaponRange())
                    {
                        state = 1;
                    }
                    break;
                case 1:
                    // Redraws curRndNumber in [-0.05, 0.05) every 100 ms, using the same timer
                    // that evade uses.
                    if (elapsedTime <= 0)
                    {
                        this.curRndNumber = (float)rnd.NextDouble() * 0.1f - 0.05f;
                        elapsedTime = 100;
                    }
                    else
                        elapsedTime -= globals.gameTime.ElapsedGameTime.Milliseconds;
                    rotateToTarget(aiTarget,
                                Vector3.Add(pTarget.Position +
                                Functions.getDirectionVector(pTarget.rotation.Y) * (pTarget.CurVel *
                                distanceBuffer / aiTarget.getPrimaryWeaponSpeed()) * aiSkill, velocityAdd)
                                );

                    // Firing depends on the angle to the target's real position, not the lead
                    // point; within 10°, the flags chosen by usedWeapons are raised.
                    float directionVar = GameObject.getTurningAngle(aiTarget.Position, pTarget.Position, aiTarget.rotation.Y); 
                    if (System.Math.Abs(directionVar) < MathHelper.ToRadians(10))
                    {
                        aiTarget.PrimaryFire = (usedWeapons == WeaponTypes.Primary || usedWeapons == WeaponTypes.Both);
                        aiTarget.SecondaryFire = (usedWeapons == WeaponTypes.Secondary || usedWeapons == WeaponTypes.Both);
                    }
                    else
                    {
                        aiTarget.PrimaryFire = false;
                        aiTarget.SecondaryFire = false;
                    }

                    // Below 400 units the state switches to evading; beyond maximum weapon range
                    // it goes back to chasing.
                    if (distanceBuffer <= 400)
                    {
                        state = 2;
                    }
                    else if (distanceBuffer > aiTarget.getMaxWeaponRange())
                    {
                        state = 0;
                    }
                    break;
                case 2:
                    // evade sets isEvading, so on later frames update's evasion branch runs
                    // instead of this method until the evasion ends. Chasing resumes past 75% of
                    // maximum weapon range, which is 750 for a range of 1000.
                    evade(pTarget);
                    if (distanceBuffer > aiTarget.getMaxWeaponRange()*.75f)
                    {
                        state = 0;
                    }
                    break;
            }
        }

        private void evade(GameObject pObject)
        {
            aiTarget.Throttle = 1f;
            // Skipped while another ship's blockEvading call names pObject for this ship; the
            // throttle is still set to full.
            if (!(blockEvadingDuration > 0 && pObject.Equals(blockEvadingObject)))
            {
                isEvading = true;
                evadeFrom = pObject;
                if (elapsedTime <= 0)
                {
                    // Every 3000 ms a new offset is drawn: rnd.Next((int)(50·aiSkill)) + 30
                    // degrees, which is 30 to 66° when aiSkill is 0.75. It is multiplied by
                    // rnd.Next(2) - 1, which is -1 or 0, so the offset is either a negative 30–66°
                    // or zero.
                    this.curRndNumber = (float)MathHelper.ToRadians(rnd.Next((int)(50*aiSkill))+30) * (rnd.Next(2) - 1);
                    elapsedTime = 3000;
                }
                else
                    elapsedTime -= globals.gameTime.ElapsedGameTime.Milliseconds;
                evadeFromTarget(aiTarget, pObject.Position, curRndNumber);
                // A SpaceShip of exact type is told not to evade this ship for 3 s, so the two
                // ships do not both break away at once.
                if (pObject.GetType().Equals(typeof(SpaceShip)))
                    ((SpaceShip)pObject).aiBehaviour.blockEvading(aiTarget);
            }
        }

        /// <summary>
        /// Called by another ship's evade; update counts the block down in seconds.
        /// </summary>
        public void blockEvading(GameObject pTarget)
        {
            blockEvadingObject = pTarget;
            blockEvadingDuration = 3f;
        }

        /// <summary>
        /// No random offset and no block check: the ship turns directly away at full throttle.
        /// </summary>
        private void evadeCapital(GameObject pObject)
        {
            aiTarget.Throttle = 1f;
            isEvading = true;
            evadeFrom = pObject;
            evadeFromTarget(aiTarget, pObject.Position, 0f);
        }
        /// <summary>
        /// Reverses slowly while facing the object and sets it as evadeFrom; on later frames
        /// update's evasion branch takes over with evade or evadeCapital.
        /// </summary>
        private void backup(GameObject pObject)
        {
            isEvading = true;
            evadeFrom = pObject;
            aiTarget.Throttle = -.2f;
            rotateToTarget(aiTarget, pObject.Position);
        }
    }
}
