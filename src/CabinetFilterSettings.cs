/*
 * Keeps one in-memory model of filter choices for every cabinet in a layout: a single bass-boost
 * flag shared by all cabinets, plus per-cabinet flags and pattern types. It turns the model into a
 * preset name for each cabinet and finds that preset among the cabinet's tags. Cabinets whose
 * preset differs are sent to the layout's state manager in one batch. A write runs after
 * construction, after every setter, and whenever a subscribed stream-source change reports
 * "XglcConfig". ReadFiltersFromDevice goes the other way and parses each cabinet's current preset
 * name back into the model. Both paths end by recomputing the low-shelf info string and raising
 * PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using S4.SoundSources.DllInterfaceTypes;

namespace BrivaTia
{
    internal partial class CabinetFilterSettings
    {
        #region Fields

        /// <summary>
        /// Supplies the two channel counts that pick the low-shelf part of the code names. It is
        /// read anew on every build and every info-string refresh.
        /// </summary>
        private readonly PinPointController FrmConfigFilter;
        /// <summary>
        /// Supplies the cabinets by index, the cabinet count (Layout.Buffer.Count) and the state
        /// manager that both receives the batched changes and provides the subscription.
        /// </summary>
        private readonly Document FrmCabinetlayout;

        /// <summary>
        /// Created in the constructor. Its batch handler, XglcConfigNextAvailable, is detached and
        /// re-attached by UnsubscribeConfigChanged and SubscribeConfigChanged.
        /// </summary>
        private readonly ContextBinding<IStreamSource> XglcConfigSubscription;
        /// <summary>
        /// Cleared at the start of each BuildCabinetConfigurations, so it only ever holds the
        /// warnings from the most recent write.
        /// </summary>
        private readonly List<Message> mMessages;
        /// <summary>
        /// Assigned only by the parameterless GetUsedLowShelfFiltersInfoString, which runs at the
        /// end of every write and every read.
        /// </summary>
        private string mUsedLowShelfFiltersInfoString;
        /// <summary>
        /// Every array in the model is indexed by cabinet index, which is the same index GetCabinet
        /// and the layout loops use.
        /// </summary>
        private readonly SettingsData mConfigurationModel;
        private event PropertyChangedEventHandler mPropertyChanged;

        #endregion Fields

        #region Constructors

        internal CabinetFilterSettings(Document frmCabinetlayout, PinPointController frmConfigFilter)
        {
            // The message list and the model have to exist before the WriteFilterSettings call at
            // the end of the constructor. That call clears mMessages and reads every model field.
            mMessages = new List<Message>();
            FrmConfigFilter = frmConfigFilter;
            FrmCabinetlayout = frmCabinetlayout;
            mConfigurationModel = new SettingsData();

            // Starts with the bass-boost flag off, both per-cabinet flags off, and Standard,
            // CardioidRear and StandardBass for every cabinet.
            mConfigurationModel.ResetToDefaults();

            XglcConfigSubscription = FrmCabinetlayout.StateManager.CreateSubscription<IStreamSource>();
            // The handler only reacts when a change in the batch is named "XglcConfig"; all other
            // property changes are ignored.
            XglcConfigSubscription.PropertyChanged += new PropertyChangedBatchHandler<IStreamSource>(this.XglcConfigNextAvailable);
            XglcConfigSubscription.Initialize();
            // The first write pushes the default model to the layout. Constructing this object can
            // therefore replace any cabinet preset whose Short name differs from the default name.
            WriteFilterSettings();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Returns the live list rather than a copy, so its contents change on the next write.
        /// </summary>
        internal IList<Message> Messages
        {
            get
            {
                return mMessages;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// One flag for all cabinets. It picks "LC" or "FR" in the code names and adds or drops the
        /// "60" suffix on the pattern names. Setting the value it already has skips the write
        /// entirely.
        /// </summary>
        internal bool LowCutFiltersEnabled
        {
            get
            {
                return mConfigurationModel.BassBoostFlag;
            }
            set
            {
                bool previousValue = mConfigurationModel.BassBoostFlag;
                if (previousValue != value)
                {
                    mConfigurationModel.BassBoostFlag = value;
                    WriteFilterSettings();
                }
            }
        }

        /// <summary>
        /// Holds the value computed after the latest write or read; it is not recomputed when this
        /// getter is called.
        /// </summary>
        internal string UsedLowShelfFiltersInfoString
        {
            get
            {
                return mUsedLowShelfFiltersInfoString;
            }
        }

        /// <summary>
        /// Builds "10" + "LC"/"FR" + optional low-shelf part + optional straight part + optional
        /// high-boost part. For example, 9 speakers with bass boost on, and straight on but high
        /// boost off at this cabinet, give "10LC + 10LS02 + 10-STRAI".
        /// </summary>
        private static string GetSequenza10CodeName(int numberOfSpeakers, SettingsData aConfigModel, int cabinetIndex)
        {
            string lowCut = (aConfigModel.BassBoostFlag) ? "LC" : "FR";
            string lowShelf = string.Empty;

            // Counts go two to a step: 2k+4 and 2k+5 map to low-shelf k, from 6–7 (01) up to 24–25
            // (10). Counts below 6 or above 25 get no low-shelf part.
            if (numberOfSpeakers == 6 || numberOfSpeakers == 7)
            {
                lowShelf = " + 10LS01";
            }
            else if (numberOfSpeakers == 8 || numberOfSpeakers == 9)
            {
                lowShelf = " + 10LS02";
            }
            else if (numberOfSpeakers == 10 || numberOfSpeakers == 11)
            {
                lowShelf = " + 10LS03";
            }
            else if (numberOfSpeakers == 12 || numberOfSpeakers == 13)
            {
                lowShelf = " + 10LS04";
            }
            else if (numberOfSpeakers == 14 || numberOfSpeakers == 15)
            {
                lowShelf = " + 10LS05";
            }
            else if (numberOfSpeakers == 16 || numberOfSpeakers == 17)
            {
                lowShelf = " + 10LS06";
            }
            else if (numberOfSpeakers == 18 || numberOfSpeakers == 19)
            {
                lowShelf = " + 10LS07";
            }
            else if (numberOfSpeakers == 20 || numberOfSpeakers == 21)
            {
                lowShelf = " + 10LS08";
            }
            else if (numberOfSpeakers == 22 || numberOfSpeakers == 23)
            {
                lowShelf = " + 10LS09";
            }
            else if (numberOfSpeakers == 24 || numberOfSpeakers == 25)
            {
                lowShelf = " + 10LS10";
            }

            // Straight is concatenated before high boost even though it is computed second. Preset
            // lookup is by exact name, so this order and the spacing matter.
            string highBoost = (aConfigModel.HighBassFlags[cabinetIndex]) ? " + 10-HIGHB" : string.Empty;
            string straight = (aConfigModel.StraightFlags[cabinetIndex]) ? " + 10-STRAI" : string.Empty;

            return string.Concat("10", lowCut, lowShelf, straight, highBoost);
        }

        /// <summary>
        /// Subwoofer counts 2 to 8 map one-to-one to LS2 to LS8; 9 to 11 share LS911; 12 and above
        /// give LS12; 0 and 1 give no low-shelf part. For example, 10 subwoofers with boost off and
        /// high boost on give "5WFR + 5W-LS911 + 5W-HIGHB".
        /// </summary>
        private static string GetSubwooferCodeName(int numberOfSubwoofers, SettingsData aConfigModel, int cabinetIndex)
        {
            string lowCut = (aConfigModel.BassBoostFlag) ? "LC" : "FR";
            string lowShelf = string.Empty;

            if (numberOfSubwoofers == 2)
            {
                lowShelf = " + 5W-LS2";
            }
            else if (numberOfSubwoofers == 3)
            {
                lowShelf = " + 5W-LS3";
            }
            else if (numberOfSubwoofers == 4)
            {
                lowShelf = " + 5W-LS4";
            }
            else if (numberOfSubwoofers == 5)
            {
                lowShelf = " + 5W-LS5";
            }
            else if (numberOfSubwoofers == 6)
            {
                lowShelf = " + 5W-LS6";
            }
            else if (numberOfSubwoofers == 7)
            {
                lowShelf = " + 5W-LS7";
            }
            else if (numberOfSubwoofers == 8)
            {
                lowShelf = " + 5W-LS8";
            }
            else if (numberOfSubwoofers == 9 || numberOfSubwoofers == 10 || numberOfSubwoofers == 11)
            {
                lowShelf = " + 5W-LS911";
            }
            else if (numberOfSubwoofers > 11)
            {
                lowShelf = " + 5W-LS12";
            }

            string highBoost = (aConfigModel.HighBassFlags[cabinetIndex]) ? " + 5W-HIGHB" : string.Empty;
            string straight = (aConfigModel.StraightFlags[cabinetIndex]) ? " + 5W-STRAI" : string.Empty;

            return string.Concat("5W", lowCut, lowShelf, straight, highBoost);
        }

        /// <summary>
        /// Uses the same count ranges as the two code-name builders. SEQ 10 #k goes with 10LS0k;
        /// SEQ 5 #k goes with 5W-LS(k+1) for 2 to 8 subwoofers, with #8 for 9–11 and #9 for 12 and
        /// above. For example, 7 speakers and 3 subwoofers give "Low-Shelf: #1 (SEQ 10), Low-Shelf:
        /// #2 (SEQ 5)".
        /// </summary>
        internal string GetUsedLowShelfFiltersInfoString(int numberOfSpeakers, int numberOfSubwoofers)
        {
            string seq10TypLs = string.Empty;

            if (numberOfSpeakers == 6 || numberOfSpeakers == 7)
            {
                seq10TypLs = "Low-Shelf: #1 (SEQ 10)";
            }
            else if (numberOfSpeakers == 8 || numberOfSpeakers == 9)
            {
                seq10TypLs = "Low-Shelf: #2 (SEQ 10)";
            }
            else if (numberOfSpeakers == 10 || numberOfSpeakers == 11)
            {
                seq10TypLs = "Low-Shelf: #3 (SEQ 10)";
            }
            else if (numberOfSpeakers == 12 || numberOfSpeakers == 13)
            {
                seq10TypLs = "Low-Shelf: #4 (SEQ 10)";
            }
            else if (numberOfSpeakers == 14 || numberOfSpeakers == 15)
            {
                seq10TypLs = "Low-Shelf: #5 (SEQ 10)";
            }
            else if (numberOfSpeakers == 16 || numberOfSpeakers == 17)
            {
                seq10TypLs = "Low-Shelf: #6 (SEQ 10)";
            }
            else if (numberOfSpeakers == 18 || numberOfSpeakers == 19)
            {
                seq10TypLs = "Low-Shelf: #7 (SEQ 10)";
            }
            else if (numberOfSpeakers == 20 || numberOfSpeakers == 21)
            {
                seq10TypLs = "Low-Shelf: #8 (SEQ 10)";
            }
            else if (numberOfSpeakers == 22 || numberOfSpeakers == 23)
            {
                seq10TypLs = "Low-Shelf: #9 (SEQ 10)";
            }
            else if (numberOfSpeakers == 24 || numberOfSpeakers == 25)
            {
                seq10TypLs = "Low-Shelf: #10 (SEQ 10)";
            }

            string seq5TypLs = string.Empty;

            if (numberOfSubwoofers == 2)
            {
                seq5TypLs = "Low-Shelf: #1 (SEQ 5)";
            }
            else if (numberOfSubwoofers == 3)
            {
                seq5TypLs = "Low-Shelf: #2 (SEQ 5)";
            }
            else if (numberOfSubwoofers == 4)
            {
                seq5TypLs = "Low-Shelf: #3 (SEQ 5)";
            }
            else if (numberOfSubwoofers == 5)
            {
                seq5TypLs = "Low-Shelf: #4 (SEQ 5)";
            }
            else if (numberOfSubwoofers == 6)
            {
                seq5TypLs = "Low-Shelf: #5 (SEQ 5)";
            }
            else if (numberOfSubwoofers == 7)
            {
                seq5TypLs = "Low-Shelf: #6 (SEQ 5)";
            }
            else if (numberOfSubwoofers == 8)
            {
                seq5TypLs = "Low-Shelf: #7 (SEQ 5)";
            }
            else if (numberOfSubwoofers == 9 || numberOfSubwoofers == 10 || numberOfSubwoofers == 11)
            {
                seq5TypLs = "Low-Shelf: #8 (SEQ 5)";
            }
            else if (numberOfSubwoofers >= 12)
            {
                seq5TypLs = "Low-Shelf: #9 (SEQ 5)";
            }

            // Count() here is LINQ over the string's characters, so it compares the string length
            // with zero.
            if (seq10TypLs.Count() == 0 && seq5TypLs.Count() == 0)
            {
                // Neither count falls in a low-shelf range, so the localized message is returned
                // instead of a label.
                return LocalizedText.NoLowShelfMessage;
            }

            if ((seq10TypLs.Count() > 0 && seq5TypLs.Count() == 0))
            {
                return seq10TypLs;
            }

            // Both-empty has already returned above, so an empty SEQ 10 label here means only the
            // SEQ 5 label is set.
            if (seq10TypLs.Count() == 0)
            {
                if (seq5TypLs.Count() >= 0)
                {
                    return seq5TypLs;
                }
            }

            // Reached only when both labels are non-empty; they are joined with a comma.
            return (seq10TypLs + ", " + seq5TypLs);
        }

        /// <summary>
        /// The three substring tests below recover the model flags from a preset name that is
        /// already on a cabinet.
        /// </summary>
        private static bool GetHighBoostStateCressonettFilter(string configuration)
        {
            return configuration.Contains("HIGHB");
        }

        private static bool GetStraitStateCressonettFilter(string configuration)
        {
            return configuration.Contains("STRAI");
        }

        private static bool GetWetStateCressonettFilter(string configuration)
        {
            // Matches both naming styles: code names carry "LC", pattern names carry the "60"
            // suffix. "10BCF60" and "10LC + 10LS01" give true; "5WFR + 5W-LS3" gives false.
            return configuration.Contains("LC") || configuration.Contains("60");
        }

        #region Convert from GLL-String to Cabinet configuration types

        /// <summary>
        /// Maps a front pattern name to its PatternType. Names with and without "60" give the same
        /// type, so the suffix is dropped here and comes only from the shared flag. Null or unknown
        /// names, such as code names, give Standard.
        /// </summary>
        private static PatternType GetSequenza10FilterType(string filterName)
        {
            if (filterName != null)
            {
                Dictionary<string, int> dictionary2 = SymbolTables.Names;
                // The lookup table lives in the static SymbolTables.Names. It is filled on the
                // first call that finds it null, and later calls reuse it.
                if (dictionary2 == null)
                {
                    // Instantiate the dictionary
                    Dictionary<string, int> dictionary = new Dictionary<string, int>(6);
                    dictionary.Add("10B", 0);
                    dictionary.Add("10B60", 1);
                    dictionary.Add("10BCF", 2);
                    dictionary.Add("10BCF60", 3);
                    dictionary.Add("10BHCF", 4);
                    dictionary.Add("10BHCF60", 5);
                    SymbolTables.Names = dictionary;
                }

                int num;
                if (SymbolTables.Names.TryGetValue(filterName, out num))
                {
                    switch (num)
                    {
                        case 0:
                            return PatternType.Standard;

                        case 1:
                            return PatternType.Standard;

                        case 2:
                            return PatternType.CardioidFront;

                        case 3:
                            return PatternType.CardioidFront;

                        case 4:
                            return PatternType.HyperCardioidFront;

                        case 5:
                            return PatternType.HyperCardioidFront;
                    }
                }
            }
            return PatternType.Standard;
        }

        /// <summary>
        /// Only the four rear names are recognised; anything else gives CardioidRear, the same as
        /// the reset default.
        /// </summary>
        private static RearPatternType GetCardioidFilterType(string filterName)
        {
            switch (filterName)
            {
                case "10BCR":
                    return RearPatternType.CardioidRear;

                case "10BCR60":
                    return RearPatternType.CardioidRear;

                case "10BHCR":
                    return RearPatternType.HyperCardioidRear;

                case "10BHCR60":
                    return RearPatternType.HyperCardioidRear;

                default:
                    return RearPatternType.CardioidRear;
            }
        }

        /// <summary>
        /// Only the exact string "5B + 5B-BASSB" gives BassBoost; every other string, including
        /// null, gives StandardBass.
        /// </summary>
        private static BassType GetSubwooferFilterType(string filterName)
        {
            switch (filterName)
            {
                case "5B":
                    return BassType.StandardBass;

                case "5B + 5B-BASSB":
                    return BassType.BassBoost;

                default:
                    return BassType.StandardBass;
            }
        }

        #endregion Convert from GLL-String to Cabinet configuration types

        #region Convert from Cabinet configuration types to GLL-String

        /// <summary>
        /// Inverse of GetSequenza10FilterType, with the suffix taken from the shared flag. If
        /// "10BCF60" was parsed and the flag is now off, this returns "10BCF".
        /// </summary>
        private static string GetSequenza10Filter(SettingsData aConfigModel, int cabinetIndex)
        {
            string rvalue = string.Empty;
            switch (aConfigModel.PatternTypes[cabinetIndex])
            {
                case PatternType.Standard:
                    {
                        rvalue = (aConfigModel.BassBoostFlag) ? "10B60" : "10B";
                        break;
                    }
                case PatternType.CardioidFront:
                    {
                        rvalue = (aConfigModel.BassBoostFlag) ? "10BCF60" : "10BCF";
                        break;
                    }
                case PatternType.HyperCardioidFront:
                    {
                        rvalue = (aConfigModel.BassBoostFlag) ? "10BHCF60" : "10BHCF";
                        break;
                    }
                default:
                    throw new Exception();
            }

            return rvalue;
        }

        /// <summary>
        /// The rear counterpart. Any value other than the two named members gives "10BCR" whatever
        /// the flag says.
        /// </summary>
        private static string GetCressonettFilter(SettingsData aConfigModel, int cabinetIndex)
        {
            string rvalue = string.Empty;
            switch (aConfigModel.RearPatternTypes[cabinetIndex])
            {
                case RearPatternType.CardioidRear:
                    {
                        rvalue = (aConfigModel.BassBoostFlag) ? "10BCR60" : "10BCR";
                        break;
                    }
                case RearPatternType.HyperCardioidRear:
                    {
                        rvalue = (aConfigModel.BassBoostFlag) ? "10BHCR60" : "10BHCR";
                        break;
                    }
                default:
                    {
                        rvalue = "10BCR";
                        break;
                    }
            }
            return rvalue;
        }

        /// <summary>
        /// Unlike the front and rear names, these two do not depend on the shared bass-boost flag.
        /// </summary>
        private static string GetSubwooferFilter(SettingsData aConfigModel, int cabinetIndex)
        {
            string rvalue = string.Empty;
            switch (aConfigModel.BassTypes[cabinetIndex])
            {
                case BassType.StandardBass:
                    {
                        rvalue = "5B";
                        break;
                    }
                case BassType.BassBoost:
                    {
                        rvalue = "5B + 5B-BASSB";
                        break;
                    }
                default:
                    throw new Exception();
            }

            return rvalue;
        }

        #endregion Convert from Cabinet configuration types to GLL-String

        /// <summary>
        /// Scans the whole batch first, so WriteFilterSettings runs at most once, however many
        /// changes in the batch are named "XglcConfig".
        /// </summary>
        private void XglcConfigNextAvailable(IEnumerable<Tuple<IStreamSource, PropertyChangedEventArgs>> aChanges)
        {
            bool loLLSThresholdChangedByConfigurator = false;

            foreach (Tuple<IStreamSource, PropertyChangedEventArgs> item in aChanges)
            {
                if (item.Item2.PropertyName == "XglcConfig")
                {
                    loLLSThresholdChangedByConfigurator = true;
                }
            }
            if (loLLSThresholdChangedByConfigurator)
            {
                WriteFilterSettings();
            }
        }

        /// <summary>
        /// Builds the target preset for every cabinet, then compares each cabinet's current header
        /// Short name with its target. Only cabinets that differ go into one list, which is passed
        /// to a single ExecuteChanges call. Both loops run over Layout.Buffer.Count, so the array
        /// from BuildCabinetConfigurations lines up with the cabinet indices.
        /// </summary>
        private void WriteFilterSettings()
        {
            Logger.Instance.Write("==============================================", Step.First);
            Logger.Instance.Write("== Write filter settings to GLL : start ======", Step.First);
            Logger.Instance.Write("==============================================", Step.First);

            List<IMergeable> allUpdatedCabinets = new List<IMergeable>();

            ILabelSet[] Lptr = this.BuildCabinetConfigurations();

            for (int cii = 0; cii < FrmCabinetlayout.Layout.Buffer.Count; cii++)
            {
                if (FrmCabinetlayout.GetCabinet(cii).Spectrum.Header.Short != Lptr[cii].Short)
                {
                    // AddLabel keeps each cabinet's identity and takes everything else from
                    // the new configuration.
                    allUpdatedCabinets.Add(FrmCabinetlayout.GetCabinet(cii).Spectrum.AddLabel(Lptr[cii]));
                }
                // Logs every cabinet's target title, including cabinets left unchanged.
                Logger.Instance.Write("Cabinet " + (cii + 1) + " : " + Lptr[cii].Title, Step.First);
            }
            Logger.Instance.Write("==============================================", Step.First);
            Logger.Instance.Write("== Write filter settings to GLL : finished ===", Step.First);
            Logger.Instance.Write("==============================================", Step.First);

            // When every cabinet already matches its target, no change is sent to the state
            // manager.
            if (allUpdatedCabinets.Count > 0)
            {
                FrmCabinetlayout.StateManager.ExecuteChanges(allUpdatedCabinets);
            }

            // Runs on every write, including one that sent nothing, and reads the channel counts
            // anew.
            GetUsedLowShelfFiltersInfoString();
        }

        /// <summary>
        /// One target preset per cabinet, in layout order. The cabinet's type key picks the name:
        /// the bass cabinets take their pattern filter, the tops take the code name built from
        /// the number of tops of their size. The name is looked up among the presets of the
        /// cabinet's box type; a cabinet of another type, or one whose type offers no preset of
        /// that name, keeps its current preset, and the latter is reported in Messages.
        /// </summary>
        private ILabelSet[] BuildCabinetConfigurations()
        {
            mMessages.Clear();
            // Both counts are read once here and shared by every top cabinet in this build.
            int numberOfSpeakers = FrmConfigFilter.CountNonTenWChannels();
            int numberOfSubwoofers = FrmConfigFilter.CountNonFiveWChannels();
            ILabelSet[] configurations = new ILabelSet[FrmCabinetlayout.Layout.Buffer.Count];
            for (int cabinetIndex = 0; cabinetIndex < configurations.Length; cabinetIndex++)
            {
                IAnalysisResult cabinet = FrmCabinetlayout.GetCabinet(cabinetIndex);
                // The type tests run in a fixed order and the first match wins. A key that matches
                // none leaves presetName null: that cabinet keeps its header and no warning is
                // added.
                string typeKey = cabinet.Bands.Name;
                string presetName = null;
                if (PinPointController.IsTenBFrontKey(typeKey))
                {
                    presetName = GetSequenza10Filter(mConfigurationModel, cabinetIndex);
                }
                else if (PinPointController.IsTenBRearKey(typeKey))
                {
                    presetName = GetCressonettFilter(mConfigurationModel, cabinetIndex);
                }
                else if (PinPointController.IsFiveBKey(typeKey))
                {
                    presetName = GetSubwooferFilter(mConfigurationModel, cabinetIndex);
                }
                else if (PinPointController.IsTenWattKey(typeKey))
                {
                    presetName = GetSequenza10CodeName(numberOfSpeakers, mConfigurationModel, cabinetIndex);
                }
                else if (PinPointController.IsFiveWattKey(typeKey))
                {
                    presetName = GetSubwooferCodeName(numberOfSubwoofers, mConfigurationModel, cabinetIndex);
                }

                ILabelSet preset;
                // Tags is searched by exact name, so the names built by the helpers must match the
                // preset names character for character.
                if (presetName != null && cabinet.Bands.Tags.TryGetValue(presetName, out preset))
                {
                    configurations[cabinetIndex] = preset;
                }
                else
                {
                    // A kept header has the same Short name as the cabinet, so WriteFilterSettings
                    // sends no change for it.
                    configurations[cabinetIndex] = cabinet.Spectrum.Header;
                    if (presetName != null)
                    {
                        Message message = new Message();
                        message.Category = "Filter Settings";
                        message.Type = MessageType.Warning;
                        message.Text = "Cabinet " + (cabinetIndex + 1) + ": the filter setting " + presetName + " is not available, the current setting is kept.";
                        mMessages.Add(message);
                    }
                }
            }
            return configurations;
        }

        /// <summary>
        /// Reads both channel counts, stores the label from the public overload, and then notifies
        /// listeners of the new value.
        /// </summary>
        private void GetUsedLowShelfFiltersInfoString()
        {
            int numberOfSpeakers = FrmConfigFilter.CountNonTenWChannels();
            int numberOfSubwoofers = FrmConfigFilter.CountNonFiveWChannels();
            this.mUsedLowShelfFiltersInfoString = this.GetUsedLowShelfFiltersInfoString(numberOfSpeakers, numberOfSubwoofers);
            this.OnPropertyChanged("UsedLowShelfFiltersInfoString");
        }

        /// <summary>
        /// Reports the model, which holds the last value set or read, not what is currently on the
        /// cabinet.
        /// </summary>
        internal bool IsHighBassAt(int cabinetIndex)
        {
            return this.mConfigurationModel.HighBassFlags[cabinetIndex];
        }

        internal bool IsStraightAt(int cabinetIndex)
        {
            return this.mConfigurationModel.StraightFlags[cabinetIndex];
        }

        /// <summary>
        /// Get GUI-Text for Standard Filter class
        /// </summary>
        /// <param name="cabinetIndex"></param>
        /// <returns></returns>
        internal string GetFilterName(int cabinetIndex)
        {
            // Only the three pattern-type cabinets get a name here, and it is the same name a
            // write would look up. Top cabinets and unmatched types get an empty string.
            if (PinPointController.IsTenBFrontKey(FrmCabinetlayout.GetCabinet(cabinetIndex).Bands.Name))
            {
                return GetSequenza10Filter(mConfigurationModel, cabinetIndex);
            }
            else if (PinPointController.IsTenBRearKey(FrmCabinetlayout.GetCabinet(cabinetIndex).Bands.Name))
            {
                return GetCressonettFilter(mConfigurationModel, cabinetIndex);
            }
            else if (PinPointController.IsFiveBKey(FrmCabinetlayout.GetCabinet(cabinetIndex).Bands.Name))
            {
                return GetSubwooferFilter(mConfigurationModel, cabinetIndex);
            }

            return string.Empty;
        }

        /// <summary>
        /// Pairs of (preset name, display text). The names follow the shared flag so one of them
        /// equals GetFilterName's result, and SetFilterPattern parses each of them back to its
        /// type. Any other cabinet type gets an empty list.
        /// </summary>
        internal List<Tuple<string, string>> GetFilterOptions(int cabinetIndex)
        {
            if (PinPointController.IsTenBFrontKey(FrmCabinetlayout.GetCabinet(cabinetIndex).Bands.Name))
            {
                var lShelfWet = mConfigurationModel.BassBoostFlag;
                if (lShelfWet)
                {
                    var item1 = new Tuple<string, string>("10B60", "Standard");
                    var item2 = new Tuple<string, string>("10BCF60", "Cardioid Front");
                    var item3 = new Tuple<string, string>("10BHCF60", "Hyper-Cardioid Front");

                    var retval = new List<Tuple<string, string>>();
                    retval.Add(item1);
                    retval.Add(item2);
                    retval.Add(item3);

                    return retval;
                }
                else
                {
                    var item1 = new Tuple<string, string>("10B", "Standard");
                    var item2 = new Tuple<string, string>("10BCF", "Cardioid Front");
                    var item3 = new Tuple<string, string>("10BHCF", "Hyper-Cardioid Front");

                    var retval = new List<Tuple<string, string>>();
                    retval.Add(item1);
                    retval.Add(item2);
                    retval.Add(item3);

                    return retval;
                }
            }
            else if (PinPointController.IsTenBRearKey(FrmCabinetlayout.GetCabinet(cabinetIndex).Bands.Name))
            {
                var lShelfWet = mConfigurationModel.BassBoostFlag;

                if (lShelfWet)
                {
                    var item1 = new Tuple<string, string>("10BCR60", "Cardioid Rear");
                    var item2 = new Tuple<string, string>("10BHCR60", "Hyper-Cardioid Rear");

                    var retval = new List<Tuple<string, string>>();
                    retval.Add(item1);
                    retval.Add(item2);

                    return retval;
                }
                else
                {
                    var item1 = new Tuple<string, string>("10BCR", "Cardioid Rear");
                    var item2 = new Tuple<string, string>("10BHCR", "Hyper-Cardioid Rear");

                    var retval = new List<Tuple<string, string>>();
                    retval.Add(item1);
                    retval.Add(item2);

                    return retval;
                }
            }
            else if (PinPointController.IsFiveBKey(FrmCabinetlayout.GetCabinet(cabinetIndex).Bands.Name))
            {
                var item1 = new Tuple<string, string>("5B", "Standard");
                var item2 = new Tuple<string, string>("5B + 5B-BASSB", "Bass Boost");

                var retval = new List<Tuple<string, string>>();
                retval.Add(item1);
                retval.Add(item2);

                return retval;
            }
            else
            {
                return new List<Tuple<string, string>>();
            }
        }

        #region Write into Configuration Model

        /// <summary>
        /// Changes one cabinet's flag and then rewrites all cabinets. cabinetIndex must be below
        /// the model capacity of 100, or the array access throws IndexOutOfRangeException.
        /// </summary>
        internal void SetHighBassAt(int cabinetIndex, bool state)
        {
            this.mConfigurationModel.HighBassFlags[cabinetIndex] = state;
            WriteFilterSettings();
        }

        /// <summary>
        /// Same rules as SetHighBassAt, applied to the straight flag.
        /// </summary>
        internal void SetStraightAt(int cabinetIndex, bool state)
        {
            this.mConfigurationModel.StraightFlags[cabinetIndex] = state;
            WriteFilterSettings();
        }

        /// <summary>
        /// Parses filterClass with the parser for the cabinet's type; unknown names fall back to
        /// that parser's default. A "60" suffix does not change the shared flag. The write runs
        /// even when the cabinet matches no pattern type.
        /// </summary>
        internal void SetFilterPattern(int cabinetIndex, string filterClass)
        {
            if (PinPointController.IsTenBFrontKey(FrmCabinetlayout.GetCabinet(cabinetIndex).Bands.Name))
            {
                this.mConfigurationModel.PatternTypes[cabinetIndex] = GetSequenza10FilterType(filterClass);
            }
            else if (PinPointController.IsTenBRearKey(FrmCabinetlayout.GetCabinet(cabinetIndex).Bands.Name))
            {
                this.mConfigurationModel.RearPatternTypes[cabinetIndex] = GetCardioidFilterType(filterClass);
            }
            else if (PinPointController.IsFiveBKey(FrmCabinetlayout.GetCabinet(cabinetIndex).Bands.Name))
            {
                this.mConfigurationModel.BassTypes[cabinetIndex] = GetSubwooferFilterType(filterClass);
            }
            WriteFilterSettings();
        }

        #endregion Write into Configuration Model

        /// <summary>
        /// Resets the model, then parses every cabinet's current Short name into all six fields,
        /// whatever the cabinet's type. For example, headers "10BCF60" and "10B" set the flag on
        /// and give CardioidFront and Standard. A later write on two front cabinets would then send
        /// "10BCF60" and "10B60".
        /// </summary>
        internal void ReadFiltersFromDevice()
        {
            // SettingsData is a class, so Lptr refers to mConfigurationModel itself and every
            // assignment below changes the live model.
            SettingsData Lptr = mConfigurationModel;
            Lptr.ResetToDefaults();
            {
                Logger.Instance.Write("==============================================", Step.First);
                Logger.Instance.Write("======= Read filters from GLL : start ========", Step.First);
                Logger.Instance.Write("==============================================", Step.First);

                for (int ic = 0; ic < FrmCabinetlayout.Layout.Buffer.Count; ic++)
                {
                    // The shared flag is ORed across cabinets: one cabinet whose name contains
                    // "LC" or "60" turns bass boost on for all of them.
                    Lptr.BassBoostFlag = Lptr.BassBoostFlag || GetWetStateCressonettFilter(FrmCabinetlayout.GetCabinet(ic).Spectrum.Header.Short);
                    Lptr.HighBassFlags[ic] = GetHighBoostStateCressonettFilter(FrmCabinetlayout.GetCabinet(ic).Spectrum.Header.Short);
                    Lptr.StraightFlags[ic] = GetStraitStateCressonettFilter(FrmCabinetlayout.GetCabinet(ic).Spectrum.Header.Short);
                    Lptr.PatternTypes[ic] = GetSequenza10FilterType(FrmCabinetlayout.GetCabinet(ic).Spectrum.Header.Short);
                    Lptr.RearPatternTypes[ic] = GetCardioidFilterType(FrmCabinetlayout.GetCabinet(ic).Spectrum.Header.Short);
                    Lptr.BassTypes[ic] = GetSubwooferFilterType(FrmCabinetlayout.GetCabinet(ic).Spectrum.Header.Short);

                    Logger.Instance.Write("Cabinet " + (ic + 1) + " : " + FrmCabinetlayout.GetCabinet(ic).Spectrum.Header.Title, Step.First);
                }
                Logger.Instance.Write("==============================================", Step.First);
                Logger.Instance.Write("======= Read filters from GLL : finisched ====", Step.First);
                Logger.Instance.Write("==============================================", Step.First);
                // Tells listeners to re-read the per-cabinet getters after the whole model has
                // been replaced.
                this.OnPropertyChanged("GuiFilterSettings");
            }

            GetUsedLowShelfFiltersInfoString();
        }

        /// <summary>
        /// Removes one attachment of the handler; while detached, "XglcConfig" changes trigger no
        /// write.
        /// </summary>
        internal void UnsubscribeConfigChanged()
        {
            XglcConfigSubscription.PropertyChanged -= new PropertyChangedBatchHandler<IStreamSource>(this.XglcConfigNextAvailable);
        }

        /// <summary>
        /// The constructor already attaches this handler. Calling this without a preceding
        /// unsubscribe attaches it a second time, and each batch then runs WriteFilterSettings once
        /// per attachment.
        /// </summary>
        internal void SubscribeConfigChanged()
        {
            XglcConfigSubscription.PropertyChanged += new PropertyChangedBatchHandler<IStreamSource>(this.XglcConfigNextAvailable);
        }

        #endregion Methods

        /// <summary>
        /// Forwards add and remove to the private mPropertyChanged delegate, which
        /// OnPropertyChanged invokes.
        /// </summary>
        internal event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this.mPropertyChanged += value;
            }
            remove
            {
                this.mPropertyChanged -= value;
            }
        }

        private void OnPropertyChanged(string aValueName)
        {
            // Copies the delegate to a local first, so a handler removed between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler lHandler = this.mPropertyChanged;
            if (lHandler != null)
            {
                lHandler(this, new PropertyChangedEventArgs(aValueName));
            }
        }

        /// <summary>
        /// Fixed capacity of 100 cabinets for every per-cabinet array. Any method that indexes the
        /// model with a higher index throws IndexOutOfRangeException, and each write indexes it
        /// once for every cabinet in the layout.
        /// </summary>
        private class SettingsData
        {
            private static readonly int MaxCabinets = 100;

            internal bool BassBoostFlag;
            internal readonly bool[] HighBassFlags = new bool[MaxCabinets];
            internal readonly bool[] StraightFlags = new bool[MaxCabinets];
            internal readonly PatternType[] PatternTypes = new PatternType[MaxCabinets];
            internal readonly RearPatternType[] RearPatternTypes = new RearPatternType[MaxCabinets];
            internal readonly BassType[] BassTypes = new BassType[MaxCabinets];

            /// <summary>
            /// Sets the same values that freshly allocated arrays already hold, so calling it again
            /// restores a just-constructed model.
            /// </summary>
            internal void ResetToDefaults()
            {
                this.BassBoostFlag = false;
                for (int i = 0; i < MaxCabinets; i++)
                {
                    this.HighBassFlags[i] = false;
                    this.StraightFlags[i] = false;
                    this.PatternTypes[i] = PatternType.Standard;
                    this.RearPatternTypes[i] = RearPatternType.CardioidRear;
                    this.BassTypes[i] = BassType.StandardBass;
                }
            }
        }

        /// <summary>
        /// Each of the three enums is produced by one parser above and turned back into a name by
        /// its matching builder. The first member of each is the reset default.
        /// </summary>
        private enum PatternType
        {
            Standard,
            CardioidFront,
            HyperCardioidFront
        }

        private enum RearPatternType
        {
            CardioidRear,
            HyperCardioidRear
        }

        private enum BassType
        {
            StandardBass,
            BassBoost
        }
    }
}
