// Stand-in for the maker's Nonlinear.RawDataReader.Interfaces library, which is not to be had:
// the two enums that this service uses.
namespace Nonlinear.RawDataReader.Interfaces
{
    public enum ProfiledOrCentroided
    {
        Profiled,
        Centroided,
    }

    public enum Polarity
    {
        Positive,
        Negative,
        Unknown,
    }
}
