using System.Text;

namespace SpaceGame
{
    public static class StringBuilderExtensions
    {
        /// <summary>
        /// Appends a number to the builder without making a string of it first
        /// (the FPS counter rebuilds its text every frame).
        /// </summary>
        public static StringBuilder AppendNumber(this StringBuilder builder, int number)
        {
            // Returns the same builder so appends can be chained.
            return builder.Append(number);
        }
    }
}
