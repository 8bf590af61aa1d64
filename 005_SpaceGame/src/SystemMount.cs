/*
 * Holds one ship system for a section numbered 0–3 (front, left, back, right), starting with a
 * noSystem instance until mountSystem replaces it.
 */
namespace SpaceGame
{
    public class SystemMount
    {
        public const int _Front = 0;
        public const int _Left = 1;
        public const int _Back = 2;
        public const int _Right = 3;

        public ShipSystem system;
        public int section;

        public SystemMount(int pSection)
        {
            section = pSection;
            mountSystem(new noSystem());
        }

        public void mountSystem(ShipSystem pSystem)
        {
            system = pSystem;
        }
    }
}
