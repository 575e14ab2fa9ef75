/*
 * A value-type point holding double coordinates x and y.
 */
namespace Math_Algorithm
{
    public struct uPoint
    {
        public double x;
        public double y;
    }
}
