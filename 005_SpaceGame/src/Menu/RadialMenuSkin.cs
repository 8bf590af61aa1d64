/*
 * Loads and holds the textures and fonts for a radial menu. Each asset is loaded by name, through
 * a ContentManager, from the matching field of a RadialMenuSkinDescription when the skin is built.
 * The constructor does no more than call the virtual LoadContent, so a subclass can load extra
 * assets in the same step.
 */
namespace Menu {
    internal class RadialMenuSkin {
        public Microsoft.Xna.Framework.Graphics.Texture2D ButtonLeftStick, ButtonA, ButtonB, BlackIdentity;
        public Microsoft.Xna.Framework.Graphics.Texture2D MenuBackground;
        public Microsoft.Xna.Framework.Graphics.Texture2D ItemBackground;
        public Microsoft.Xna.Framework.Graphics.Texture2D ActivationSprite;
        public Microsoft.Xna.Framework.Graphics.Texture2D DeactivationSprite;
        public Microsoft.Xna.Framework.Graphics.Texture2D InfoBackground, InfoDivider;
        public Microsoft.Xna.Framework.Graphics.SpriteFont Font, FontWithoutShade, BigFont, HeadlineFont;
        public Microsoft.Xna.Framework.Graphics.Texture2D Arrow;
        public Microsoft.Xna.Framework.Graphics.Texture2D TowerIcon;

        /// <summary>
        /// Because the virtual call is made here, an override runs before the derived constructor
        /// body, so it cannot depend on anything that body sets.
        /// </summary>
        public RadialMenuSkin(RadialMenuSkinDescription desc, Microsoft.Xna.Framework.Content.ContentManager c) {
            LoadContent(c, desc);
        }

        /// <summary>
        /// Each Load throws if its asset is missing. That ends construction, and any fields later
        /// in the list stay unset.
        /// </summary>
        protected virtual void LoadContent(Microsoft.Xna.Framework.Content.ContentManager c, RadialMenuSkinDescription desc) {
            MenuBackground = c.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(desc.MenuBackground);
            // BlackIdentity is loaded from the description's PlainBlackTexture name.
            BlackIdentity = c.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(desc.PlainBlackTexture);
            InfoBackground = c.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(desc.InfoBackgroundTexture);
            InfoDivider = c.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(desc.InfoDivider);
            ItemBackground = c.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(desc.ItemBackgroundTexture);
            ActivationSprite = c.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(desc.ItemActivationSpriteTexture);
            DeactivationSprite = c.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(desc.ItemDeactivatedSpriteTexture);
            Font = c.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>(desc.Font);
            BigFont = c.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>(desc.BigFont);
            FontWithoutShade = c.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>(desc.FontWithoutShade);
            HeadlineFont = c.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>(desc.HeadlineFont);
            ButtonLeftStick = c.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(desc.ButtonLeftStick);
            Arrow = c.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(desc.Arrow);
            TowerIcon = c.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(desc.TowerIcon);
        }
    }
}
