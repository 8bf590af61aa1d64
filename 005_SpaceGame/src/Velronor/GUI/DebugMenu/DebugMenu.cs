/*
 * Builds an in-game debug menu from public static fields and properties across the executing
 * assembly's types that carry DebugMenuItemAttribute. Reflection turns each attribute's dotted
 * MenuPath into a tree of MenuOption nodes, whose leaves read and write the static member through
 * FieldOrPropertyInfo. LoadContent must run before the first Draw: it loads the draw resources,
 * builds the tree, resolves dependencies and points the current node at the root. Each Update
 * polls the toggle key, and while the menu is visible it also polls the navigation keys, which
 * move the selection, step leaf values or move up and down the tree. Draw renders only the
 * children of the current node.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Reflection;
using SpaceGame;

namespace Velronor.GUI.DebugMenu
{
    /// <summary>
    /// A game component that stays hidden until the toggle key is pressed; while hidden it draws
    /// nothing but keeps polling that key.
    /// </summary>
    public class DebugMenu : DrawableGameComponent
    {
        /// <summary>
        /// Copied from Visible at the start of every Update, so other code can see whether the menu
        /// is open.
        /// </summary>
        public static bool IsDebugMenuActive = false;

        /// <summary>
        /// Shared layout and resources for every node's Draw, created once in LoadContent.
        /// </summary>
        private class MenuDrawData
        {
            public Texture2D background_texture;
            public SpriteFont text_font;

            public float item_height;
            public float selector_width;
            public string selector;
            public int menu_width;

            public MenuDrawData(ContentManager c_mgr)
            {
                background_texture = c_mgr.Load<Texture2D>("Content\\Textures\\blueBackground");
                text_font = globals.content.Load<SpriteFont>("Content\\Titillium22");
                
                // Row height is 1.25 times the font's line spacing; with a spacing of 32 each row
                // is 40 pixels tall, leaving room between lines.
                item_height = text_font.LineSpacing * 1.25f;
                
                selector = "> ";
                // Item names start after this width, so a selected and an unselected row line up
                // the same way.
                selector_width = text_font.MeasureString(selector).X;

                // Fixed panel width in pixels; values are right-aligned against it.
                menu_width = 400;
            }
        }

        /// <summary>
        /// Gives one get/set/type interface over a field or a property, so each menu leaf can use
        /// either. Exactly one of the two infos is set, by whichever constructor was used.
        /// </summary>
        private class FieldOrPropertyInfo
        {
            private FieldInfo field_info;
            private PropertyInfo property_info;

            public FieldOrPropertyInfo(FieldInfo fi)
            {
                field_info = fi;
            }

            public FieldOrPropertyInfo(PropertyInfo pi)
            {
                property_info = pi;
            }

            /// <summary>
            /// Reads the member with a null target, so it only works for static members. On failure
            /// it returns the exception message as a string rather than throwing, so a caller that
            /// casts the result to bool, int or float gets an invalid-cast exception instead.
            /// </summary>
            public object GetValue()
            {
                try
                {
                    return field_info == null ? property_info.GetValue(null, null) : field_info.GetValue(null);
                }
                catch (Exception e)
                {
                    return e.Message;
                }
            }

            /// <summary>
            /// Any exception raised by the write is swallowed, so a failed set just leaves the
            /// value as it was.
            /// </summary>
            public void SetValue(object value)
            {
                try
                {
                    if (field_info == null)
                    {
                        property_info.SetValue(null, value, null);
                    }
                    else
                    {
                        field_info.SetValue(null, value);
                    }
                }
                catch (Exception)
                {}
            }

            public Type GetTypeOfFieldOrProperty()
            {
                if (field_info == null)
                {
                    return property_info.PropertyType;
                }
                else
                {
                    return field_info.FieldType;
                }
            }
        }
        
        /// <summary>
        /// A node in the menu tree. A plain MenuOption is a branch that holds sub-panes; subclasses
        /// are leaves bound to a member, and they override Value, ValueColor, RawValue and the
        /// Cycle methods.
        /// </summary>
        private class MenuOption
        {
            private string my_name;
            protected DebugMenuItemAttribute my_attribute;
            
            private List<MenuOption> my_sub_panes = new List<MenuOption>();
            private MenuOption my_parent;

            /// <summary>
            /// The node whose boolean value decides whether this one is drawn as enabled; it stays
            /// null when there is no dependency or the path was not found.
            /// </summary>
            private MenuOption my_dependant_on_item;
            /// <summary>
            /// Looks up DependsOnFlag as a dotted path from the root of the tree, then recurses
            /// into every child. It has to run after the whole tree is built, or the paths it looks
            /// for may not exist yet.
            /// </summary>
            public void ResolveDependencies()
            {
                if (my_attribute != null && !string.IsNullOrEmpty(my_attribute.DependsOnFlag))
                {
                    my_dependant_on_item = Master.GetSubOption(my_attribute.DependsOnFlag);
                }

                foreach (MenuOption option in my_sub_panes)
                {
                    option.ResolveDependencies();
                }
            }


            public MenuOption(MenuOption parent, string name, DebugMenuItemAttribute attribute)
            {
                my_name = name;
                my_parent = parent;
                my_attribute = attribute;
            }

            public string Name { get { return my_name; } }
            /// <summary>
            /// Joins ancestor names with dots, so a leaf B under A under the root prints as
            /// "Root.A.B"; this text is used as the panel title.
            /// </summary>
            public string FullName 
            { 
                get 
                {
                    if (Parent != null)
                    {
                        return Parent.FullName + "." + Name;
                    }
                    else
                    {
                        return Name;
                    }
                } 
            }

            /// <summary>
            /// A node with no children counts as a leaf, so Enter will not descend into it.
            /// </summary>
            public bool IsLeaf { get { return my_sub_panes.Count == 0; } }

            /// <summary>
            /// Only affects the colour of the name in Draw (white or gray); a disabled item can
            /// still be selected and cycled. When there is a dependency, the item is enabled only
            /// if that node's RawValue is a boolean true, so a plain branch, whose RawValue is
            /// null, always disables it.
            /// </summary>
            public bool IsEnabled
            {
                get
                {
                    if (my_dependant_on_item == null)
                    {
                        return true;
                    }
                    else
                    {
                        object o = my_dependant_on_item.RawValue;
                        return (o != null && (bool)o);
                    }
                }
            }

            public override string ToString()
            {
                return my_name;
            }

            public MenuOption Parent { get { return my_parent; } }
            /// <summary>
            /// Climbs parent links to the root; ResolveDependencies uses it so that dependency
            /// paths are always absolute.
            /// </summary>
            public MenuOption Master
            {
                get
                {
                    if (my_parent == null)
                    {
                        return this;
                    }
                    else
                    {
                        return my_parent.Master;
                    }
                }
            }

            public int SubOptionCount { get { return my_sub_panes.Count; } }
            public MenuOption this[int index]
            {
                get
                {
                    return my_sub_panes[index];
                }
            }
            
            /// <summary>
            /// Resolves a dotted path one segment at a time. For "A.B" it finds child "A" and then
            /// asks it for "B". An empty or null name returns this node, and an unknown segment
            /// gives null.
            /// </summary>
            public MenuOption GetSubOption(string name)
            {
                if (string.IsNullOrEmpty(name))
                {
                    return this;
                }
                string[] ss = name.Split('.');

                foreach (MenuOption pane in my_sub_panes)
                {
                    if (pane.Name == ss[0])
                    {
                        return ss.Length == 1 ? pane : pane.GetSubOption(name.Substring(name.IndexOf('.') + 1));
                    }
                }

                return null;
            }

            /// <summary>
            /// Finds or creates the node for a dotted path. Existing segments are followed, missing
            /// middle segments become plain branch nodes, and the last segment is built by
            /// reflection as an instance of type_of_leaf.
            /// </summary>
            public MenuOption MakeSubOption(string name, Type type_of_leaf, DebugMenuItemAttribute attribute, FieldOrPropertyInfo field_info)
            {
                if (string.IsNullOrEmpty(name))
                {
                    return this;
                }
                string[] ss = name.Split('.');

                foreach (MenuOption pane in my_sub_panes)
                {
                    if (pane.Name == ss[0])
                    {
                        return pane.MakeSubOption(name.Substring(name.IndexOf('.') + 1), type_of_leaf, attribute, field_info);
                    }
                }

                // The leaf type must have a public (MenuOption, string, DebugMenuItemAttribute,
                // FieldOrPropertyInfo) constructor. If it does not, nothing is added and null is
                // returned.
                if (ss.Length == 1)
                {
                    ConstructorInfo ci = type_of_leaf.GetConstructor(new Type[] { typeof(MenuOption), typeof(string), typeof(DebugMenuItemAttribute), typeof(FieldOrPropertyInfo) });
                    if (ci != null)
                    {
                        MenuOption o = ci.Invoke(new object[] {this, ss[0], attribute, field_info}) as MenuOption;
                        my_sub_panes.Add(o);
                        return o;
                    }
                    else
                    {
                        return null;
                    }
                
                }
                else
                {
                    // Middle nodes get no attribute, so they never have a dependency and always
                    // draw as enabled.
                    MenuOption o = new MenuOption(this, ss[0], null);
                    my_sub_panes.Add(o);
                    return o.MakeSubOption(name.Substring(name.IndexOf('.') + 1), type_of_leaf, attribute, field_info);
                }
            }

            /// <summary>
            /// Draws this node as a panel whose title is its FullName, followed by a divider and
            /// then one row per child. The background height is (children + 2) rows, so that the
            /// two header rows fit.
            /// </summary>
            public virtual void Draw(SpriteBatch into_batch, int selected_sub_item, MenuDrawData data)
            {
                int item_count = my_sub_panes.Count;
                Rectangle menu_size = new Rectangle((int)(0), (int)(0), data.menu_width, (int)((item_count + 2) * data.item_height));

                // Draw the background
                into_batch.Draw(data.background_texture, menu_size, Color.White);
                
                // Draw the Menu Title
                DrawItem(data, FullName, "", Color.White, Color.White, 0, false, into_batch);
                DrawItem(data, "--------------------------", "", Color.White, Color.White, 1, false, into_batch);

                int reduce = 0;

                // Draw Each Sub Option Name, and the value
                for (int i = 0; i < my_sub_panes.Count; i++)
                {
                    int index = i - reduce;

                    try
                    {
                        string value;
                        Color value_color;

                        // A child whose value cannot be read still gets a row, with the exception
                        // message in red in place of its value.
                        try
                        {
                            value = my_sub_panes[index].Value;
                            value_color = my_sub_panes[index].ValueColor;
                        }
                        catch (Exception e)
                        {
                            value = e.Message;
                            value_color = Color.Red;
                        }


                        // Children are drawn from row 2 onward, after the title and divider. The
                        // selector is drawn on the row whose child index equals selected_sub_item.
                        DrawItem(data, AdjustName(my_sub_panes[index]), value, value_color, my_sub_panes[index].IsEnabled ? Color.White : Color.Gray, index + 2, index == selected_sub_item, into_batch);
                    }
                    catch (Exception)
                    {
                        reduce++;
                    }
                }
            }

            /// <summary>
            /// Branches get a trailing "..." to show that Enter opens them.
            /// </summary>
            private string AdjustName(MenuOption item)
            {
                if (item.IsLeaf)
                {
                    return item.Name;
                }
                else
                {
                    return item.Name + "...";
                }
            }

            /// <summary>
            /// Draws one row: the name left-aligned after the selector column, the value
            /// right-aligned 5 pixels from the panel edge, and "&gt; " at x=5 when the row is
            /// selected.
            /// </summary>
            private void DrawItem(MenuDrawData data, string text, string value, Color value_color, Color text_color, int item_index, bool is_selected, SpriteBatch into_batch)
            {
                Vector2 measured_size = data.text_font.MeasureString(text);

                // Centres the text in its row. With a line spacing of 32 and a row height of 40,
                // row 2 gets y = 20 - 16 + 80 = 84.
                Vector2 text_pos = new Vector2(5 + data.selector_width, (data.item_height / 2 - data.text_font.LineSpacing / 2) + item_index * data.item_height);

                into_batch.DrawString(data.text_font, text, text_pos, text_color);
                
                float measured_width = data.text_font.MeasureString(value).X;
                into_batch.DrawString(data.text_font, value, new Vector2(data.menu_width - 5 - measured_width, text_pos.Y), value_color);

                if (is_selected)
                {
                    text_pos.X = 5;
                    into_batch.DrawString(data.text_font, data.selector, text_pos, Color.White);
                }
            }

            /// <summary>
            /// Branches ignore left and right; leaf types override these to change their value.
            /// </summary>
            public virtual void CycleLeft() { }
            public virtual void CycleRight() { }

            public virtual object RawValue { get { return null; } }
            public virtual string Value { get { return ""; } }
            public virtual Color ValueColor { get { return Color.White; } }

        }

        /// <summary>
        /// A read-only leaf that shows the member's ToString. Its Cycle methods stay as the base
        /// no-ops.
        /// </summary>
        private class MenuOptionGenericDisplayValue : MenuOption
        {
            private FieldOrPropertyInfo my_info;

            public MenuOptionGenericDisplayValue(MenuOption parent, string name, DebugMenuItemAttribute attribute, FieldOrPropertyInfo field_info)
                : base(parent, name, attribute)
            {
                my_info = field_info;
            }

            public override string Value
            {
                get
                {
                    return my_info.GetValue().ToString();
                }
            }

            public override object RawValue
            {
                get
                {
                    return my_info.GetValue();
                }
            }
        }

        /// <summary>
        /// A leaf that steps an enum member through its declared values, wrapping at both ends.
        /// </summary>
        private class MenuOptionEnumerationChooser : MenuOption
        {
            private FieldOrPropertyInfo my_info;

            private string[] my_enum_value_names;
            private int[] my_enum_values;

            public MenuOptionEnumerationChooser(MenuOption parent, string name, DebugMenuItemAttribute attribute, FieldOrPropertyInfo field_info)
                : base(parent, name, attribute)
            {
                my_info = field_info;
                my_enum_value_names = Enum.GetNames(my_info.GetTypeOfFieldOrProperty());

                // The as-cast gives null when the values array is not an int[]. In that case both
                // Cycle methods do nothing.
                my_enum_values = (Array)Enum.GetValues(my_info.GetTypeOfFieldOrProperty()) as int[];
            }

            public override string Value
            {
                get
                {
                    return my_info.GetValue().ToString();
                }
            }

            /// <summary>
            /// Casts the current value to int and writes back a boxed int. Since SetValue swallows
            /// errors, a write that reflection rejects has no effect.
            /// </summary>
            public int IntValue
            {
                get
                {
                    return (int)my_info.GetValue();
                }
                set
                {
                    my_info.SetValue(value);
                }
            }

            public override Color ValueColor
            {
                get
                {
                    return Color.Lime;
                }
            }

            /// <summary>
            /// Gives the position of a value in declaration order, or -1 when the current value is
            /// not one of the named values.
            /// </summary>
            private int FindIndexOfValue(int value)
            {
                if (my_enum_values != null)
                {
                    for (int i = 0; i < my_enum_values.Length; i++)
                    {
                        if (my_enum_values[i] == value)
                        {
                            return i;
                        }
                    }
                }

                return -1;
            }

            /// <summary>
            /// Moves to the previous declared value; from the first it wraps to the last. A value
            /// that is not in the list is left unchanged.
            /// </summary>
            public override void CycleLeft()
            {
                if (my_enum_values != null)
                {
                    int index = FindIndexOfValue(IntValue);

                    if (index == -1)
                    {
                        return;
                    }

                    if (index == 0)
                    {
                        index = my_enum_values.Length - 1;
                    }
                    else
                    {
                        index--;
                    }

                    IntValue = my_enum_values[index];
                }
            }
            /// <summary>
            /// Moves to the next declared value; from the last it wraps to the first.
            /// </summary>
            public override void CycleRight()
            {
                if(my_enum_values != null)
                {
                    int index = FindIndexOfValue(IntValue);

                    if (index == -1)
                    {
                        return;
                    }

                    if (index == my_enum_values.Length - 1)
                    {
                        index = 0;
                    }
                    else
                    {
                        index++;
                    }

                    IntValue = my_enum_values[index];
                }
            }
        }


        /// <summary>
        /// A leaf for a bool member. Its display text can be replaced by the labels in
        /// DebugMenuItemBooleanAttribute.
        /// </summary>
        private class MenuOptionBooleanToggle : MenuOption
        {
            private FieldOrPropertyInfo my_info;

            public MenuOptionBooleanToggle(MenuOption parent, string name, DebugMenuItemAttribute attribute, FieldOrPropertyInfo field_info)
                : base(parent, name, attribute)
            {
                my_info = field_info;

                // Labels are only replaced when the attribute is the boolean subtype; otherwise
                // the defaults "True" and "False" are kept.
                if (attribute is DebugMenuItemBooleanAttribute)
                {
                    my_true_value = (attribute as DebugMenuItemBooleanAttribute).TrueValue;
                    my_false_value = (attribute as DebugMenuItemBooleanAttribute).FalseValue;
                }
            }

            string my_true_value = "True";
            string my_false_value = "False";

            public override string Value
            {
                get
                {
                    return BoolValue ? my_true_value : my_false_value;
                }
            }

            public override object RawValue
            {
                get
                {
                    return my_info.GetValue();
                }
            }

            public override Color ValueColor
            {
                get
                {
                    return BoolValue ? Color.Lime : Color.OrangeRed;
                }
            }


            private bool BoolValue
            {
                get
                {
                    return (bool)my_info.GetValue();
                }
                set
                {
                    my_info.SetValue(value);
                }
            }

            /// <summary>
            /// Left always sets true and right always sets false, so pressing a key again does not
            /// flip the value back.
            /// </summary>
            public override void CycleLeft()
            {
                BoolValue = true;
            }
            public override void CycleRight()
            {
                BoolValue = false;
            }
        }

        /// <summary>
        /// A leaf for a float member that steps by a fixed amount within [min, max]. Without a
        /// DebugMenuItemFloatAttribute it uses 0 to 1 in steps of 0.1.
        /// </summary>
        private class MenuOptionFloatSlider : MenuOption
        {
            private FieldOrPropertyInfo my_info;

            private float min;
            private float max = 1;
            private float step = 0.1f;

            public MenuOptionFloatSlider(MenuOption parent, string name, DebugMenuItemAttribute attribute, FieldOrPropertyInfo field_info)
                : base(parent, name, attribute)
            {
                my_info = field_info;
                if (attribute is DebugMenuItemFloatAttribute)
                {
                    min = (attribute as DebugMenuItemFloatAttribute).Min;
                    max = (attribute as DebugMenuItemFloatAttribute).Max;
                    step = (attribute as DebugMenuItemFloatAttribute).Step;
                }
            }

            public override string Value
            {
                get
                {
                    // Shown with three decimals and a "~" prefix.
                    return "~" + FloatValue.ToString("0.000");
                }
            }

            /// <summary>
            /// Positive values are green, negative ones orange-red and zero is white.
            /// </summary>
            public override Color ValueColor
            {
                get
                {
                    if (FloatValue > 0)
                    {
                        return Color.Lime;
                    }
                    else if (FloatValue < 0)
                    {
                        return Color.OrangeRed;
                    }
                    else
                    {
                        return Color.White;
                    }
                }
            }


            private float FloatValue
            {
                get
                {
                    return (float)my_info.GetValue();
                }
                // Every write is clamped. With the defaults, 0.95 + 0.1 = 1.05 is stored as 1, and
                // pressing right again keeps it at 1.
                set
                {
                    my_info.SetValue(Math.Min(max, Math.Max(min, value)));
                }
            }

            public override object RawValue
            {
                get
                {
                    return my_info.GetValue();
                }
            }

            public override void CycleLeft()
            {
                FloatValue -= step;
            }
            public override void CycleRight()
            {
                FloatValue += step;
            }
        }

        /// <summary>
        /// A leaf for an int member, the same as the float slider. Without a
        /// DebugMenuItemIntegerAttribute it uses 0 to 10 in steps of 1.
        /// </summary>
        private class MenuOptionIntegerSlider : MenuOption
        {
            private FieldOrPropertyInfo my_info;

            private int step = 1;
            private int min;
            private int max = 10;


            public MenuOptionIntegerSlider(MenuOption parent, string name, DebugMenuItemAttribute attribute, FieldOrPropertyInfo field_info)
                : base(parent, name, attribute)
            {
                my_info = field_info;
                if (attribute is DebugMenuItemIntegerAttribute)
                {
                    step = (attribute as DebugMenuItemIntegerAttribute).Step;
                    min = (attribute as DebugMenuItemIntegerAttribute).Min;
                    max = (attribute as DebugMenuItemIntegerAttribute).Max;
                }
            }

            public override string Value
            {
                get
                {
                    return "~" + IntValue.ToString();
                }
            }

            public override Color ValueColor
            {
                get
                {
                    if (IntValue > 0)
                    {
                        return Color.Lime;
                    }
                    else if (IntValue < 0)
                    {
                        return Color.OrangeRed;
                    }
                    else
                    {
                        return Color.White;
                    }
                }
            }

            private int IntValue
            {
                get
                {
                    return (int)my_info.GetValue();
                }
                // Clamped to [min, max]. With the defaults, 10 + 1 = 11 is stored as 10, and 0 - 1
                // = -1 is stored as 0.
                set
                {
                    my_info.SetValue(Math.Max(Math.Min(max, value), min));
                }
            }

            public override object RawValue
            {
                get
                {
                    return my_info.GetValue();
                }
            }

            public override void CycleLeft()
            {
                IntValue -= step;
            }
            public override void CycleRight()
            {
                IntValue += step;
            }
        }

        /// <summary>
        /// Polled on every Update even while hidden, so that the menu can be opened.
        /// </summary>
        private KeyChecker my_activate_checker;
        /// <summary>
        /// Navigation handlers, polled only while the menu is visible.
        /// </summary>
        private List<KeyChecker> my_keys = new List<KeyChecker>();

        private MenuDrawData my_draw_data;

        /// <summary>
        /// The root of the tree. Every attribute path is added below it, so titles start with
        /// "Root".
        /// </summary>
        private MenuOption my_master_pane = new MenuOption(null, "Root", null);
        /// <summary>
        /// The node whose children are on screen; Enter and Escape move it down and up the tree.
        /// </summary>
        private MenuOption my_current_option;
        /// <summary>
        /// Index of the selected child of my_current_option. It goes back to 0 on each descent and
        /// on each visibility change.
        /// </summary>
        private int my_selected_index;

        private SpriteBatch my_batch;

        public DebugMenu(Game g)
            : base(g)
        {
            Visible = false;

            // F10 or a left-stick click toggles Visible without repeat, which fires
            // OnVisibleChanged.
            my_activate_checker = new KeyChecker(Keys.F10, new GamePadButtons(Buttons.LeftStick), null, delegate() { { Visible = !Visible; } }, KeyChecker.RepeatMode.NoRepeat);
            // D-pad up or the Up key moves the selection up, wrapping from the first row to the
            // last. With 3 children, moving up from 0 gives 2.
            my_keys.Add(new KeyChecker(Keys.Up, null, new GamePadDPad(ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released), delegate() 
            {
                my_selected_index--;
                if (my_selected_index < 0)
                {
                    my_selected_index = my_current_option.SubOptionCount - 1;
                }
            }, KeyChecker.RepeatMode.RepeatWithDelay));
            my_keys.Add(new KeyChecker(Keys.Down, null, new GamePadDPad(ButtonState.Released, ButtonState.Pressed, ButtonState.Released, ButtonState.Released), delegate()
            {
                my_selected_index++;
                if (my_selected_index >= my_current_option.SubOptionCount)
                {
                    my_selected_index = 0;
                }
            }, KeyChecker.RepeatMode.RepeatWithDelay));

            // Left and right use a repeating mode, so holding the key keeps stepping a slider.
            my_keys.Add(new KeyChecker(Keys.Left, null, new GamePadDPad(ButtonState.Released, ButtonState.Released, ButtonState.Pressed, ButtonState.Released), delegate()
            {
                my_current_option[my_selected_index].CycleLeft();
            }, KeyChecker.RepeatMode.Repeat));
            my_keys.Add(new KeyChecker(Keys.Right, null, new GamePadDPad(ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Pressed), delegate()
            {
                my_current_option[my_selected_index].CycleRight();
            }, KeyChecker.RepeatMode.Repeat));


            // Only descends when the selection is in range and points at a branch; on a leaf,
            // Enter does nothing.
            my_keys.Add(new KeyChecker(Keys.Enter, new GamePadButtons(Buttons.A), null, delegate()
            {
               if (my_current_option.SubOptionCount > my_selected_index && !my_current_option[my_selected_index].IsLeaf)
               {
                   my_current_option = my_current_option[my_selected_index];
                   my_selected_index = 0;
               }
            }, KeyChecker.RepeatMode.NoRepeat));


            // Goes up one level and reselects the child that was just left, so the cursor returns
            // to the item that was opened. At the root it does nothing.
            my_keys.Add(new KeyChecker(Keys.Escape, new GamePadButtons(Buttons.B), null, delegate()
            {
                if (my_current_option.Parent != null)
                {
                    MenuOption o = my_current_option;
                    my_selected_index = 0;
                    my_current_option = my_current_option.Parent;

                    if (my_current_option != null)
                    {
                        for (int i = 0; i < my_current_option.SubOptionCount; i++)
                        {
                            if (my_current_option[i] == o)
                            {
                                my_selected_index = i;
                            }
                        }
                    }
                }
            }, KeyChecker.RepeatMode.NoRepeat));

            Visible = false;
        }

        /// <summary>
        /// Walks the tree from the root one dotted segment at a time. The result is null as soon as
        /// a segment is missing; an empty path returns the root.
        /// </summary>
        private MenuOption GetOptionForPath(string path)
        {
            string[] ss = path.Split('.');

            MenuOption current = my_master_pane;
            for (int i = 0; current != null && i < ss.Length; i++)
            {
                current = current.GetSubOption(ss[i]);
            }

            return current;
        }

        private MenuOption CreateOptionForPath(string path)
        {
            string[] ss = path.Split('.');

            string current = "";
            int i = 0;
            for (i = 0; i < ss.Length; i++)
            {
                MenuOption o = GetOptionForPath(current);
                if (o == null)
                {
                    for (; i < ss.Length; i++)
                    { }

                    break;
                }
                current = current + "." + ss[i];
            }

            return null;
        }
        
        /// <summary>
        /// The order matters. The tree needs nothing drawn, but Draw needs my_draw_data, my_batch
        /// and my_current_option, all of which are set here before any frame is drawn.
        /// </summary>
        protected override void LoadContent()
        {
            my_draw_data = new MenuDrawData(globals.content);
            InitialiseMenuTree();
            my_batch = new SpriteBatch(globals.graphics.GraphicsDevice);
            my_current_option = my_master_pane;
            base.LoadContent();
        }

        public void InitialiseMenuTree()
        {
            AddMenuItemsFromAssembly(Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// For every type in the assembly, scans its public static fields and then its public
        /// static properties. Each member that has the attribute gets a menu node chosen from its
        /// type, and only the first matching attribute is used.
        /// </summary>
        private void AddMenuItemsFromAssembly(Assembly assembly)
        {
            foreach (Type t in assembly.GetTypes())
            {
                foreach (FieldInfo fi in t.GetFields(BindingFlags.Static | BindingFlags.Public))
                {
                    object[] attributes = fi.GetCustomAttributes(typeof(DebugMenuItemAttribute), true);
                    if (attributes.Length > 0)
                    {
                        DebugMenuItemAttribute attribute = attributes[0] as DebugMenuItemAttribute;

                        Type type_of_item = typeof(MenuOptionGenericDisplayValue);
                        
                        // Fetch most appropriate GUI item for value to allow the user to modify it
                        if (attribute is DebugMenuItemDisplayAttribute)
                        {
                            type_of_item = typeof(MenuOptionGenericDisplayValue);
                        }
                        else if(fi.FieldType == typeof(bool))
                        {
                            type_of_item = typeof(MenuOptionBooleanToggle);
                        }
                        else if (fi.FieldType == typeof(float))
                        {
                            type_of_item = typeof(MenuOptionFloatSlider);
                        }
                        else if (fi.FieldType == typeof(int))
                        {
                            type_of_item = typeof(MenuOptionIntegerSlider);
                        }
                        else if (typeof(Enum).IsAssignableFrom(fi.FieldType))
                        {
                            type_of_item = typeof(MenuOptionEnumerationChooser);
                        }
                        else
                        {
                            throw new InvalidOperationException("Cannot add a DebugMenu item for Field " + fi.Name);
                        }

                        // Adds the node below the root. MakeSubOption builds any missing branches
                        // along the path.
                        my_master_pane.MakeSubOption(attribute.MenuPath, type_of_item, attribute, new FieldOrPropertyInfo(fi));
                    }
                }

                foreach (PropertyInfo pi in t.GetProperties(BindingFlags.Static | BindingFlags.Public))
                {
                    object[] attributes = pi.GetCustomAttributes(typeof(DebugMenuItemAttribute), true);
                    if (attributes.Length > 0)
                    {
                        DebugMenuItemAttribute attribute = attributes[0] as DebugMenuItemAttribute;

                        Type type_of_item = typeof(MenuOptionGenericDisplayValue);

                        // Fetch most appropriate GUI item for value to allow the user to modify it
                        if (attribute is DebugMenuItemDisplayAttribute)
                        {
                            type_of_item = typeof(MenuOptionGenericDisplayValue);
                        }
                        else if (pi.PropertyType == typeof(bool))
                        {
                            type_of_item = typeof(MenuOptionBooleanToggle);
                        }
                        else if (pi.PropertyType == typeof(float))
                        {
                            type_of_item = typeof(MenuOptionFloatSlider);
                        }
                        else if (pi.PropertyType == typeof(int))
                        {
                            type_of_item = typeof(MenuOptionIntegerSlider);
                        }
                        else if (typeof(Enum).IsAssignableFrom(pi.PropertyType))
                        {
                            type_of_item = typeof(MenuOptionEnumerationChooser);
                        }
                        else
                        {
                            throw new InvalidOperationException("Cannot add a DebugMenu item for Property " + pi.Name);
                        }

                        my_master_pane.MakeSubOption(attribute.MenuPath, type_of_item, attribute, new FieldOrPropertyInfo(pi));
                    }
                }
            }

            // Runs once per call, after every type has been added, so a dependency may name an
            // item declared in any type of the assembly.
            my_master_pane.ResolveDependencies();
        }

        private void OnAssemblyLoaded(object sender, AssemblyLoadEventArgs args)
        {
            AddMenuItemsFromAssembly(args.LoadedAssembly);
        }
        
        protected override void UnloadContent()
        {
            base.UnloadContent();
        }
        
        /// <summary>
        /// Draws only the current level between its own Begin and End, so the panel is drawn in a
        /// separate batch from the rest of the game.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            my_batch.Begin();
            my_current_option.Draw(my_batch, my_selected_index, my_draw_data);
            my_batch.End();
            base.Draw(gameTime);
        }

        private void CheckKeyPressed(Keys key, ref bool key_flag, Action exec_code)
        {
            if (Keyboard.GetState().IsKeyDown(key))
            {
                if (!key_flag)
                {
                    exec_code();
                }

                key_flag = true;
            }
            else
            {
                key_flag = false;
            }
        }
        
        /// <summary>
        /// Opening the menu always starts at the root. Opening or closing always resets the
        /// selection to the first row.
        /// </summary>
        protected override void OnVisibleChanged(object sender, EventArgs args)
        {
            if (Visible)
            {
                my_current_option = my_master_pane;
            }
            my_selected_index = 0;
            base.OnVisibleChanged(sender, args);
        }
        
        public override void Update(GameTime gameTime)
        {
            // Mirrors Visible before polling, so a toggle this frame shows up in IsDebugMenuActive
            // only on the next Update.
            IsDebugMenuActive = Visible;

            // Each checker receives the frame's elapsed seconds, which drive the repeat timing of
            // keys that are held down.
            my_activate_checker.Update((float)gameTime.ElapsedGameTime.TotalSeconds);

            if (Visible)
            {
                foreach (KeyChecker checker in my_keys)
                {
                    checker.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                }
            }

            base.Update(gameTime);
        }
    }
}
