/*
 * Supplies the program's user-facing texts (labels, pass/fail results, warnings and hints) in
 * German or English, chosen by one shared static field. SetCulture maps a culture name to a
 * Priority value and stores it in currentLanguage. Every property getter switches on that field
 * each time it is read and returns the German text for Priority.Low and the English text for any
 * other value. Because the language is read at each access, SetCulture has to run before texts are
 * fetched, and strings already handed out keep the language that was active when they were read.
 */
using System;

namespace BrivaTia
{
    internal static class LocalizedText
    {
        /// <summary>
        /// Shared by every getter and written only by SetCulture. Before the first SetCulture call
        /// it holds the enum's zero value, so the getters give German text then only if that zero
        /// value is Priority.Low.
        /// </summary>
        static Priority currentLanguage;

        /// <summary>
        /// Priority.Low is the only case that any getter in this class handles. The values that
        /// SetCulture stores for it-IT, es-ES, fr-FR, pt-PT and unknown cultures therefore all
        /// reach the default branch and get the English text.
        /// </summary>
        internal static string SystemParametersLabel
        {
            get
            {
                switch (currentLanguage)
                {
                    case Priority.Low:
                        return "Systemparameter:";
                    default:
                        return "System Parameters";
                }
            }
        }

        /// <summary>
        /// Same pattern as the getters below: German for Priority.Low and English for everything
        /// else, with the trailing colon kept in both variants.
        /// </summary>
        internal static string ModelLabel
        {
            get
            {
                switch (currentLanguage)
                {
                    case Priority.Low:
                        return "Modell:";
                    default:
                        return "Model:";
                }
            }
        }

        internal static string LabelCaption
        {
            get
            {
                switch (currentLanguage)
                {
                    case Priority.Low:
                        return "Bezeichnung:";
                    default:
                        return "Label:";
                }
            }
        }

        /// <summary>
        /// Both variants keep the doubled ampersand, so whatever displays this text treats the
        /// German and the English string the same way.
        /// </summary>
        internal static string PositionOrientationLabel
        {
            get
            {
                switch (currentLanguage)
                {
                    case Priority.Low:
                        return "Position && Orientierung:";
                    default:
                        return "Position && Orientation";
                }
            }
        }

        /// <summary>
        /// The switch has only a default branch, so this label is identical in every language.
        /// Translating it would take a case Priority.Low placed before the default.
        /// </summary>
        internal static string VerticalAngleLabel
        {
            get
            {
                switch (currentLanguage)
                {
                    default:
                        return "Ver. [°]:";
                }
            }
        }

        /// <summary>
        /// Same single-branch switch as VerticalAngleLabel, so the text does not change with
        /// currentLanguage.
        /// </summary>
        internal static string HorizontalAngleLabel
        {
            get
            {
                switch (currentLanguage)
                {
                    default:
                        return "Hor. [°]:";
                }
            }
        }

        /// <summary>
        /// Neither variant ends with a colon, unlike most labels here.
        /// </summary>
        internal static string HeightLimitLabel
        {
            get
            {
                switch (currentLanguage)
                {
                    case Priority.Low:
                        return "Höhenbegrenzung";
                    default:
                        return "Height Limit";
                }
            }
        }

        /// <summary>
        /// The German text ends with a colon and the English one does not, so a layout that depends
        /// on the colon sees a difference between languages.
        /// </summary>
        internal static string RiggingLabel
        {
            get
            {
                switch (currentLanguage)
                {
                    case Priority.Low:
                        return "Rigging:";
                    default:
                        return "Rigging";
                }
            }
        }

        /// <summary>
        /// Language-independent, like VerticalAngleLabel and PinpointLabel.
        /// </summary>
        internal static string SetupLabel
        {
            get
            {
                switch (currentLanguage)
                {
                    default:
                        return "Setup:";
                }
            }
        }

        internal static string BoxCountLabel
        {
            get
            {
                switch (currentLanguage)
                {
                    case Priority.Low:
                        return "Boxanzahl:";
                    default:
                        return "Box Count:";
                }
            }
        }

        internal static string WeightLabel
        {
            get
            {
                switch (currentLanguage)
                {
                    case Priority.Low:
                        return "Gewicht:";
                    default:
                        return "Weight:";
                }
            }
        }

        /// <summary>
        /// Returns the same word in every language. AlignStandAdapterHint and
        /// TiltAngleDifferenceWarning quote this word in both of their variants.
        /// </summary>
        internal static string PinpointLabel
        {
            get
            {
                switch (currentLanguage)
                {
                    default:
                        return "Pinpoint:";
                }
            }
        }

        /// <summary>
        /// The German variant is the single word "Filter", so the two languages differ in length
        /// here.
        /// </summary>
        internal static string FilterSettingsLabel
        {
            get
            {
                switch (currentLanguage)
                {
                    case Priority.Low:
                        return "Filter";
                    default:
                        return "Filter Settings";
                }
            }
        }

