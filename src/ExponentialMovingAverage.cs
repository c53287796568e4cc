/*
 * Averages values with weight 1/range for the newest, range rising by one per update up to
 * maximumRange. So 4 then 8 gives 4, then 6, and later updates decay exponentially.
 */
namespace BrukerServiceCommon
{
    using System;

    public class ExponentialMovingAverage
    {
        double average;
        double range = 1;
        readonly int maximumRange;

        public ExponentialMovingAverage(int maximumRange)
        {
            this.maximumRange = maximumRange;
        }

        public double Update(double value)
        {
            var updateFactor = 1 / range;

            average = average * (1 - updateFactor) + value * updateFactor;
            range = Math.Min(range + 1, maximumRange);

            return average;
        }
    }
}
