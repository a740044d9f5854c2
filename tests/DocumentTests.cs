using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using S4.SoundSources.DllInterfaceTypes;
using Xunit;

namespace BrivaTia.Tests
{
    /// <summary>
    /// The line-array document behind the plug-in, opened the way the plug-in opens it: a
    /// PinPointController on the shipped data file beside the plug-in assembly.
    /// </summary>
    public class DocumentTests
    {
        private static PinPointController Open()
        {
            string folder = Path.GetDirectoryName(typeof(PinPointController).Assembly.Location);
            return new PinPointController(Path.Combine(folder, "WelriZo-v2.gll"));
        }

        /// <summary>
        /// The tracker holds its subscriptions weakly: the caller keeps the binding.
        /// </summary>
        private static ContextBinding<T> Record<T>(ChangeTracker tracker, List<string> seen, string prefix) where T : class
        {
            ContextBinding<T> binding = tracker.CreateSubscription<T>();
            binding.PropertyChanged += changes => seen.AddRange(changes.Select(change => prefix + change.Item2.PropertyName));
            binding.Initialize();
            // A second call changes nothing.
            binding.Initialize();
            return binding;
        }

        private static void AssertSame(PositionVector expected, PositionVector actual)
        {
            for (int axis = 0; axis < 3; axis++)
            {
                Assert.Equal(expected[axis], actual[axis], 9);
            }
        }

        [Fact]
        public void LoadingHangsTheBoxesFromTheFlownFrameChainedByTheirSplayAngles()
        {
            PinPointController controller = Open();
            IStreamSource array = controller.Session.Layout;
            IStreamState boxes = array.Buffer;
            LabelEntry frame = controller.SessionLoader.Configuration[boxes.Sink.Snapshot.Name];
            Assert.True(frame.IsValid);
            Assert.True(boxes.Count > 1);
            Assert.Equal(boxes.Count, boxes.Results.Count);

            // Each box hangs at the end of the box above it and tilts down by its own splay angle.
            for (int index = 1; index < boxes.Count; index++)
            {
                IAnalysisResult above = boxes.Results[index - 1];
                IAnalysisResult box = boxes.Results[index];
                Assert.Equal(above.Levels[1] - box.Summary.Item2, box.Levels[1], 9);
                AssertSame(BoxCalculator.Einziel(above.Bands.Start, above.Peak, above.Levels), box.Peak);
            }

            // Weight and centre of mass of the frame (taken at the middle of its pin points) and
            // the boxes, with the weights the library gives them.
            List<LoadPoint> pins = frame.Entries.ToList();
            double weight = frame.Weight;
            PositionVector moment = new PositionVector(0, 0, 0);
            for (int pin = 0; pin < pins.Count; pin++)
            {
                moment = moment + array.GetBlock(pin) * (frame.Weight / pins.Count);
            }
            foreach (IAnalysisResult box in boxes.Results)
            {
                double boxWeight = controller.SessionLoader.SoundSources[box.Bands.Name].Width;
                weight += boxWeight;
                moment = moment + box.Minimum * boxWeight;
            }
            Assert.Equal(weight, boxes.Scale, 9);
            AssertSame(moment * (1.0 / weight), array.Samples);

            // A flown frame starts with the tilt snapped onto the nearest pin point, where the
            // array hangs still: its centre of mass straight below that pin point.
            Assert.Equal(PinPointMode.Secondary, controller.PinPointMode);
            Assert.Equal(array.FindIndex(array.Response[1]), controller.PrimaryPinPointIndex);
            Assert.Equal(-1, controller.SecondaryPinPointIndex);
            Assert.Equal(array.GetSample(controller.PrimaryPinPointIndex), array.Response[1], 9);
            Assert.Equal(array.GetBlock(controller.PrimaryPinPointIndex)[1], array.Samples[1], 9);
        }

