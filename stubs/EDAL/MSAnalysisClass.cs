// Stand-in for the vendor's EDAL COM library, which needs Windows and is not to be had: it reads
// the spectra of an analysis folder from analysis.tsv, one spectrum a line, tab-separated fields:
// retention time in seconds; MS/MS stage; polarity + - or ?; isolation m/z, empty when none; line
// peaks; profile points. Peaks are space-separated mz:intensity pairs, in the invariant culture.
namespace EDAL
{
    using System;
    using System.Collections;
    using System.Globalization;
    using System.IO;
    using System.Linq;

    public class MSAnalysisClass : MSAnalysis
    {
        MSSpectrumCollectionClass spectra;

        public MSSpectrumCollection MSSpectrumCollection
        {
            get { return spectra; }
        }

        public void Open(string DataFilePath)
        {
            var lines = File.ReadAllLines(Path.Combine(DataFilePath, "analysis.tsv"));
            spectra = new MSSpectrumCollectionClass(lines.Where(line => line.Length > 0).Select(line => new MSSpectrumClass(line.Split('\t'))).ToArray());
        }
    }

    public class MSSpectrumCollectionClass : MSSpectrumCollection
    {
        readonly MSSpectrumClass[] spectra;

        public MSSpectrumCollectionClass(MSSpectrumClass[] spectra)
        {
            this.spectra = spectra;
        }

        public int Count
        {
            get { return spectra.Length; }
        }

        /// <summary>
        /// Counts from 1, as the COM collection does.
        /// </summary>
        public IMSSpectrum this[int index]
        {
            get { return spectra[index - 1]; }
        }

        public IEnumerator GetEnumerator()
        {
            return spectra.GetEnumerator();
        }
    }

    public class MSSpectrumClass : IMSSpectrum
    {
        readonly string[] fields;

        public MSSpectrumClass(string[] fields)
        {
            this.fields = fields;
        }

        public double RetentionTime
        {
            get { return Parse(fields[0]); }
        }

        public int MSMSStage
        {
            get { return Int32.Parse(fields[1], CultureInfo.InvariantCulture); }
        }

        public SpectrumPolarity Polarity
        {
            get
            {
                switch (fields[2])
                {
                    case "+": return SpectrumPolarity.IonPolarity_Positive;
                    case "-": return SpectrumPolarity.IonPolarity_Negative;
                    default: return SpectrumPolarity.IonPolarity_Unknown;
                }
            }
        }

        public int GetIsolationData(out object pMasses, out Array pIsolationModi)
        {
            var count = fields[3].Length > 0 ? 1 : 0;
            var masses = new double[count, count];
            if (count > 0)
                masses[0, 0] = Parse(fields[3]);
            pMasses = masses;
            pIsolationModi = Enumerable.Repeat(IsolationModes.IsolMode_On, count).ToArray();
            return count;
        }

        public int GetMassIntensityValues(SpectrumTypes spectrumType, out object pMasses, out object pIntensities)
        {
            var field = fields[spectrumType == SpectrumTypes.SpectrumType_Line ? 4 : 5];
            var peaks = field.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(peak => peak.Split(':')).ToArray();
            pMasses = peaks.Select(peak => Parse(peak[0])).ToArray();
            pIntensities = peaks.Select(peak => Parse(peak[1])).ToArray();
            return peaks.Length;
        }

        static double Parse(string number)
        {
            return Double.Parse(number, CultureInfo.InvariantCulture);
        }
    }
}
