namespace SpaceGame
{
    /// <summary>
    /// How an InstancedModel draws its instances. ShaderInstancing: each part's buffers
    /// are bound once and every instance is drawn from them with its own World transform.
    /// </summary>
    public enum InstancingTechnique
    {
        /// <summary>
        /// Sole member, so it is also this enum's default value (0).
        /// </summary>
        ShaderInstancing
    }
}
