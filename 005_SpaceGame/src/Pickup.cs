/*
 * Pickup runs a timer down from its lifetime, uses it to bob and fade a billboard icon, and
 * removes itself when the timer runs out. When a SpaceShip touches it, the virtual
 * OnPickedUpByShip decides whether it is taken. SkirmishPickup offers a Weapon to one ship through
 * Skirmish.ShowPickupMenu, never counts as taken, and pauses its timer on frames after such
 * contact.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SolarStruggle.col;

namespace SpaceGame
{
    class Pickup : GameObject
    {
        bool my_was_picked_up;

        protected float my_hover_time;

        float my_lifetime;

        public Pickup(Vector3 position, float lifetime)
            :base(null, position, Vector3.Zero, Vector3.Zero, null, 5)
        {
            AddCollisionSphere(Vector3.Zero, 50);
            // The hover timer doubles as remaining life: update counts it down, and draw uses it
            // for both the bob and the fade.
            my_hover_time = my_lifetime = lifetime;
        }

        public bool WasPickedUp
        {
            get
            {
                return my_was_picked_up;
            }
            set
            {
                my_was_picked_up = value;
            }
        }

        public override void draw()
        {
            base.draw();
            Vector3 draw_pos = position - new Vector3(0, 30 * (float)Math.Sin(my_hover_time), 0);
            // Alpha is the timer clamped to 0..1, so the icon fades over its last second; at 0.5
            // seconds left it draws at half opacity.
            globals.quadBatches.GetBatchWithTexture(QuadBatchTexture.PickupIcon).QueueBillboard(ref draw_pos, new Vector2(100, 100), new Color(Color.White, MathHelper.Clamp(my_hover_time, 0, 1)));
        }

        protected override void update(GameTime gameTime)
        {
            base.update(gameTime);
            float elapsed_time = (float)gameTime.ElapsedGameTime.TotalSeconds;

            my_hover_time -= elapsed_time;
            if (my_hover_time < 0)
                remove();
        }

        public override void CollidesWith(CollisionInformation ci)
        {
            if (!isAlive)
                return;
            if (ci.OtherObject is SpaceShip && !my_was_picked_up)
            {
                // The hook's result is stored, so a true return blocks any later pickup, while
                // false leaves the pickup open to further collisions.
                my_was_picked_up = OnPickedUpByShip(ci.OtherObject as SpaceShip);
            }
        }

        protected virtual bool OnPickedUpByShip(SpaceShip ship)
        {
            return true;
        }
    }

    class SkirmishPickup : Pickup
    {
        SpaceShip my_pick_up_able_by;

        Weapon my_item;

        Skirmish my_skirmish;

        bool my_is_locked;

        public Weapon Item
        {
            get
            {
                return my_item;
            }
        }

        public SkirmishPickup(Vector3 position, SpaceShip pickupable_by,
            Weapon item, Skirmish skirmish)
            : base(position, 35)
        {
            my_pick_up_able_by = pickupable_by;
            my_item = item;
            my_skirmish = skirmish;
        }

        protected override bool OnPickedUpByShip(SpaceShip ship)
        {
            if(my_pick_up_able_by == ship)
            {
                my_is_locked = true;
                my_skirmish.ShowPickupMenu(this);
            }
            // Returning false keeps WasPickedUp unset, so later contacts can show the menu again.
            return false;
        }

        protected override void update(GameTime gameTime)
        {
            base.update(gameTime);
            if(my_is_locked)
            {
                // Adding the frame's time back cancels the decrement made in base.update, which
                // pauses expiry while the owning ship touches the pickup. The flag is cleared on
                // every update, so a new collision must set it again.
                my_hover_time += (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            my_is_locked = false;
        }
    }
}
