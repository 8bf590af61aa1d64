namespace SpaceGame
{
    /// <summary>
    /// The textures QuadBatchManager keeps one QuadBatch for, in the order of its QuadBatchTextureNames.
    /// </summary>
    public enum QuadBatchTexture
    {
        /// <summary>
        /// Values index the batches, so this order must match QuadBatchTextureNames.
        /// </summary>
        Bullet,
        Bullet2,
        Plasma1,
        Exhaust2,
        PickupIcon
    }
}
