/*
 * Holds the content asset paths a radial menu skin draws on: textures for item slots, info panels
 * and backgrounds, fonts, controller button icons, an arrow and a tower icon. Each field has a
 * default path that can be reassigned per instance.
 */
namespace Menu
{
    class RadialMenuSkinDescription
    {
        public string ItemBackgroundTexture = "content/radial-menu/item-bg";
        public string InfoBackgroundTexture = "content/textures/Box1";
        public string ItemActivationSpriteTexture =
            "content/radial-menu/skirmish/slot_hg_aktiv";
        public string ItemDeactivatedSpriteTexture =
            "content/radial-menu/skirmish/slot_disabled";
        public string InfoDivider = "content/textures/skill-divider";
        public string MenuBackground = "content/radial-menu/menu-bg";

        /// <summary>
        /// The four font fields hold font asset paths, kept apart from the texture paths above and
        /// below.
        /// </summary>
        public string Font = "Content/Titillium22";
        public string BigFont = "Content/Titillium31_hud";
		public string FontWithoutShade = "Content/Titillium34";
		public string HeadlineFont = "Content/GothamNights";

        public string PlainBlackTexture = "Content/textures/pureblack";
        public string ButtonLeftStick = "Content/textures/ControllerLeftThumbstick";
        public string ButtonA = "Content/textures/controllerBtnA";
        public string ButtonB = "Content/textures/controllerBtnB";
        public string Arrow = "Content/textures/TargetArrow";
        public string TowerIcon = "Content/textures/tower_icon";
    }
}
