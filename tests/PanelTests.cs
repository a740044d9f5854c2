using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using S4.SoundSources.DllInterfaceTypes;
using Xunit;

namespace BrivaTia.Tests
{
    /// <summary>
    /// The embedded panel as GetGuiHandle builds it, shown in a host window under Xvfb and edited through its controls.
    /// </summary>
    [Collection("host")]
    public class PanelTests
    {
        /// <summary>A host window holding the plug-in's panel; every host event is logged.</summary>
        private sealed class Host : IDisposable
        {
            /// <summary>
            /// Subscriptions are made after beforeOpening runs, so setup calls leave no entries in
            /// Events. The panel is built after it, so it opens on that state.
            /// </summary>
            public readonly GllSoundSource Source = new GllSoundSource();
            public readonly List<string> Events = new List<string>();
            public readonly Control Panel;
            private readonly Form window = new Form();

            public Host(Action<GllSoundSource> beforeOpening = null)
            {
                if (beforeOpening != null) beforeOpening(Source);
                Source.LabelChanged += (s, e) => Events.Add("label " + e.Label);
                Source.PositionChanged += (s, e) => Events.Add("position");
                Source.OrientationChanged += (s, e) => Events.Add("orientation");
                Source.PinPointModeChanged += mode => Events.Add("mode " + mode);
                Source.PinPointsChanged += (primary, secondary) => Events.Add("pins " + primary + " " + secondary);
                Source.MouseHandlesChanged += (s, e) => Events.Add("handles " + e.HandleIndex);
                Source.GllConfigurationChanged += (s, e) => Events.Add("gll");
                Source.AutoSplayRequested += () => Events.Add("auto-splay");
                Source.SpawnInternalHeightLimitEditor += () => Events.Add("height limit");
                // The host gets only a handle; Control.FromHandle recovers the managed panel so
                // its controls can be searched.
                Panel = Control.FromHandle(Source.GetGuiHandle());
                Panel.Dock = DockStyle.Fill;
                window.ClientSize = new System.Drawing.Size(300, 960);
                window.Controls.Add(Panel);
                window.Show();
                // Lets the window's creation and layout messages run before any assertion reads a
                // control.
                Application.DoEvents();
            }

            public PinPointController Gll
            {
                // Gll is private and read by reflection; if it is renamed, GetField returns null
                // and every use throws.
                get { return (PinPointController)typeof(GllSoundSource).GetField("Gll", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Source); }
            }

            public IStreamState Boxes
            {
                get { return Gll.Session.Layout.Buffer; }
            }

            public T Find<T>(string name, int index = 0) where T : Control
            {
                // Searches all descendants. Rows repeat control names, so index picks the row and
                // must be below Count(name).
                return (T)Panel.Controls.Find(name, true)[index];
            }

            public int Count(string name)
            {
                return Panel.Controls.Find(name, true).Length;
            }

            /// <summary>Types a text into a field and leaves it, as a user does.</summary>
            public void Type(string name, string text)
            {
                var box = Find<TextBox>(name);
                box.Text = text;
                // Setting Text alone commits nothing; the fields act when left. OnLeave is
                // protected, so it is invoked by reflection without needing real focus.
                typeof(Control).GetMethod("OnLeave", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { EventArgs.Empty });
            }

            /// <summary>Picks an entry of a list, as a user does.</summary>
            public void Pick(string name, int entry, int index = 0)
            {
                // Every list picked through this must be a CabinetTypeComboBox, or the cast
                // throws.
                Find<CabinetTypeComboBox>(name, index).SetSelectedIndex(entry);
                Application.DoEvents();
            }

            public void Dispose()
            {
                window.Dispose();
            }
        }

        private static string Number(double value)
        {
            // Same two-decimal, current-culture format the fields are compared against, so the
            // tests hold under any culture.
            return value.ToString("0.00", CultureInfo.CurrentCulture);
        }

