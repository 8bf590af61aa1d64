/*
 * Provides a circular menu in which items are spread evenly around a centre point and picked by
 * pointing with the left stick or the mouse. Update reads the pointer and cancel input while the
 * menu is visible, marks the item nearest the pointing angle as active, and reports changes
 * through the virtual OnActiveItemChanged. Draw fades in a dimmed backdrop, the items and a
 * pointing arrow according to a smoothed visibility value, then calls the AfterDraw hook.
 * Subclasses change the layout through MenuCenter and MenuRadius and add content in AfterDraw.
 */
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Velronor.GUI.DebugMenu;
using System.Linq;

namespace Menu
{
    class RadialMenu
    {
        /// <summary>
        /// A static scale for the background sprite, shared by all menus and adjustable from the
        /// debug menu between 1 and 10.
        /// </summary>
        [DebugMenuItemFloat("GUI.Radial Background Scale", Min = 1.0f, Max = 10.0f, Step = 0.05f)]
        public static float BackgroundRadius = 2.65f;        

        public RadialMenu(GraphicsDevice device, RadialMenuSkin skin)
        {
            my_device = device;
            my_skin = skin;
        }

        public void AddItem(RadialMenuItem item)
        {
            my_items.Add(item);
        }

        public void RemoveItem(RadialMenuItem item)
        {
            my_items.Remove(item);
        }

        public void Clear()
        {
            my_items.Clear();
        }

        /// <summary>
        /// Only remembers non-null items, so LastActiveItem keeps the previous selection after Hide
        /// clears the active item.
        /// </summary>
        protected virtual void OnActiveItemChanged(RadialMenuItem old_item, RadialMenuItem new_item)
        {
            if (new_item != null)
                my_last_active_item = new_item;
        }

        public void Draw(SpriteBatch into)
        {
            // Nothing is drawn once the fade-out has fully finished.
            if (my_smooth_visible.Time == 0.0f)
                return;

            Vector2 menu_center = MenuCenter;
            float menu_radius = MenuRadius;

            // The square root makes the fade ease out. For example, a smoothed time of 0.25
            // already gives a transition of 0.5.
            float transition = (float)Math.Sqrt(my_smooth_visible.Time);

            into.Draw(my_skin.BlackIdentity, new Rectangle(0, 0, SpaceGame.globals.resX, SpaceGame.globals.resY), Microsoft.Xna.Framework.Color.Lerp(new Microsoft.Xna.Framework.Color(Microsoft.Xna.Framework.Color.White, 0f), new Microsoft.Xna.Framework.Color(Color.White, 0.75f), transition));
            into.Draw(my_skin.MenuBackground, menu_center, null, Microsoft.Xna.Framework.Color.Lerp(new Microsoft.Xna.Framework.Color(Microsoft.Xna.Framework.Color.White, 0f), new Microsoft.Xna.Framework.Color(Color.White, 0.5f), transition), 0.0f, new Vector2(my_skin.MenuBackground.Width, my_skin.MenuBackground.Height) * 0.5f, BackgroundRadius, SpriteEffects.None, 0.0f);

            // Drawing starts at the active item and wraps around the list by index, so every item
            // is still drawn exactly once. If no item is active, drawing starts at index 0.
            int my_index = 0;
            for (int i = 0; i < my_items.Count; ++i)
            {
                if (my_items[i] == my_active_item)
                {
                    my_index = i;
                    break;
                }
            }

            int count = my_items.Count;
            for (int j = 0; j < count; ++j)
            {
                int i = (j + my_index) % count;

                // The offset PI * transition + PI equals a full turn at transition 1, leaving each
                // item at its base angle. During the fade the items swing through half a turn,
                // while their distance from the centre grows from 0.75 to 1.0 of the radius.
                float angle = CalculateAngleForItem(i) + ((float)Math.PI) * transition + ((float)Math.PI);
                my_items[i].Draw(into, CalculateItemDirection(angle) * menu_radius * (transition * 0.25f + 0.75f) + menu_center, angle, transition);
            }

            Vector2 arrow = GetPointingDirection();
            // The arrow uses the same 0.7 dead zone as selection, so it only appears when an item
            // can actually be chosen.
            if (arrow.LengthSquared() > 0.7f * 0.7f)
            {
                arrow.Normalize();
                float rotation = (float)(Math.Atan2(arrow.Y, arrow.X) - (Math.PI * 0.5));

                // GetPointingDirection points from the pointer back to the centre, so subtracting
                // it places the arrow halfway out toward the pointer. The minus PI/2 rotates the
                // sprite to match that direction.
                into.Draw(Skin.Arrow, MenuCenter - arrow * menu_radius / 2.0f, null, Microsoft.Xna.Framework.Color.White, rotation, new Vector2(Skin.Arrow.Width / 2.0f, Skin.Arrow.Height / 2.0f), transition, SpriteEffects.None, 0.5f);
            }

            AfterDraw(into, transition);
        }

