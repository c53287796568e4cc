/*
 * COM interop declarations for the EDAL type library, covering only the members the reader calls.
 * The Guid and DispId values must match the library for calls to bind. EdalReader creates the
 * analysis object, opens a path, takes its spectrum collection and reads each spectrum through
 * IMSSpectrum.
 */
namespace EDAL
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport]
    [Guid("AC28C948-F617-4E6D-A31E-C1A7A4748C23")]
    [TypeIdentifier]
    public interface IMSSpectrum
    {
        /// <summary>
        /// Returns the point count and hands back masses and intensities as variants; EdalReader
        /// casts them to double arrays only when the count is positive.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        int GetMassIntensityValues([In] SpectrumTypes spectrumType, [MarshalAs(UnmanagedType.Struct)] out object pMasses, [MarshalAs(UnmanagedType.Struct)] out object pIntensities);

        [DispId(2)]
        int MSMSStage { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(2)] get; }

        [DispId(4)]
        double RetentionTime { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(4)] get; }

        /// <summary>
        /// The masses come back as a two-dimensional double array whose first element EdalReader
        /// takes as the precursor m/z.
        /// </summary>
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        int GetIsolationData([MarshalAs(UnmanagedType.Struct)] out object pMasses, out Array pIsolationModi);

        [DispId(7)]
        SpectrumPolarity Polarity { [DispId(7)] [MethodImpl(MethodImplOptions.InternalCall)] get; }
    }

    /// <summary>
    /// EdalReader requests Profile for Profiled data and Line for Centroided.
    /// </summary>
    [Guid("930A2F8B-E82B-4C19-A9BE-02333B01A572")]
    [TypeIdentifier("8e79b9a2-107e-4e91-a0ff-01f2591103f3", "EDAL.SpectrumTypes")]
    public enum SpectrumTypes
    {
        SpectrumType_Line,
        SpectrumType_Profile,
    }

    [Guid("4CB67AE3-49D4-4C0B-8C1D-61FE86E73A27")]
    [TypeIdentifier("8e79b9a2-107e-4e91-a0ff-01f2591103f3", "EDAL.SpectrumPolarity")]
    public enum SpectrumPolarity
    {
        IonPolarity_Positive,
        IonPolarity_Negative,
        IonPolarity_Unknown = 255,
    }

    [TypeIdentifier("8e79b9a2-107e-4e91-a0ff-01f2591103f3", "EDAL.IsolationModes")]
    [Guid("06710717-0499-4A95-890A-94FA21ED449D")]
    public enum IsolationModes
    {
        IsolMode_Off,
        IsolMode_On,
        IsolMode_Unknown = 255,
    }

    [ComImport]
    [Guid("C2DA5F65-B1C7-4BB8-BFA9-4C422DDCD2F7")]
    [TypeIdentifier]
    public interface IMSSpectrumCollection : IEnumerable
    {
        [DispId(1)]
        int Count { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1)] get; }

        /// <summary>
        /// EdalReader reads indices 1 through Count from this indexer.
        /// </summary>
        [DispId(0)]
        IMSSpectrum this[[In] int index] { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    /// <summary>
    /// Declares no members of its own; IMSAnalysis.MSSpectrumCollection returns this type, and
    /// EdalReader stores it as IMSSpectrumCollection.
    /// </summary>
    [ComImport]
    [Guid("C2DA5F65-B1C7-4BB8-BFA9-4C422DDCD2F7")]
    [TypeIdentifier]
    public interface MSSpectrumCollection : IMSSpectrumCollection
    {
    }

    [ComImport]
    [Guid("401AFF6A-C542-4B50-8723-58C14BBABE06")]
    [TypeIdentifier]
    public interface IMSAnalysis
    {
        [DispId(1)]
        MSSpectrumCollection MSSpectrumCollection { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Open([MarshalAs(UnmanagedType.BStr), In] string DataFilePath);
    }

    /// <summary>
    /// EdalReader casts the created COM object to this interface before storing it as IMSAnalysis.
    /// </summary>
    [ComImport]
    [Guid("401AFF6A-C542-4B50-8723-58C14BBABE06")]
    [TypeIdentifier]
    public interface MSAnalysis : IMSAnalysis
    {
    }
}