        [Fact]
        public void PanelOpensWithTheArrayInTheHostsUnits()
        {
            using (var host = new Host(source => { source.SetPosition(-2, 1, 3); source.SetOrientation(0.1, -0.05, 0); source.SetUnitOfLength(3.28084, "ft"); }))
            {
                Assert.Equal(host.Source.Label, host.Find<TextBox>("textBoxLabel").Text);
                // The fields show internal axes: host (-2, 1, 3) is internal (1, 2, 3), times
                // 3.28084 ft per m gives 3.28, 6.56, 9.84.
                Assert.Equal(new[] { Number(3.28084), Number(6.56168), Number(9.84252) }, new[] { "X", "Y", "Z" }.Select(axis => host.Find<TextBox>("textBoxPosition" + axis).Text));
                // Radians to degrees: 0.1 rad ≈ 5.73°.
                Assert.Equal(Number(0.1 / Math.PI * 180), host.Find<TextBox>("textBoxHorizontal").Text);
                Assert.Equal(Number(-0.05 / Math.PI * 180), host.Find<TextBox>("textBoxVertical").Text);

                Assert.Equal(host.Boxes.Sink.Snapshot.Label, host.Find<ComboBox>("comboBoxFrame").SelectedItem);
                Assert.Equal(host.Gll.SessionLoader.Configuration.Values.Select(frame => frame.Label), host.Find<ComboBox>("comboBoxFrame").Items.Cast<string>());
                Assert.Equal(host.Boxes.Count.ToString(), host.Find<ComboBox>("comboBoxNumberOfBoxes").SelectedItem);
                Assert.Equal(Number(host.Boxes.Scale), host.Find<TextBox>("textBoxDisplayOfWeight").Text);
                // One cabinet type list per box.
                Assert.Equal(host.Boxes.Count, host.Count("cabinetTypeComboBox"));
                Assert.Equal(host.Boxes.Results.Select(box => box.Bands.Label), Enumerable.Range(0, host.Boxes.Count).Select(index => host.Find<ComboBox>("cabinetTypeComboBox", index).SelectedItem));
                Assert.Equal(host.Source.CompleteMessageList.Select(message => message.Category + ": " + message.Text), host.Find<ListView>("listViewMessages").Items.Cast<ListViewItem>().Select(item => item.Text));
            }
        }

        [Fact]
        public void RiggingEditsChangeTheArrayAndReachTheHost()
        {
            using (var host = new Host())
            {
                // Pin points of the closed frame: off, on again, then a primary and a secondary pin.
                var pinPoint = host.Find<CheckBox>("checkBoxPinPoint");
                // Unchecking leaves one free pin point, announced as mode Primary.
                pinPoint.Checked = false;
                Assert.Equal(PinPointMode.Primary, host.Source.PinPointModusAndIndicees.Item1);
                pinPoint.Checked = true;
                host.Pick("comboBoxPrimaryPinPointLabels", 2);
                host.Pick("comboBoxSecondaryPinPointLabels", 4);
                // Entry 4 of the secondary list is pin index 3, so that list runs one ahead of the
                // pin indices.
                Assert.Equal(Tuple.Create(PinPointMode.Both, 2, 3), host.Source.PinPointModusAndIndicees);
                // Checking again snaps the tilt onto a pin point, hence an orientation event
                // between the mode and pin events.
                Assert.Equal(new[] { "mode Primary", "mode Secondary", "orientation", "pins 2 -1", "pins 2 3", "mode Both" }, host.Events);

                // Only the low cut change may appear in the next check.
                host.Events.Clear();
                host.Find<CheckBox>("checkBoxLowCutFilters").Checked = true;
                Assert.True(host.Gll.PinPointCollection.LowCutFiltersEnabled);
                Assert.Equal(new[] { "gll" }, host.Events);

                // Picked by text, because the position of "3" in the list is not fixed.
                host.Pick("comboBoxNumberOfBoxes", host.Find<ComboBox>("comboBoxNumberOfBoxes").Items.IndexOf("3"));
                Assert.Equal(3, host.Source.GetMouseHandleCount());
                Assert.Equal(3, host.Count("cabinetTypeComboBox"));
                Assert.Equal(Number(host.Boxes.Scale), host.Find<TextBox>("textBoxDisplayOfWeight").Text);
                // A change of box count is reported with handle index -1 instead of one handle's
                // index.
                Assert.Contains("handles -1", host.Events);

                var frames = host.Find<ComboBox>("comboBoxFrame");
                // Any frame other than the current one, so the pick is a real change.
                var other = frames.Items.Cast<string>().First(label => label != (string)frames.SelectedItem);
                host.Pick("comboBoxFrame", frames.Items.IndexOf(other));
                Assert.Equal(other, host.Boxes.Sink.Snapshot.Label);
                Assert.Equal(host.Boxes.Sink.Snapshot.IsValid, host.Find<CheckBox>("checkBoxPinPoint").Visible);
                Assert.Equal(host.Gll.PinPointMode, host.Source.PinPointModusAndIndicees.Item1);
            }
        }

