/*
 * Straight line through two points. Through (100, 0.01) and (200, 0.03) the gradient is 0.0002,
 * the intercept -0.01 and Y(150) is 0.02, while X inverts Y.
 */
namespace BrukerServiceCommon
{
    public class LineSection
    {
        readonly double gradient;
        readonly double intersect;

        public LineSection(double x0, double y0, double x1, double y1)
        {
            gradient = (y1 - y0) / (x1 - x0);
            intersect = y0 - gradient * x0;
        }

        public double Y(double x)
        {
            return gradient * x + intersect;
        }

        public double X(double y)
        {
            return (y - intersect) / gradient;
        }
    }
}