        internal static string CabinetLabel
        {
            get
            {
                switch (currentLanguage)
                {
                    case Priority.Low:
                        return "Box";
                    default:
                        return "Cabinet";
                }
            }
        }

        internal static string AngleLabel
        {
            get
            {
                switch (currentLanguage)
                {
                    case Priority.Low:
                        return "Winkel";
                    default:
                        return "Angle";
                }
            }
        }

        internal static string UseLowCutFiltersLabel
        {
            get
            {
                switch (currentLanguage)
                {
                    case Priority.Low:
                        return "Low-Cut Filter verwenden";
                    default:
                        return "Use Low-Cut Filters";
                }
            }
        }

        /// <summary>
        /// A full sentence ending with a period in both languages, unlike the short labels above.
        /// </summary>
        internal static string NoLowShelfMessage
        {
            get
            {
                switch (currentLanguage)
                {
                    case Priority.Low:
                        return "Kein Low-Shelf Filter in Verwendung.";
                    default:
                        return "No Low-Shelf used.";
                }
            }
        }

        internal static string ErrorsAndWarningsLabel
        {
            get
            {
                switch (currentLanguage)
                {
                    case Priority.Low:
                        return "Fehler && Warnungen";
                    default:
                        return "Errors && Warnings";
                }
            }
        }

        /// <summary>
        /// Paired with BgvC1FailedMessage to report the outcome of one check. In the failure text,
        /// the German variant ends with an exclamation mark and the English variant has no closing
        /// punctuation.
        /// </summary>
        internal static string BgvC1PassedMessage
        {
            get
            {
                switch (currentLanguage)
                {
                    case Priority.Low:
                        return "BGV C1 bestanden.";
                    default:
                        return "BGV C1 passed.";
                }
            }
        }

        internal static string BgvC1FailedMessage
        {
            get
            {
                switch (currentLanguage)
                {
                    case Priority.Low:
                        return "BGV C1 verletzt!";
                    default:
                        return "BGV C1 failed";
                }
            }
        }

        /// <summary>
        /// Paired with Din18800FailedMessage in the same way as the BgvC1 pair, with the same
        /// punctuation difference in the failure text.
        /// </summary>
        internal static string Din18800PassedMessage
        {
            get
            {
                switch (currentLanguage)
                {
                    case Priority.Low:
                        return "DIN 18800 bestanden.";
                    default:
                        return "DIN 18800 passed.";
                }
            }
        }

        internal static string Din18800FailedMessage
        {
            get
            {
                switch (currentLanguage)
                {
                    case Priority.Low:
                        return "DIN 18800 verletzt!";
                    default:
                        return "DIN 18800 failed";
                }
            }
        }

        /// <summary>
        /// Just the word, with no punctuation in either variant.
        /// </summary>
        internal static string FailedLabel
        {
            get
            {
                switch (currentLanguage)
                {
                    case Priority.Low:
                        return "verletzt";
                    default:
                        return "failed";
                }
            }
        }

        /// <summary>
        /// Longer form of SecureAgainstTippingShortWarning. It additionally names stabilizers;
        /// otherwise the two texts have the same wording.
        /// </summary>
        internal static string SecureAgainstTippingWarning
        {
            get
            {
                switch (currentLanguage)
                {
                    case Priority.Low:
                        return "Gegen Kippen sichern! Optionale Ausleger, Zurrgurte oder Bühnengewichte verwenden.";
                    default:
                        return "Secure against tipping! Use optional stabilizers, lashing straps or weights.";
                }
            }
        }

        internal static string SecureAgainstTippingShortWarning
        {
            get
            {
                switch (currentLanguage)
                {
                    case Priority.Low:
                        return "Gegen Kippen sichern! Optional Zurrgurte oder Bühnengewichte verwenden.";
                    default:
                        return "Secure against tipping! Use optional lashing straps or weights.";
                }
            }
        }

        /// <summary>
        /// Both variants quote the field name with a low opening mark „ and a closing “, and the
        /// quoted word is the text that PinpointLabel returns.
        /// </summary>
        internal static string AlignStandAdapterHint
        {
            get
            {
                switch (currentLanguage)
                {
                    case Priority.Low:
                        return "Positionieren Sie die Stativhülse unmittelbar unter dem Schwerpunkt des Systems (Die richtige Position ist im Feld „Pinpoint“ angegeben).";
                    default:
                        return "Align the stand adapter so that it is in line with the array's center of gravity. (The Position is shown in the field „Pinpoint“).";
                }
            }
        }

        /// <summary>
        /// Ends with a space in both languages, as ReduceSplayAngleWarning and ReduceAlphaWarning
        /// do, so a string appended directly after it stays separated by a space.
        /// </summary>
        internal static string ReduceCabinetCountWarning
        {
            get
            {
                switch (currentLanguage)
                {
                    case Priority.Low:
                        return "Reduzierung der Boxenanzahl notwendig. ";
                    default:
                        return "Reduce Number of Cabinets. ";
                }
            }
        }

