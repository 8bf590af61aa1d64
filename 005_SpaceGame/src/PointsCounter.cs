using System;

namespace SpaceGame
{
    /// <summary>
    /// A number of points collected, e.g. the skirmish score or experience.
    /// </summary>
    internal class PointsCounter
    {
        private long my_value = 0;

        /// <summary>
        /// Plain get and set with no clamping, so negative values are stored unchanged.
        /// </summary>
        public long Value
        {
            get { return my_value; }
            set { my_value = value; }
        }
    }
}
