/*
 * For each source activation, builds a list of summed band levels with one entry per filter delay
 * from the delay callback. Each entry first gets the band total of either the job configuration's
 * primary entry or the activation's Slots payload, chosen by the activation's Footer input state.
 * It then gets the band total of the activation's own source. The whole pass runs between Enter
 * and Exit on the change tracker.
 */
using System;
using System.Collections.Generic;

namespace BrivaTia
{
    internal static class AtomCluster
    {
        /// <summary>
        /// Returns one list per activation, in activation order; an empty activation array yields
        /// an empty outer list.
        /// </summary>
        internal static IList<IList<double>> GetContribution(ChangeTracker evaluation, IGroup[] sourceActivations, Func<int, Int32[]> initializeGetFilterDelays, Func<JobConfig> getCameraLoudness)
        {
            // The Exit in the finally block balances this Enter even when a callback or an index
            // lookup throws.
            evaluation.Enter();
            try
            {
                var cycleLoudness = new List<IList<double>>();
                for (var sourceActivationIndex = 0; sourceActivationIndex < sourceActivations.Length; sourceActivationIndex++)
                {
                    var filterDelays = initializeGetFilterDelays(sourceActivationIndex);
                    // Every entry starts at zero so the += steps below accumulate totals; its
                    // length equals the delay array's length.
                    var noise = new List<double>(new double[filterDelays.Length]);
                    cycleLoudness.Add(noise);

                    // Input-state sources take levels from the job configuration; every other
                    // state reads the activation's own Slots table.
                    switch (sourceActivations[sourceActivationIndex].Footer.Input)
                    {
                        case Side.Input:
                            Process(getCameraLoudness, filterDelays, noise);
                            break;
                        default:
                            Process(sourceActivations, filterDelays, sourceActivationIndex, noise);
                            break;
                    }
                    // Runs after the chosen Process branch, so both contributions add into the
                    // same entries.
                    Cloud(sourceActivations, sourceActivationIndex, filterDelays, noise);
                }
                return cycleLoudness;
            }
            finally
            {
                evaluation.Exit();
            }
        }

        private static void Process(Func<JobConfig> getCameraLoudness, IList<int> filterDelays, IList<double> noise)
        {
            for (var filterIndex = 0; filterIndex < filterDelays.Count; filterIndex++)
            {
                // The job configuration callback is invoked again for every filter delay, not once
                // per activation.
                var addition = getCameraLoudness().GetPrimary(filterDelays[filterIndex]);
                for (var frequencyBandIndex = 0; frequencyBandIndex < addition.Bands.Length; frequencyBandIndex++)
                {
                    // For bands with levels 1.5 and 2.0, the entry at filterIndex grows by 3.5.
                    noise[filterIndex] += addition.Bands[frequencyBandIndex].Level;
                }
            }
        }

        private static void Process(IGroup[] sourceActivations, IList<int> filterDelays, int sourceActivationIndex, IList<double> noise)
        {
            for (var filterIndex = 0; filterIndex < filterDelays.Count; filterIndex++)
            {
                // Each filter delay is used directly as an index into the activation's Slots
                // table.
                var addition = sourceActivations[sourceActivationIndex].Footer.Slots[filterDelays[filterIndex]].Payload;
                for (var frequencyBandIndex = 0; frequencyBandIndex < addition.Bands.Length; frequencyBandIndex++)
                {
                    noise[filterIndex] += addition.Bands[frequencyBandIndex].Level;
                }
            }
        }

        private static void Cloud(IList<IGroup> sourceActivations, int sourceActivationIndex, ICollection<int> filterDelays, IList<double> noise)
        {
            // The same source band total is added to every entry whatever the delay: two delays
            // and a band sum of 4 add 4 to both.
            var addition = sourceActivations[sourceActivationIndex].Source.Source;
            for (var filterIndex = 0; filterIndex < filterDelays.Count; filterIndex++)
            {
                for (var frequencyBandIndex = 0; frequencyBandIndex < addition.Bands.Length; frequencyBandIndex++)
                {
                    noise[filterIndex] += addition.Bands[frequencyBandIndex].Level;
                }
            }
        }
    }
}