        [Fact]
        public void BoxRowEditsChangeTheirBox()
        {
            using (var host = new Host())
            {
                var box = host.Boxes.Results[1];
                var type = host.Find<ComboBox>("cabinetTypeComboBox", 1);
                // 1 - SelectedIndex flips between entries 0 and 1, so the type always changes. It
                // needs the row on one of those two entries.
                host.Pick("cabinetTypeComboBox", 1 - type.SelectedIndex, 1);
                Assert.Equal(type.SelectedItem, box.Bands.Label);

                host.Pick("gainComboBox", 3, 1);
                // Gain entry 3 maps to LevelSteps[3].
                Assert.Equal(host.Gll.LevelSteps[3], host.Gll.GetChannelValue(1));

                host.Pick("angleComboBox", 5, 1);
                Assert.Equal(host.Find<ComboBox>("angleComboBox", 1).SelectedItem, box.Summary.Item1);
                // An angle edit frees the tilt from a pin point, leaving one free pin point.
                Assert.Equal(PinPointMode.Primary, host.Source.PinPointModusAndIndicees.Item1);

                // This switch counts as one of the six array changes below, with type, gain,
                // angle, high boost and straight.
                host.Find<CheckBox>("checkBoxFilterSettings").Checked = true;
                host.Find<CheckBox>("checkBoxHighBoost", 1).Checked = true;
                host.Find<CheckBox>("checkBoxStraight", 1).Checked = true;
                Assert.True(host.Gll.PinPointCollection.IsHighBassAt(1));
                Assert.True(host.Gll.PinPointCollection.IsStraightAt(1));
                // Row 1's edits must not reach box 0.
                Assert.False(host.Gll.PinPointCollection.IsStraightAt(0));

                // Every edit is a change of the array the host stores.
                Assert.Equal(6, host.Events.Count(e => e == "gll"));
            }
        }

        [Fact]
        public void ValuesTypedIntoTheViewportReachTheHost()
        {
            using (var host = new Host(source => source.SetUnitOfLength(3.28084, "ft")))
            {
                host.Type("textBoxLabel", "Stage right");
                Assert.Equal("Stage right", host.Source.Label);

                // 32.8084 ft is 10 m on Z, and 3.28084 ft in the X field is 1 m on internal X,
                // which is host Y. Host X comes from the Y field, which stays at 0.
                host.Type("textBoxPositionZ", "32.8084");
                host.Type("textBoxPositionX", "3.28084");
                double x, y, z;
                host.Source.GetPosition(out x, out y, out z);
                Assert.Equal(new[] { 0.0, 1.0, 10.0 }, new[] { x, y, z }.Select(v => Math.Round(v, 6)));

                // Typed in the current culture so the field parses it as a user's entry.
                host.Type("textBoxHorizontal", Number(30));
                host.Type("textBoxVertical", Number(-4));
                host.Source.GetOrientation(out x, out y, out z);
                Assert.Equal(new[] { 30.0, -4.0 }, new[] { x, y }.Select(v => Math.Round(v / Math.PI * 180, 6)));

                // An untouched field sends nothing.
                host.Type("textBoxPositionY", host.Find<TextBox>("textBoxPositionY").Text);
                Assert.Equal(new[] { "label Stage right", "position", "position", "orientation" }, host.Events.Take(4));
                // One label and two position events prove the untouched Y field sent nothing.
                Assert.Equal(1, host.Events.Count(e => e == "label Stage right"));
                Assert.Equal(2, host.Events.Count(e => e == "position"));
            }
        }

        [Fact]
        public void ButtonsAndKeysReachTheHost()
        {
            using (var host = new Host())
            {
                host.Find<Button>("buttomAutoSplay").PerformClick();
                host.Find<Button>("buttonHeightLimit").PerformClick();
                Assert.Equal(new[] { "auto-splay", "height limit" }, host.Events);

                var field = host.Find<TextBox>("textBoxLabel");
                var light = field.BackColor;
                host.Source.SendKey(1);
                Assert.NotEqual(light, field.BackColor);
                host.Source.SendKey(0);
                Assert.Equal(light, field.BackColor);
            }
        }

        [Fact]
        public void TextsFollowTheCulture()
        {
            var culture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                // Set before the host is built, because the panel takes its texts while it is
                // created.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
                using (var host = new Host())
                {
                    Assert.Contains(LocalizedText.HeightLimitLabel, Texts(host.Panel));
                    Assert.Contains("Systemparameter:", Texts(host.Panel));
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = culture;
                // LocalizedText keeps its own culture, so it is reset along with the thread's.
                // Otherwise later tests in the collection would see German texts.
                LocalizedText.SetCulture(culture.Name);
            }
        }

        /// <summary>
        /// Depth-first Text of the control and all its descendants.
        /// </summary>
        private static List<string> Texts(Control control)
        {
            var texts = new List<string> { control.Text };
            foreach (Control child in control.Controls)
            {
                texts.AddRange(Texts(child));
            }

            return texts;
        }
    }
}
