namespace Velronor.GUI.DebugMenu
{
    // the words a boolean debug menu item shows for true and false
    public enum DefaultBooleanNames
    {
        OneZero,
        TrueFalse,
        YesNo,
        /// <summary>
        /// Weapon.DrawWeapons uses VisibleInvisible to label its debug toggle.
        /// </summary>
        VisibleInvisible,
        EnabledDisabled
    }
}
