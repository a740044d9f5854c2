using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GllSoundSource = BrivaTia.GllSoundSource;
using S4.SoundSources.DllInterfaceTypes;
using Message = S4.SoundSources.DllInterfaceTypes.Message;

namespace Example
{
    /// <summary>
    /// The short host example: creates the plug-in's sound source as the host does, shows its embedded panel in a
    /// window and makes the host's calls from commands read one per line on standard input.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Printed at start and for any unknown command, so it should list every case handled in
        /// Execute.
        /// </summary>
        private const string Help =
            "commands: label [TEXT] | position [X Y Z] | orientation [HOR VER ROT] (radians) | handles | handle I DEGREES |\n" +
            "  pins [MODE PRIMARY SECONDARY] | units si|imperial | unit FACTOR LABEL | detach | save FILE | restore FILE |\n" +
            "  file | gll [FILE] | loadgll FILE | changed [reset] | messages | external [error|warning|info TEXT] |\n" +
            "  report [DIR] | themes | key N | shot FILE | help | quit";

        /// <summary>
        /// Set once in Main before the reader thread starts, and used only on the window's thread
        /// after that.
        /// </summary>
        private static GllSoundSource source;
        private static HostConfiguration configuration;
        private static Form window;

        /// <summary>
        /// Windows Forms and the embedded panel need a single-threaded apartment on the thread that
        /// runs the message loop.
        /// </summary>
        [STAThread]
        private static int Main()
        {
            // This has to run before any control is created, including the panel made by the sound
            // source.
            Application.EnableVisualStyles();
            try
            {
                // If the source can't be created, the example ends with exit code 1 before any
                // window exists.
                source = new GllSoundSource();
            }
            catch (Exception e)
            {
                Console.WriteLine("GllSoundSource: " + e.Message);
                return 1;
            }

            // The handlers go on before the configuration is attached and the panel is shown, so
            // every event raised from then on is printed.
            source.LabelChanged += (s, e) => Print("event LabelChanged " + e.Label);
            source.PositionChanged += (s, e) => Print("event PositionChanged " + F(e.X, e.Y, e.Z));
            source.OrientationChanged += (s, e) => Print("event OrientationChanged " + F(e.HorRadians, e.VerRadians, e.RotRadians));
            source.PinPointModeChanged += mode => Print("event PinPointModeChanged " + mode);
            source.PinPointsChanged += (primary, secondary) => Print("event PinPointsChanged " + primary + " " + secondary);
            source.MouseHandlesChanged += (s, e) => Print("event MouseHandlesChanged " + e.HandleIndex);
            source.GllConfigurationChanged += (s, e) => Print("event GllConfigurationChanged " + e.Changed + " " + e.Data.Length + " bytes, encoding " + e.Encoding);
            source.AutoSplayRequested += () => Print("event AutoSplayRequested");
            source.SpawnInternalHeightLimitEditor += () => Print("event SpawnInternalHeightLimitEditor");
            source.MessageListChanged += () => Print("event MessageListChanged");

            configuration = new HostConfiguration();
            // The source follows the unit system of this object until it is detached; the units
            // command changes it here, not on the source.
            source.AttachCommonConfiguration(configuration);

            window = new Form { Text = "Example host", ClientSize = new Size(300, 960), StartPosition = FormStartPosition.Manual, Location = Point.Empty };
            // FromHandle finds the panel only because it is a control created in this process; for
            // any other handle it returns null.
            var panel = Control.FromHandle(source.GetGuiHandle());
            panel.Dock = DockStyle.Fill;
            window.Controls.Add(panel);
            // The reader starts once the window is shown, so its handle exists for Invoke. As a
            // background thread it does not keep the process alive after the window closes.
            window.Shown += (s, e) => new Thread(ReadCommands) { IsBackground = true }.Start();
            Print(Help);
            Application.Run(window);
            return 0;
        }

        /// <summary>
        /// Reads standard input on its own thread and runs each command on the window's thread; the end of the input or
        /// "quit" closes the window.
        /// </summary>
        private static void ReadCommands()
        {
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                // Invoke waits for the command to finish. Commands therefore run in input order,
                // and the captured line is not overwritten by the next ReadLine before it is used.
                window.Invoke((Action)(() => Run(line.Trim())));
            }

