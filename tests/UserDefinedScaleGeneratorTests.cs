/*
 * Checks that Generate128Point turns sample points, given out of x order, into 128 points with x
 * evenly spaced from the start to the end value. Two points give the line through them, four
 * points on y = x² stay on that curve, and one point gives null.
 */
using Math_Algorithm;
using Xunit;

namespace WindowsFormsApplication2.Tests
{
    public class UserDefinedScaleGeneratorTests
    {
        static uPoint P(double x, double y)
        {
            return new uPoint { x = x, y = y };
        }

        [Fact]
        public void TwoPointsGiveTheLineThroughThem()
        {
            uPoint[] points = new UserDefinedScaleGenerator().Generate128Point(new[] { P(30, 70), P(10, 30) }, 2, 0, 127);
            Assert.Equal(128, points.Length);
            for (int i = 0; i < 128; i++)
            {
                // With range 0 to 127, x equals i; the line through (10, 30) and (30, 70) is y =
                // 10 + 2x.
                Assert.Equal(i, points[i].x, 9);
                Assert.Equal(10 + 2 * i, points[i].y, 9);
            }
        }

        [Fact]
        public void PointsOnOneParabolaComeBackExact()
        {
            uPoint[] points = new UserDefinedScaleGenerator().Generate128Point(new[] { P(8, 64), P(0, 0), P(5, 25), P(2, 4) }, 4, -1, 12.7);
            for (int i = 0; i < 128; i++)
            {
                Assert.Equal(-1 + i * 0.1, points[i].x, 9);
                Assert.Equal(points[i].x * points[i].x, points[i].y, 6);
            }
        }

        [Fact]
        public void OnePointGivesNoScale()
        {
            Assert.Null(new UserDefinedScaleGenerator().Generate128Point(new[] { P(1, 1) }, 1, 0, 127));
        }
    }
}
