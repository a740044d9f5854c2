/*
 * Computes static loads for a column of cabinets hanging from a frame and turns them into pass,
 * warning and failure messages. Changes to the controller's PinPoints or PinPointMode, to a pin
 * point's Orientation, or to frame, box or orientation data each call Recalc. Recalc rebuilds the
 * cabinet angles, hinge and centre positions and hinge forces, adds support forces and stresses on
 * FFrame, then runs CheckWeight, CheckArrangement and CheckMetricsOnEachBox in that order and
 * raises Finished. The checks leave their results in the StatusMessage fields, which GetMessages
 * reads later to build the message list. Cabinet data is looked up by name in static tables, and a
 * name missing from the dictionaries or an unlisted hinge combination ends the run as Failed.
 */
using S4.SoundSources.DllInterfaceTypes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace BrivaTia
{
    /// <summary>
    /// Class implements static calculations
    /// </summary>
    internal class StaticsCalculator
    {
        /// <summary>
        /// Supplies the pin-point mode, the pin indexes, the channel counts and the orientation
        /// offset. Its PropertyChanged event drives recalculation.
        /// </summary>
        readonly PinPointController _enclosure;
        /// <summary>
        /// Session taken from the controller at construction. Every calculation reads the layout
        /// buffer through it when it runs (cabinets, frame snapshot, widths, Scale, Peak), so
        /// results reflect the buffer as it was at the last Recalc.
        /// </summary>
        readonly Document _mainGUI;

        /// <summary>
        /// Both subscriptions feed the Subscriber handlers below, and each batch of change
        /// notifications causes at most one Recalc.
        /// </summary>
        private readonly ContextBinding<IStreamSource> _pinPointsPosition;
        private readonly ContextBinding<IStreamState> _framePosition;

        // Listen für die Prüfungen der einzelnen Boxen
        private List<StatusMessage> check_Nh;
        /// <summary>
        /// Per-cabinet results of each limit test, indexed like Layout.Buffer.Results.
        /// CalcNormalForces gives the first three one default entry per cabinet, and
        /// CheckMetricsOnEachBox replaces all of them with fresh lists.
        /// </summary>
        private List<StatusMessage> check_Nv;
        private List<StatusMessage> check_Vv;
        private List<StatusMessage> check_Fv1;
        private List<StatusMessage> check_Fv2;
        private List<StatusMessage> check_SigmaT;
        private List<StatusMessage> check_Ffb;
        private List<StatusMessage> check_Fbb;
        private List<StatusMessage> check_SigmaBv;
        private List<StatusMessage> check_SigmaBh;
        /// <summary>
        /// Combined per-cabinet result. It is Warning or Critical, carrying the cabinet number and
        /// the texts of all failed tests, and NotChecked otherwise.
        /// </summary>
        private List<StatusMessage> check_DIN_18800_2 = new List<StatusMessage>();

        // Ergebnis der einzelnen Prüfungen (für Meldungen verwendet)
        private StatusMessage check_Promt_48;
        /// <summary>
        /// check_Promt_48 is set by CheckWeight, check_Promt_171 by CheckArrangement and
        /// check_Promt_195 by CheckMetricsOnEachBox. GetMessages reads all three after Recalc.
        /// </summary>
        private StatusMessage check_Promt_171;
        private StatusMessage check_Promt_195;

        // Gesamtergebnis
        private StatusMessage _check_Error;

        /// <summary>
        /// Distance per cabinet type from a cabinet's hinge to the next cabinet's hinge along the
        /// cabinet axis. CalcNormalForces splits it by the sine and cosine of the cabinet angle to
        /// step from hinge to hinge. The zero entry for the DF adapter means the following hinge
        /// moves only by the fixed offset added there.
        /// </summary>
        private static readonly Dictionary<string, double> _endLength = new Dictionary<string, double>
        {
            {"key_5N",  0.308},
            {"key_5W",  0.308},
            {"key_5B",   0.472},
            {"key_10N",    .305},
            {"key_10W",    .305},
            {"key_10B_Front",    .474},
            {"key_10B_Rear",    .474},
            {"key_Adapter",    .120},
            {"key_DF_Adapter",   0}
        };
        /// <summary>
        /// Together with _yAnsatz, gives the centre of gravity of each type relative to its hinge
        /// in the cabinet's own axes. CalcNormalForces rotates this pair by the cabinet angle. A
        /// type missing here throws KeyNotFoundException, which Recalc reports as Failed.
        /// </summary>
        private static readonly Dictionary<string, double> _xAnsatz = new Dictionary<string, double>
        {
            {"key_5N",               0.0772},
            {"key_5W",               0.0772},
            {"key_5B",                0.18525},
            {"key_10N",                0.1889},
            {"key_10W",                0.1889},
            {"key_10B_Front",                0.3207},
            {"key_10B_Rear",                0.4883},
            {"key_Adapter",                0.403},
            {"key_DF_Adapter",               0.11766}
        };
        /// <summary>
        /// Uses the same keys as _xAnsatz, and both tables need an entry for every cabinet name
        /// that occurs in the layout.
        /// </summary>
        private static readonly Dictionary<string, double> _yAnsatz = new Dictionary<string, double>
        {
            {"key_5N",               0.154},
            {"key_5W",               0.154},
            {"key_5B",                0.236},
            {"key_10N",                0.153},
            {"key_10W",                0.153},
            {"key_10B_Front",                0.237},
            {"key_10B_Rear",                0.237},
            {"key_Adapter",                0.06},
            {"key_DF_Adapter",               0.01862}
        };
        /// <summary>
        /// Limits for the per-cabinet tests in CheckMetricsOnEachBox. A value below its limit
        /// passes, a value from the limit up to under twice the limit gives Warning, and twice the
        /// limit or more gives Critical. For example, |Nv| = 9 against 7.4 is a Warning and 15 is
        /// Critical. The Nv5 and Vv5 limits apply on FFrame1 and the others on FFrame.
        /// </summary>
        private static readonly double _perm_Nv5 = 7.4;
        private static readonly double _perm_Vv5 = 2.46;
        private static readonly double _perm_fv1_10 = 6;
        private static readonly double _perm_fv2_10 = 9.55;
        private static readonly double _perm_sigmaT_10 = 10.8;
        /// <summary>
        /// Ffb and Fbb are tested against a range rather than one bound. Inside (-9.2, 6) passes,
        /// inside (-18.4, 12) is a Warning, and anything else is Critical, so Ffb = -10 is a
        /// Warning.
        /// </summary>
        private static readonly double _perm_Ffb_min = -9.2;
        private static readonly double _perm_Ffb_max = 6;
        private static readonly double _perm_Fbb_min = -9.2;
        private static readonly double _perm_Fbb_max = 6;
        private static readonly double _perm_sigmaBv = 10.8;
        private static readonly double _perm_sigmaBh = 10.8;

        // RedrawEvent of Static class
        private event IVoidAction RedrawEvent;

        /// <summary>
        /// Ends with Recalc, so the status fields hold results, or Failed, as soon as the object
        /// exists.
        /// </summary>
        internal StaticsCalculator(PinPointController enclosure)
        {
            _enclosure = enclosure;
            _mainGUI = _enclosure.Session;
            _enclosure.PropertyChanged += _enclosure_PropertyChanged;

            // Abonniere Pin-Point Änderungen
            _pinPointsPosition = _mainGUI.StateManager.CreateSubscription<IStreamSource>();
            _pinPointsPosition.PropertyChanged += _pinPointsPosition_Subscriber;
            _pinPointsPosition.Initialize();

            // Abonniere Frame Änderungen
            _framePosition = _mainGUI.StateManager.CreateSubscription<IStreamState>();
            _framePosition.PropertyChanged += _framePosition_Subscriber;
            _framePosition.Initialize();

            Recalc();
        }

        /// <summary>
        /// Builds the message list from the results stored by the last Recalc and does not
        /// recalculate. The first two entries always give the BGV C1 and the DIN 18800 verdict from
        /// _check_Error. Warning fails only BGV C1, Critical fails both, Failed fails both with a
        /// calculation-error note, and Ok or NotChecked passes both. Further warnings or frame
        /// hints follow.
        /// </summary>
        internal IList<Message> GetMessages()
        {
            List<Message> message = new List<Message>();
            String messageType;
            Message mes;

            messageType = "Statics-Calculation";

            // Category is set only once. Each later Add stores mes with this category and with
            // whatever Type and Text were assigned just before it.
            mes.Category = messageType;
            switch (_check_Error.Level)
            {
                case StatusLevel.Failed:
                    mes.Type = MessageType.Error;
                    mes.Text = LocalizedText.BgvC1FailedMessage + " (Calculation-Error!)";
                    message.Add(mes);
                    break;
                case StatusLevel.Critical:
                // Warning means a value lay between its limit and twice that limit. It fails BGV
                // C1 here, while the second switch reports DIN 18800 as passed for it.
                case StatusLevel.Warning:
                    mes.Type = MessageType.Error;
                    mes.Text = LocalizedText.BgvC1FailedMessage;
                    message.Add(mes);
                    break;
                default:
                    mes.Type = MessageType.Info;
                    mes.Text = LocalizedText.BgvC1PassedMessage;
                    message.Add(mes);
                    break;
            }

            switch (_check_Error.Level)
            {
                case StatusLevel.Failed:
                    mes.Type = MessageType.Error;
                    mes.Text = LocalizedText.Din18800FailedMessage + " (Calculation-Error!)";
                    message.Add(mes);
                    break;
                case StatusLevel.Critical:
                    mes.Type = MessageType.Error;
                    mes.Text = LocalizedText.Din18800FailedMessage;
                    message.Add(mes);
                    break;
                default:
                    mes.Type = MessageType.Info;
                    mes.Text = LocalizedText.Din18800PassedMessage;
                    message.Add(mes);
                    break;
            }

            // check_Promt_195 is Critical only after CheckMetricsOnEachBox found a valid frame
            // other than FFrame2, primary-only suspension and a non-zero orientation offset.
            if (check_Promt_195.Level == StatusLevel.Critical)
            {
                mes.Type = MessageType.Warning;
                mes.Text = check_Promt_195.Text;
                message.Add(mes);
            }

            // NotChecked is left when no cabinet test, weight check or arrangement check raised
            // anything. So the detailed warnings appear only when something was raised, and the
            // frame hints only when all passed. A Failed run also takes this first branch.
            if (_check_Error.Level != StatusLevel.NotChecked)
            {
                // Warning means a pin carries more than its kg limit. Critical means the centre of
                // mass lies outside the two suspension points.
                if (check_Promt_48.Level == StatusLevel.Warning || check_Promt_48.Level == StatusLevel.Critical)
                {
                    mes.Type = MessageType.Warning;
                    mes.Text = check_Promt_48.Text;
                    message.Add(mes);
                }

                // Level and text come from CheckArrangement: count, splay or first-angle limits,
                // or the Alpha text appended for a cabinet above 30°.
                if (check_Promt_171.Level == StatusLevel.Warning || check_Promt_171.Level == StatusLevel.Critical)
                {
                    mes.Type = MessageType.Warning;
                    mes.Text = check_Promt_171.Text;
                    message.Add(mes);
                }

                // check_DIN_18800_2 holds one entry per cabinet of the last Recalc that reached
                // CheckMetricsOnEachBox; a Recalc that fails before it leaves the list as it was,
                // empty at first.
                for (int i = 0; i < check_DIN_18800_2.Count; i++)
                {
                    if (check_DIN_18800_2[i].Level == StatusLevel.Warning || check_DIN_18800_2[i].Level == StatusLevel.Critical)
                    {
                        mes.Type = MessageType.Warning;
                        mes.Text = check_DIN_18800_2[i].Text;
                        message.Add(mes);
                    }
                }
            }
            else
            {
                // Hinweis zur Sicherung gegen Kippen
                if (!_mainGUI.Layout.Buffer.Sink.Snapshot.IsValid)
                {
                    mes.Type = MessageType.Warning;
                    if (_mainGUI.Layout.Buffer.Sink.Snapshot.Name == "SFrame1" || _mainGUI.Layout.Buffer.Sink.Snapshot.Name == "SFrame3")
                    {
                        mes.Text = LocalizedText.SecureAgainstTippingWarning;
                    }
                    else
                    {
                        mes.Text = LocalizedText.SecureAgainstTippingShortWarning;
                    }
                    message.Add(mes);
                }

                // This hint does not depend on the tipping check, so an invalid SFrame4 snapshot
                // yields two warnings.
                if (_mainGUI.Layout.Buffer.Sink.Snapshot.Name == "SFrame4")
                {
                    mes.Type = MessageType.Warning;
                    mes.Text = LocalizedText.AlignStandAdapterHint;
                    message.Add(mes);
                }
            }

            return message;
        }
        #region Statics

        /// <summary>Zulässige Last eines Aufhängepunkts</summary>
        internal static double GetCapacityLimit(LoadPoint primary, LoadPoint secondary, PositionVector position)
        {
            // A secondary index above -1 lifts the limit to double.MaxValue. Otherwise primary
            // indexes below 43 allow 1000 and all others allow 625.
            if (secondary.Index > -1)
            {
                return double.MaxValue;
            }
            if (primary.Index < 43)
            {
                return 1000;
            }
            return 625;
        }

        /// <summary>Liefert Winkel und Länge des Gelenks zwischen einer Box und ihrem Vorgänger (Box oder Frame)</summary>
        static Tuple<double, double> GetHinge(string _enclosure_bi, string _gs_frame, string _gi)
        {
            // Returns a pair for the joint between a cabinet and its predecessor, matched exactly
            // on the predecessor name (frame or previous cabinet), the cabinet type and the
            // cabinet's angle label. CalcNormalForces uses Item1 through Cos and Sin as the angle
            // beta of the hinge force, and Item2 as the length that divides the moment to give Nh.
            // Checks run top to bottom, the first match returns, and anything unmatched ends in
            // CalculationException.
            if (_gs_frame == "FFrame1")
            {
                // Labels are compared as text, including the comma decimal separator, so a label
                // spelled any other way finds no entry here.
                if (_enclosure_bi == "key_5N" || _enclosure_bi == "key_5W")
                {
                    if (_gi == "-9,6°") { return new Tuple<double, double>(-0.038571776469074684, 0.2042); }
                    if (_gi == "-7,7°") { return new Tuple<double, double>(-0.17837264955382048, 0.2089); }
                    if (_gi == "-5,7°") { return new Tuple<double, double>(-0.3239331091701475, 0.2071); }
                    if (_gi == "-6,5°") { return new Tuple<double, double>(-0.015707963267948967, 0.2056); }
                    if (_gi == "-4,5°") { return new Tuple<double, double>(-0.15847589608108512, 0.2091); }
                    if (_gi == "-2,5°") { return new Tuple<double, double>(-0.3068288825006031, 0.2058); }
                    if (_gi == "-3,3°") { return new Tuple<double, double>(0.0017453292519943296, 0.2069); }
                    if (_gi == "-1,3°") { return new Tuple<double, double>(-0.14433872913993104, 0.2089); }
                    if (_gi == "0,8°") { return new Tuple<double, double>(-0.2958333082130388, 0.2039); }
                    if (_gi == "0°") { return new Tuple<double, double>(0.01361356816555577, 0.208); }
                    if (_gi == "2°") { return new Tuple<double, double>(-0.13596114873035825, 0.2083); }
                    if (_gi == "4°") { return new Tuple<double, double>(-0.29094638630745473, 0.2012); }
                    if (_gi == "3,3°") { return new Tuple<double, double>(0.01972222054753592, 0.2088); }
                    if (_gi == "5,3°") { return new Tuple<double, double>(-0.13351768777756623, 0.207); }
                    if (_gi == "7,4°") { return new Tuple<double, double>(-0.29251718263424964, 0.1974); }
                    if (_gi == "6,6°") { return new Tuple<double, double>(0.019547687622336492, 0.2091); }
                }
            }

            // 5N and 5W are interchangeable both as predecessor and as cabinet, and the label set
            // here differs from the one under FFrame1.
            if (_gs_frame == "key_5N" || _gs_frame == "key_5W")
            {
                if (_enclosure_bi == "key_5N" || _enclosure_bi == "key_5W")
                {
                    if (_gi == "0°") { return new Tuple<double, double>(.14538592669112765, .2134); }
                    if (_gi == "1°") { return new Tuple<double, double>(.008203047484373348, .2247); }
                    if (_gi == "2°") { return new Tuple<double, double>(-.12932889757277982, .2306); }
                    if (_gi == "3°") { return new Tuple<double, double>(.1684242728174528, .2159); }
                    if (_gi == "4°") { return new Tuple<double, double>(.029321531433504733, .2263); }
                    if (_gi == "5°") { return new Tuple<double, double>(-.10978120995044333, .2312); }
                    if (_gi == "6°") { return new Tuple<double, double>(.18622663118779495, .2187); }
                    if (_gi == "7°") { return new Tuple<double, double>(.04520402762665313, .228); }
                    if (_gi == "8°") { return new Tuple<double, double>(-.09564404300928926, .2315); }
                    if (_gi == "9°") { return new Tuple<double, double>(.19879300180215415, .2215); }
                    if (_gi == "10°") { return new Tuple<double, double>(.05567600313861911, .2295); }
                    if (_gi == "11°") { return new Tuple<double, double>(-.08674286382411817, .2315); }
                    if (_gi == "12°") { return new Tuple<double, double>(.20612338466053035, .2243); }
                    if (_gi == "13°") { return new Tuple<double, double>(.061086523819801536, .2307); }
                    if (_gi == "14°") { return new Tuple<double, double>(-.08307767239493008, .2309); }
                    if (_gi == "15°") { return new Tuple<double, double>(.20804324683772407, .2270); }
                }
            }
            // Under a 5B predecessor only the labels from 0° to 7° are listed, and higher labels
            // fall through to CalculationException.
            if (_gs_frame == "key_5B")
            {
                if (_enclosure_bi == "key_5N" || _enclosure_bi == "key_5W")
                {
                    if (_gi == "0°") { return new Tuple<double, double>(.14538592669112765, .2134); }
                    if (_gi == "1°") { return new Tuple<double, double>(.008203047484373348, .2247); }
                    if (_gi == "2°") { return new Tuple<double, double>(-.12932889757277982, .2306); }
                    if (_gi == "3°") { return new Tuple<double, double>(.1684242728174528, .2159); }
                    if (_gi == "4°") { return new Tuple<double, double>(.029321531433504733, .2263); }
                    if (_gi == "5°") { return new Tuple<double, double>(-.10978120995044333, .2312); }
                    if (_gi == "6°") { return new Tuple<double, double>(.18622663118779495, .2187); }
                    if (_gi == "7°") { return new Tuple<double, double>(.04520402762665313, .2280); }
                }
            }
            // A 5N or 5W cabinet under key_Adapter has no hinge; like any combination not listed,
            // it ends in CalculationException, which Recalc reports as a failed calculation.
            if (_gs_frame == "key_Adapter")
            {
                if (_enclosure_bi == "key_5N" || _enclosure_bi == "key_5W")
                {
                    throw new CalculationException();
                }
            }
            // Under FFrame1 a 5B cabinet accepts only these three labels. A 5B under another 5B
            // gets one fixed pair for any label.
            if (_gs_frame == "FFrame1")
            {
                if (_enclosure_bi == "key_5B")
                {
                    switch (_gi)
                    {
                        case "0°":
                            return new Tuple<double, double>(-.27262042916151424, .2054);
                        case "-5°":
                            return new Tuple<double, double>(-.23736477827122882, .2087);
                        case "-10°":
                            return new Tuple<double, double>(-.2350958502436362, .2089);
                    }
                }
            }
            if (_gs_frame == "key_5B" && _enclosure_bi == "key_5B") { return new Tuple<double, double>(0, .2242); }

            // Label variants with extra spaces have their own cases because a string switch
            // compares exactly; " 0°" and "0°" return the same pair.
            if (_gs_frame == "FFrame")
            {
                if ((_enclosure_bi == "key_10N") || (_enclosure_bi == "key_10W"))
                {
                    switch (_gi)
                    {
                        case "0°":
                            return new Tuple<double, double>(0.00017453292519943296, 0.4289);
                        case " 0°":
                            return new Tuple<double, double>(0.00017453292519943296, 0.4289);
                        case "-3°":
                            return new Tuple<double, double>(0.0006981317007977319, 0.42886);
                        case "-3° ":
                            return new Tuple<double, double>(0.0006981317007977319, 0.42886);
                    }
                }
            }

            // 10N and 10W under key_Adapter get the same pairs as under FFrame.
            if (_gs_frame == "key_Adapter")
            {
                if ((_enclosure_bi == "key_10N") || (_enclosure_bi == "key_10W"))
                {
                    switch (_gi)
                    {
                        case "0°":
                            return new Tuple<double, double>(0.00017453292519943296, 0.4289);
                        case " 0°":
                            return new Tuple<double, double>(0.00017453292519943296, 0.4289);
                        case "-3°":
                            return new Tuple<double, double>(0.0006981317007977319, 0.42886);
                        case "-3° ":
                            return new Tuple<double, double>(0.0006981317007977319, 0.42886);
                    }
                }
            }
            if (_gs_frame == "key_10N" || _gs_frame == "key_10W")
            {
                if ((_enclosure_bi == "key_10N") || (_enclosure_bi == "key_10W"))
                {
                    switch (_gi)
                    {
                        case "0°":
                            return new Tuple<double, double>(.0752236907609556, .43522);
                        case "1°":
                            return new Tuple<double, double>(-.0614355896702004, .42189);
                        case "2°":
                            return new Tuple<double, double>(.08691739674931762, .43598);
                        case "3°":
                            return new Tuple<double, double>(-.04782202150464463, .42358);
                        case "4°":
                            return new Tuple<double, double>(.10227629416686772, .43690);
                        case "5°":
                            return new Tuple<double, double>(-.030368728984701335, .42563);
                        case "6°":
                            return new Tuple<double, double>(.12147491593880534, .43790);
                        case "7°":
                            return new Tuple<double, double>(-.009250245035569947, .42793);
                    }
                }
            }

            // 10B cabinets get a zero angle and the same length whether they hang from FFrame or
            // from another 10B cabinet, and their label is not consulted.
            if (_gs_frame == "FFrame")
            {
                if ((_enclosure_bi == "key_10B_Front") || (_enclosure_bi == "key_10B_Rear"))
                {
                    return new Tuple<double, double>(0, .809);
                }
            }
            if (_enclosure_bi == "key_10B_Front" || _enclosure_bi == "key_10B_Rear")
            {
                switch (_gs_frame)
                {
                    case "key_10B_Front":
                        return new Tuple<double, double>(0, .809);
                    case "key_10B_Rear":
                        return new Tuple<double, double>(0, .809);
                    default:
                        break;
                }
            }
            // Reached for every combination that no branch above returned for, such as a 10B
            // cabinet under a 10N or 10W.
            throw new CalculationException();
        }

        /// <summary>Liefert den zulässigen Wert für Nh je Lautsprechertyp</summary>
        static double GetNhLimit(string _enclosure_bi)
        {
            // Only the 5N, 5W, 5B, 10N and 10W types have an Nh limit. Any other name throws a
            // plain Exception, which Recalc does not catch. Callers must therefore keep other
            // types away, as the NaN test in the FFrame1 branch and the type test in the FFrame
            // branch do.
            if (_enclosure_bi == "key_5N") { return 7.1; }
            if (_enclosure_bi == "key_5W") { return 7.1; }
            if (_enclosure_bi == "key_5B") { return 7.2; }
            if (_enclosure_bi == "key_10N") { return 11.1; }
            if (_enclosure_bi == "key_10W") { return 11.1; }
            throw new Exception();
        }

        // Reaktion der Klasse auf Eigenschaftsänderungen im Enclosure-Objekt
        void _enclosure_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these two property names start a recalculation. Other controller changes leave
            // the stored results unchanged.
            if (e.PropertyName == "PinPoints" || e.PropertyName == "PinPointMode")
            {
                Recalc();
            }
        }

        // Wenn sich eine Pin Point Position ändert, Neuberechnung triggern
        void _pinPointsPosition_Subscriber(IEnumerable<Tuple<IStreamSource, PropertyChangedEventArgs>> obj)
        {
            // One Recalc covers the whole batch, so the loop returns after the first Orientation
            // change it finds.
            foreach (Tuple<IStreamSource, PropertyChangedEventArgs> item in obj)
            {
                if (item.Item2.PropertyName == "Orientation")
                {
                    Recalc();
                    return;
                }
            }
        }

        // Wenn sich ein Frame- oder Box-Parameter ändert, neuberechnen
        void _framePosition_Subscriber(IEnumerable<Tuple<IStreamState, PropertyChangedEventArgs>> obj)
        {
            // Any frame, box or orientation change in the batch triggers one Recalc, and the
            // remaining items are not examined.
            foreach (Tuple<IStreamState, PropertyChangedEventArgs> item in obj)
            {
                if (item.Item2.PropertyName == "Frame" || item.Item2.PropertyName == "Boxes" || item.Item2.PropertyName == "Orientation")
                {
                    Recalc();
                    return;
                }
            }
        }

        /// <summary>
        /// Formats the values for the log with four decimals each, separated by ", " and wrapped in
        /// braces. For example, {1, 2.5} gives "{ 1.0000, 2.5000 }" with the current culture's
        /// decimal separator. The sequence is enumerated twice, once by Count and once by the loop.
        /// </summary>
        string PrintVector(IEnumerable<double> l)
        {
            StringBuilder s = new StringBuilder();
            s.Append("{ ");
            int no = l.Count();
            foreach (double d in l)
            {
                s.Append(d.ToString("F4"));
                if (no > 1) // Für den letzten wird kein Komma geprintet
                {
                    s.Append(", ");
                }
                no--;
            }
            s.Append(" }");
            return s.ToString();
        }

        // Berechnung der statischen Größen
        void Recalc()
        {
            // Runs the full chain: normal forces for all cabinets, logging of the largest absolute
            // values, support forces on FFrame only, then the three checks. Missing dictionary
            // keys and unmatched hinges stop the chain at that point and set _check_Error to
            // Failed. Checks that had not yet run keep their previous results.
            List<double> _NhVector = null;
            List<double> _NvVector = null;
            List<double> _VvVector = null;

            try
            {
                Logger.Instance.Write("==============================================", Step.Second);
                Logger.Instance.Write("===== Started static calculation =============", Step.Second);
                Logger.Instance.Write("==============================================", Step.Second);
                // These lists stay empty unless the frame is FFrame. CheckMetricsOnEachBox indexes
                // them only in its FFrame branch, so the empty lists are never read.
                List<double> _Fv1Vector = new List<double>();
                List<double> _Fv2Vector = new List<double>();
                List<double> _sigmaTVector = new List<double>();
                List<double> _FfbVector = new List<double>();
                List<double> _FbbVector = new List<double>();
                List<double> _sigmaBvVector = new List<double>();
                List<double> _sigmaBhVector = new List<double>();

                CalcNormalForces(out _NhVector, out _NvVector, out _VvVector);

                Logger.Instance.Write("Nh: " + this.PrintVector(_NhVector), Step.Second);
                // absNh, absNv and absVv feed only the log. On FFrame they take cabinets matched
                // by IsTenWattKey, and on FFrame1 those matched by IsFiveWattKey or IsFiveBKey.
                List<double> absNh = new List<double>();
                if (_mainGUI.Layout.Buffer.Sink.Snapshot.Name == "FFrame")
                {
                    for (int i = 0; i < _NhVector.Count; i++)
                    {
                        if (PinPointController.IsTenWattKey(_mainGUI.Layout.Buffer.Results[i].Bands.Name))
                        {
                            absNh.Add(Math.Abs(_NhVector[i]));
                        }
                    }
                }
                else if (_mainGUI.Layout.Buffer.Sink.Snapshot.Name == "FFrame1")
                {
                    for (int i = 0; i < _NhVector.Count; i++)
                    {
                        if (PinPointController.IsFiveWattKey(_mainGUI.Layout.Buffer.Results[i].Bands.Name) || PinPointController.IsFiveBKey(_mainGUI.Layout.Buffer.Results[i].Bands.Name))
                        {
                            absNh.Add(Math.Abs(_NhVector[i]));
                        }
                    }
                }
                // Max throws on an empty list, which happens on other frames or when no cabinet
                // matched, and the catch logs "n. def." instead.
                try
                {
                    Logger.Instance.Write("maxAbsNh: " + absNh.Max(), Step.Second);
                }
                catch
                {
                    Logger.Instance.Write("maxAbsNh: n. def.", Step.Second);
                }

                Logger.Instance.Write("Nv: " + this.PrintVector(_NvVector), Step.Second);
                List<double> absNv = new List<double>();
                if (_mainGUI.Layout.Buffer.Sink.Snapshot.Name == "FFrame1")
                {
                    for (int i = 0; i < _NvVector.Count; i++)
                    {
                        if (PinPointController.IsFiveWattKey(_mainGUI.Layout.Buffer.Results[i].Bands.Name) || PinPointController.IsFiveBKey(_mainGUI.Layout.Buffer.Results[i].Bands.Name))
                        {
                            absNv.Add(Math.Abs(_NvVector[i]));
                        }
                    }
                }
                try
                {
                    Logger.Instance.Write("maxAbsNv: " + absNv.Max(), Step.Second);
                }
                catch
                {
                    Logger.Instance.Write("maxAbsNv: n. def.", Step.Second);
                }

                Logger.Instance.Write("Vv: " + this.PrintVector(_VvVector), Step.Second);
                List<double> absVv = new List<double>();
                if (_mainGUI.Layout.Buffer.Sink.Snapshot.Name == "FFrame1")
                {
                    for (int i = 0; i < _VvVector.Count; i++)
                    {
                        if (PinPointController.IsFiveWattKey(_mainGUI.Layout.Buffer.Results[i].Bands.Name) || PinPointController.IsFiveBKey(_mainGUI.Layout.Buffer.Results[i].Bands.Name))
                        {
                            absVv.Add(Math.Abs(_VvVector[i]));
                        }
                    }
                }
                try
                {
                    Logger.Instance.Write("maxAbsVv: " + absVv.Max(), Step.Second);
                }
                catch
                {
                    Logger.Instance.Write("maxAbsVv: n. def.", Step.Second);
                }

                if (_mainGUI.Layout.Buffer.Sink.Snapshot.Name == "FFrame")
                {
                    CalcSupportForces(_NhVector, _NvVector, _VvVector, out _Fv1Vector, out _Fv2Vector, out _sigmaTVector, out _FfbVector, out _FbbVector, out _sigmaBvVector, out _sigmaBhVector);
                    // Enumerable.Max over doubles orders NaN below every number, so the NaN
                    // entries of other cabinet types drop out of these maxima. The result is NaN
                    // only if every entry is NaN.
                    Logger.Instance.Write("maxFv1: " + _Fv1Vector.Max(), Step.Second);
                    Logger.Instance.Write("maxFv2: " + _Fv2Vector.Max(), Step.Second);
                    Logger.Instance.Write("maxSigmaT: " + _sigmaTVector.Max(), Step.Second);
                    Logger.Instance.Write("maxFfb: " + _FfbVector.Max(), Step.Second);
                    try
                    {
                        // Min, by contrast, yields NaN as soon as one element is NaN, so NaN
                        // entries are filtered out first. If nothing remains, Min throws and the
                        // catch logs "n. def.".
                        Logger.Instance.Write("minFfb: " + _FfbVector.Where(v => !double.IsNaN(v)).Min(), Step.Second);
                    }
                    catch
                    {
                        Logger.Instance.Write("minFfb: n. def.", Step.Second);
                    }
                    Logger.Instance.Write("maxFbb: " + _FbbVector.Max(), Step.Second);
                    try
                    {
                        Logger.Instance.Write("minFbb: " + _FbbVector.Where(v => !double.IsNaN(v)).Min(), Step.Second);
                    }
                    catch
                    {
                        Logger.Instance.Write("minFbb: n. def.", Step.Second);
                    }
                    Logger.Instance.Write("maxSigmaB_v: " + _sigmaBvVector.Max(), Step.Second);
                    Logger.Instance.Write("maxSigmaB_h: " + _sigmaBhVector.Max(), Step.Second);
                }

                // The order matters because CheckMetricsOnEachBox reads check_Promt_48 and
                // check_Promt_171, which these two calls set.
                CheckWeight();
                CheckArrangement();
                CheckMetricsOnEachBox(_NhVector, _NvVector, _VvVector, _Fv1Vector, _Fv2Vector, _sigmaTVector, _FfbVector, _FbbVector, _sigmaBvVector, _sigmaBhVector);

                Logger.Instance.Write("==============================================", Step.Second);
                Logger.Instance.Write("===== Finished static calculation ============", Step.Second);
                Logger.Instance.Write("==============================================", Step.Second);
            }
            catch (KeyNotFoundException)
            {
                // Only this exception type and CalculationException become a Failed result. Any
                // other exception leaves Recalc before OnStaticStatusUpdated is called.
                _check_Error = new StatusMessage(StatusLevel.Failed, "");
            }
            catch (CalculationException)
            {
                _check_Error = new StatusMessage(StatusLevel.Failed, "");
            }

            // Immer aufrufen, nach Berechnungen
            OnStaticStatusUpdated();
        }

        /// <summary>Winkel, Hebelarme und Kräfte Nh, Nv, Vv je Box</summary>
        private void CalcNormalForces(out List<double> _NhVector, out List<double> _NvVector, out List<double> _VvVector)
        {
            // Needs at least one cabinet, since alpha[0] and summedWeights[no - 1] are indexed
            // directly. Every vector here is indexed like Results, so position i is the i-th
            // cabinet counted from the frame, and "after i" means further down the column.
            int no = _mainGUI.Layout.Buffer.Count;
            IList<IAnalysisResult> boxGeometries = _mainGUI.Layout.Buffer.Results;
            IObservable selectedFrame = _mainGUI.Layout.Buffer.Sink;

            // Gives these lists one default entry per cabinet. CheckMetricsOnEachBox later
            // replaces them entirely.
            check_Nh = new List<StatusMessage>(new StatusMessage[no]);
            check_Nv = new List<StatusMessage>(new StatusMessage[no]);
            check_Vv = new List<StatusMessage>(new StatusMessage[no]);

            // Winkel ermitteln
            List<double> alpha = new List<double>(new double[no]);
            // Angles accumulate from the top. The first is its own Summary.Item2 minus
            // Response[1], and each next one adds its Summary.Item2 to the angle above. A DF
            // adapter adds nothing itself, while the cabinet after it adds a fixed extra. For
            // example, steps 0.1, adapter, 0.2 with Response[1] = 0 give 0.1, 0.1, 0.3611.
            alpha[0] = -_mainGUI.Layout.Response[1] + boxGeometries[0].Summary.Item2;
            for (int i = 1; i < no; i++)
            {
                double buffer = boxGeometries[i].Summary.Item2;
                if (boxGeometries[i].Bands.Name == "key_DF_Adapter")
                {
                    buffer = 0;
                }
                // When two adapters follow each other, this test overrides the one above, so the
                // second adapter adds its own Item2 plus the extra.
                if (boxGeometries[i - 1].Bands.Name == "key_DF_Adapter")
                {
                    buffer = boxGeometries[i].Summary.Item2 + 0.061086523819801536;
                }
                alpha[i] = (alpha[i - 1] + buffer);
            }

            Logger.Instance.Write("Alpha: " + this.PrintVector(alpha), Step.Second);

            // Lage der Gelenkpunkte und der Schwerpunkte
            List<double> _hingeX = new List<double>(new double[no]);
            List<double> _hingeY = new List<double>(new double[no]);
            List<double> _centerX = new List<double>(new double[no]);
            List<double> _centerY = new List<double>(new double[no]);

            for (int i = 0; i < no; i++)
            {
                // Each hinge lies one end length beyond the previous hinge along the previous
                // cabinet's axis. X grows with the sine of that angle and y with its cosine, and
                // the first hinge is the origin. For example, a 5N above at angle 0 puts the next
                // hinge 0.308 further along y.
                _hingeX[i] = i > 0 ? _hingeX[i - 1] + _endLength[boxGeometries[i - 1].Bands.Name] * Math.Sin(alpha[i - 1]) : 0;
                _hingeY[i] = i > 0 ? _hingeY[i - 1] + _endLength[boxGeometries[i - 1].Bands.Name] * Math.Cos(alpha[i - 1]) : 0;

                // Below a DF adapter, whose end length is 0, the next hinge moves by a fixed
                // offset instead.
                if (i > 0 && boxGeometries[i - 1].Bands.Name == "key_DF_Adapter")
                {
                    _hingeX[i] += 0.0892;
                    _hingeY[i] += 0.002;
                }

                // The centre offset (xAnsatz, yAnsatz) is rotated by the cabinet angle and added
                // to the hinge. At angle 0, a 5N centre lies at (0.0772, 0.154) from its hinge.
                _centerX[i] = _xAnsatz[boxGeometries[i].Bands.Name] * Math.Cos(alpha[i]) + _yAnsatz[boxGeometries[i].Bands.Name] * Math.Sin(alpha[i]) + _hingeX[i];
                _centerY[i] = _yAnsatz[boxGeometries[i].Bands.Name] * Math.Cos(alpha[i]) - _xAnsatz[boxGeometries[i].Bands.Name] * Math.Sin(alpha[i]) + _hingeY[i];
            }

            // Summierte Gewichte aller darunter hängenden Boxen
            List<double> summedWeights = new List<double>(new double[no]);
            // summedWeights[i] is the sum of Width / 100 over cabinet i and every cabinet after
            // it, built from the last cabinet upward. For example, widths 50, 40, 30 give 1.2,
            // 0.7, 0.3.
            summedWeights[no - 1] = boxGeometries[no - 1].Bands.Width / 100d;
            for (int i = no - 2; i >= 0; i--)
            {
                summedWeights[i] = summedWeights[i + 1] + boxGeometries[i].Bands.Width / 100d;
            }

            // Hebelarm des gemeinsamen Schwerpunkts bezogen auf das Gelenk
            List<double> leverArm = new List<double>(new double[no]);
            for (int i = 0; i < no; i++)
            {
                double nominator = 0;
                // leverArm[i] is the weight-averaged centre x of cabinet i and all cabinets after
                // it, minus hinge i's x. For example, centres at 0.1 and 0.3 with equal weights
                // over a hinge at 0 give 0.2.
                for (int j = i; j < no; j++)
                {
                    nominator += _centerX[j] * boxGeometries[j].Bands.Width / 100d;
                }
                leverArm[i] = nominator / summedWeights[i] - _hingeX[i];
            }

            List<double> _momentVector = new List<double>(new double[no]);
            _NhVector = new List<double>(new double[no]);
            _NvVector = new List<double>(new double[no]);
            _VvVector = new List<double>(new double[no]);
            List<double> rotHinge = new List<double>(new double[no]);
            double[] beta = new double[no];
            for (int i = 0; i < no; i++)
            {
                // Forces are computed only for cabinet types that belong to the selected frame:
                // 5N, 5W and 5B on FFrame1, and 10N, 10W and both 10B types on FFrame. Every other
                // cabinet, and every cabinet on other frames, gets NaN, which the later tests
                // treat as within limits.
                if (((selectedFrame.Snapshot.Name == "FFrame1") && (boxGeometries[i].Bands.Name == "key_5N" || boxGeometries[i].Bands.Name == "key_5W" || boxGeometries[i].Bands.Name == "key_5B"))
                       || ((selectedFrame.Snapshot.Name == "FFrame") && (boxGeometries[i].Bands.Name == "key_10N" || boxGeometries[i].Bands.Name == "key_10W" || boxGeometries[i].Bands.Name == "key_10B_Front" || boxGeometries[i].Bands.Name == "key_10B_Rear")))
                {
                    // The moment equals the sum, over cabinet i and all cabinets after it, of each
                    // weight times its centre's x distance from hinge i.
                    _momentVector[i] = summedWeights[i] * leverArm[i];

                    // Für die erste Box ist der Vorgänger der Frame
                    string _agb_cp_ct = i == 0 ? _mainGUI.Layout.Buffer.Sink.Snapshot.Name : boxGeometries[i - 1].Bands.Name;

                    string _k = boxGeometries[i].Bands.Name;
                    // Both GetHinge calls use the same arguments, and either one throws
                    // CalculationException for an unlisted combination, which ends the whole run.
                    double rot_hinge = GetHinge(_k, _agb_cp_ct, boxGeometries[i].Summary.Item1).Item2;
                    rotHinge[i] = rot_hinge;
                    double _bd = GetHinge(_k, _agb_cp_ct, boxGeometries[i].Summary.Item1).Item1;
                    beta[i] = _bd;
                    // Nh is the moment divided by the hinge length. Nv and Vv are the weight's
                    // components along cos and sin of alpha, less Nh's components along beta. For
                    // example, weight 1, lever 0.1, length 0.2 and alpha = beta = 0 give Nh = 0.5,
                    // Nv = 0.5 and Vv = 0.
                    _NhVector[i] = _momentVector[i] / rot_hinge;
                    _NvVector[i] = summedWeights[i] * Math.Cos(alpha[i]) - _NhVector[i] * Math.Cos(_bd);
                    _VvVector[i] = summedWeights[i] * Math.Sin(alpha[i]) - _NhVector[i] * Math.Sin(_bd);
                }
                else
                {
                    _momentVector[i] = double.NaN;
                    _NhVector[i] = double.NaN;
                    _NvVector[i] = double.NaN;
                    _VvVector[i] = double.NaN;
                }
            }

            Logger.Instance.Write("M: " + this.PrintVector(_momentVector), Step.Second);
            Logger.Instance.Write("beta: " + this.PrintVector(beta), Step.Second);
            Logger.Instance.Write("A_Lot: " + this.PrintVector(rotHinge), Step.Second);
        }

        /// <summary>Auflagerkräfte und Spannungen der 10er Boxen</summary>
        private void CalcSupportForces(List<double> _NhVector, List<double> _NvVector, List<double> _VvVector, out List<double> _Fv1Vector, out List<double> _Fv2Vector, out List<double> _sigmaTVector, out List<double> _FfbVector, out List<double> _FbbVector, out List<double> _sigmaBvVector, out List<double> _sigmaBhVector)
        {
            // Appends exactly one value per cabinet to each output list, with NaN where a quantity
            // does not apply, so indexes stay aligned with Results for CheckMetricsOnEachBox.
            // Cabinets in the first branch get Fv1, Fv2 and sigmaT, and 10B cabinets get Ffb, Fbb
            // and both sigmaB values.
            int no = _mainGUI.Layout.Buffer.Count;
            IList<IAnalysisResult> boxGeometries = _mainGUI.Layout.Buffer.Results;
            IObservable _ef = _mainGUI.Layout.Buffer.Sink;

            // Rückgabewerte vorbereiten
            _Fv1Vector = new List<double>();
            _Fv2Vector = new List<double>();
            _sigmaTVector = new List<double>();
            _FfbVector = new List<double>();
            _FbbVector = new List<double>();
            _sigmaBvVector = new List<double>();
            _sigmaBhVector = new List<double>();

            for (int i = 0; i < no; i++)
            {
                if ((_ef.Snapshot.Name == "FFrame" && boxGeometries[i].Bands.Name == "key_10N") || boxGeometries[i].Bands.Name == "key_10W")
                {
                    // Fv1 combines Nv with Vv scaled by 1.03 when Nv is positive, and uses only
                    // the scaled Vv otherwise. Fv2 mirrors this for negative Nv with factor 2.03.
                    // For example, Nv = 4 and Vv = 1 give Fv1 = 0.5 * sqrt(16 + 1.0609) ≈ 2.065
                    // and Fv2 = 0.5 * 2.03 = 1.015.
                    _Fv1Vector.Add(_NvVector[i] > 0 ? 0.5 * Math.Sqrt(_NvVector[i] * _NvVector[i] + _VvVector[i] * _VvVector[i] * 1.03 * 1.03) : 0.5 * Math.Abs(_VvVector[i]) * 1.03);
                    _Fv2Vector.Add(_NvVector[i] < 0 ? 0.5 * Math.Sqrt(_NvVector[i] * _NvVector[i] + _VvVector[i] * _VvVector[i] * 2.03 * 2.03) : 0.5 * Math.Abs(_VvVector[i]) * 2.03);
                    double _M2_m = _VvVector[i] * 3.7;
                    // For that same case, sigmaT is 0.5 * (4 / 1.744 + 3.7 / 1.320) ≈ 2.548.
                    _sigmaTVector.Add(0.5 * (Math.Abs(_NvVector[i]) / 1.744 + Math.Abs(_M2_m) / 1.320));
                    _FfbVector.Add(double.NaN);
                    _FbbVector.Add(double.NaN);
                    _sigmaBvVector.Add(double.NaN);
                    _sigmaBhVector.Add(double.NaN);
                }
                else if (_ef.Snapshot.Name == "FFrame" && (boxGeometries[i].Bands.Name == "key_10B_Front" || boxGeometries[i].Bands.Name == "key_10B_Rear"))
                {
                    _Fv1Vector.Add(double.NaN);
                    _Fv2Vector.Add(double.NaN);
                    _sigmaTVector.Add(double.NaN);
                    // Ffb and Fbb are half of Nv and Nh, and both sigmaB values add the same term
                    // built from Vv / 4 * 3.5. For example, Nv = 4, Nh = 2 and Vv = 0 give Ffb =
                    // 2, Fbb = 1, sigmaBv ≈ 1.147 and sigmaBh ≈ 0.573.
                    _FfbVector.Add(_NvVector[i] / 2);
                    _FbbVector.Add(_NhVector[i] / 2);
                    double _M2_m = _VvVector[i] / 4 * 3.5;
                    // _FfbVector[i] reads the value added just above. It is at index i only
                    // because every earlier cabinet added exactly one entry.
                    _sigmaBvVector.Add(Math.Abs(_FfbVector[i]) / 1.744 + Math.Abs(_M2_m) / 1.320);
                    _sigmaBhVector.Add(Math.Abs(_FbbVector[i]) / 1.744 + Math.Abs(_M2_m) / 1.320);
                }
                else
                {
                    _Fv1Vector.Add(double.NaN);
                    _Fv2Vector.Add(double.NaN);
                    _sigmaTVector.Add(double.NaN);
                    _FfbVector.Add(double.NaN);
                    _FbbVector.Add(double.NaN);
                    _sigmaBvVector.Add(double.NaN);
                    _sigmaBhVector.Add(double.NaN);
                }
            }
        }

        /// <summary>Prüfung der Last an den Aufhängepunkten</summary>
        private void CheckWeight()
        {
            // Resets the result to NotChecked, so a configuration that triggers nothing reports
            // nothing. Only FFrame and FFrame1 are checked, and on FFrame1 only the centre-of-mass
            // position with two pins.
            check_Promt_48 = new StatusMessage(StatusLevel.NotChecked, "");

            if (_mainGUI.Layout.Buffer.Sink.Snapshot.Name == "FFrame")
            {
                // The first cabinet alone decides the limit set. Ten-watt keys allow 625 kg at pin
                // indexes of 43 and above, 10B keys allow 825 kg there, and indexes below 43 allow
                // 1000 kg for both.
                bool tenWatt = PinPointController.IsTenWattKey(_mainGUI.Layout.Buffer.Results[0].Bands.Name);
                bool tenB = PinPointController.IsTenBKey(_mainGUI.Layout.Buffer.Results[0].Bands.Name);

                // Single-point modes compare the total Scale with the limit for the primary pin's
                // range and return. Other modes fall through, and only Both carries on
                // to the two-pin split.
                if (_enclosure.PinPointMode == PinPointMode.Primary || _enclosure.PinPointMode == PinPointMode.Secondary)
                {
                    if (tenWatt)
                    {
                        if (_enclosure.PrimaryPinPointIndex >= 43 && _mainGUI.Layout.Buffer.Scale > 625)
                        {
                            check_Promt_48 = new StatusMessage(StatusLevel.Warning, string.Concat(LocalizedText.WeightPinpointLabel, " > 625kg"));
                            return;
                        }
                        if (_enclosure.PrimaryPinPointIndex < 43 && _mainGUI.Layout.Buffer.Scale > 1000)
                        {
                            check_Promt_48 = new StatusMessage(StatusLevel.Warning, string.Concat(LocalizedText.WeightPinpointLabel, " > 1000kg"));
                            return;
                        }
                    }
                    else if (tenB)
                    {
                        if (_enclosure.PrimaryPinPointIndex >= 43 && _mainGUI.Layout.Buffer.Scale > 825)
                        {
                            check_Promt_48 = new StatusMessage(StatusLevel.Warning, string.Concat(LocalizedText.WeightPinpointLabel, " > 825kg"));
                            return;
                        }
                        if (_enclosure.PrimaryPinPointIndex < 43 && _mainGUI.Layout.Buffer.Scale > 1000)
                        {
                            check_Promt_48 = new StatusMessage(StatusLevel.Warning, string.Concat(LocalizedText.WeightPinpointLabel, " > 1000kg"));
                            return;
                        }
                    }
                }

                if (_enclosure.PinPointMode != PinPointMode.Both)
                {
                    return;
                }

                // buffer is the Peak position projected onto one axis using the Response[1] angle.
                // buffer1 and buffer2 are the same projection for the primary and the secondary
                // pin entries of the frame, and the centre must lie between them.
                double buffer = -_mainGUI.Layout.Buffer.Peak[1] * Math.Cos(_mainGUI.Layout.Response[1]) - _mainGUI.Layout.Buffer.Peak[2] * Math.Sin(_mainGUI.Layout.Response[1]);
                double buffer1 = -_mainGUI.Layout.Buffer.Sink.Snapshot.Entries.ToList()[_enclosure.PrimaryPinPointIndex].Position[1] * Math.Cos(_mainGUI.Layout.Response[1]) - _mainGUI.Layout.Buffer.Sink.Snapshot.Entries.ToList()[_enclosure.PrimaryPinPointIndex].Position[2] * Math.Sin(_mainGUI.Layout.Response[1]);
                double buffer2 = -_mainGUI.Layout.Buffer.Sink.Snapshot.Entries.ToList()[_enclosure.SecondaryPinPointIndex].Position[1] * Math.Cos(_mainGUI.Layout.Response[1]) - _mainGUI.Layout.Buffer.Sink.Snapshot.Entries.ToList()[_enclosure.SecondaryPinPointIndex].Position[2] * Math.Sin(_mainGUI.Layout.Response[1]);
                if (buffer < Math.Min(buffer1, buffer2) || buffer > Math.Max(buffer1, buffer2))
                {
                    check_Promt_48 = new StatusMessage(StatusLevel.Critical, LocalizedText.CenterOfMassOutsideSuspensionWarning);
                    return;
                }

                // Lever rule: each pin carries the share of Scale given by the other pin's
                // distance from the centre, so ii + jj = Scale. For example, buffer1 = 0, buffer2
                // = 1, buffer = 0.25 and Scale = 800 give ii = 600 on the primary pin and jj = 200
                // on the secondary pin.
                double ii = _mainGUI.Layout.Buffer.Scale * (buffer - buffer2) / (buffer1 - buffer2);
                double jj = _mainGUI.Layout.Buffer.Scale * (buffer - buffer1) / (buffer2 - buffer1);
                if (tenWatt)
                {
                    // The higher-index limit is tested first and returns, so its message wins over
                    // a 1000 kg excess on the other pin.
                    if ((_enclosure.PrimaryPinPointIndex >= 43 && ii > 625) || (_enclosure.SecondaryPinPointIndex >= 43 && jj > 625))
                    {
                        check_Promt_48 = new StatusMessage(StatusLevel.Warning, string.Concat(LocalizedText.WeightPinpointLabel, " > 625kg"));
                        return;
                    }
                    if ((_enclosure.PrimaryPinPointIndex < 43 && ii > 1000) || (_enclosure.SecondaryPinPointIndex < 43 && jj > 1000))
                    {
                        check_Promt_48 = new StatusMessage(StatusLevel.Warning, string.Concat(LocalizedText.WeightPinpointLabel, " > 1000kg"));
                    }
                }
                else if (tenB)
                {
                    if ((_enclosure.PrimaryPinPointIndex >= 43 && ii > 825) || (_enclosure.SecondaryPinPointIndex >= 43 && jj > 825))
                    {
                        check_Promt_48 = new StatusMessage(StatusLevel.Warning, string.Concat(LocalizedText.WeightPinpointLabel, " > 825kg"));
                        return;
                    }
                    if ((_enclosure.PrimaryPinPointIndex < 43 && ii > 1000) || (_enclosure.SecondaryPinPointIndex < 43 && jj > 1000))
                    {
                        check_Promt_48 = new StatusMessage(StatusLevel.Warning, string.Concat(LocalizedText.WeightPinpointLabel, " > 1000kg"));
                    }
                }
            }
            else if ((_mainGUI.Layout.Buffer.Sink.Snapshot.Name == "FFrame1") && (_enclosure.PinPointMode == PinPointMode.Both))
            {
                // Uses the same projection as above. On FFrame1 only the Critical
                // outside-suspension result is possible, and no load limits are checked.
                double buffer = -_mainGUI.Layout.Buffer.Peak[1] * Math.Cos(_mainGUI.Layout.Response[1]) - _mainGUI.Layout.Buffer.Peak[2] * Math.Sin(_mainGUI.Layout.Response[1]);
                double buffer1 = -_mainGUI.Layout.Buffer.Sink.Snapshot.Entries.ToList()[_enclosure.PrimaryPinPointIndex].Position[1] * Math.Cos(_mainGUI.Layout.Response[1]) - _mainGUI.Layout.Buffer.Sink.Snapshot.Entries.ToList()[_enclosure.PrimaryPinPointIndex].Position[2] * Math.Sin(_mainGUI.Layout.Response[1]);
                double buffer2 = -_mainGUI.Layout.Buffer.Sink.Snapshot.Entries.ToList()[_enclosure.SecondaryPinPointIndex].Position[1] * Math.Cos(_mainGUI.Layout.Response[1]) - _mainGUI.Layout.Buffer.Sink.Snapshot.Entries.ToList()[_enclosure.SecondaryPinPointIndex].Position[2] * Math.Sin(_mainGUI.Layout.Response[1]);
                if (buffer < Math.Min(buffer1, buffer2) || buffer > Math.Max(buffer1, buffer2))
                {
                    check_Promt_48 = new StatusMessage(StatusLevel.Critical, LocalizedText.CenterOfMassOutsideSuspensionWarning);
                }
            }
        }

        /// <summary>Prüfung der Anzahl und Winkel der Boxen je Frame</summary>
        private void CheckArrangement()
        {
            // Applies count and angle limits for the current frame and stores the outcome in
            // check_Promt_171. Each frame branch returns, and frames matched by no branch keep
            // NotChecked.
            check_Promt_171 = new StatusMessage(StatusLevel.NotChecked, "");

            if (_mainGUI.Layout.Buffer.Sink.Snapshot.Name == "FFrame1")
            {
                // For example, 6 from CountNonFiveBChannels and 7 from CountNonFiveWChannels give
                // 1.5 * 6 + 7 = 16 > 15, which is Critical.
                double weightedCount = 1.5 * _enclosure.CountNonFiveBChannels() + _enclosure.CountNonFiveWChannels();
                double maxCount = 15;

                if (weightedCount > maxCount)
                {
                    check_Promt_171 = new StatusMessage(StatusLevel.Critical, LocalizedText.ReduceCabinetCountWarning);
                }
                return;
            }

            if (_mainGUI.Layout.Buffer.Sink.Snapshot.Name == "FFrame" && _enclosure.CountNonFiveWChannels() == 0)
            {
                // For example, 8 from CountNonTenBChannels and 9 from CountNonTenWChannels give 2
                // * 8 + 9 = 25 > 24, which is Critical.
                if (2 * _enclosure.CountNonTenBChannels() + _enclosure.CountNonTenWChannels() > 24)
                {
                    check_Promt_171 = new StatusMessage(StatusLevel.Critical, LocalizedText.ReduceCabinetCountWarning);
                }
                return;
            }

            if (_mainGUI.Layout.Buffer.Sink.Snapshot.Name == "FFrame" && _enclosure.CountNonFiveWChannels() > 0)
            {
                // Here one is added to the CountNonTenBChannels term before doubling, and more
                // than 3 from CountNonFiveWChannels also fails.
                if (2 * (_enclosure.CountNonTenBChannels() + 1) + _enclosure.CountNonTenWChannels() > 24 || _enclosure.CountNonFiveWChannels() > 3)
                {
                    check_Promt_171 = new StatusMessage(StatusLevel.Critical, LocalizedText.ReduceCabinetCountWarning);
                }

                double alpha = 0;
                int kx = 0;
                // The loop keeps the angle and the index of the last cabinet matched by
                // IsTenWattKey, taking -(Levels[1]) minus Response[1] and converting it from
                // radians to degrees. If no cabinet matches, alpha stays 0 and nothing is added.
                for (int i = 0; i < _mainGUI.Layout.Buffer.Results.Count; i++)
                {
                    if (PinPointController.IsTenWattKey(_mainGUI.Layout.Buffer.Results[i].Bands.Name))
                    {
                        alpha = (-_mainGUI.Layout.Buffer.Results[i].Levels[1] - _mainGUI.Layout.Response[1]) / Math.PI * 180;
                        kx = i;
                    }
                }

                if (alpha > 30)
                {
                    // Level is set only when nothing was raised, so a Critical count result stays
                    // Critical. The Alpha text is appended directly after any existing text, and
                    // kx + 1 gives a one-based cabinet number.
                    if (check_Promt_171.Level == StatusLevel.NotChecked)
                    {
                        check_Promt_171.Level = StatusLevel.Warning;
                    }
                    check_Promt_171.Text = check_Promt_171.Text + "Alpha(" + (kx + 1) + ") > 30°";
                }
                return;
            }

            if (_mainGUI.Layout.Buffer.Sink.Snapshot.Name == "SFrame" || _mainGUI.Layout.Buffer.Sink.Snapshot.Name == "SFrame2")
            {
                if (_enclosure.CountNonTenWChannels() > 7 || _enclosure.CountNonTenBChannels() > 6)
                {
                    check_Promt_171 = new StatusMessage(StatusLevel.Critical, LocalizedText.ReduceCabinetCountWarning);
                }
                return;
            }

            // Any frame other than SFrame1 and SFrame3 ends here with NotChecked.
            if (_mainGUI.Layout.Buffer.Sink.Snapshot.Name != "SFrame1" && _mainGUI.Layout.Buffer.Sink.Snapshot.Name != "SFrame3")
            {
                return;
            }

            // Both conditions can apply at once. Their texts are then concatenated, and the level
            // is Critical if either applies; otherwise it is NotChecked with empty text.
            if (_enclosure.CountNonFiveWChannels() == 0)
            {
                string text = "";
                StatusLevel level = StatusLevel.NotChecked;
                if (_enclosure.CountNonFiveBChannels() > 5)
                {
                    level = StatusLevel.Critical;
                    text += LocalizedText.ReduceCabinetCountWarning;
                }
                if (_mainGUI.Layout.Buffer.Results[0].Summary.Item1 != "0°")
                {
                    level = StatusLevel.Critical;
                    text += LocalizedText.ReduceAlphaWarning;
                }
                check_Promt_171 = new StatusMessage(level, text);
                return;
            }

            if (_enclosure.CountNonFiveBChannels() == 0)
            {
                // Summary.Item2 is converted to degrees. Only exactly 7 from CountNonFiveWChannels
                // is tested against the range -5.8 to 3.4.
                double firstAngle = _mainGUI.Layout.Buffer.Results[0].Summary.Item2 / Math.PI * 180;
                if (_enclosure.CountNonFiveWChannels() == 7 && (firstAngle < -5.8 || firstAngle > 3.4))
                {
                    check_Promt_171 = new StatusMessage(StatusLevel.Critical, LocalizedText.ReduceSplayAngleWarning);
                }
                return;
            }

            // With both counts non-zero, the allowed counts depend on the first cabinet's angle
            // label. "0°" allows a total of 6 with at most 3 from CountNonFiveBChannels, "-5°"
            // allows 6 and 2, and any other label allows 5 and 2.
            if (_mainGUI.Layout.Buffer.Results[0].Summary.Item1 == "0°")
            {
                if (_enclosure.CountNonFiveBChannels() + _enclosure.CountNonFiveWChannels() > 6 || _enclosure.CountNonFiveBChannels() > 3)
                {
                    check_Promt_171 = new StatusMessage(StatusLevel.Critical, LocalizedText.ReduceCabinetCountWarning);
                }
                return;
            }

            if (_mainGUI.Layout.Buffer.Results[0].Summary.Item1 == "-5°")
            {
                if (_enclosure.CountNonFiveBChannels() + _enclosure.CountNonFiveWChannels() > 6 || _enclosure.CountNonFiveBChannels() > 2)
                {
                    check_Promt_171 = new StatusMessage(StatusLevel.Critical, LocalizedText.ReduceCabinetCountWarning);
                }
                return;
            }

            if (_enclosure.CountNonFiveBChannels() + _enclosure.CountNonFiveWChannels() > 5 || _enclosure.CountNonFiveBChannels() > 2)
            {
                check_Promt_171 = new StatusMessage(StatusLevel.Critical, LocalizedText.ReduceCabinetCountWarning);
            }
        }

        // Am Ende der Berechnung werden die Kräfte jeder einzelnen Box gegen die zulässigen Werte geprüft
        private void CheckMetricsOnEachBox(
            List<double> _NhVector,
            List<double> _NvVector,
            List<double> _VvVector,
            List<double> _Fv1Vector,
            List<double> _Fv2Vector,
            List<double> _sigmaTVector,
            List<double> _FfbVector,
            List<double> _FbbVector,
            List<double> _sigmaBvVector,
            List<double> _sigmaBhVector
            )
        {
            // Turns the force vectors into per-cabinet test results, combines them into
            // check_DIN_18800_2, then into the overall _check_Error. That level is raised further
            // by check_Promt_48, check_Promt_171 and the tilt test. On FFrame every vector needs
            // one entry per cabinet; on FFrame1 only the three normal-force vectors are read.
            int no = _mainGUI.Layout.Buffer.Count;
            IList<IAnalysisResult> boxGeometries = _mainGUI.Layout.Buffer.Results;
            string _enclosure_bf = _mainGUI.Layout.Buffer.Sink.Snapshot.Name;

            _check_Error = new StatusMessage(StatusLevel.Ok, "");
            check_Nh = new List<StatusMessage>();
            check_Nv = new List<StatusMessage>();
            check_Vv = new List<StatusMessage>();
            check_Fv1 = new List<StatusMessage>();
            check_Fv2 = new List<StatusMessage>();
            check_SigmaT = new List<StatusMessage>();
            check_Ffb = new List<StatusMessage>();
            check_Fbb = new List<StatusMessage>();
            check_SigmaBv = new List<StatusMessage>();
            check_SigmaBh = new List<StatusMessage>();
            check_DIN_18800_2 = new List<StatusMessage>();

            // Rücksetzen der Ergebnisvektoren
            for (int jx = 0; jx < no; jx++)
            {
                check_Nh.Add(new StatusMessage(StatusLevel.Ok, ""));
                check_Nv.Add(new StatusMessage(StatusLevel.Ok, ""));
                check_Vv.Add(new StatusMessage(StatusLevel.Ok, ""));
                check_Fv1.Add(new StatusMessage(StatusLevel.Ok, ""));
                check_Fv2.Add(new StatusMessage(StatusLevel.Ok, ""));
                check_SigmaT.Add(new StatusMessage(StatusLevel.Ok, ""));
                check_Ffb.Add(new StatusMessage(StatusLevel.Ok, ""));
                check_Fbb.Add(new StatusMessage(StatusLevel.Ok, ""));
                check_SigmaBv.Add(new StatusMessage(StatusLevel.Ok, ""));
                check_SigmaBh.Add(new StatusMessage(StatusLevel.Ok, ""));
                check_DIN_18800_2.Add(new StatusMessage(StatusLevel.Ok, ""));
            }

            if (_enclosure_bf == "FFrame")
            {
                for (int jx = 0; jx < no; jx++)
                {
                    if (boxGeometries[jx].Bands.Name == "key_10N" || boxGeometries[jx].Bands.Name == "key_10W")
                    {
                        // Within the limit the result is NotChecked rather than Ok. Later code
                        // treats both as passing, since only Warning and Critical are collected.
                        if (_Fv1Vector[jx] < _perm_fv1_10 || double.IsNaN(_Fv1Vector[jx]))
                        {
                            check_Fv1[jx] = new StatusMessage(StatusLevel.NotChecked, "");
                        }
                        else if (_Fv1Vector[jx] < 2 * _perm_fv1_10)
                        {
                            check_Fv1[jx] = new StatusMessage(StatusLevel.Warning, "Fv1 " + LocalizedText.FailedLabel + " BGV C1. ");
                        }
                        else
                        {
                            check_Fv1[jx] = new StatusMessage(StatusLevel.Critical, "Fv1 " + LocalizedText.FailedLabel + " DIN 18800. ");
                        }

                        if (_Fv2Vector[jx] < _perm_fv2_10 || double.IsNaN(_Fv2Vector[jx]))
                        {
                            check_Fv2[jx] = new StatusMessage(StatusLevel.NotChecked, "");
                        }
                        else if (_Fv2Vector[jx] < 2 * _perm_fv2_10)
                        {
                            check_Fv2[jx] = new StatusMessage(StatusLevel.Warning, "Fv2 " + LocalizedText.FailedLabel + " BGV C1. ");
                        }
                        else
                        {
                            check_Fv2[jx] = new StatusMessage(StatusLevel.Critical, "Fv2 " + LocalizedText.FailedLabel + " DIN 18800. ");
                        }

                        if (_sigmaTVector[jx] < _perm_sigmaT_10 || double.IsNaN(_sigmaTVector[jx]))
                        {
                            check_SigmaT[jx] = new StatusMessage(StatusLevel.NotChecked, "");
                        }
                        else if (_sigmaTVector[jx] < 2 * _perm_sigmaT_10)
                        {
                            check_SigmaT[jx] = new StatusMessage(StatusLevel.Warning, "SigmaT " + LocalizedText.FailedLabel + " BGV C1. ");
                        }
                        else
                        {
                            check_SigmaT[jx] = new StatusMessage(StatusLevel.Critical, "SigmaT " + LocalizedText.FailedLabel + " DIN 18800. ");
                        }

                        // The type is already known to be 10N or 10W here, so GetNhLimit returns
                        // 11.1 and does not throw.
                        if (Math.Abs(_NhVector[jx]) < GetNhLimit(boxGeometries[jx].Bands.Name) || double.IsNaN(_NhVector[jx]))
                        {
                            check_Nh[jx] = new StatusMessage(StatusLevel.NotChecked, "");
                        }
                        else if (Math.Abs(_NhVector[jx]) < 2 * GetNhLimit(boxGeometries[jx].Bands.Name))
                        {
                            check_Nh[jx] = new StatusMessage(StatusLevel.Warning, "Nh " + LocalizedText.FailedLabel + " BGV C1. ");
                        }
                        else
                        {
                            check_Nh[jx] = new StatusMessage(StatusLevel.Critical, "Nh " + LocalizedText.FailedLabel + " DIN 18800. ");
                        }

                        // Tests that do not apply to this type are reset to Ok, so their empty
                        // texts add nothing to the combined message.
                        check_Nv[jx] = new StatusMessage(StatusLevel.Ok, "");
                        check_Vv[jx] = new StatusMessage(StatusLevel.Ok, "");
                        check_Ffb[jx] = new StatusMessage(StatusLevel.Ok, "");
                        check_Fbb[jx] = new StatusMessage(StatusLevel.Ok, "");
                        check_SigmaBv[jx] = new StatusMessage(StatusLevel.Ok, "");
                        check_SigmaBh[jx] = new StatusMessage(StatusLevel.Ok, "");
                    }
                    else if (boxGeometries[jx].Bands.Name == "key_10B_Front" || boxGeometries[jx].Bands.Name == "key_10B_Rear")
                    {
                        // NaN makes both range comparisons false. The explicit NaN test is what
                        // keeps such a value out of the Critical branch.
                        if ((_FfbVector[jx] < _perm_Ffb_max && _FfbVector[jx] > _perm_Ffb_min) || double.IsNaN(_FfbVector[jx]))
                        {
                            check_Ffb[jx] = new StatusMessage(StatusLevel.NotChecked, "");
                        }
                        else if ((_FfbVector[jx] < 2 * _perm_Ffb_max && _FfbVector[jx] > 2 * _perm_Ffb_min))
                        {
                            check_Ffb[jx] = new StatusMessage(StatusLevel.Warning, "Ffb " + LocalizedText.FailedLabel + " BGV C1. ");
                        }
                        else
                        {
                            check_Ffb[jx] = new StatusMessage(StatusLevel.Critical, "Ffb " + LocalizedText.FailedLabel + " DIN 18800. ");
                        }

                        if ((_FbbVector[jx] < _perm_Fbb_max && _FbbVector[jx] > _perm_Fbb_min) || double.IsNaN(_FbbVector[jx]))
                        {
                            check_Fbb[jx] = new StatusMessage(StatusLevel.NotChecked, "");
                        }
                        else if ((_FbbVector[jx] < 2 * _perm_Fbb_max && _FbbVector[jx] > 2 * _perm_Fbb_min))
                        {
                            check_Fbb[jx] = new StatusMessage(StatusLevel.Warning, "Fbb " + LocalizedText.FailedLabel + " BGV C1. ");
                        }
                        else
                        {
                            check_Fbb[jx] = new StatusMessage(StatusLevel.Critical, "Fbb " + LocalizedText.FailedLabel + " DIN 18800. ");
                        }

                        if (_sigmaBvVector[jx] < _perm_sigmaBv || double.IsNaN(_sigmaBvVector[jx]))
                        {
                            check_SigmaBv[jx] = new StatusMessage(StatusLevel.NotChecked, "");
                        }
                        else if (_sigmaBvVector[jx] < 2 * _perm_sigmaBv)
                        {
                            check_SigmaBv[jx] = new StatusMessage(StatusLevel.Warning, "SigmaB " + LocalizedText.FailedLabel + " BGV C1. ");
                        }
                        else
                        {
                            check_SigmaBv[jx] = new StatusMessage(StatusLevel.Critical, "SigmbB " + LocalizedText.FailedLabel + " DIN 18800. ");
                        }

                        if (_sigmaBhVector[jx] < _perm_sigmaBh || double.IsNaN(_sigmaBhVector[jx]))
                        {
                            check_SigmaBh[jx] = new StatusMessage(StatusLevel.NotChecked, "");
                        }
                        else if (_sigmaBhVector[jx] < 2 * _perm_sigmaBh)
                        {
                            check_SigmaBh[jx] = new StatusMessage(StatusLevel.Warning, "SigmaB_h " + LocalizedText.FailedLabel + " BGV C1. ");
                        }
                        else
                        {
                            check_SigmaBh[jx] = new StatusMessage(StatusLevel.Critical, "SigmaB_h " + LocalizedText.FailedLabel + " DIN 18800. ");
                        }

                        check_Nh[jx] = new StatusMessage(StatusLevel.Ok, "");
                        check_Nv[jx] = new StatusMessage(StatusLevel.Ok, "");
                        check_Vv[jx] = new StatusMessage(StatusLevel.Ok, "");
                        check_Fv1[jx] = new StatusMessage(StatusLevel.Ok, "");
                        check_Fv2[jx] = new StatusMessage(StatusLevel.Ok, "");
                        check_SigmaT[jx] = new StatusMessage(StatusLevel.Ok, "");
                    }
                    else
                    {
                        check_Nh[jx] = new StatusMessage(StatusLevel.Ok, "");
                        check_Nv[jx] = new StatusMessage(StatusLevel.Ok, "");
                        check_Vv[jx] = new StatusMessage(StatusLevel.Ok, "");
                        check_Fv1[jx] = new StatusMessage(StatusLevel.Ok, "");
                        check_Fv2[jx] = new StatusMessage(StatusLevel.Ok, "");
                        check_SigmaT[jx] = new StatusMessage(StatusLevel.Ok, "");
                        check_Ffb[jx] = new StatusMessage(StatusLevel.Ok, "");
                        check_Fbb[jx] = new StatusMessage(StatusLevel.Ok, "");
                        check_SigmaBv[jx] = new StatusMessage(StatusLevel.Ok, "");
                        check_SigmaBh[jx] = new StatusMessage(StatusLevel.Ok, "");
                    }
                }
            }
            else if (_enclosure_bf == "FFrame1")
            {
                for (int jx = 0; jx < no; jx++)
                {
                    // The NaN test comes first: cabinets outside the five family, such as adapters,
                    // carry NaN and never reach GetNhLimit, which throws for their types.
                    if (double.IsNaN(_NhVector[jx]) || Math.Abs(_NhVector[jx]) < GetNhLimit(boxGeometries[jx].Bands.Name))
                    {
                        check_Nh[jx] = new StatusMessage(StatusLevel.NotChecked, "");
                    }
                    else if (Math.Abs(_NhVector[jx]) < 2 * GetNhLimit(boxGeometries[jx].Bands.Name))
                    {
                        check_Nh[jx] = new StatusMessage(StatusLevel.Warning, "Nh " + LocalizedText.FailedLabel + " BGV C1. ");
                    }
                    else
                    {
                        check_Nh[jx] = new StatusMessage(StatusLevel.Critical, "Nh " + LocalizedText.FailedLabel + " DIN 18800. ");
                    }
                    // These use the limits _perm_Nv5 and _perm_Vv5. With NaN the comparison is
                    // false, and the IsNaN test then passes the cabinet.
                    if (Math.Abs(_NvVector[jx]) < _perm_Nv5 || double.IsNaN(_NvVector[jx]))
                    {
                        check_Nv[jx] = new StatusMessage(StatusLevel.NotChecked, "");
                    }
                    else if (Math.Abs(_NvVector[jx]) < 2 * _perm_Nv5)
                    {
                        check_Nv[jx] = new StatusMessage(StatusLevel.Warning, "Nv " + LocalizedText.FailedLabel + " BGV C1. ");
                    }
                    else
                    {
                        check_Nv[jx] = new StatusMessage(StatusLevel.Critical, "Nv " + LocalizedText.FailedLabel + " DIN 18800. ");
                    }
                    if (Math.Abs(_VvVector[jx]) < _perm_Vv5 || double.IsNaN(_VvVector[jx]))
                    {
                        check_Vv[jx] = new StatusMessage(StatusLevel.NotChecked, "");
                    }
                    else if (Math.Abs(_VvVector[jx]) < 2 * _perm_Vv5)
                    {
                        check_Vv[jx] = new StatusMessage(StatusLevel.Warning, "Vv " + LocalizedText.FailedLabel + " BGV C1. ");
                    }
                    else
                    {
                        check_Vv[jx] = new StatusMessage(StatusLevel.Critical, "Vv " + LocalizedText.FailedLabel + " DIN 18800. ");
                    }

                    check_Fv1[jx] = new StatusMessage(StatusLevel.Ok, "");
                    check_Fv2[jx] = new StatusMessage(StatusLevel.Ok, "");
                    check_SigmaT[jx] = new StatusMessage(StatusLevel.Ok, "");
                    check_Ffb[jx] = new StatusMessage(StatusLevel.Ok, "");
                    check_Fbb[jx] = new StatusMessage(StatusLevel.Ok, "");
                    check_SigmaBv[jx] = new StatusMessage(StatusLevel.Ok, "");
                    check_SigmaBh[jx] = new StatusMessage(StatusLevel.Ok, "");
                }
            }

            //DIN_18800_2
            string message;
            for (int jx = 0; jx < no; jx++)
            {
                // Joins the texts of all ten tests in a fixed order. Only Warning and Critical
                // results carry text, each ending in "BGV C1. " or "DIN 18800. ".
                message = check_Nh[jx].Text + check_Nv[jx].Text + check_Vv[jx].Text + check_Fv1[jx].Text + check_Fv2[jx].Text + check_SigmaT[jx].Text + check_Ffb[jx].Text + check_Fbb[jx].Text + check_SigmaBv[jx].Text + check_SigmaBh[jx].Text;

                check_DIN_18800_2[jx] = new StatusMessage(StatusLevel.NotChecked, "");

                if (check_Nh[jx].Level == StatusLevel.Warning ||
                   check_Nv[jx].Level == StatusLevel.Warning ||
                   check_Vv[jx].Level == StatusLevel.Warning ||
                   check_Fv1[jx].Level == StatusLevel.Warning ||
                   check_Fv2[jx].Level == StatusLevel.Warning ||
                   check_SigmaT[jx].Level == StatusLevel.Warning ||
                   check_Ffb[jx].Level == StatusLevel.Warning ||
                   check_Fbb[jx].Level == StatusLevel.Warning ||
                   check_SigmaBv[jx].Level == StatusLevel.Warning ||
                   check_SigmaBh[jx].Level == StatusLevel.Warning)
                {
                    check_DIN_18800_2[jx] = new StatusMessage(StatusLevel.Warning, LocalizedText.CabinetLabel + " " + (jx + 1) + ": " + message);
                }
                // Runs after the Warning test and overwrites its result, so one Critical test
                // makes the cabinet Critical even when others are only Warning.
                if (check_Nh[jx].Level == StatusLevel.Critical ||
                   check_Nv[jx].Level == StatusLevel.Critical ||
                   check_Vv[jx].Level == StatusLevel.Critical ||
                   check_Fv1[jx].Level == StatusLevel.Critical ||
                   check_Fv2[jx].Level == StatusLevel.Critical ||
                   check_SigmaT[jx].Level == StatusLevel.Critical ||
                   check_Ffb[jx].Level == StatusLevel.Critical ||
                   check_Fbb[jx].Level == StatusLevel.Critical ||
                   check_SigmaBv[jx].Level == StatusLevel.Critical ||
                   check_SigmaBh[jx].Level == StatusLevel.Critical)
                {
                    check_DIN_18800_2[jx] = new StatusMessage(StatusLevel.Critical, LocalizedText.CabinetLabel + " " + (jx + 1) + ": " + message);
                }
            }

            // Replaces the Ok set at the start. From here on, NotChecked means no cabinet has
            // raised anything so far.
            _check_Error = new StatusMessage(StatusLevel.NotChecked, "");

            for (int i = 0; i < no; i++)
            {
                // Levels only rise: the first Warning moves NotChecked to Warning, and any
                // Critical moves either level to Critical. For example, cabinets Warning,
                // Critical, Warning end Critical.
                if (check_DIN_18800_2[i].Level == StatusLevel.Warning && _check_Error.Level == StatusLevel.NotChecked)
                {
                    _check_Error = new StatusMessage(StatusLevel.Warning, "");
                }
                else if (check_DIN_18800_2[i].Level == StatusLevel.Critical)
                {
                    if (_check_Error.Level == StatusLevel.NotChecked || _check_Error.Level == StatusLevel.Warning)
                    {
                        _check_Error = new StatusMessage(StatusLevel.Critical, "");
                    }
                }
            }

            // The weight result can raise the level but never lower it. NotChecked takes its
            // Warning or Critical, while Warning takes only Critical; check_Promt_171 is applied
            // the same way below.
            if ((_check_Error.Level == StatusLevel.NotChecked && (check_Promt_48.Level == StatusLevel.Warning || check_Promt_48.Level == StatusLevel.Critical))
              || (_check_Error.Level == StatusLevel.Warning && check_Promt_48.Level == StatusLevel.Critical))
            {
                _check_Error.Level = check_Promt_48.Level;
            }
            if ((_check_Error.Level == StatusLevel.NotChecked && (check_Promt_171.Level == StatusLevel.Warning || check_Promt_171.Level == StatusLevel.Critical))
              || (_check_Error.Level == StatusLevel.Warning && check_Promt_171.Level == StatusLevel.Critical))
            {
                _check_Error.Level = check_Promt_171.Level;
            }

            check_Promt_195 = new StatusMessage(StatusLevel.Ok, "");
            // Primary-only suspension on a valid frame other than FFrame2 with a non-zero
            // OrientationOffset forces Critical, whatever the forces were.
            if (_enclosure.Session.Layout.Buffer.Sink.Snapshot.IsValid && _enclosure.Session.Layout.Buffer.Sink.Snapshot.Name != "FFrame2" && _enclosure.PinPointMode == PinPointMode.Primary && _enclosure.OrientationOffset != 0)
            {
                _check_Error.Level = StatusLevel.Critical;
                check_Promt_195.Level = StatusLevel.Critical;
                check_Promt_195.Text = LocalizedText.TiltAngleDifferenceWarning;
            }

            for (int i = 0; i < no; i++)
            {
                if (check_DIN_18800_2[i].Level == StatusLevel.Failed)
                {
                    _check_Error = new StatusMessage(StatusLevel.Failed, "");
                }
            }
        }

        #endregion //statics
        #region Eventmanagement
        /// <summary>
        /// Simple eventmanagement for library use
        /// </summary>
        internal event IVoidAction Finished
        {
            add
            {
                this.RedrawEvent += value;
            }
            remove
            {
                this.RedrawEvent -= value;
            }
        }

        #region Eventforwarding
        void OnStaticStatusUpdated()
        {
            // With no subscriber the update is simply dropped, and nothing is kept for handlers
            // added later.
            if (RedrawEvent != null)
            {
                RedrawEvent();
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Value type, so copies are independent. A list element must be replaced by index, as
        /// CheckMetricsOnEachBox does, while a field such as _check_Error can have Level or Text
        /// set directly.
        /// </summary>
        private struct StatusMessage
        {
            public StatusLevel Level;
            public string Text;

            public StatusMessage(StatusLevel Level, string Text = "")
            {
                this.Level = Level;
                this.Text = Text;
            }
        }

        /// <summary>
        /// Thrown by GetHinge for an unlisted or excluded combination. Recalc catches it and
        /// records Failed.
        /// </summary>
        private class CalculationException : Exception
        {
            public CalculationException() : base() { }
        }

        /// <summary>
        /// The numeric order of these values does not follow severity; all code compares levels by
        /// equality. NotChecked also marks a test that stayed within its limit.
        /// </summary>
        private enum StatusLevel
        {
            Ok,
            Failed,
            Critical,
            Warning,
            NotChecked
        }
    }
}