        [Fact]
        public void CommandsChangeTheModelAndNotifyTheSubscribers()
        {
            PinPointController controller = Open();
            ChangeTracker tracker = controller.CommandChannel;
            IStreamSource array = controller.Session.Layout;
            IStreamState boxes = array.Buffer;
            byte[] loaded = array.Raw;
            List<Tuple<string, double, string, double>> loadedBoxes = boxes.Results.Select(box => Tuple.Create(box.Bands.Name, box.Summary.Item2, box.Spectrum.Header.Short, box.Average)).ToList();
            List<string> seen = new List<string>();
            object[] bindings = { Record<IStreamSource>(tracker, seen, "array:"), Record<IStreamState>(tracker, seen, "boxes:"), Record<IObservable>(tracker, seen, "frame:"), Record<IAnalysisResult>(tracker, seen, "box:") };
            controller.PropertyChanged += (sender, e) => seen.Add("controller:" + e.PropertyName);

            PositionVector lastBox = boxes.Results[boxes.Count - 1].Peak;
            tracker.ExecuteChange(array.AddPeak(new PositionVector(1, 2, 3)));
            AssertSame(new PositionVector(1, 2, 3), array.Curve);
            AssertSame(lastBox + new PositionVector(1, 2, 3), boxes.Results[boxes.Count - 1].Peak);
            Assert.Contains("array:Position", seen);
            Assert.Contains("box:PositionInSoundsystemCoordinates", seen);

            // A vertical change turns the array and its boxes.
            seen.Clear();
            double tilt = array.Response[1] + 0.05;
            tracker.ExecuteChange(array.AddLevel(new AngleVector(0, tilt, 0)));
            Assert.Equal(tilt, array.Response[1], 12);
            Assert.Contains("array:Orientation", seen);
            Assert.Contains("box:OrientationInSoundsystemCoordinates", seen);

            seen.Clear();
            double weight = boxes.Scale;
            double lastWeight = boxes.Results[boxes.Count - 1].Bands.Width;
            int count = boxes.Count - 1;
            // A refused step leaves the tracker ready for the next one.
            Assert.Throws<ArgumentOutOfRangeException>(() => tracker.ExecuteChange(boxes.Advance(0)));
            tracker.ExecuteChange(boxes.Advance(count));
            Assert.Equal(count, boxes.Count);
            Assert.Equal(weight - lastWeight, boxes.Scale, 9);
            Assert.Contains("boxes:NumberOfBoxes", seen);
            Assert.Contains("array:XglcConfig", seen);

            seen.Clear();
            IAnalysisResult second = boxes.Results[1];
            double oldSplay = second.Summary.Item2;
            Tuple<string, double> splay = second.Series.First(angle => angle.Item2 != oldSplay);
            double thirdTilt = boxes.Results[2].Levels[1];
            tracker.ExecuteChange(second.AddSummary(splay));
            Assert.Equal(splay, boxes.Results[1].Summary);
            Assert.Equal(thirdTilt - (splay.Item2 - oldSplay), boxes.Results[2].Levels[1], 9);
            Assert.Contains("box:SplayAngleRad", seen);

            seen.Clear();
            IAnalysisResult first = boxes.Results[0];
            IBand otherType = first.BandMap.Values.First(type => type.Name != first.Bands.Name);
            List<IDescribable> attached = new List<IDescribable>();
            ((SoundSource)first).RecordsAdded += (parent, children) => attached.AddRange(children);
            tracker.ExecuteChange(first.AddBand(otherType));
            Assert.Equal(otherType.Name, boxes.Results[0].Bands.Name);
            Assert.Contains("box:BoxTypeDefinition", seen);
            // The new component is announced once.
            Assert.Single(attached);

            seen.Clear();
            controller.SetChannelValue(0, -3);
            Assert.Equal(-3, controller.GetChannelValue(0));
            Assert.Contains("box:Gain", seen);

            // A stacked frame has no pin points.
            seen.Clear();
            LabelEntry stacked = controller.SessionLoader.Configuration.Values.First(frame => !frame.IsValid);
            tracker.ExecuteChange(boxes.Sink.Observe(stacked));
            Assert.Equal(stacked.Name, boxes.Sink.Snapshot.Name);
            Assert.Equal(PinPointMode.None, controller.PinPointMode);
            Assert.Equal(-1, controller.PrimaryPinPointIndex);
            Assert.Contains("frame:FrameTypeDefinition", seen);
            Assert.Contains("boxes:Frame", seen);
            Assert.Contains("controller:PinPointMode", seen);

            // A box that may not follow the new type above it takes the first type that may.
            tracker.ExecuteChange(boxes.Sink.Observe(controller.SessionLoader.Configuration["FFrame1"]));
            tracker.ExecuteChange(boxes.Results[0].AddBand(boxes.Results[0].BandMap["key_5B"]));
            tracker.ExecuteChange(boxes.Results[1].AddBand(boxes.Results[1].BandMap["key_5B"]));
            tracker.ExecuteChange(boxes.Results[0].AddBand(boxes.Results[0].BandMap["key_5W"]));
            Assert.Equal("key_5W", boxes.Results[1].Bands.Name);

            // The configuration read at loading, applied again, gives back the loaded layout.
            controller.ApplyPinPointData(loaded);
            Assert.True(boxes.Sink.Snapshot.IsValid);
            Assert.Equal(PinPointMode.Primary, controller.PinPointMode);
            Assert.Equal(loadedBoxes, boxes.Results.Select(box => Tuple.Create(box.Bands.Name, box.Summary.Item2, box.Spectrum.Header.Short, box.Average)).ToList());
            Assert.Equal(loaded, array.Raw);
            GC.KeepAlive(bindings);
        }

