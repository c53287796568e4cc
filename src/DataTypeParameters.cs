/*
 * Decodes the expected data type from the parameter buffer's leading byte.
 */
namespace BrukerServiceCommon
{
    using System;
    using System.Linq;
    using Nonlinear.RawDataReader.Interfaces;

    public class DataTypeParameters
    {
        DataTypeParameters(ProfiledOrCentroided expectedDataType)
        {
            ExpectedDataType = expectedDataType;
        }

        /// <summary>
        /// Replaces the caller's array with everything after the first byte, which
        /// MzCalibratorParameters then reads. A nonzero byte means Profiled and zero means
        /// Centroided; an empty array makes BitConverter throw.
        /// </summary>
        public static DataTypeParameters Deserialize(ref byte[] parameters)
        {
            var dataTypeBytes = parameters.Take(1).ToArray();
            parameters = parameters.Skip(1).ToArray();
            return new DataTypeParameters(BitConverter.ToBoolean(dataTypeBytes, 0) ? ProfiledOrCentroided.Profiled : ProfiledOrCentroided.Centroided);
        }

        public ProfiledOrCentroided ExpectedDataType { get; private set; }
    }
}