            // BeginInvoke posts the close to the window's thread without waiting for it.
            window.BeginInvoke((Action)window.Close);
        }

        private static void Run(string line)
        {
            // Blank lines and lines starting with '#' are neither echoed nor run.
            if (line.Length == 0 || line.StartsWith("#"))
            {
                return;
            }

            Print("> " + line);
            // The line is trimmed and not empty here, so words has at least one entry.
            var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // rest keeps everything after the command word, inner spaces included, for labels,
            // file paths and message texts; "label Main left" gives "Main left".
            var rest = line.Substring(words[0].Length).Trim();
            try
            {
                // A missing or malformed argument throws from here as an index, parse or file
                // error. It is printed below instead of ending the loop.
                Execute(words[0].ToLowerInvariant(), words.Skip(1).ToArray(), rest);
            }
            catch (Exception e)
            {
                Print("error: " + e.GetType().Name + ": " + e.Message);
            }

            // Lets the panel handle its pending messages and repaint before the next command,
            // which a following shot relies on.
            Application.DoEvents();
        }

        private static void Execute(string command, string[] args, string rest)
        {
            double x, y, z;
            switch (command)
            {
                case "label":
                    // Given no argument, label, position, orientation and pins only print the
                    // current value.
                    if (args.Length > 0) source.Label = rest;
                    Print("label " + source.Label);
                    break;
                case "position":
                    // A new position needs all three numbers; fewer throw, and Run prints the
                    // error.
                    if (args.Length > 0) source.SetPosition(D(args[0]), D(args[1]), D(args[2]));
                    source.GetPosition(out x, out y, out z);
                    Print("position " + F(x, y, z));
                    break;
                case "orientation":
                    if (args.Length > 0) source.SetOrientation(D(args[0]), D(args[1]), D(args[2]));
                    source.GetOrientation(out x, out y, out z);
                    Print("orientation " + F(x, y, z));
                    break;
                case "handles":
                    var count = source.GetMouseHandleCount();
                    Print("handles " + count);
                    for (int index = 0; index < count; index++)
                    {
                        var handle = source.GetMouseHandleProperties(index) as MouseHandlePropertiesLineSegment;
                        Print("  " + index + (handle == null ? " none" : ": x z " + F(handle.X, handle.Z) + " angle " + F(handle.AngleDegrees) + " length " + handle.Length));
                    }

                    break;
                case "handle":
                    // The index comes first, then the angle in degrees; the result of the set call
                    // is printed.
                    Print("handle " + source.SetMouseHandleProperties(int.Parse(args[0]), new MouseHandlePropertiesLineSegment(0, 0, D(args[1]), false, 999, false), true));
                    break;
                case "pins":
                    // Mode names match the enum ignoring case, and both indices must follow the
                    // mode.
                    if (args.Length > 0) source.PinPointModusAndIndicees = Tuple.Create((PinPointMode)Enum.Parse(typeof(PinPointMode), args[0], true), int.Parse(args[1]), int.Parse(args[2]));
                    Print("pins " + source.PinPointModusAndIndicees);
                    break;
                case "units":
                    // This changes the host configuration, which raises ActiveUnitSystemChanged
                    // for whatever is attached to it.
                    configuration.ActiveUnitSystem = (UnitSystem)Enum.Parse(typeof(UnitSystem), args[0], true);
                    Print("units " + configuration.ActiveUnitSystem);
                    break;
                case "unit":
                    source.SetUnitOfLength(D(args[0]), args[1]);
                    // Echoes the arguments; nothing is read back from the source.
                    Print("unit " + args[0] + " " + args[1]);
                    break;
                case "detach":
                    source.DetachCommonConfiguration();
                    Print("detached");
                    break;
                case "save":
                    var state = source.GetConfiguration();
                    File.WriteAllBytes(rest, state);
                    Print("saved " + state.Length + " bytes");
                    break;
                case "restore":
                    source.SetConfiguration(File.ReadAllBytes(rest));
                    Print("restored");
                    break;
                case "file":
                    Print("file " + source.GetGllFileName());
                    break;
                case "gll":
                    byte[] data;
                    int encoding;
                    var ok = source.GetGllConfiguration(out data, out encoding);
                    // The file is written only when the call succeeded and a path was given. data
                    // may be null otherwise, which prints as 0 bytes.
                    if (ok && args.Length > 0) File.WriteAllBytes(rest, data);
                    Print("gll " + ok + " " + (data == null ? 0 : data.Length) + " bytes, encoding " + encoding);
                    break;
                case "loadgll":
                    source.LoadGllData(File.ReadAllBytes(rest));
                    Print("loaded");
                    break;
                case "changed":
                    // Only the exact word "reset" passes true.
                    Print("changed " + source.GetGllConfigurationChanged(args.Length > 0 && args[0] == "reset"));
                    break;
                case "messages":
                    var messages = source.CompleteMessageList;
                    Print("messages " + messages.Count);
                    foreach (var message in messages) Print("  " + message.Type + " " + message.Category + ": " + message.Text);
                    break;
                case "external":
                    var external = new List<Message>();
                    // Each call replaces the whole external list, and with no arguments the list
                    // is set empty. The message text is rest after the type word.
                    if (args.Length > 0) external.Add(new Message { Category = "Host", Type = (MessageType)Enum.Parse(typeof(MessageType), args[0], true), Text = rest.Substring(args[0].Length).Trim() });
                    source.ExternalMessages = external;
                    Print("external " + external.Count);
                    break;
                case "report":
                    var pictures = source.AdditionalRiggingInfo;
                    Print("report " + pictures.Count);
                    for (int index = 0; index < pictures.Count; index++)
                    {
                        var image = pictures[index].Image.Image;
                        Print("  " + pictures[index].Description + " (" + image.Width + "x" + image.Height + ")");
                        // Given a directory, each picture is saved there as reportN.png, where N
                        // is its index.
                        if (args.Length > 0) image.Save(Path.Combine(rest, "report" + index + ".png"));
                    }

                    break;
                case "themes":
                    Print("themes " + string.Join(" ", source.Themes));
                    break;
                case "key":
                    source.SendKey(int.Parse(args[0]));
                    Print("key " + args[0]);
                    break;
                case "shot":
                    using (var bitmap = new Bitmap(window.ClientSize.Width, window.ClientSize.Height))
                    {
                        // CopyFromScreen takes whatever is on screen, so the window must be
                        // visible and not covered.
                        using (var graphics = Graphics.FromImage(bitmap)) graphics.CopyFromScreen(window.PointToScreen(Point.Empty), Point.Empty, window.ClientSize);
                        bitmap.Save(rest);
                    }

                    Print("shot " + rest);
                    break;
                default:
                    Print(Help);
                    break;
            }
        }

        private static double D(string text)
        {
            // Invariant culture, so "0.5" means one half whatever the system locale.
            return double.Parse(text, CultureInfo.InvariantCulture);
        }

        private static string F(params double[] values)
        {
            // Up to six decimals without trailing zeros: 1.5 gives "1.5", 2 gives "2", 0.1234567
            // gives "0.123457".
            return string.Join(" ", values.Select(v => v.ToString("0.######", CultureInfo.InvariantCulture)));
        }

        private static void Print(string text)
        {
            Console.WriteLine(text);
        }

        /// <summary>The host's common GUI configuration: the unit system every embedded panel follows.</summary>
        private class HostConfiguration : ICommonGuiConfiguration
        {
            private UnitSystem activeUnitSystem = UnitSystem.SI;

            public event ActiveUnitSystemChangedEvent ActiveUnitSystemChanged;

            public UnitSystem ActiveUnitSystem
            {
                get { return activeUnitSystem; }
                set
                {
                    activeUnitSystem = value;
                    // Raised on every set, even when the value does not change.
                    if (ActiveUnitSystemChanged != null) ActiveUnitSystemChanged();
                }
            }
        }
    }
}