        /// <summary>
        /// The English text has no period before its trailing space, while the German text does.
        /// </summary>
        internal static string ReduceSplayAngleWarning
        {
            get
            {
                switch (currentLanguage)
                {
                    case Priority.Low:
                        return "Reduzierung der Winkelung der untersten Box notwendig. ";
                    default:
                        return "Reduce Splay Angle of lowest Cabinet ";
                }
            }
        }

        /// <summary>
        /// "Alpha(1)" appears unchanged in both languages; only the verb is translated.
        /// </summary>
        internal static string ReduceAlphaWarning
        {
            get
            {
                switch (currentLanguage)
                {
                    case Priority.Low:
                        return "Alpha(1) reduzieren. ";
                    default:
                        return "Reduce Alpha(1). ";
                }
            }
        }

        internal static string WeightPinpointLabel
        {
            get
            {
                switch (currentLanguage)
                {
                    case Priority.Low:
                        return "Last Pinpoint";
                    default:
                        return "Weight Pinpoint";
                }
            }
        }

        internal static string CenterOfMassOutsideSuspensionWarning
        {
            get
            {
                switch (currentLanguage)
                {
                    case Priority.Low:
                        return "Der Schwerpunkt liegt außerhalb der Aufhängung.";
                    default:
                        return "Center of Mass lies outside the Suspension.";
                }
            }
        }

        /// <summary>
        /// Both variants tell the reader to choose the Pinpoint option, using the same word that
        /// PinpointLabel shows.
        /// </summary>
        internal static string TiltAngleDifferenceWarning
        {
            get
            {
                switch (currentLanguage)
                {
                    case Priority.Low:
                        return "Das System hängt sich real anders als in der Simulation! Zur Korrektur bitte Pinpoint wählen.";
                    default:
                        return "The system's real tilt angle differs from the one in the simulation. Please select 'Pinpoint' for correction.";
                }
            }
        }

        internal static string LinkToFrameLabel
        {
            get
            {
                switch (currentLanguage)
                {
                    case Priority.Low:
                        return "Verbinder zum Rahmen:";
                    default:
                        return "Link to Frame:";
                }
            }
        }

        internal static string LinkBassToTopLabel
        {
            get
            {
                switch (currentLanguage)
                {
                    case Priority.Low:
                        return "Verbinder zwischen Bass und Top:";
                    default:
                        return "Link Bass to Top:";
                }
            }
        }

        /// <summary>
        /// This warning and the next one differ only in the frame link they name. Both follow the
        /// Low/default split.
        /// </summary>
        internal static string UseSequenza5FrameLinkWarning
        {
            get
            {
                switch (currentLanguage)
                {
                    case Priority.Low:
                        return "Sequenza 5 Rahmen-Verbinder verwenden!";
                    default:
                        return "Use Sequenza 5 Frame Link!";
                }
            }
        }

        internal static string UseSequenza10FrameLinkWarning
        {
            get
            {
                switch (currentLanguage)
                {
                    case Priority.Low:
                        return "Sequenza 10 Rahmen-Verbinder verwenden!";
                    default:
                        return "Use Sequenza 10 Frame Link!";
                }
            }
        }

        /// <summary>
        /// Names a separate tool for the statics check, and the tool's name is the same in both
        /// variants.
        /// </summary>
        internal static string UseConSequenzaPlusWarning
        {
            get
            {
                switch (currentLanguage)
                {
                    case Priority.Low:
                        return "Bitte verwenden Sie Con:Sequenza+ zum Nachweis der Statik!";
                    default:
                        return "Please use Con:Sequenza+ to verify Statics!";
                }
            }
        }

        /// <summary>
        /// Maps a culture name to a Priority value. ToLowerInvariant makes the match
        /// case-insensitive, but otherwise the name must match exactly: "DE-de" becomes "de-de" and
        /// selects Priority.Low (German), while "de" or "de-AT" fall to the default and select
        /// Priority.Lowest (English). A null argument throws NullReferenceException at
        /// ToLowerInvariant and leaves currentLanguage unchanged.
        /// </summary>
        internal static void SetCulture(string culture)
        {
            switch (culture.ToLowerInvariant())
            {
                // This is the only mapping whose stored value the getters tell apart from the
                // rest.
                case "de-de":
                    currentLanguage = Priority.Low;
                    return;
                // Traced example: "it-IT" becomes "it-it" and stores Priority.Normal. ModelLabel
                // has no case for Normal, so it returns "Model:", the same text that
                // Priority.Lowest gives. The same holds for the es-ES, fr-FR and pt-PT branches
                // below.
                case "it-it":
                    currentLanguage = Priority.Normal;
                    return;
                case "es-es":
                    currentLanguage = Priority.High;
                    return;
                case "fr-fr":
                    currentLanguage = Priority.Higher;
                    return;
                case "pt-pt":
                    currentLanguage = Priority.Highest;
                    return;
                // Any culture not listed lands here and replaces an earlier German choice with
                // Priority.Lowest, so calling SetCulture again always overwrites the previous
                // language.
                default:
                    currentLanguage = Priority.Lowest;
                    return;
            }
        }
    }
}
