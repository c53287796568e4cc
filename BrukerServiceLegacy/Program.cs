/*
 * The same entry point as BrukerService, except that ServiceRunner.Run gets the legacy flag true.
 */
namespace BrukerServiceLegacy
{
    using BrukerServiceCommon;

    public static class Program
    {
        public static void Main(string[] args)
        {
            ServiceRunner.Run(args, true);
        }
    }
}
