/*
 * Reads and writes single-channel measurement data through a native library and turns the raw
 * samples into the program's signal objects. Loading runs from LoadSignalWithMode into
 * NativeAudioLibrary.ReadFile. ReadFile opens the file, copies the property records and reads
 * channel 0 as one flat array of doubles. The caller then converts the values by axis kind:
 * increment-based data become a SpectrumReader in linear units, and range-based data become a
 * Waveform in decibels on a logarithmic axis. LoadSpectrumWithMode and LoadProcessedData
 * post-process that object through SeriesLoader, while ExportSpectrum resamples through
 * SeriesLoader and writes through WriteTimeData or WriteFrequencyData into WriteFile. Every native
 * read or write first needs the static one-time handshake and an exact interface version match;
 * the remaining helpers map between formats, extensions, dialog filter text and the native integer
 * codes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace BrivaTia
{
    /// <summary>
    /// Functions for access to EASERA file formats.
    /// </summary>
    public class AudioFileIo
    {
        /// <summary>
        /// Constructor
        /// </summary>
        private AudioFileIo()
        {
        }

        #region General
        /// <summary>
        /// Load a data file.
        /// </summary>
        /// <param name="FilePath">File to load (full path).</param>
        /// <param name="eFileFormat">File format.</param>
        /// <param name="oResult">Object with loaded data.</param>
        /// <param name="sErrorString">Error message.</param>
        /// <returns>Result code.</returns>
        public static Direction LoadSignal(string FilePath,AudioFileIo.FileFormat eFileFormat,out IHasArea oResult,out LoadDetails sErrorString)
        {
            // Loads with the Default representation and throws the compliance flag away. Rescaling
            // by the file's level happens only when Scaled is requested, so this path never
            // rescales.
            return AudioFileIo.LoadSignalWithMode(FilePath, eFileFormat, AudioFileIo.Representation.Default, out var flag, out oResult, out sErrorString);
        }

        /// <summary>
        /// Load a data file.
        /// </summary>
        /// <param name="FilePath">File to load (full path).</param>
        /// <param name="eFileFormat">File format.</param>
        /// <param name="eCoordinateFormat">Requested representation of the data.</param>
        /// <param name="bCoordinatesImageCompliant">Indicates whether the data matches the requested representation after loading.</param>
        /// <param name="oResult">Object with loaded data.</param>
        /// <param name="sErrorString">Error message.</param>
        /// <returns>Result code.</returns>
        public static Direction LoadSignalWithMode(string FilePath,AudioFileIo.FileFormat eFileFormat,AudioFileIo.Representation eCoordinateFormat,out bool bCoordinatesImageCompliant,out IHasArea oResult,out LoadDetails sErrorString)
        {
            // Whichever domain branch below runs assigns this object. oResult only receives it at
            // the very end, so every failure return leaves oResult null and the compliance flag
            // false.
            IHasArea atomicResult = null;

            oResult = atomicResult;
            bCoordinatesImageCompliant = false;

            // The existence and zero-length checks run before the native library is touched. These
            // two cases therefore get their own specific messages instead of a native error
            // description.
            if (!FileStore2.FileExists(FilePath))
            {
                sErrorString = LoadDetails.Failure("Could not find file!");
                return sErrorString.Result;
            }
            // A file of length 0 is rejected here. The native reader is never asked to open it.
            if (new System.IO.FileInfo(FilePath).Length == 0L)
            {
                sErrorString = LoadDetails.Failure("File has zero length!");
                return sErrorString.Result;
            }
            double[] channel_data_or_point_list;
            bool isFreqDomain;
            double fIncrement;
            double fRangeStart;
            double fRangeEnd;
            bool measurementPoints;
            AudioFileIo.SampleFormat fileDataType;
            AudioFileIo.RawDataCode xdata_type_and_representation;
            AudioFileIo.RawDataCode ydata_type_and_representation;
            // ReadFile fills this from the channel's Level field. A value of zero disables the
            // Normalized-to-Scaled rescaling in both branches below.
            double z_resolution = 0;

            //load file
            try
            {
                // ReadFile initializes the library, opens the file, reads channel 0 and closes it.
                // Any exception thrown anywhere inside ReadFile lands in the catch below, not only
                // a failed library load, and every such exception is reported with the same
                // library-access message.
                var ret = AudioFileIo.NativeAudioLibrary.ReadFile(FilePath, eFileFormat, out fileDataType, 
                        out channel_data_or_point_list, out isFreqDomain, 
                        out fIncrement, out fRangeStart,
                        out fRangeEnd, out measurementPoints, 
                        out xdata_type_and_representation, out ydata_type_and_representation, 
                        out z_resolution, out sErrorString);
                
                // Only Direction.Up counts as success here. On any other value, sErrorString
                // already holds the message ReadFile built, including the native error
                // description.
                if (ret != Direction.Up)
                {
                    return sErrorString.Result;
                }
            }
            catch
            {
                sErrorString = LoadDetails.Failure("Could not access file reading functions! (EASELaud.dll missing?)");
                return sErrorString.Result;
            }
           
            // yData always receives the primary values. array2 only gets the secondary values when
            // the file holds a point list, and it stays null otherwise until the range branch
            // fills it with zeros.
            double[] yData = null;
            double[] array2 = null;
            // A point list stores its two coordinate arrays back to back in one buffer: the first
            // half holds primary values and the second half secondary values. For [1, 2, 3, 10,
            // 20, 30] the length is 3, so yData becomes [1, 2, 3] and array2 becomes [10, 20, 30].
            // With an odd count, the integer division drops the last element.
            if (measurementPoints)
            {
                var length = channel_data_or_point_list.Length / 2;
                yData = new double[length];
                array2 = new double[length];
                for (var giIndex = 0; giIndex < length; ++giIndex)
                {
                    yData[giIndex] = channel_data_or_point_list[giIndex];
                    array2[giIndex] = channel_data_or_point_list[length + giIndex];
                }
            }
            else
                yData = channel_data_or_point_list;
            // The requested representation is compared with the one implied by the primary data
            // code only. The Scaled rescaling steps further down can also force the flag to true
            // afterwards.
            AudioFileIo.Representation data_representation = AudioFileIo.GetRepresentation(xdata_type_and_representation);
            if (data_representation == eCoordinateFormat)
                bCoordinatesImageCompliant = true;
            //apply user specified load parameter
            if (isFreqDomain)
            {
                // Decibel-group codes are turned into linear amplitude with 10^(y/20): 20 dB
                // becomes 10, 0 dB becomes 1 and -6 dB becomes about 0.501. This runs before the
                // polar conversion, so magnitudes are already linear when they are combined with
                // the angles.
                if (AudioFileIo.IsLogScale(xdata_type_and_representation))
                {
                    for (var index = 0; index < yData.Length; ++index)
                        yData[index] = System.Math.Pow(10.0, yData[index] / 20.0);
                }
                // A polar point list holds magnitude in yData and angle in array2. Angle-coded
                // angles are first converted from degrees to radians with the factor π/180. Each
                // pair is then rewritten in place as real and imaginary parts, so magnitude 2 at
                // 90 degrees gives about (0, 2).
                if (measurementPoints && fileDataType == AudioFileIo.SampleFormat.Polar)
                {
                    if (ydata_type_and_representation == AudioFileIo.RawDataCode.Angle)
                        VectorOps.MultiplyScalar(array2, 0.017453292519943295);
                    for (var index = 0; index < yData.Length; ++index)
                    {
                        // Both inputs are copied to locals first. yData[index] is overwritten
                        // before the sine line needs the original magnitude.
                        var yd = yData[index];
                        var ad = array2[index];
                        yData[index] = yd * System.Math.Cos(ad);
                        array2[index] = yd * System.Math.Sin(ad);
                    }
                }
                // Only a file whose code maps to Normalized, loaded with Scaled requested and a
                // non-zero level, is rescaled. Each value is divided by z_resolution, so a level
                // of 0.5 doubles every value. The secondary array is scaled only for point lists,
                // and the flag is then set true even if the representations differed above.
                if (eCoordinateFormat == AudioFileIo.Representation.Scaled && data_representation == AudioFileIo.Representation.Normalized && z_resolution != 0)
                {
                    // The reciprocal is computed once and then multiplied in. For z_resolution 4
                    // the factor is 0.25.
                    var num = 1.0 / z_resolution;
                    for (var index = 0; index < yData.Length; ++index)
                    {
                        yData[index] = yData[index] * num;
                        if (measurementPoints)
                            array2[index] = array2[index] * num;
                    }
                    bCoordinatesImageCompliant = true;
                }
                // Real data become a RealOnly reader with no secondary array. Its last argument
                // tells whether the sample count is even, so 1024 values pass true and 1023 pass
                // false. Every other sample format becomes a Paired reader built from both arrays
                // with true.
                SpectrumReader channel = null;
                if (fileDataType == AudioFileIo.SampleFormat.Real)
                    channel = new SpectrumReader(SpectrumReader.SampleLayout.RealOnly, false, yData, null, yData.Length % 2 == 0);
                else
                    channel = new SpectrumReader(SpectrumReader.SampleLayout.Paired, false, yData, array2, true);
                // In this branch the axis came from the file's Increment rather than a range. That
                // increment is handed on as the reader's SampleRate.
                channel.SampleRate = fIncrement;
                atomicResult = channel;
            }
            else
            {
                // Range-based data: a complex point list has each pair replaced by the Magnitude
                // and Phase that Complex2 gives for it. Other point lists keep their secondary
                // values, and Angle-coded ones are converted from degrees to radians. Without a
                // point list, the secondary array is a new all-zero array of matching length.
                if (measurementPoints)
                {
                    if (fileDataType == AudioFileIo.SampleFormat.Complex)
                    {
                        for (var index = 0; index < yData.Length; ++index)
                        {
                            var kjMagnitudePhase = new Complex2(yData[index], array2[index]);
                            yData[index] = kjMagnitudePhase.Magnitude;
                            array2[index] = kjMagnitudePhase.Phase;
                        }
                    }
                    else if (ydata_type_and_representation == AudioFileIo.RawDataCode.Angle)
                        VectorOps.MultiplyScalar(array2, 0.017453292519943295);
                }
                else
                    array2 = new double[yData.Length];
                // Values whose code is not in the decibel group are converted to decibels as
                // 10·log10(y²), which equals 20·log10|y|. So 10 becomes 20 dB, -10 also becomes 20
                // dB because the sign is lost, and 0 gives negative infinity.
                if (!AudioFileIo.IsLogScale(xdata_type_and_representation))
                {
                    for (var index = 0; index < yData.Length; ++index)
                        yData[index] = 10.0 * System.Math.Log10(yData[index] * yData[index]);
                }
                // This is the decibel counterpart of the division in the other branch: subtracting
                // 20·log10(z_resolution) equals dividing the linear value by it. A level of 0.5
                // subtracts about -6.02, which raises every value by about 6.02 dB. Only yData is
                // shifted; the secondary values are left as they are.
                if (eCoordinateFormat == AudioFileIo.Representation.Scaled && data_representation == AudioFileIo.Representation.Normalized && z_resolution != 0)
                {
                    var num = 20.0 * System.Math.Log10(z_resolution);
                    for (var index = 0; index < yData.Length; ++index)
                        yData[index] = yData[index] - num;
                    bCoordinatesImageCompliant = true;
                }
                var length = yData.Length;
                // The value passed to Spectrum is (length − 1) / log2(end / start), rounded: the
                // number of steps per doubling of the axis. For example, 121 values from 20 to
                // 20480 give a ratio of 1024 and a log2 of 10, so 120 / 10 = 12.
                var numIDepthValues = (int)System.Math.Round((length - 1) / System.Math.Log(fRangeEnd / fRangeStart, 2.0));
                var eales_data_log_scale = new Spectrum(fRangeStart, numIDepthValues, length);
                // The same Spectrum instance both defines the Waveform and is passed again to
                // Store along with the magnitudes, the secondary array and 0.0.
                var response = new Waveform(eales_data_log_scale);
                response.Store(eales_data_log_scale, yData, array2, 0.0);
                atomicResult = response;
            }

            // Success is only reported once a result object exists. oResult is assigned last, so
            // callers never see a partly built object after a failure.
            sErrorString = LoadDetails.Success();
            oResult = atomicResult;
            return sErrorString.Result;
        }

        /// <summary>
        /// Load a response file (impulse responses).
        /// </summary>
        /// <param name="FilePath">File to load (full path).</param>
        /// <param name="eFileFormat">File format.</param>
        /// <param name="fLowFreq">Low frequency border for extraction. Use 0 for no lower limit.</param>
        /// <param name="fHighFreq">High frequency border for extraction. Use 0 for no upper limit.</param>
        /// <param name="oResult">Object with loaded data.</param>
        /// <param name="sErrorString">Error message.</param>
        /// <returns>Result code.</returns>
        public static Direction LoadSpectrum(string FilePath,AudioFileIo.FileFormat eFileFormat,double fLowFreq,double fHighFreq,out Waveform oResult,out LoadDetails sErrorString)
        {
            // Forwards with the Default representation and discards the compliance flag. So, as
            // with LoadSignal, no level-based rescaling takes place.
            return AudioFileIo.LoadSpectrumWithMode(FilePath, eFileFormat, fLowFreq, fHighFreq, AudioFileIo.Representation.Default, out var flag, out oResult, out sErrorString);
        }

        /// <summary>
        /// Load a response file (impulse responses).
        /// </summary>
        /// <param name="FilePath">File to load (full path).</param>
        /// <param name="eFileFormat">File format.</param>
        /// <param name="fLowFreq">Low frequency border for extraction. Use 0 for no lower limit.</param>
        /// <param name="fHighFreq">High frequency border for extraction. Use 0 for no upper limit.</param>
        /// <param name="eCoordinateFormat">Requested representation of the data.</param>
        /// <param name="bCoordinatesImageCompliant">Indicates whether the data matches the requested representation after loading.</param>
        /// <param name="oResult">Object with loaded data.</param>
        /// <param name="sErrorString">Error message.</param>
        /// <returns>Result code.</returns>
        public static Direction LoadSpectrumWithMode(string FilePath,AudioFileIo.FileFormat eFileFormat,double fLowFreq,double fHighFreq,AudioFileIo.Representation eCoordinateFormat,out bool bCoordinatesImageCompliant,out Waveform oResult,out LoadDetails sErrorString)
        {
            oResult = null;
            // Only Direction.Down stops here. Otherwise the loaded object's Area decides which of
            // the two conversions applies.
            Direction helperFunctionsErrorConstants = AudioFileIo.LoadSignalWithMode(FilePath, eFileFormat, eCoordinateFormat, out bCoordinatesImageCompliant, out var oResult1, out sErrorString);
            if (helperFunctionsErrorConstants == Direction.Down)
                return Direction.Down;
            // A Mono result is cast to Waveform and converted with the Hann entry from Catalog.
            // Anything else is cast to SpectrumReader and averaged between fLowFreq and fHighFreq
            // by SeriesLoader. Each cast throws InvalidCastException if LoadSignalWithMode built
            // the other type for that Area.
            Channel2 ar = oResult1.Area;
            if (ar == Channel2.Mono)
            {
                oResult = ((Waveform)oResult1).FromSamples(Catalog.Get(Catalog.CatalogKind.Hann));
            }
            else
            {
                if (SeriesLoader.AverageToWaveform((SpectrumReader)oResult1, fLowFreq, fHighFreq, out oResult, out sErrorString) == Direction.Down)
                    return Direction.Down;
            }
            // This overwrites whatever message the conversion step left behind. Every successful
            // return therefore carries a fresh success result.
            sErrorString = LoadDetails.Success();
            return sErrorString.Result;
        }

        /// <summary>
        /// Load a power response from a file containing phasor form data.
        /// </summary>
        /// <param name="FilePath">File to load (full path).</param>
        /// <param name="eFileFormat">File format.</param>
        /// <param name="oResult">Object with loaded data.</param>
        /// <param name="sErrorString">Error message.</param>
        /// <returns>Result code.</returns>
        public static Direction LoadProcessedData(string FilePath, AudioFileIo.FileFormat eFileFormat, out ImpedanceModel oResult, out LoadDetails sErrorString)
        {
            // Loads with the Default representation, so no level rescaling happens before
            // SeriesLoader.AverageToImpedance. The cast requires increment-based data, because
            // only that branch of LoadSignalWithMode builds a SpectrumReader.
            oResult = null;
            if (AudioFileIo.LoadSignal(FilePath, eFileFormat, out var oResult1, out sErrorString) == Direction.Down)
                return Direction.Down;
            if (SeriesLoader.AverageToImpedance((SpectrumReader)oResult1, out oResult, out sErrorString) == Direction.Down)
                return Direction.Down;
            sErrorString = LoadDetails.Success();
            return sErrorString.Result;
        }

        /// <summary>
        /// Write a response to a file as time domain or frequency domain data.
        /// </summary>
        /// <param name="eales_data_log_scale">Input data.</param>
        /// <param name="numYValues">Number of data points.</param>
        /// <param name="initial_y_value">Value associated with the first data point.</param>
        /// <param name="eFileFormat">File format.</param>
        /// <param name="eDomainFlag">Time/Frequency domain flag.</param>
        /// <param name="sFilePath">Filename.</param>
        /// <param name="sErrorString">Error message.</param>
        /// <returns>Result code.</returns>
        public static Direction ExportSpectrum(Waveform eales_data_log_scale,int numYValues,double initial_y_value,AudioFileIo.FileFormat eFileFormat,AudioFileIo.DataDomain eDomainFlag,string sFilePath,out LoadDetails sErrorString)
        {
            // Format capability is checked against the requested domain before any resampling. An
            // unsupported combination fails without calling SeriesLoader at all.
            SpectrumReader outImgResponse = null;
            if (eDomainFlag == AudioFileIo.DataDomain.Time)
            {
                if (!AudioFileIo.SupportsTimeData(eFileFormat))
                {
                    sErrorString = LoadDetails.Failure("The specified file format does not support time domain data.");
                    return sErrorString.Result;
                }
            }
            else if (eDomainFlag == AudioFileIo.DataDomain.Frequency && !AudioFileIo.SupportsFrequencyData(eFileFormat))
            {
                sErrorString = LoadDetails.Failure("The specified file format does not support frequency domain data.");
                return sErrorString.Result;
            }
            // This local only gates the SampleResponse result. The value this method returns
            // always comes from sErrorString.Result of the last step.
            var helperFunctionsErrorConstants = Direction.Up;
            if (eDomainFlag != AudioFileIo.DataDomain.Time)
            {
                // Frequency export asks SampleResponse for non-time output (false). The two rows
                // it yields are written as the real and imaginary parts, together with numYValues
                // and initial_y_value.
                helperFunctionsErrorConstants = SeriesLoader.SampleResponse(eales_data_log_scale, false, numYValues, initial_y_value, out outImgResponse, out sErrorString);
                if (helperFunctionsErrorConstants == Direction.Down)
                    return sErrorString.Result;
                outImgResponse.GetRows(out var z1Row, out var z2Row);
                helperFunctionsErrorConstants = AudioFileIo.WriteFrequencyData(sFilePath, eFileFormat, numYValues, initial_y_value, z1Row, z2Row, out sErrorString);
                return sErrorString.Result;
            }
            // Time export asks SampleResponse for time output (true). Only the first row is
            // written, and initial_y_value is handed to WriteTimeData as the sample rate.
            helperFunctionsErrorConstants = SeriesLoader.SampleResponse(eales_data_log_scale, true, numYValues, initial_y_value, out outImgResponse, out sErrorString);
            if (helperFunctionsErrorConstants == Direction.Down)
                return sErrorString.Result;
            outImgResponse.GetRows(out var timeRow, out var otherRow);
            helperFunctionsErrorConstants = AudioFileIo.WriteTimeData(sFilePath, eFileFormat, initial_y_value, timeRow, out sErrorString);
            return sErrorString.Result;
        }

        /// <summary>
        /// Write time data to file.
        /// </summary>
        /// <param name="FilePath">Filename.</param>
        /// <param name="eFileFormat">File format.</param>
        /// <param name="fSampleRate">Sample rate.</param>
        /// <param name="fData">Data array.</param>
        /// <param name="sErrorString">Error message.</param>
        /// <returns>Result code.</returns>
        public static Direction WriteTimeData(string FilePath,AudioFileIo.FileFormat eFileFormat,double fSampleRate,double[] fData,out LoadDetails sErrorString)
        {
            // The capability check is repeated here because WriteTimeData is public and can be
            // called without going through ExportSpectrum.
            if (!AudioFileIo.SupportsTimeData(eFileFormat))
            {
                sErrorString = LoadDetails.Failure("Specified file format does not support time data.");
                return sErrorString.Result;
            }
            // ClioTime is written as complex data. The buffer is twice as long, the samples fill
            // the first half, and the second half stays zero from the array allocation. So [a, b,
            // c] becomes [a, b, c, 0, 0, 0], while the point count passed on stays 3.
            if (AudioFileIo.IsClioTimeFormat(eFileFormat))
            {
                var complTimeData = new double[2 * fData.Length];
                fData.CopyTo(complTimeData, 0);
                return AudioFileIo.NativeAudioLibrary.WriteFile(FilePath, eFileFormat, fData.Length, fSampleRate, true, true, complTimeData, out sErrorString);
            }
            // All other time formats write the samples as real data. The sample count is the point
            // count and fSampleRate is the initial x value.
            return AudioFileIo.NativeAudioLibrary.WriteFile(FilePath, eFileFormat, fData.Length, fSampleRate, true, false, fData, out sErrorString);
        }

        /// <summary>
        /// Write freqeuncy domain data to file. Data may be written in Real/Imaginary representation of Phasor representation (Magnitude, Phase).
        /// </summary>
        /// <param name="FilePath">Filename.</param>
        /// <param name="eFileFormat">File format.</param>
        /// <param name="numYValues">Number of data points.</param>
        /// <param name="initial_y_value">Frequency to associate with first data point.</param>
        /// <param name="YReal">Real/magnitude part.</param>
        /// <param name="YImag">Imaginary/phase part.</param>
        /// <param name="sErrorString">Error message.</param>
        /// <returns>Result code.</returns>
        public static Direction WriteFrequencyData(string FilePath,AudioFileIo.FileFormat eFileFormat,int numYValues,double initial_y_value,double[] YReal,double[] YImag,out LoadDetails sErrorString)
        {
            // Lengths are compared before the format check, so a length mismatch is reported even
            // for a format that cannot hold frequency data.
            var length1 = YReal.Length;
            var length2 = YImag.Length;
            if (length1 != length2)
            {
                sErrorString = LoadDetails.Failure("Lengths of real and imaginary part must be equal.");
                return sErrorString.Result;
            }
            if (!AudioFileIo.SupportsFrequencyData(eFileFormat))
            {
                sErrorString = LoadDetails.Failure("Specified file format does not support frequency data.");
                return sErrorString.Result;
            }
            var length3 = YReal.Length;
            // Builds the block layout that LoadSignalWithMode splits into halves on load: all real
            // parts first, then all imaginary parts. Real [1, 2] with imaginary [3, 4] gives [1,
            // 2, 3, 4]. The loop switches to YImag once the index passes the real length.
            var destinationArray = new double[length3 * 2];
            for (var index = 0; index < destinationArray.Length; ++index)
                destinationArray[index] = index >= YReal.Length ? YImag[index - length3] : YReal[index];
            // numYValues is passed as the point count independently of the buffer length. The
            // buffer length, twice the number of parts, becomes SampleCount in WriteFile.
            return AudioFileIo.NativeAudioLibrary.WriteFile(FilePath, eFileFormat, numYValues, initial_y_value, false, true, destinationArray, out sErrorString);
        }
        #endregion

        #region Extensions

        /// <summary>
        /// Does the file format support time domain data.
        /// </summary>
        public static bool SupportsTimeData(AudioFileIo.FileFormat eFileFormat)
        {
            // Twelve formats accept time data, and Etx is the only one also accepted by
            // SupportsFrequencyData. Every other value returns false, including integers cast
            // outside the enum.
            var flag = false;
            switch (eFileFormat)
            {
                case FileFormat.Etm:
                case FileFormat.Emd:
                case FileFormat.Etx:
                case FileFormat.Wav:
                case FileFormat.MlssaTim:
                case FileFormat.MfDat:
                case FileFormat.ClioTime:
                case FileFormat.EviPrn:
                case FileFormat.TefTime:
                case FileFormat.TefWave:
                case FileFormat.TefMls:
                case FileFormat.AkgFim:
                    flag = true;
                    break;
                default:
                    flag = false;
                    break;
            }
            return flag;
        }

        /// <summary>
        /// Does the file format support frequency domain data.
        /// </summary>
        public static bool SupportsFrequencyData(AudioFileIo.FileFormat eFileFormat)
        {
            // All nineteen FileFormat members are listed explicitly, eleven returning false and
            // eight returning true. The initial false covers integers cast outside the enum.
            var flag = false;
            switch (eFileFormat)
            {
                case FileFormat.Etm:
                case FileFormat.Emd:
                case FileFormat.Wav:
                case FileFormat.MlssaTim:
                case FileFormat.MfDat:
                case FileFormat.ClioTime:
                case FileFormat.EviPrn:
                case FileFormat.TefTime:
                case FileFormat.TefWave:
                case FileFormat.TefMls:
                case FileFormat.AkgFim:
                    flag = false;
                    break;
                case FileFormat.Efr:
                case FileFormat.Etx:
                case FileFormat.MlssaFrq:
                case FileFormat.LmsFrequency:
                case FileFormat.MfSpk:
                case FileFormat.ClioFrequency:
                case FileFormat.TefTds:
                case FileFormat.TefImpedance:
                    flag = true;
                    break;
            }
            return flag;
        }

        /// <summary>
        /// Does the file format support complex time domain data.
        /// </summary>
        public static bool IsClioTimeFormat(AudioFileIo.FileFormat eFileFormat)
        {
            // Only ClioTime returns true. WriteTimeData uses this to write time samples as a
            // zero-padded complex buffer.
            var flag = false;
            if (eFileFormat == AudioFileIo.FileFormat.ClioTime)
                flag = true;
            return flag;
        }
        #endregion

        #region Helper

        /// <summary>
        /// Create a dialog filter containing the given file
        /// format and return it as string.
        /// </summary>
        public static string BuildFilterString(AudioFileIo.FileFormat[] FileFormat)
        {
            // The array must hold at least one element, because element 0 is read directly to
            // start the string. Entries are joined with '|', the separator file dialog filters use
            // both inside and between entries.
            var filter = AudioFileIo.BuildFilterEntry(FileFormat[0]);
            for (var index = 1; index < FileFormat.Length; ++index)
                filter = filter + "|" + AudioFileIo.BuildFilterEntry(FileFormat[index]);
            return filter;
        }

        /// <summary>
        /// Create a dialog filter for one file format.
        /// </summary>
        public static string BuildFilterEntry(AudioFileIo.FileFormat eFileFormat)
        {
            // Uses the plural description. For Wav the entry is "Wave Files (*.wav)|*.wav", and a
            // format without a description gives an empty entry.
            var fileFormatName = AudioFileIo.GetDescription(eFileFormat, true);
            var str1 = AudioFileIo.GetExtension(eFileFormat);
            if (fileFormatName != "")
                return fileFormatName + " (*." + str1 + ")|*." + str1;
            return "";
        }

        /// <summary>
        /// Determine the file format from the given extension.
        /// </summary>
        public static List<AudioFileIo.FileFormat> GetFormatsForExtension(string sFileExtension)
        {
            // Returns an empty list for an unknown extension. Matching is case-insensitive through
            // ToLower, but the keys carry no leading dot, so ".wav" matches nothing. A null
            // argument throws at ToLower.
            var eales_data_log_scale = new List<AudioFileIo.FileFormat>();
            string key;
            if ((key = sFileExtension.ToLower()) != null)
            {
                Dictionary<string, int> dictionary;
                // The extension table is built on first use and stored in the shared
                // LookupCache.Names, so later calls reuse the same dictionary.
                if (LookupCache.Names == null)
                {
                    dictionary = new Dictionary<string, int>(15)
                    {
                        {
                        "etm",
                        0
                        },
                        {
                        "efr",
                        1
                        },
                        {
                        "emd",
                        2
                        },
                        {
                        "etx",
                        3
                        },
                        {
                        "wav",
                        4
                        },
                        {
                        "tim",
                        5
                        },
                        {
                        "frq",
                        6
                        },
                        {
                        "txt",
                        7
                        },
                        {
                        "dat",
                        8
                        },
                        {
                        "spk",
                        9
                        },
                        {
                        "prn",
                        10
                        },
                        {
                        "mls",
                        11
                        },
                        {
                        "tds",
                        12
                        },
                        {
                        "fim",
                        13
                        },
                        {
                        "imp",
                        14
                        }
                    };
                    // From here on the cached dictionary is read, not rebuilt. Only the first call
                    // pays for its construction.
                    LookupCache.Names = dictionary;
                }
                // Several extensions are shared: "wav" yields Wav and TefWave, "tim" yields
                // MlssaTim and TefTime, and "txt" yields three formats, in the order they are
                // added below. The caller has to choose among them.
                if (LookupCache.Names.TryGetValue(key, out var num))
                {
                    switch (num)
                    {
                        case 0:
                            eales_data_log_scale.Add(AudioFileIo.FileFormat.Etm);
                            break;
                        case 1:
                            eales_data_log_scale.Add(AudioFileIo.FileFormat.Efr);
                            break;
                        case 2:
                            eales_data_log_scale.Add(AudioFileIo.FileFormat.Emd);
                            break;
                        case 3:
                            eales_data_log_scale.Add(AudioFileIo.FileFormat.Etx);
                            break;
                        case 4:
                            eales_data_log_scale.Add(AudioFileIo.FileFormat.Wav);
                            eales_data_log_scale.Add(AudioFileIo.FileFormat.TefWave);
                            break;
                        case 5:
                            eales_data_log_scale.Add(AudioFileIo.FileFormat.MlssaTim);
                            eales_data_log_scale.Add(AudioFileIo.FileFormat.TefTime);
                            break;
                        case 6:
                            eales_data_log_scale.Add(AudioFileIo.FileFormat.MlssaFrq);
                            break;
                        case 7:
                            eales_data_log_scale.Add(AudioFileIo.FileFormat.LmsFrequency);
                            eales_data_log_scale.Add(AudioFileIo.FileFormat.ClioTime);
                            eales_data_log_scale.Add(AudioFileIo.FileFormat.ClioFrequency);
                            break;
                        case 8:
                            eales_data_log_scale.Add(AudioFileIo.FileFormat.MfDat);
                            break;
                        case 9:
                            eales_data_log_scale.Add(AudioFileIo.FileFormat.MfSpk);
                            break;
                        case 10:
                            eales_data_log_scale.Add(AudioFileIo.FileFormat.EviPrn);
                            break;
                        case 11:
                            eales_data_log_scale.Add(AudioFileIo.FileFormat.TefMls);
                            break;
                        case 12:
                            eales_data_log_scale.Add(AudioFileIo.FileFormat.TefTds);
                            break;
                        case 13:
                            eales_data_log_scale.Add(AudioFileIo.FileFormat.AkgFim);
                            break;
                        case 14:
                            eales_data_log_scale.Add(AudioFileIo.FileFormat.TefImpedance);
                            break;
                    }
                }
            }
            return eales_data_log_scale;
        }

        /// <summary>
        /// Determine the file extension of the specified file format.
        /// </summary>
        public static string GetExtension(AudioFileIo.FileFormat eFileFormat)
        {
            // This is the inverse of the table in GetFormatsForExtension. Because extensions are
            // shared, turning a format into its extension and back can return several formats; for
            // example, ClioTime gives "txt", which maps to three formats. Unknown values give an
            // empty string.
            switch (eFileFormat)
            {
                case FileFormat.Etm:
                    return "etm";
                case FileFormat.Efr:
                    return "efr";
                case FileFormat.Emd:
                    return "emd";
                case FileFormat.Etx:
                    return "etx";
                case FileFormat.Wav:
                    return "wav";
                case FileFormat.MlssaTim:
                    return "tim";
                case FileFormat.MlssaFrq:
                    return "frq";
                case FileFormat.LmsFrequency:
                    return "txt";
                case FileFormat.MfDat:
                    return "dat";
                case FileFormat.MfSpk:
                    return "spk";
                case FileFormat.ClioTime:
                    return "txt";
                case FileFormat.ClioFrequency:
                    return "txt";
                case FileFormat.EviPrn:
                    return "prn";
                case FileFormat.TefTime:
                    return "tim";
                case FileFormat.TefWave:
                    return "wav";
                case FileFormat.TefMls:
                    return "mls";
                case FileFormat.TefTds:
                    return "tds";
                case FileFormat.AkgFim:
                    return "fim";
                case FileFormat.TefImpedance:
                    return "imp";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Determine the file name of the specified file
        /// format.
        /// </summary>
        public static string GetDescription(AudioFileIo.FileFormat eFileFormat,bool bAddPluralS)
        {
            // Unlisted values keep the empty string. The plural 's' is only appended to a
            // non-empty name, so "Wave File" becomes "Wave Files".
            var str = "";
            switch (eFileFormat)
            {
                case FileFormat.Etm:
                    str = "EASERA Etm File";
                    break;
                case FileFormat.Efr:
                    str = "EASERA Efr File";
                    break;
                case FileFormat.Emd:
                    str = "EASERA Emd File";
                    break;
                case FileFormat.Etx:
                    str = "EASERA Text File";
                    break;
                case FileFormat.Wav:
                    str = "Wave File";
                    break;
                case FileFormat.MlssaTim:
                    str = "MLSSA Tim File";
                    break;
                case FileFormat.MlssaFrq:
                    str = "MLSSA Frq File";
                    break;
                case FileFormat.LmsFrequency:
                    str = "LMS Frequency File";
                    break;
                case FileFormat.MfDat:
                    str = "MF Dat File";
                    break;
                case FileFormat.MfSpk:
                    str = "MF Spk File";
                    break;
                case FileFormat.ClioTime:
                    str = "CLIO Time File";
                    break;
                case FileFormat.ClioFrequency:
                    str = "CLIO Frequency File";
                    break;
                case FileFormat.EviPrn:
                    str = "EVI Prn File";
                    break;
                case FileFormat.TefTime:
                    str = "TEF Time File";
                    break;
                case FileFormat.TefWave:
                    str = "TEF Wave File";
                    break;
                case FileFormat.TefMls:
                    str = "TEF Mls File";
                    break;
                case FileFormat.TefTds:
                    str = "TEF Tds File";
                    break;
                case FileFormat.AkgFim:
                    str = "AKG Fim File";
                    break;
                case FileFormat.TefImpedance:
                    var str1 = "TEF Impedance File";
                    str = str1;
                    break;
            }
            if (bAddPluralS && str != "")
                str += "s";
            return str;
        }

        /// <summary>
        /// Determine the kind of x data for a specified data representation.
        /// </summary>
        public static AudioFileIo.DataGroup GetDataGroup(AudioFileIo.RawDataCode eX)
        {
            // Sorts each data code into one of five groups. Only Decibel is acted on in this file,
            // through IsLogScale, and values outside the enum fall to Unknown.
            switch (eX)
            {
                case RawDataCode.Unknown:
                    return DataGroup.Unknown;
                case RawDataCode.Count:
                    return DataGroup.Counted;
                case RawDataCode.Pressure:
                case RawDataCode.Velocity:
                case RawDataCode.Acceleration:
                case RawDataCode.Force:
                case RawDataCode.Voltage:
                case RawDataCode.Current:
                case RawDataCode.Displacement:
                case RawDataCode.Length:
                case RawDataCode.Mass:
                case RawDataCode.Angle:
                case RawDataCode.Ratio:
                    return DataGroup.Linear;
                case RawDataCode.Phase:
                case RawDataCode.PhaseDelay:
                    return DataGroup.Phased;
                case RawDataCode.MagnitudeDb:
                case RawDataCode.PowerDb:
                case RawDataCode.LevelDb:
                case RawDataCode.SpectralDb:
                case RawDataCode.EnergyDb:
                case RawDataCode.GainDb:
                case RawDataCode.Attenuation:
                    return DataGroup.Decibel;
                default:
                    return DataGroup.Unknown;
            }
        }

        /// <summary>
        /// Determine whether the data is in logarithmic representation.
        /// </summary>
        public static bool IsLogScale(AudioFileIo.RawDataCode eX)
        {
            // True for exactly seven codes: MagnitudeDb, PowerDb, LevelDb, SpectralDb, EnergyDb,
            // GainDb and Attenuation. LoadSignalWithMode uses it in opposite directions:
            // increment-based data with these codes go to linear amplitude, and range-based data
            // without them go to decibels.
            return AudioFileIo.GetDataGroup(eX) == DataGroup.Decibel;
        }

        /// <summary>
        /// Determine the coordinate system from an x coordinate data representation.
        /// </summary>
        public static AudioFileIo.Representation GetRepresentation(AudioFileIo.RawDataCode eX)
        {
            // LoadSignalWithMode passes the primary data code here, and the result sets the
            // compliance flag. Only Acceleration, SpectralDb and EnergyDb yield Normalized, the
            // sole case in which Scaled rescaling runs. Default comes only from Unknown, and Raw
            // is never returned.
            switch (eX)
            {
                case RawDataCode.Unknown:
                    return Representation.Default;
                case RawDataCode.Count:
                    return Representation.Magnitude;
                case RawDataCode.Pressure:
                case RawDataCode.Voltage:
                    return Representation.Complex;
                case RawDataCode.Velocity:
                case RawDataCode.Current:
                    return Representation.Polar;
                case RawDataCode.Acceleration:
                    return Representation.Normalized;
                case RawDataCode.Force:
                    return Representation.Scaled;
                case RawDataCode.Displacement:
                case RawDataCode.Length:
                case RawDataCode.Mass:
                case RawDataCode.Angle:
                case RawDataCode.Ratio:
                case RawDataCode.Phase:
                case RawDataCode.PhaseDelay:
                case RawDataCode.GainDb:
                case RawDataCode.Attenuation:
                    return Representation.Magnitude;
                case RawDataCode.SpectralDb:
                case RawDataCode.EnergyDb:
                    return Representation.Normalized;
                case RawDataCode.MagnitudeDb:
                    return Representation.Polar;
                case RawDataCode.PowerDb:
                    return Representation.Complex;
                case RawDataCode.LevelDb:
                    return Representation.Scaled;
                default:
                    return Representation.Magnitude;
            }
        }

        public static void Initialize()
        {
        }
        #endregion

        #region DLL interface
        /// <summary>
        /// Low lever access to file reading functions.
        /// </summary>
        internal class NativeAudioLibrary
        {
            /// <summary>
            /// These entry points are resolved when first called. If the library cannot be loaded,
            /// the call throws, and during a load LoadSignalWithMode catches that exception.
            /// </summary>
            [DllImport("EaseLAud.dll")]
            private static extern int Aud_InitDll(int s);
            [DllImport("EaseLAud.dll")]
            private static extern float Aud_GetInterfaceVersion();
            [DllImport("EaseLAud.dll")]
            private static extern float Aud_GetDllVersion();
            /// <summary>
            /// Takes a preallocated string as the output buffer and the buffer length by reference.
            /// GetErrorDescription supplies both.
            /// </summary>
            [DllImport("EaseLAud.dll", CharSet = CharSet.Unicode)]
            private static extern int Aud_GetErrDescription(int errorNr, ref int numChar, string errDescription);
            [DllImport("EaseLAud.dll", CharSet = CharSet.Unicode)]
            private static extern int Aud_OpenGetFile(string fileName, int fileType, int fileFlags);
            [DllImport("EaseLAud.dll")]
            private static extern int Aud_CloseGetFile();
            [DllImport("EaseLAud.dll")]
            private static extern int Aud_GetNumberOfFiles(ref int numFiles);
            [DllImport("EaseLAud.dll")]
            private static extern int Aud_GetNumberOfChannels(int channelFlags, ref int numChannels);
            [DllImport("EaseLAud.dll")]
            private static extern int Aud_GetFileProperties(int channelNr, ref AudioFileIo.NativeAudioLibrary.FileProperties lpFileProperties, ref AudioFileIo.NativeAudioLibrary.FileDetails lpFilePropExtension);
            [DllImport("EaseLAud.dll")]
            private static extern int Aud_GetChannelProperties(int fileNr, int channelNr, ref AudioFileIo.NativeAudioLibrary.ChannelProperties lpChannelProperties);
            /// <summary>
            /// The ref double is the first element of a managed array, and the native side writes
            /// the samples contiguously from there. The array must therefore already be as long as
            /// the data.
            /// </summary>
            [DllImport("EaseLAud.dll")]
            private static extern int Aud_GetChannelDataDoubles(int fileNr, int channelNr, ref double lpChannelData);
            [DllImport("EaseLAud.dll", CharSet = CharSet.Unicode)]
            private static extern int Aud_OpenPutFile(string fileName, int fileType, int fileFlags);
            [DllImport("EaseLAud.dll")]
            private static extern int Aud_ClosePutFile();
            [DllImport("EaseLAud.dll")]
            private static extern int Aud_PutNumberOfChannels(int channelFlags, int numChannels);
            [DllImport("EaseLAud.dll")]
            private static extern int Aud_PutFileProperties(int channelNr, ref AudioFileIo.NativeAudioLibrary.FileProperties lpFileProperties, ref AudioFileIo.NativeAudioLibrary.FileDetails lpFilePropExtension);
            [DllImport("EaseLAud.dll")]
            private static extern int Aud_PutChannelProperties(int fileNr, int channelNr, ref AudioFileIo.NativeAudioLibrary.ChannelProperties lpChannelProperties);
            [DllImport("EaseLAud.dll")]
            private static extern int Aud_PutChannelDataDoubles(int fileNr, int channelNr, ref double lpChannelData);
            /// <summary>
            /// Set only after both handshake steps succeed. A failed initialization is therefore
            /// attempted again on the next read or write, and the flag is static and shared by all
            /// calls.
            /// </summary>
            private static bool isInitialized;

            /// <summary>
            /// Constructor
            /// </summary>
            private NativeAudioLibrary()
            {
            }

            /// <summary>
            /// Performs a challenge and response with the native library until it succeeds. The
            /// value from Aud_InitDll(0) is combined by XOR with a locally computed constant and
            /// sent back, and that call must return 0. A second call must then answer a fixed input
            /// with that input XORed with another constant. Returns an empty string on success, or
            /// the same message on either failure.
            /// </summary>
            private static string EnsureInitialized()
            {
                if (!isInitialized)
                {
                    var challenge = AudioFileIo.NativeAudioLibrary.Aud_InitDll(0);
                    var key = (int)(370.0 + System.Math.Pow(10.0, 2.0));
                    key %= 5000;
                    key += 1110000000;
                    key |= 4;
                    key += (int)System.Math.Sqrt(2.4830289E13);
                    if (AudioFileIo.NativeAudioLibrary.Aud_InitDll(challenge ^ key) != 0)
                        return "EaseLaud library could not be initialized.";
                    double num1 = 0.23;
                    int s = (int)(num1 * 1E9 + 1E9);
                    if (AudioFileIo.NativeAudioLibrary.Aud_InitDll(s) != (s ^ 1826820242))
                        return "EaseLaud library could not be initialized.";
                    isInitialized = true;
                }
                return "";
            }

            /// <summary>
            /// The float reported by the library must equal 3.001f exactly. Any other value gives a
            /// message naming both versions, and ReadFile and WriteFile stop before opening a file.
            /// </summary>
            private static string CheckInterfaceVersion()
            {
                var single = 3.001f;
                var num = AudioFileIo.NativeAudioLibrary.Aud_GetInterfaceVersion();
                if (num != single)
                    return "Interface version of DLL is " + num.ToString() + "\n Expected version: " + single.ToString();
                return "";
            }

            /// <summary>
            /// Hands the library a buffer of 32000 spaces and returns it with the unused padding
            /// trimmed away. A non-zero return gives a fixed fallback message instead.
            /// </summary>
            private static string GetErrorDescription(int error_nr)
            {
                var str = new string(' ', 32000);
                var length = str.Length;
                if (AudioFileIo.NativeAudioLibrary.Aud_GetErrDescription(error_nr, ref length, str) != 0)
                    return "Unknown Error. Could not retrieve description.";
                return str.Trim();
            }

            /// <summary>
            /// Map file format generic to explicit file format for file format library calls.
            /// </summary>
            private static int ToNativeFormat(AudioFileIo.FileFormat eFileFormat)
            {
                // The native codes are not contiguous and have to match the library's own
                // numbering. An unmapped value gives -1, which is passed to the open call as it
                // is.
                switch (eFileFormat)
                {
                    case FileFormat.Etm:
                        return 1;
                    case FileFormat.Efr:
                        return 2;
                    case FileFormat.Emd:
                        return 3;
                    case FileFormat.Etx:
                        return 5;
                    case FileFormat.Wav:
                        return 9;
                    case FileFormat.MlssaTim:
                        return 10;
                    case FileFormat.MlssaFrq:
                        return 11;
                    case FileFormat.MfDat:
                        return 12;
                    case FileFormat.MfSpk:
                        return 13;
                    case FileFormat.TefTds:
                        return 15;
                    case FileFormat.TefTime:
                        return 16;
                    case FileFormat.TefMls:
                        return 17;
                    case FileFormat.TefWave:
                        return 18;
                    case FileFormat.LmsFrequency:
                        return 19;
                    case FileFormat.ClioTime:
                        return 23;
                    case FileFormat.ClioFrequency:
                        return 24;
                    case FileFormat.AkgFim:
                        return 33;
                    case FileFormat.EviPrn:
                        return 36;
                    case FileFormat.TefImpedance:
                        return 37;
                    default:
                        return -1;
                }
            }

            /// <summary>
            /// Map data type and representation to explicit data type and representation for file format library calls.
            /// </summary>
            private static int ToNativeDataType(AudioFileIo.RawDataCode eDataType)
            {
                // Has to stay in step with FromNativeDataType, its inverse. Unknown and unmapped
                // values both become -1.
                switch (eDataType)
                {
                    case RawDataCode.Unknown:
                        return -1;
                    case RawDataCode.Count:
                        return 0;
                    case RawDataCode.Pressure:
                        return 1;
                    case RawDataCode.Velocity:
                        return 2;
                    case RawDataCode.Acceleration:
                        return 3;
                    case RawDataCode.Force:
                        return 4;
                    case RawDataCode.Voltage:
                        return 5;
                    case RawDataCode.Current:
                        return 6;
                    case RawDataCode.Displacement:
                        return 7;
                    case RawDataCode.Length:
                        return 8;
                    case RawDataCode.Mass:
                        return 9;
                    case RawDataCode.Angle:
                        return 10;
                    case RawDataCode.Ratio:
                        return 11;
                    case RawDataCode.Phase:
                        return 12;
                    case RawDataCode.PhaseDelay:
                        return 13;
                    case RawDataCode.MagnitudeDb:
                        return 16;
                    case RawDataCode.PowerDb:
                        return 17;
                    case RawDataCode.LevelDb:
                        return 20;
                    case RawDataCode.SpectralDb:
                        return 21;
                    case RawDataCode.EnergyDb:
                        return 22;
                    case RawDataCode.GainDb:
                        return 24;
                    case RawDataCode.Attenuation:
                        return 25;
                    default:
                        return -1;
                }
            }

            /// <summary>
            /// Map data type and representation from explicit data type and representation for file format library calls.
            /// </summary>
            private static AudioFileIo.RawDataCode FromNativeDataType(int iDataType)
            {
                // Native codes without a case, such as 14, 15, 18, 19 or 23, and any other
                // unlisted number come back as Unknown rather than causing a failure.
                switch (iDataType)
                {
                    case -1:
                        return RawDataCode.Unknown;
                    case 0:
                        return RawDataCode.Count;
                    case 1:
                        return RawDataCode.Pressure;
                    case 2:
                        return RawDataCode.Velocity;
                    case 3:
                        return RawDataCode.Acceleration;
                    case 4:
                        return RawDataCode.Force;
                    case 5:
                        return RawDataCode.Voltage;
                    case 6:
                        return RawDataCode.Current;
                    case 7:
                        return RawDataCode.Displacement;
                    case 8:
                        return RawDataCode.Length;
                    case 9:
                        return RawDataCode.Mass;
                    case 10:
                        return RawDataCode.Angle;
                    case 11:
                        return RawDataCode.Ratio;
                    case 12:
                        return RawDataCode.Phase;
                    case 13:
                        return RawDataCode.PhaseDelay;
                    case 16:
                        return RawDataCode.MagnitudeDb;
                    case 17:
                        return RawDataCode.PowerDb;
                    case 20:
                        return RawDataCode.LevelDb;
                    case 21:
                        return RawDataCode.SpectralDb;
                    case 22:
                        return RawDataCode.EnergyDb;
                    case 24:
                        return RawDataCode.GainDb;
                    case 25:
                        return RawDataCode.Attenuation;
                    default:
                        return RawDataCode.Unknown;
                }
            }

            /// <summary>
            /// Calculate log-scale x-axis value.
            /// </summary>
            private static double ComputeLogAxisValue(bool bStartAtLast,int iCurrentIndex,double fInitialXValue,double fLinearSpacing,double fLogFactor,double fLogDivisor)
            {
                // Index 0 returns fInitialXValue, and index 1 does too because every formula uses
                // (index − 1). The log formula applies only when bStartAtLast is set, and a
                // positive fLinearSpacing, or failing that a positive fLogDivisor, replaces its
                // result. Start 20, factor 1, index 3 gives 20·2² = 80; with spacing 5 it gives 20
                // + 5·2 = 30.
                var num = fInitialXValue;
                if (iCurrentIndex > 0)
                {
                    if (bStartAtLast)
                        num = fInitialXValue * System.Math.Pow(2.0, fLogFactor * (iCurrentIndex - 1));
                    if (fLinearSpacing > 0)
                        num = fInitialXValue + fLinearSpacing * (iCurrentIndex - 1);
                    else if (fLogDivisor > 0)
                        num = fInitialXValue + (iCurrentIndex - 1) / fLogDivisor;
                }
                return num;
            }

            /// <summary>
            /// Load a data file.
            /// </summary>
            /// <param name="sFilename">File to load (full path).</param>
            /// <param name="eFileFormat">File format.</param>
            /// <param name="eFileDataType">File data type.</param>
            /// <param name="data_values">Data stored in file.</param>
            /// <param name="isFreqDomainData">Domain used for measurement (time/freq domain).</param>
            /// <param name="fIncrement">Increment between data points.</param>
            /// <param name="fRangeStart">Start of the data range.</param>
            /// <param name="fRangeEnd">End of the data range.</param>
            /// <param name="measurementPoints">True when the data is given aa a point list.</param>
            /// <param name="xdata_type_and_representation">x-axis data type and representation.</param>
            /// <param name="ydata_type_and_representation">y-axis data type and representation.</param>
            /// <param name="z_resolution">Conversion factor for cartesian image or linear spectrum.</param>
            /// <param name="sOut">Error message.</param>
            /// <returns>Result code.</returns>
            internal static Direction ReadFile(string sFilename,AudioFileIo.FileFormat eFileFormat,out AudioFileIo.SampleFormat eFileDataType,out double[] data_values,out bool isFreqDomainData,out double fIncrement,out double fRangeStart,out double fRangeEnd,out bool measurementPoints,out AudioFileIo.RawDataCode xdata_type_and_representation,out AudioFileIo.RawDataCode ydata_type_and_representation,out double z_resolution,out LoadDetails sOut)
            {
                // Every output gets a default first, as out parameters require. Each early failure
                // return below can then leave them as they are.
                data_values = null;
                isFreqDomainData = true;
                fIncrement = 0.0;
                fRangeStart = 0.0;
                fRangeEnd = 0.0;
                measurementPoints = false;
                xdata_type_and_representation = RawDataCode.Count;
                ydata_type_and_representation = RawDataCode.Count;
                z_resolution = 0.0;
                eFileDataType = SampleFormat.Real;
                // The handshake and the version check both run before any file call. Either
                // failure returns its message without opening the file.
                var initError = AudioFileIo.NativeAudioLibrary.EnsureInitialized();
                if (initError != "")
                {
                    sOut = LoadDetails.Failure(initError);
                    return sOut.Result;
                }
                initError = AudioFileIo.NativeAudioLibrary.CheckInterfaceVersion();
                if (initError != "")
                {
                    sOut = LoadDetails.Failure(initError);
                    return sOut.Result;
                }
                AudioFileIo.NativeAudioLibrary.Aud_GetDllVersion();
                var num1 = 0;
                var lpChannelCount = 0;
                data_values = new double[0];
                fIncrement = 0.0;
                var fileFormat = AudioFileIo.NativeAudioLibrary.ToNativeFormat(eFileFormat);
                // Opens the file in the library's read context with flags 0. The Get calls that
                // follow work on this opened file until Aud_CloseGetFile.
                var errorNr1 = AudioFileIo.NativeAudioLibrary.Aud_OpenGetFile(sFilename, fileFormat, 0);
                if (errorNr1 != 0)
                {
                    sOut = LoadDetails.Failure("Could not open file: " + System.Environment.NewLine + AudioFileIo.NativeAudioLibrary.GetErrorDescription(errorNr1));
                    return sOut.Result;
                }
                int errorNr2;
                // The number of files inside the opened file is needed only to pick which one to
                // read below.
                if ((errorNr2 = AudioFileIo.NativeAudioLibrary.Aud_GetNumberOfFiles(ref num1)) != 0)
                {
                    sOut = LoadDetails.Failure("Could not read file: " + System.Environment.NewLine + AudioFileIo.NativeAudioLibrary.GetErrorDescription(errorNr2));
                    return sOut.Result;
                }
                var channelFlags = 0;
                // For an Emd file holding an even number of files greater than one, half that
                // count is used, so 4 gives 2. Otherwise 0 is used. This value is the first
                // argument of each Get call that follows.
                if (eFileFormat == AudioFileIo.FileFormat.Emd && num1 > 1 && num1 % 2 == 0)
                    channelFlags = num1 / 2;
                if ((errorNr2 = AudioFileIo.NativeAudioLibrary.Aud_GetNumberOfChannels(channelFlags, ref lpChannelCount)) != 0)
                {
                    sOut = LoadDetails.Failure("Could not read number of channels in file: " + System.Environment.NewLine + AudioFileIo.NativeAudioLibrary.GetErrorDescription(errorNr2));
                    return sOut.Result;
                }
                var lpFileProperties = new AudioFileIo.NativeAudioLibrary.FileProperties();
                var lpFilePropExtension = new AudioFileIo.NativeAudioLibrary.FileDetails();
                // Fills both property records in one call. They carry the sample count, axis
                // description, data type and data codes used below.
                if ((errorNr2 = AudioFileIo.NativeAudioLibrary.Aud_GetFileProperties(channelFlags, ref lpFileProperties, ref lpFilePropExtension)) != 0)
                {
                    sOut = LoadDetails.Failure("Could not read file properties: " + System.Environment.NewLine + AudioFileIo.NativeAudioLibrary.GetErrorDescription(errorNr2));
                    return sOut.Result;
                }
                var lpChannelProperties = new AudioFileIo.NativeAudioLibrary.ChannelProperties();
                // Only channel 0 is read, whatever channel count the library reported.
                var iChannelIndex = 0;
                if ((errorNr2 = AudioFileIo.NativeAudioLibrary.Aud_GetChannelProperties(channelFlags, iChannelIndex, ref lpChannelProperties)) != 0)
                {
                    sOut = LoadDetails.Failure("Could not read channel properties: " + System.Environment.NewLine + AudioFileIo.NativeAudioLibrary.GetErrorDescription(errorNr2));
                    return sOut.Result;
                }
                // The channel's Level becomes z_resolution, the factor LoadSignalWithMode uses for
                // Normalized-to-Scaled rescaling.
                z_resolution = lpChannelProperties.Level;
                // The array is sized from SampleCount, and the data call writes into it from
                // element 0. A SampleCount of 0 therefore makes data_values[0] throw
                // IndexOutOfRangeException.
                data_values = new double[lpFileProperties.SampleCount];
                if ((errorNr2 = AudioFileIo.NativeAudioLibrary.Aud_GetChannelDataDoubles(channelFlags, iChannelIndex, ref data_values[0])) != 0)
                {
                    sOut = LoadDetails.Failure("Could not read channel data: " + System.Environment.NewLine + AudioFileIo.NativeAudioLibrary.GetErrorDescription(errorNr2));
                    return sOut.Result;
                }
                // The file is closed before the properties are interpreted. The remaining steps
                // use only the copied structs and the filled array.
                AudioFileIo.NativeAudioLibrary.Aud_CloseGetFile();
                // A non-zero RangeFlag means the axis is given as a start and end range, and the
                // caller takes its decibel Waveform branch. Otherwise the Increment describes the
                // axis and the caller builds a SpectrumReader.
                if (lpFileProperties.RangeFlag != (short)0)
                {
                    fRangeStart = lpFileProperties.RangeStart;
                    fRangeEnd = lpFileProperties.RangeEnd;
                    isFreqDomainData = false;
                }
                else
                {
                    fIncrement = lpFileProperties.Increment;
                    isFreqDomainData = true;
                }
                // Only three DataType codes are accepted, mapped to Real, Polar and Complex; any
                // other code fails the load. WriteFile writes 256 for time data and 524288
                // otherwise, so its files read back as Real or Complex.
                if (lpFileProperties.DataType == 256)
                    eFileDataType = SampleFormat.Real;
                else if (lpFileProperties.DataType == 65536)
                    eFileDataType = SampleFormat.Polar;
                else if (lpFileProperties.DataType == 524288)
                    eFileDataType = SampleFormat.Complex;
                else
                {
                    string str = "Could not read file data: " + System.Environment.NewLine + "Unknown Data Type";
                    sOut = LoadDetails.Failure(str);
                    return sOut.Result;
                }
                // HasImaginary decides whether the buffer is a point list made of two halves. The
                // secondary code is only read in that case and otherwise stays Count.
                measurementPoints = lpFilePropExtension.HasImaginary != 0;
                xdata_type_and_representation = AudioFileIo.NativeAudioLibrary.FromNativeDataType(lpFileProperties.PrimaryCode);
                if (measurementPoints)
                    ydata_type_and_representation = AudioFileIo.NativeAudioLibrary.FromNativeDataType(lpFileProperties.SecondaryCode);
                sOut = LoadDetails.Success();
                return sOut.Result;
            }

            /// <summary>
            /// Save data to file.
            /// </summary>
            /// <param name="sFilename">Filename.</param>
            /// <param name="eFileFormat">File format for saveing.</param>
            /// <param name="iDataPoints">Number of data points.</param>
            /// <param name="fInitialX">First x-axis coordinate (f.i. frequency, time).</param>
            /// <param name="is_time_domain">True when data is time domain data.</param>
            /// <param name="complex_data">True when data is given by real/imaginary part, with real/imaginary parts being ajacent. Else no imaginary part is stored.</param>
            /// <param name="data_values">Data to store in file.</param>
            /// <param name="sOut">Error message.</param>
            /// <returns>Result code.</returns>
            internal static Direction WriteFile(string sFilename,AudioFileIo.FileFormat eFileFormat,int iDataPoints,double fInitialX,bool is_time_domain,bool complex_data,double[] data_values,out LoadDetails sOut)
            {
                // Same handshake and version gate as ReadFile, run before any output file is
                // opened.
                var initError = AudioFileIo.NativeAudioLibrary.EnsureInitialized();
                if (initError != "")
                {
                    sOut = LoadDetails.Failure(initError);
                    return sOut.Result;
                }
                initError = AudioFileIo.NativeAudioLibrary.CheckInterfaceVersion();
                if (initError != "")
                {
                    sOut = LoadDetails.Failure(initError);
                    return sOut.Result;
                }
                AudioFileIo.NativeAudioLibrary.Aud_GetDllVersion();
                var fileFormat = AudioFileIo.NativeAudioLibrary.ToNativeFormat(eFileFormat);
                // Opens the write context with flags 1. The channel count, file properties and
                // data must then be set in this order before Aud_ClosePutFile finishes the file.
                var fileFlags = 1;
                var errorNr1 = AudioFileIo.NativeAudioLibrary.Aud_OpenPutFile(sFilename, fileFormat, fileFlags);
                if (errorNr1 != 0)
                {
                    string str = "Could not open file for save." + "\n" + AudioFileIo.NativeAudioLibrary.GetErrorDescription(errorNr1);
                    sOut = LoadDetails.Failure(str);
                    return sOut.Result;
                }
                var numChannels = 1;
                // Always a single channel, set with first argument 0, like the later put calls.
                if ((errorNr1 = AudioFileIo.NativeAudioLibrary.Aud_PutNumberOfChannels(0, numChannels)) != 0)
                {
                    string str = "Could not set number of channels." + "\n" + AudioFileIo.NativeAudioLibrary.GetErrorDescription(errorNr1);
                    sOut = LoadDetails.Failure(str);
                    return sOut.Result;
                }
                // RangeFlag 0 makes ReadFile take the Increment branch on reload, where fInitialX
                // comes back as the increment. SampleCount is the buffer length, twice the point
                // count for complex data. RangeEnd is points divided by rate for time data (48000
                // at 48000 gives 1.0) and half of fInitialX otherwise (48000 gives 24000). Both
                // codes are 1, which FromNativeDataType reads back as Pressure.
                var lpFileProperties = new AudioFileIo.NativeAudioLibrary.FileProperties()
                {
                    Increment = fInitialX,
                    SampleCount = data_values.Length,
                    Length = iDataPoints,
                    DataType = is_time_domain ? 256 : 524288,
                    SampleSize = is_time_domain ? 16 : 256,
                    PrimaryCode = 1,
                    SecondaryCode = 1,
                    RangeFlag = 0,
                    RangeStart = 0.0,
                    RangeEnd = is_time_domain ? (double)iDataPoints / fInitialX : fInitialX / 2.0
                };
                // HasImaginary mirrors complex_data, and ReadFile later uses it to split the
                // buffer into two halves. The other fields are fixed values handed to the library.
                var lpFilePropExtension = new AudioFileIo.NativeAudioLibrary.FileDetails()
                {
                    Scale = 1.0,
                    Option4 = 9,
                    Option5 = 1,
                    HasImaginary = (short)(complex_data ? 1 : 0),
                    Rate = 6,
                    Option7 = -1
                };
                // Both records go to file 0, matching the single channel declared above.
                if ((errorNr1 = AudioFileIo.NativeAudioLibrary.Aud_PutFileProperties(0, ref lpFileProperties, ref lpFilePropExtension)) != 0)
                {
                    string str = "Could not set file properties." + "\n" + AudioFileIo.NativeAudioLibrary.GetErrorDescription(errorNr1);
                    sOut = LoadDetails.Failure(str);
                    return sOut.Result;
                }
                // Passes the first element by reference so the library reads the whole array from
                // there. An empty data_values throws IndexOutOfRangeException here.
                if ((errorNr1 = AudioFileIo.NativeAudioLibrary.Aud_PutChannelDataDoubles(0, 0, ref data_values[0])) != 0)
                {
                    string str = "Could not set channel data." + "\n" + AudioFileIo.NativeAudioLibrary.GetErrorDescription(errorNr1);
                    sOut = LoadDetails.Failure(str);
                    return sOut.Result;
                }
                // The close call is what finishes the file, so its error is reported as a failed
                // save.
                var errorNr2 = AudioFileIo.NativeAudioLibrary.Aud_ClosePutFile();
                if (errorNr2 != 0)
                {
                    string str = "Could not save file." + "\n" + AudioFileIo.NativeAudioLibrary.GetErrorDescription(errorNr2);
                    sOut = LoadDetails.Failure(str);
                    return sOut.Result;
                }
                sOut = LoadDetails.Success();
                return sOut.Result;
            }
            #region Extra Structs
            /// <summary>
            /// Struct for interfacing with DLL.
            /// </summary>
            public struct FileProperties
            {
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public int SampleCount;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public int Length;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public double Increment;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public double Offset;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public int DataType;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public int SampleSize;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public int PrimaryCode;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public int SecondaryCode;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public double RangeStart;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public double RangeEnd;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public short RangeFlag;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public short Option;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public int Flags;
                /// <summary>
                /// The 32 reserved ints pad the record after Flags. The library reads and writes
                /// this struct by reference, so the order, type and size of every field must match
                /// its layout; removing or reordering any field shifts all later offsets.
                /// </summary>
                private int reserved01;
                private int reserved02;
                private int reserved03;
                private int reserved04;
                private int reserved05;
                private int reserved06;
                private int reserved07;
                private int reserved08;
                private int reserved09;
                private int reserved10;
                private int reserved11;
                private int reserved12;
                private int reserved13;
                private int reserved14;
                private int reserved15;
                private int reserved16;
                private int reserved17;
                private int reserved18;
                private int reserved19;
                private int reserved20;
                private int reserved21;
                private int reserved22;
                private int reserved23;
                private int reserved24;
                private int reserved25;
                private int reserved26;
                private int reserved27;
                private int reserved28;
                private int reserved29;
                private int reserved30;
                private int reserved31;
                private int reserved32;
            }
            /// <summary>
            /// Struct for interfacing with DLL.
            /// </summary>
            public struct FileDetails
            {
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public int Version;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public int Kind;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public int Count;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public int Rate;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public double Scale;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public short Option1;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public short Option2;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public short Option3;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public short Option4;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public short HasImaginary;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public short Option5;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public short Option6;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public short Option7;
                /// <summary>
                /// The 32 reserved ints pad this record as well. Like FileProperties, it is passed
                /// by reference to the property calls, so field order and sizes have to stay as
                /// they are.
                /// </summary>
                private int reserved01;
                private int reserved02;
                private int reserved03;
                private int reserved04;
                private int reserved05;
                private int reserved06;
                private int reserved07;
                private int reserved08;
                private int reserved09;
                private int reserved10;
                private int reserved11;
                private int reserved12;
                private int reserved13;
                private int reserved14;
                private int reserved15;
                private int reserved16;
                private int reserved17;
                private int reserved18;
                private int reserved19;
                private int reserved20;
                private int reserved21;
                private int reserved22;
                private int reserved23;
                private int reserved24;
                private int reserved25;
                private int reserved26;
                private int reserved27;
                private int reserved28;
                private int reserved29;
                private int reserved30;
                private int reserved31;
                private int reserved32;
            }
            /// <summary>
            /// Struct for interfacing with DLL.
            /// </summary>
            public struct ChannelProperties
            {
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public double Gain;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public int Delay;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public uint Flags1;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public uint Flags2;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public int Kind;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public double Frequency;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public int Option1;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public int Option2;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public double Level;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public double Span;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public double Lower;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public double Upper;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public double Minimum;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public double Maximum;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public double Mean;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public double Deviation;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public double Sum;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public double Start;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public double Stop;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public double Step;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public double Limit;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public double Threshold;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public double Weight;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public double Ratio;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public double PhaseValue;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public double Amplitude;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public int Index1;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public int Index2;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public double Factor1;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public double Factor2;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public double Factor3;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public double Factor4;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public uint Code1;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public uint Code2;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public short Marker1;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public short Marker2;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public short Marker3;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public short Marker4;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public double Start2;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public double Stop2;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public int Index3;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public long Count2;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public double Energy;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public double Power;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public float Scale1;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public float Scale2;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public float Scale3;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public float Scale4;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public float Scale5;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public float Scale6;
                /// <summary>
                /// Field for interfacing with DLL.
                /// </summary>
                public double Duration;
                /// <summary>
                /// The 62 reserved ints pad the channel record. Only Level is read in this file,
                /// but the whole layout must stay intact because the library fills the struct by
                /// reference.
                /// </summary>
                private int reserved01;
                private int reserved02;
                private int reserved03;
                private int reserved04;
                private int reserved05;
                private int reserved06;
                private int reserved07;
                private int reserved08;
                private int reserved09;
                private int reserved10;
                private int reserved11;
                private int reserved12;
                private int reserved13;
                private int reserved14;
                private int reserved15;
                private int reserved16;
                private int reserved17;
                private int reserved18;
                private int reserved19;
                private int reserved20;
                private int reserved21;
                private int reserved22;
                private int reserved23;
                private int reserved24;
                private int reserved25;
                private int reserved26;
                private int reserved27;
                private int reserved28;
                private int reserved29;
                private int reserved30;
                private int reserved31;
                private int reserved32;
                private int reserved33;
                private int reserved34;
                private int reserved35;
                private int reserved36;
                private int reserved37;
                private int reserved38;
                private int reserved39;
                private int reserved40;
                private int reserved41;
                private int reserved42;
                private int reserved43;
                private int reserved44;
                private int reserved45;
                private int reserved46;
                private int reserved47;
                private int reserved48;
                private int reserved49;
                private int reserved50;
                private int reserved51;
                private int reserved52;
                private int reserved53;
                private int reserved54;
                private int reserved55;
                private int reserved56;
                private int reserved57;
                private int reserved58;
                private int reserved59;
                private int reserved60;
                private int reserved61;
                private int reserved62;
            }
            #endregion
        }

        /// <summary>
        /// File format
        /// </summary>
        public enum FileFormat
        {
            /// <summary>
            /// EASERA Etm File
            /// </summary>
            Etm,
            /// <summary>
            /// EASERA Efr File
            /// </summary>
            Efr,
            /// <summary>
            /// EASERA Emd File
            /// </summary>
            Emd,
            /// <summary>
            /// EASERA Text File
            /// </summary>
            Etx,
            /// <summary>
            /// Wave File
            /// </summary>
            Wav,
            /// <summary>
            /// MLSSA Tim File
            /// </summary>
            MlssaTim,
            /// <summary>
            /// MLSSA Frq File
            /// </summary>
            MlssaFrq,
            /// <summary>
            /// LMS Frequency File
            /// </summary>
            LmsFrequency,
            /// <summary>
            /// MF Dat File
            /// </summary>
            MfDat,
            /// <summary>
            /// MF Spk File
            /// </summary>
            MfSpk,
            /// <summary>
            /// CLIO Time File
            /// </summary>
            ClioTime,
            /// <summary>
            /// CLIO Frequency File
            /// </summary>
            ClioFrequency,
            /// <summary>
            /// EVI Prn File
            /// </summary>
            EviPrn,
            /// <summary>
            /// TEF Time File
            /// </summary>
            TefTime,
            /// <summary>
            /// TEF Wave File
            /// </summary>
            TefWave,
            /// <summary>
            /// TEF Mls File
            /// </summary>
            TefMls,
            /// <summary>
            /// TEF Tds File
            /// </summary>
            TefTds,
            /// <summary>
            /// AKG Fim File
            /// </summary>
            AkgFim,
            /// <summary>
            /// TEF Impedance File
            /// </summary>
            TefImpedance
        }

        /// <summary>
        /// Flexible data representation.
        /// </summary>
        public enum RawDataCode
        {
            /// <summary>
            /// The integer values of these members are not the native codes. ToNativeDataType and
            /// FromNativeDataType translate explicitly, so the native mapping does not depend on
            /// member order.
            /// </summary>
            Unknown,
            Count,
            Pressure,
            Velocity,
            Acceleration,
            Force,
            Voltage,
            Current,
            Displacement,
            Length,
            Mass,
            Angle,
            Ratio,
            Phase,
            PhaseDelay,
            MagnitudeDb,
            PowerDb,
            LevelDb,
            SpectralDb,
            EnergyDb,
            GainDb,
            Attenuation
        }

        /// <summary>
        /// The coordinate "manifolds" of the data.
        /// </summary>
        public enum DataGroup
        {
            /// <summary>
            /// GetDataGroup produces these groups from a RawDataCode. Only Decibel is tested in
            /// this file.
            /// </summary>
            Unknown,
            Counted,
            Linear,
            Phased,
            Decibel
        }

        /// <summary>
        /// Time/Frequency domain
        /// </summary>
        public enum DataDomain
        {
            /// <summary>
            /// Time domain
            /// </summary>
            Time,
            /// <summary>
            /// Frequency domain
            /// </summary>
            Frequency
        }

        /// <summary>
        /// Complex data representation
        /// </summary>
        public enum Representation
        {
            /// <summary>
            /// GetRepresentation derives one of these from the primary data code.
            /// LoadSignalWithMode compares it with the caller's request, and a Scaled request on
            /// Normalized data triggers level rescaling.
            /// </summary>
            Default,
            Magnitude,
            Complex,
            Polar,
            Normalized,
            Scaled,
            Raw
        }

        /// <summary>
        /// Data type of file data.
        /// </summary>
        public enum SampleFormat
        {
            /// <summary>
            /// ReadFile sets this from DataType 256, 65536 or 524288. Polar triggers the
            /// magnitude-and-angle conversion only for increment-based point lists, and Complex
            /// triggers the magnitude-and-phase conversion only for range-based point lists.
            /// </summary>
            Real,
            Polar,
            Complex
        }
        #endregion
    }
}
