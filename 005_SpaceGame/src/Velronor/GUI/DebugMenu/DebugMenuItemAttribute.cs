/*
 * Defines attributes that mark fields or properties for a debug menu. They carry a menu path and
 * display settings for each value type, and only hold data, so the reading side decides how items
 * appear. The base class stores MenuPath and an optional DependsOnFlag, which is empty by default.
 * The float and integer variants add Min, Max and Step, and the Boolean variant adds the labels
 * shown for true and false.
 */
using System;

namespace Velronor.GUI.DebugMenu
{
    [System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property)]
    public class DebugMenuItemAttribute : System.Attribute
    {
        public string MenuPath;
        public string DependsOnFlag = "";
        /// <summary>
        /// Public fields such as DependsOnFlag can be set as named arguments where the attribute is
        /// applied.
        /// </summary>
        public DebugMenuItemAttribute(string path)
        {
            this.MenuPath = path;
        }
    }


    [System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property)]
    public class DebugMenuItemFloatAttribute : DebugMenuItemAttribute
    {
        /// <summary>
        /// The defaults give a range of 0 to 1 in steps of 0.1, and each can be overridden as a
        /// named argument.
        /// </summary>
        public float Min = 0.0f;
        public float Max = 1.0f;
        public float Step = 0.1f;
        public DebugMenuItemFloatAttribute(string path)
            : base(path)
        {
        }
    }


    [System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property)]
    public class DebugMenuItemDisplayAttribute : DebugMenuItemAttribute
    {

        public DebugMenuItemDisplayAttribute(string path)
            : base(path)
        {
        }
    }


    [System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property)]
    public class DebugMenuItemIntegerAttribute : DebugMenuItemAttribute
    {
        /// <summary>
        /// The defaults give a range of 0 to 10 in steps of 1.
        /// </summary>
        public int Min = 0;
        public int Max = 10;
        public int Step = 1;
        public DebugMenuItemIntegerAttribute(string path)
            : base(path)
        {
        }
    }


    [System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property)]
    public class DebugMenuItemEnumerationAttribute : DebugMenuItemAttribute
    {
        public DebugMenuItemEnumerationAttribute(string path)
            : base(path)
        {
        }
    }


    [System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property)]
    public class DebugMenuItemBooleanAttribute : DebugMenuItemAttribute
    {
        /// <summary>
        /// These labels apply when the single-argument constructor is used.
        /// </summary>
        public string TrueValue = "True";
        public string FalseValue = "False";
        public DebugMenuItemBooleanAttribute(string path)
            : base(path)
        {
        }
        /// <summary>
        /// Picks a label pair from a preset. RadialBlur's DrawRadialBlur uses EnabledDisabled, so
        /// its item reads Enabled or Disabled. A value matching no case falls to default and keeps
        /// True and False.
        /// </summary>
        public DebugMenuItemBooleanAttribute(string path, DefaultBooleanNames default_name)
            : base(path)
        {
            switch (default_name)
            {
                default:
                    break;
                case DefaultBooleanNames.OneZero:
                    TrueValue = "1";
                    FalseValue = "0";
                    break;
                case DefaultBooleanNames.TrueFalse:
                    TrueValue = "True";
                    FalseValue = "False";
                    break;
                case DefaultBooleanNames.YesNo:
                    TrueValue = "Yes";
                    FalseValue = "No";
                    break;
                case DefaultBooleanNames.VisibleInvisible:
                    TrueValue = "Visible";
                    FalseValue = "Invisible";
                    break;
                case DefaultBooleanNames.EnabledDisabled:
                    TrueValue = "Enabled";
                    FalseValue = "Disabled";
                    break;
            }

        }
    }

}
