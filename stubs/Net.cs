// Stands in for Microsoft.Xna.Framework.Net (XNA 3.1), which MonoGame lacks.
// The game imports the namespace but starts no network session.
namespace Microsoft.Xna.Framework.Net
{
    public static class NetworkSession
    {
    }
}
