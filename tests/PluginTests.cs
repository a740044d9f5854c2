using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using S4.SoundSources.DllInterfaceTypes;
using Xunit;
using Message = S4.SoundSources.DllInterfaceTypes.Message;

namespace BrivaTia.Tests
{
    /// <summary>
    /// The host's jobs through GllSoundSource, on the data file shipped beside the plug-in assembly.
    /// </summary>
    [Collection("host")]
    public class PluginTests
    {
        /// <summary>
        /// Lets a test change the unit system and raise its event the way a host does.
        /// </summary>
        private class HostConfiguration : ICommonGuiConfiguration
        {
            public UnitSystem ActiveUnitSystem { get; set; }

            public event ActiveUnitSystemChangedEvent ActiveUnitSystemChanged;

            public void Switch(UnitSystem system)
            {
                ActiveUnitSystem = system;
                // Raised only while someone is subscribed; after DetachCommonConfiguration a
                // switch must reach nothing.
                if (ActiveUnitSystemChanged != null) ActiveUnitSystemChanged();
            }
        }

        /// <summary>
        /// The array's own coordinates, before the mapping to host axes.
        /// </summary>
        private static PositionVector Internal(GllSoundSource source)
        {
            return GllOf(source).Session.Layout.Curve;
        }

        private static PinPointController GllOf(GllSoundSource source)
        {
            return (PinPointController)typeof(GllSoundSource).GetField("Gll", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(source);
        }

        [Fact]
        public void ConstructionLoadsTheDataFileBesideThePluginAndThrowsWithoutIt()
        {
            var source = new GllSoundSource();
            var file = source.GetGllFileName();
            // The data file is looked up beside the plug-in assembly, not in the working
            // directory.
            Assert.Equal(Path.GetDirectoryName(typeof(GllSoundSource).Assembly.Location), Path.GetDirectoryName(file));
            Assert.Equal("WelriZo-v2.gll", Path.GetFileName(file));
            Assert.True(source.GetMouseHandleCount() > 0);
            Assert.False(string.IsNullOrEmpty(source.Label));

            // The same plug-in in a folder without the data file, loaded as a host loads it.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "plugin-" + Guid.NewGuid().ToString("N"))).FullName;
            // Only the two assemblies are copied, so the data file is the one thing missing.
            foreach (var name in new[] { "BrivaTia.dll", "HostStubs.dll" })
            {
                File.Copy(Path.Combine(Path.GetDirectoryName(typeof(GllSoundSource).Assembly.Location), name), Path.Combine(folder, name));
            }

            // With ApplicationBase at the folder, the plug-in resolves its assemblies there. The
            // domain can be unloaded before the folder is deleted.
            var domain = AppDomain.CreateDomain("bare plug-in", null, new AppDomainSetup { ApplicationBase = folder });
            try
            {
                // CreateInstanceFrom wraps the constructor's exception in a
                // TargetInvocationException, so the message is read from the inner one.
                var error = Assert.Throws<TargetInvocationException>(() => domain.CreateInstanceFrom(Path.Combine(folder, "BrivaTia.dll"), "BrivaTia.GllSoundSource"));
                Assert.Equal("gll file missing.", error.InnerException.Message);
            }
            finally
            {
                // Unload first so the domain no longer holds the copied assemblies when the folder
                // is removed.
                AppDomain.Unload(domain);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void LabelPositionAndOrientationRaiseTheirEventsInTheHostAxes()
        {
            var source = new GllSoundSource();
            var events = new List<string>();
            source.LabelChanged += (s, e) => events.Add("label " + e.Label);
            source.PositionChanged += (s, e) => events.Add(string.Format(CultureInfo.InvariantCulture, "position {0} {1} {2}", e.X, e.Y, e.Z));
            source.OrientationChanged += (s, e) => events.Add(string.Format(CultureInfo.InvariantCulture, "orientation {0} {1} {2}", e.HorRadians, e.VerRadians, e.RotRadians));

            source.Label = "Stage left";
            Assert.Equal("Stage left", source.Label);

            // external (-2, 1, 3) is internal (1, 2, 3), and back
            source.SetPosition(-2, 1, 3);
            // Internal = (host Y, -host X, host Z): (-2, 1, 3) becomes (1, 2, 3).
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, new[] { Internal(source)[0], Internal(source)[1], Internal(source)[2] });
            double x, y, z;
            source.GetPosition(out x, out y, out z);
            Assert.Equal(new[] { -2.0, 1.0, 3.0 }, new[] { x, y, z });

            // A change of the vertical angle frees the tilt from the pin point it was snapped onto.
            Assert.Equal(PinPointMode.Secondary, source.PinPointModusAndIndicees.Item1);
            source.SetOrientation(0.25, -0.05, 0);
            source.GetOrientation(out x, out y, out z);
            Assert.Equal(new[] { 0.25, -0.05, 0.0 }, new[] { x, y, z });
            Assert.Equal(PinPointMode.Primary, source.PinPointModusAndIndicees.Item1);
            Assert.Equal(GllOf(source).Session.Layout.FindIndex(-0.05), source.PinPointModusAndIndicees.Item2);
            // -1 as the secondary index, with Primary at the pin point matching -0.05 rad.
            Assert.Equal(-1, source.PinPointModusAndIndicees.Item3);

            Assert.Equal(new[] { "label Stage left", "position -2 1 3", "orientation 0.25 -0.05 0" }, events);

            // The same vertical angle again, up to a rounding below 1E-06 rad, leaves the mode alone.
            source.PinPointModusAndIndicees = Tuple.Create(PinPointMode.Both, 1, 3);
            // The horizontal angle changes from 0.25 to 0.5 and the vertical by 5E-07, below
            // 1E-06. Neither may touch the pin point mode.
            source.SetOrientation(0.5, -0.05 + 5E-07, 0);
            Assert.Equal(PinPointMode.Both, source.PinPointModusAndIndicees.Item1);
        }

        [Fact]
        public void ConfigurationRestoresLabelPinPointsAndLayoutInAFreshInstance()
        {
            var source = new GllSoundSource();
            source.Label = "Main";
            // The third argument is the splay angle in degrees, as the later edit with
            // AngleDegrees - 6 shows.
            source.SetMouseHandleProperties(1, new MouseHandlePropertiesLineSegment(0, 0, -20, false, 999, false), true);
            source.PinPointModusAndIndicees = Tuple.Create(PinPointMode.Both, 1, 3);
            // A fresh instance starts from the data file, so matching values prove they came from
            // this state.
            var state = source.GetConfiguration();

            var fresh = new GllSoundSource();
            fresh.SetConfiguration(state);
            Assert.Equal("Main", fresh.Label);
            Assert.Equal(source.PinPointModusAndIndicees, fresh.PinPointModusAndIndicees);
            byte[] before, after;
            int encoding;
            source.GetGllConfiguration(out before, out encoding);
            fresh.GetGllConfiguration(out after, out encoding);
            // The restored array must match byte for byte.
            Assert.Equal(before, after);
            Assert.Equal(source.GetMouseHandleCount(), fresh.GetMouseHandleCount());
            Assert.Equal(((MouseHandlePropertiesLine)source.GetMouseHandleProperties(1)).AngleDegrees, ((MouseHandlePropertiesLine)fresh.GetMouseHandleProperties(1)).AngleDegrees);
        }

        [Fact]
        public void GllConfigurationIsReadLoadedAndReportedWhenItChanges()
        {
            var source = new GllSoundSource();
            byte[] original;
            int encoding;
            Assert.True(source.GetGllConfiguration(out original, out encoding));
            Assert.Equal(0, encoding);
            Assert.NotEmpty(original);

            // The flag starts set, stays set without reset and is cleared by a reset.
            Assert.True(source.GetGllConfigurationChanged(false));
            // The result is the flag before the reset.
            Assert.True(source.GetGllConfigurationChanged(true));
            Assert.False(source.GetGllConfigurationChanged(false));

            // A raw change (a splay edit) sends the new configuration and sets the flag again.
            var sent = new List<byte[]>();
            source.GllConfigurationChanged += (s, e) => { Assert.True(e.Changed); Assert.Equal(0, e.Encoding); sent.Add(e.Data); };
            source.SetMouseHandleProperties(1, new MouseHandlePropertiesLineSegment(0, 0, -20, false, 999, false), true);
            byte[] changed;
            source.GetGllConfiguration(out changed, out encoding);
            // Exactly one event for the edit, carrying the same bytes GetGllConfiguration returns
            // afterwards.
            Assert.Equal(new[] { changed }, sent);
            Assert.NotEqual(original, changed);
            Assert.True(source.GetGllConfigurationChanged(false));

            // Loading data applies it and resets the pin points to one free pin point.
            source.PinPointModusAndIndicees = Tuple.Create(PinPointMode.Both, 1, 3);
            var modes = new List<PinPointMode>();
            source.PinPointModeChanged += modes.Add;
            // The Both mode set just before must end as Primary with secondary -1.
            source.LoadGllData(original);
            byte[] loaded;
            source.GetGllConfiguration(out loaded, out encoding);
            Assert.Equal(original, loaded);
            Assert.Equal(PinPointMode.Primary, modes.Last());
            Assert.Equal(PinPointMode.Primary, source.PinPointModusAndIndicees.Item1);
            Assert.Equal(-1, source.PinPointModusAndIndicees.Item3);
        }

        [Fact]
        public void MouseHandlesFollowTheBoxesAndTurnTheirSplay()
        {
            var source = new GllSoundSource();
            var boxes = GllOf(source).Session.Layout.Buffer;
            Assert.Equal(boxes.Count, source.GetMouseHandleCount());

            var handle = Assert.IsType<MouseHandlePropertiesLineSegment>(source.GetMouseHandleProperties(2));
            // The handle uses host axes, so X is the negated internal Y, and its angle is
            // Levels[1] in degrees.
            Assert.Equal(-boxes.Results[2].Minimum[1], handle.X, 9);
            Assert.Equal(boxes.Results[2].Levels[1] / Math.PI * 180, handle.AngleDegrees, 9);

            var splay = boxes.Results[2].Summary;
            Assert.True(source.SetMouseHandleProperties(2, new MouseHandlePropertiesLineSegment(0, 0, handle.AngleDegrees - 6, false, 999, false), true));
            Assert.NotEqual(splay, boxes.Results[2].Summary);
            Assert.NotEqual(handle.AngleDegrees, ((MouseHandlePropertiesLine)source.GetMouseHandleProperties(2)).AngleDegrees);

            var count = source.GetMouseHandleCount();
            // Indices at or past the count and below zero are refused. Only line segment
            // properties are accepted.
            Assert.False(source.SetMouseHandleProperties(count, handle, true));
            Assert.False(source.SetMouseHandleProperties(-1, handle, true));
            Assert.False(source.SetMouseHandleProperties(0, new MouseHandlePropertiesLine(0, 0, 3), true));
            // Out of range, the getter returns plain MouseHandleProperties instead of throwing.
            Assert.IsType<MouseHandleProperties>(source.GetMouseHandleProperties(count));
        }

        [Fact]
        public void PinPointModeAndIndicesAreSetAndAnnounced()
        {
            var source = new GllSoundSource();
            var events = new List<string>();
            source.PinPointModeChanged += mode => events.Add("mode " + mode);
            source.PinPointsChanged += (primary, secondary) => events.Add("pins " + primary + " " + secondary);

            source.PinPointModusAndIndicees = Tuple.Create(PinPointMode.Both, 2, 5);
            Assert.Equal(Tuple.Create(PinPointMode.Both, 2, 5), source.PinPointModusAndIndicees);
            // The pins event comes before the mode event, and each is raised once.
            Assert.Equal(new[] { "pins 2 5", "mode Both" }, events);
        }

        [Fact]
        public void UnitsFromTheHostReachThePanelUntilDetached()
        {
            var source = new GllSoundSource();
            source.SetPosition(0, 0, 10);
            var z = source.GetGuiHost().Viewport.Controls.Find("textBoxPositionZ", true)[0];

            source.SetUnitOfLength(100, "cm");
            // 10 m at 100 cm per m shows 1000.00, in the current culture like the panel.
            Assert.Equal((1000.0).ToString("0.00"), z.Text);

            var host = new HostConfiguration { ActiveUnitSystem = UnitSystem.Imperial };
            source.AttachCommonConfiguration(host);
            // An attached host configuration overrides SetUnitOfLength: Imperial shows 10 m ×
            // 3.28084 = 32.81 ft.
            Assert.Equal((32.8084).ToString("0.00"), z.Text);
            Assert.Contains(AllTexts(source.GetGuiHost().Viewport), t => t == "Z [ft]:");
            host.Switch(UnitSystem.SI);
            Assert.Equal((10.0).ToString("0.00"), z.Text);
            Assert.Contains(AllTexts(source.GetGuiHost().Viewport), t => t == "Z [m]:");

            source.DetachCommonConfiguration();
            host.Switch(UnitSystem.Imperial);
            // After detaching, the host's switch no longer reaches the panel.
            Assert.Equal((10.0).ToString("0.00"), z.Text);
        }

        private static IEnumerable<string> AllTexts(Control control)
        {
            return new[] { control.Text }.Concat(control.Controls.Cast<Control>().SelectMany(AllTexts));
        }

        /// <summary>Picks a frame of the data file, as the panel's frame list does.</summary>
        private static void UseFrame(GllSoundSource source, string name)
        {
            var gll = GllOf(source);
            gll.CommandChannel.ExecuteChange(gll.Session.Layout.Buffer.Sink.Observe(gll.SessionLoader.Configuration.Values.First(frame => frame.Name == name)));
        }

        [Fact]
        public void MessageListHoldsLimitStaticsAndExternalMessagesInThatOrder()
        {
            var source = new GllSoundSource();
            // The shipped layout on its default frame yields two statics messages and no limit
            // message.
            Assert.Equal(new[] { "Statics-Calculation", "Statics-Calculation" }, source.CompleteMessageList.Select(m => m.Category));

            // The stacked frame takes at most two narrow boxes; the shipped layout has three.
            UseFrame(source, "SFrame");
            var external = new Message { Category = "Host", Type = MessageType.Warning, Text = "checked by host" };
            source.ExternalMessages = new List<Message> { external };
            var all = source.CompleteMessageList;
            // Limit messages come first and external ones last.
            Assert.Equal("gll Limit", all.First().Category);
            Assert.Equal(MessageType.Warning, all.First().Type);
            Assert.Contains(all, m => m.Category == "Statics-Calculation");
            Assert.Equal(external, all.Last());

            source.ExternalMessages = new List<Message>();
            // Assigning replaces the external messages; earlier ones are not kept.
            Assert.DoesNotContain(external, source.CompleteMessageList);
        }

        [Fact]
        public void ReportChoosesTheRiggingPicturesOfTheShippedFramesAndBoxes()
        {
            // The pictures are blank placeholders, so each is told by its description.
            var source = new GllSoundSource();
            var gll = GllOf(source);
            var boxes = gll.Session.Layout.Buffer;
            Func<string[]> descriptions = () => source.AdditionalRiggingInfo.Select(graphic => graphic.Description).ToArray();
            Action<string> firstBoxType = key => gll.CommandChannel.ExecuteChange(boxes.Results[0].AddBand(boxes.Results[0].BandMap[key]));
            // A top box's link and its warning form one description joined by "/".
            var linkWithWarning = LocalizedText.LinkToFrameLabel + "/" + LocalizedText.UseSequenza5FrameLinkWarning;
            var bassAndBassToTop = new[] { LocalizedText.LinkToFrameLabel, LocalizedText.LinkBassToTopLabel };

            // The ten boxes on their flown and stacked frames: no picture.
            Assert.Empty(descriptions());
            UseFrame(source, "SFrame");
            Assert.Equal("key_10W", boxes.Results[0].Bands.Name);
            Assert.Empty(descriptions());

            // Flown five frame: top boxes give the top box's link with its warning (a); a bass box
            // above them gives its own link (k) and the flown bass-to-top link (h).
            UseFrame(source, "FFrame1");
            Assert.All(boxes.Results, box => Assert.Equal("key_5W", box.Bands.Name));
            Assert.Equal(new[] { linkWithWarning }, descriptions());
            firstBoxType("key_5B");
            // Once its first box is a bass box, the flown frame is valid.
            Assert.True(boxes.Sink.Snapshot.IsValid);
            Assert.Equal(bassAndBassToTop, descriptions());

            // Stacked five frame: the bass box on the frame gives its link at each of its angles
            // (l, m, j) and the stacked bass-to-top link (i); top boxes only give the top box's link
            // with its warning (c).
            UseFrame(source, "SFrame1");
            // The stacked five frame starts invalid, yet pictures are still chosen for it.
            Assert.False(boxes.Sink.Snapshot.IsValid);
            Assert.Equal(new[] { "0°", "-5°", "-10°" }, boxes.Results[0].Series.Select(splay => splay.Item1));
            // Iterate a copy so the changes made inside the loop cannot disturb the enumeration.
            foreach (var splay in boxes.Results[0].Series.ToList())
            {
                gll.CommandChannel.ExecuteChange(boxes.Results[0].AddSummary(splay));
                Assert.Equal(bassAndBassToTop, descriptions());
            }
            firstBoxType("key_5W");
            Assert.Equal(new[] { linkWithWarning }, descriptions());
        }
    }
}