        [Fact]
        public void StatesWithoutTheirKeysOrUnreadableConfigurationsKeepTheLayout()
        {
            PinPointController controller = Open();
            IStreamSource array = controller.Session.Layout;
            byte[] loaded = array.Raw;

            // Missing keys give an empty label, mode None, no pin points and no configuration.
            controller.RestoreConfiguration(new byte[0]);
            Assert.Equal("", controller.Label);
            Assert.Equal(PinPointMode.None, controller.PinPointMode);
            Assert.Equal(-1, controller.PrimaryPinPointIndex);
            Assert.Equal(-1, controller.SecondaryPinPointIndex);
            Assert.Equal(loaded, array.Raw);

            controller.ApplyPinPointData(new byte[] { 1, 2, 3 });
            Assert.Equal(loaded, array.Raw);
        }

        [Fact]
        public void PinPointIndicesSelectAndSnapTheTilt()
        {
            PinPointController controller = Open();
            IStreamSource array = controller.Session.Layout;
            int pins = array.Buffer.Sink.Snapshot.Entries.Count();
            Assert.True(pins > 2);
            List<string> seen = new List<string>();
            controller.PropertyChanged += (sender, e) => seen.Add(e.PropertyName);

            // Secondary: a chosen primary pin point takes the tilt with it.
            int primary = (controller.PrimaryPinPointIndex + 1) % pins;
            controller.PrimaryPinPointIndex = primary;
            Assert.Equal(primary, controller.PrimaryPinPointIndex);
            Assert.Equal(array.GetSample(primary), array.Response[1], 12);
            Assert.Equal(new[] { "Orientation", "PinPoints" }, seen);

            // A secondary pin point hangs the array from two points and leaves the tilt alone;
            // clearing it snaps again onto the primary one.
            int secondary = (primary + 1) % pins;
            controller.SecondaryPinPointIndex = secondary;
            Assert.Equal(PinPointMode.Both, controller.PinPointMode);
            Assert.Equal(secondary, controller.SecondaryPinPointIndex);
            Assert.Equal(array.GetSample(primary), array.Response[1], 12);
            controller.SecondaryPinPointIndex = -1;
            Assert.Equal(PinPointMode.Secondary, controller.PinPointMode);
            Assert.Equal(-1, controller.SecondaryPinPointIndex);
            Assert.Equal(primary, controller.PrimaryPinPointIndex);

            // Primary: the tilt is free, the index follows the nearest pin point and a chosen one
            // is not kept; the offset is the distance from that pin point.
            controller.SetPinPointMode(PinPointMode.Primary);
            double tilt = (array.GetSample(0) * 2 + array.GetSample(1)) / 3;
            controller.CommandChannel.ExecuteChange(array.AddLevel(new AngleVector(0, tilt, 0)));
            controller.PrimaryPinPointIndex = Enumerable.Range(0, pins).First(pin => pin != controller.PrimaryPinPointIndex && pin != array.FindIndex(tilt));
            Assert.Equal(PinPointMode.Primary, controller.PinPointMode);
            Assert.Equal(array.FindIndex(tilt), controller.PrimaryPinPointIndex);
            Assert.Equal(tilt - array.GetSample(controller.PrimaryPinPointIndex), controller.OrientationOffset, 12);
            Assert.Equal(tilt, array.Response[1], 12);

            // Back to Secondary: the tilt snaps onto the nearest pin point.
            int nearest = Enumerable.Range(0, pins).OrderBy(pin => Math.Abs(array.GetSample(pin) - tilt)).First();
            controller.SetPinPointMode(PinPointMode.Secondary);
            Assert.Equal(nearest, controller.PrimaryPinPointIndex);
            Assert.Equal(array.GetSample(nearest), array.Response[1], 12);
            Assert.Equal(0, controller.OrientationOffset, 12);
        }

