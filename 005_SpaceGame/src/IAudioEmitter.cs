using Microsoft.Xna.Framework;

namespace SpaceGame
{
    // a game object the AudioManager places the 3D cues it plays at
    public interface IAudioEmitter
    {
        /// <summary>
        /// Position, Forward and Velocity describe the emitter in world space.
        /// </summary>
        Vector3 Position { get; }
        Vector3 Forward { get; }
        Vector3 Velocity { get; }
    }
}