        protected virtual Vector2 MenuCenter
        {
            get
            {
                Viewport viewport = my_device.Viewport;
                return new Vector2(viewport.Width, my_device.Viewport.Height) * 0.5f;
            }
        }

        protected virtual float MenuRadius
        {
            get
            {
                Viewport viewport = my_device.Viewport;
                // Half the smaller title-safe side minus a 25-pixel margin. For example, a 1000 by
                // 600 safe area gives 275.
                return Math.Min(viewport.TitleSafeArea.Width, my_device.Viewport.TitleSafeArea.Height) * 0.5f - 25.0f;
            }
        }

        protected virtual void AfterDraw(SpriteBatch into, float transition)
        {
            into.Draw(Skin.ButtonLeftStick, MenuCenter, null, Microsoft.Xna.Framework.Color.White, 0.0f, new Vector2(Skin.ButtonLeftStick.Width / 2.0f, Skin.ButtonLeftStick.Height / 2.0f), 1.0f, SpriteEffects.None, 0.5f);
        }

        protected Vector2 CalculateItemDirection(float angle)
        {
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        protected Vector2 GetPointingDirection()
        {
            MouseState mouseState = Mouse.GetState();

            int centerx = SpaceGame.globals.graphics.GraphicsDevice.Viewport.Width / 2;
            int centery = SpaceGame.globals.graphics.GraphicsDevice.Viewport.Height / 2;

            Vector2 MenuCenterTemp = MenuCenter;

            // A stick that is off centre takes priority over the mouse. Flipping X while keeping
            // the upward-positive stick Y gives the same convention as the mouse line below: the
            // vector points from the pointer back to the centre in screen coordinates.
            Vector2 leftStick = GamePad.GetState(my_controlling_player).ThumbSticks.Left * new Vector2(-1.0f, 1.0f);

            if (leftStick.Length() > 0.0f)
                return leftStick;

            return new Vector2(MenuCenterTemp.X - mouseState.X, MenuCenterTemp.Y - mouseState.Y);
        }

        /// <summary>
        /// Spreads the items evenly from angle 0. For example, four items sit at 0, PI/2, PI and
        /// 3PI/2.
        /// </summary>
        private float CalculateAngleForItem(int index)
        {
            float full_circle = (float)Math.PI * 2.0f;
            float angle_per_item = full_circle / my_items.Count;

            return angle_per_item * index;
        }

        /// <summary>
        /// The old item is captured before input is read, so a selection change or a Hide during
        /// this frame triggers OnActiveItemChanged. The smoothed visibility keeps updating even
        /// while hidden, so the fade-out can finish.
        /// </summary>
        public virtual void Update(GameTime time)
        {
            RadialMenuItem old_active_item = my_active_item;

            if (IsVisible)
            {
                // Input is skipped when the menu is empty, which keeps CalculateAngleForItem from
                // dividing by a zero item count.
                if (ItemCount > 0)
                    SelectPointedItemAndProcessInput();

                UpdateAllItems(time);
            }

            if (my_active_item != old_active_item)
                OnActiveItemChanged(old_active_item, my_active_item);

            my_smooth_visible.Update(time);                       
        }

        private void UpdateAllItems(GameTime time)
        {
            for (int i = 0; i < my_items.Count; ++i)
                my_items[i].Update(time);
        }

        private void SelectPointedItemAndProcessInput()
        {
            // Cancelling is ignored while the info screen is open. The B button only counts on the
            // frame it changes from released to pressed, and after Hide the method returns before
            // any selection happens.
            if (!SpaceGame.globals.info_screen.Visible)
            {
                if (((SpaceGame.globals.oldGamePadStates[(int)my_controlling_player].Buttons.B == ButtonState.Released) && (SpaceGame.globals.currentGamePadStates[(int)my_controlling_player].Buttons.B == ButtonState.Pressed)) || SpaceGame.globals.input_mediator.WasKeyPressed(SpaceGame.globals.myMap.MenuCancel))
                {
                    Hide();
                    return;
                }
            }

            // find closest item
            Vector2 direction = GetPointingDirection();

            float direction_squared_length = direction.LengthSquared();
            if (direction_squared_length > 0.7f * 0.7f)
            {
                direction.Normalize();

                int closest_index = 0;
                float closest_distance = float.MaxValue;
                // Limits the accepted values to PI divided by the item count. For example, with
                // four items the limit is PI/4, so arcsine values below about 0.785 qualify.
                float treshold_angle = ((float)Math.PI) / my_items.Count;
                for (int i = 0; i < my_items.Count; ++i)
                {
                    float angle = CalculateAngleForItem(i);

                    Vector2 item_direction = CalculateItemDirection(angle);
                    // Because direction points from the pointer back toward the centre, the item
                    // with the lowest arcsine of the dot product is the one most opposite to it,
                    // which is the item nearest the pointer. If no item passes the test, item 0 is
                    // chosen.
                    float cross_product = (float)Math.Asin(Vector2.Dot(item_direction, direction));

                    // if is within possible range
                    if (cross_product < treshold_angle && cross_product < closest_distance)
                    {
                        closest_distance = cross_product;
                        closest_index = i;
                    }   
                }

                // Maps the squared pointer length from the dead zone (0.49) up to 0.81 onto 0..1.
                // For example, a stick length of 0.8 gives (0.64 - 0.49) / 0.32, which is about
                // 0.47.
                float hover_depth = MathHelper.Clamp((direction_squared_length - (0.7f * 0.7f)) / (0.9f * 0.9f - 0.7f * 0.7f), 0.0f, 1.0f);
                my_items[closest_index].IsHovered = true;
                my_items[closest_index].HoverDepth = hover_depth;
                my_active_item = my_items[closest_index];
            }

            // The active item stays selected after the pointer returns to the centre, because it
            // is only cleared by Hide. Only that item keeps its hover flag.
            for (int i = 0; i < my_items.Count; ++i)
                my_items[i].IsHovered = my_items[i] == my_active_item;

            if (my_active_item != null)
                my_active_item.HandleInput(my_controlling_player);
        }        

        public int ItemCount { get { return my_items.Count; } }
        public RadialMenuSkin Skin { get { return my_skin; } }

        public RadialMenuItem this[int n]
        { 
            get { return my_items[n]; }
        }

        public bool IsVisible
        {
            get { return my_is_visible; }
            // Setting visibility also retargets the smoothed fade, so Draw keeps animating after
            // the flag changes.
            protected set 
            { 
                my_is_visible = value;
                my_smooth_visible.Hover = value;
            }
        }

        public bool IsCompletelyVisible
        {
            get { return my_is_visible && my_smooth_visible.Time >= 1.0f; }
        }

        public void Show(PlayerIndex for_player)
        {
            my_controlling_player = for_player;
            IsVisible = true;
        }

        /// <summary>
        /// Subscribers are notified before the active item is cleared, so OnActiveItemChanged still
        /// receives the item that was active.
        /// </summary>
        public virtual void Hide()
        {
            IsVisible = false;
            OnActiveItemChanged(my_active_item, null);
            my_active_item = null;
        }
       

        public RadialMenuItem ActiveItem{ get { return my_active_item; } }
        public RadialMenuItem LastActiveItem { get { return my_last_active_item; } }

        GraphicsDevice my_device;
        List<RadialMenuItem> my_items = new List<RadialMenuItem>();
        RadialMenuSkin my_skin;
        PlayerIndex my_controlling_player;
        bool my_is_visible;
        RadialMenuItem my_last_active_item;

        RadialMenuItem my_active_item;

        SmoothHover my_smooth_visible = new SmoothHover(4.0f);
    }
}