        [Fact]
        public void StaticsPassWithinTheLimitsAndFailForABrokenLoadLimit()
        {
            PinPointController controller = Open();
            IStreamSource array = controller.Session.Layout;
            IList<Message> messages = controller.AllMessages;
            Assert.DoesNotContain(messages, message => message.Type == MessageType.Error);
            Assert.Contains(messages, message => message.Category == "Statics-Calculation" && message.Text == LocalizedText.BgvC1PassedMessage);
            Assert.Contains(messages, message => message.Category == "Statics-Calculation" && message.Text == LocalizedText.Din18800PassedMessage);
            Assert.DoesNotContain(messages, message => message.Category == "gll Limit");

            // Hung from the first two pin points and tilted until its centre of mass lies below
            // the last one, the array is no longer carried between its two suspension points.
            int last = array.Buffer.Sink.Snapshot.Entries.Count() - 1;
            controller.PrimaryPinPointIndex = 0;
            controller.SecondaryPinPointIndex = 1;
            controller.CommandChannel.ExecuteChange(array.AddLevel(new AngleVector(0, array.GetSample(last), 0)));
            Assert.Equal(PinPointMode.Both, controller.PinPointMode);
            messages = controller.AllMessages;
            Assert.Contains(messages, message => message.Type == MessageType.Error && message.Text == LocalizedText.BgvC1FailedMessage);
            Assert.Contains(messages, message => message.Type == MessageType.Error && message.Text == LocalizedText.Din18800FailedMessage);
            Assert.Contains(messages, message => message.Type == MessageType.Warning && message.Text == LocalizedText.CenterOfMassOutsideSuspensionWarning);

            // A bass box hung at -10° from the flown five frame is calculated too.
            PinPointController flown = Open();
            IStreamState boxes = flown.Session.Layout.Buffer;
            flown.CommandChannel.ExecuteChange(boxes.Sink.Observe(flown.SessionLoader.Configuration["FFrame1"]));
            flown.CommandChannel.ExecuteChange(boxes.Results[0].AddBand(boxes.Results[0].BandMap["key_5B"]));
            flown.CommandChannel.ExecuteChange(boxes.Results[0].AddSummary(boxes.Results[0].Series.Single(splay => splay.Item1 == "-10°")));
            messages = flown.AllMessages;
            Assert.Contains(messages, message => message.Category == "Statics-Calculation" && message.Text == LocalizedText.BgvC1PassedMessage);
            Assert.Contains(messages, message => message.Category == "Statics-Calculation" && message.Text == LocalizedText.Din18800PassedMessage);

            // A top box hangs below a top box in one of three pin holes, one for every third splay;
            // within a hole the hinge angle rises as the splay opens.
            MethodInfo hinge = typeof(StaticsCalculator).GetMethod("GetHinge", BindingFlags.NonPublic | BindingFlags.Static);
            Func<int, double> angle = splay => ((Tuple<double, double>)hinge.Invoke(null, new object[] { "key_5W", "key_5W", splay + "°" })).Item1;
            for (int splay = 0; splay + 3 <= 15; splay++)
                Assert.True(angle(splay + 3) > angle(splay), splay + "° to " + (splay + 3) + "°");
        }

        [Fact]
        public void BrokenLibraryLimitsAppearInTheMessageList()
        {
            PinPointController controller = Open();
            IStreamState boxes = controller.Session.Layout.Buffer;
            LabelEntry frame = controller.SessionLoader.Configuration.Values.First(entry => entry.Lookup.Count > 0);
            controller.CommandChannel.ExecuteChange(boxes.Sink.Observe(frame));
            string limited = frame.Lookup.Keys.First();
            AngleLimit limit = frame.Lookup[limited];
            for (int index = 0; index < boxes.Count && boxes.Results.Count(box => box.Bands.Name == limited) <= limit.Value; index++)
            {
                IAnalysisResult box = boxes.Results[index];
                if (box.Bands.Name != limited && box.BandMap.ContainsKey(limited))
                {
                    controller.CommandChannel.ExecuteChange(box.AddBand(box.BandMap[limited]));
                }
            }
            Message broken = Assert.Single(controller.AllMessages, message => message.Category == "gll Limit");
            Assert.Equal(MessageType.Warning, broken.Type);
            Assert.Contains(limited, broken.Text);
            Assert.Equal(boxes.Pairs.Single().Item2.Describe(), broken.Text);
        }

        [Fact]
        public void FilterPresetsAreWrittenToEachCabinetAndReadBack()
        {
            PinPointController controller = Open();
            IStreamState boxes = controller.Session.Layout.Buffer;
            CabinetFilterSettings filters = controller.PinPointCollection;
            Assert.All(boxes.Results, box => Assert.StartsWith("10FR", box.Spectrum.Header.Short));

            filters.LowCutFiltersEnabled = true;
            filters.SetStraightAt(1, true);
            Assert.All(boxes.Results, box => Assert.StartsWith("10LC", box.Spectrum.Header.Short));
            Assert.EndsWith(" + 10-STRAI", boxes.Results[1].Spectrum.Header.Short);
            Assert.Empty(filters.Messages);

            // The presets travel in the plug-in's configuration and are read back from the
            // cabinets by another controller.
            PinPointController restored = Open();
            Assert.False(restored.PinPointCollection.LowCutFiltersEnabled);
            restored.RestoreConfiguration(controller.SerializeConfiguration());
            Assert.True(restored.PinPointCollection.LowCutFiltersEnabled);
            Assert.True(restored.PinPointCollection.IsStraightAt(1));
            Assert.False(restored.PinPointCollection.IsStraightAt(0));
            Assert.Equal(boxes.Results.Select(box => box.Spectrum.Header.Short), restored.Session.Layout.Buffer.Results.Select(box => box.Spectrum.Header.Short));
        }
    }
}
