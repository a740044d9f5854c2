/*
 * Holds several unrelated helpers: a clipboard writer for enhanced metafiles, a set of record
 * types that read and write themselves through IIntegerReader and IIntegerWriter, a few typed list
 * wrappers, and a license query class. Most records share one framed layout: Process reads a start
 * offset, a byte length, a version and a flag, reads the body only when the flag is non-negative,
 * then seeks to start plus length. Write emits version 0 and flag 0 before the body, bracketed by
 * ByteWriterScope Begin and End. RoomData and SpeakerData instead read a fixed layout with no
 * length prefix, so they must consume exactly one record's bytes. LicenseVerifier fills its fields
 * once through LoadLicense and answers later feature and key queries from them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Imaging;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace BrivaTia {
	/// <summary>
	/// Places an enhanced metafile on the Windows clipboard through direct user32 and GDI32 calls.
	/// </summary>
	public class MetafileClipboard {
		[global::System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint="OpenClipboard")]
private static extern bool OpenClipboard(nint windowHandle);

[global::System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint="EmptyClipboard")]
private static extern bool EmptyClipboard();

[global::System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint="SetClipboardData")]
private static extern nint SetClipboardData(uint format, nint memoryHandle);

[global::System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint="CloseClipboard")]
private static extern bool CloseClipboard();

[global::System.Runtime.InteropServices.DllImport("GDI32.dll", EntryPoint="CopyEnhMetaFile")]
private static extern nint CopyEnhMetaFile(nint metafileHandle, nint fileName);

[global::System.Runtime.InteropServices.DllImport("GDI32.dll", EntryPoint="DeleteEnhMetaFile")]
private static extern bool DeleteEnhMetaFile(nint metafileHandle);

/// <summary>
/// Returns true only when the clipboard accepted the copied handle. On success the clipboard owns
/// the copy, so it is not deleted here. On any failure the copy is deleted. Once obtained as
/// non-zero, the handle taken from the metafile is deleted on every path.
/// </summary>
public static bool CopyMetafileToClipboard(nint windowHandle, Metafile metafile) {
bool result = false;
nint metafileHandle = metafile.GetHenhmetafile();
if (metafileHandle.Equals(IntPtr.Zero)) {
return result;
}
// A separate copy is handed over because SetClipboardData takes ownership of the handle it is
// given; a zero file name makes the copy memory-based.
nint copyHandle = CopyEnhMetaFile(metafileHandle, IntPtr.Zero);
if (!copyHandle.Equals(IntPtr.Zero) && OpenClipboard(windowHandle)) {
if (EmptyClipboard()) {
// Format 14 is the standard clipboard format for enhanced metafiles. SetClipboardData returns the
// handle it stored, so equality with copyHandle signals success.
result = SetClipboardData(14, copyHandle).Equals(copyHandle);
}
// Runs whether or not emptying succeeded, so an opened clipboard is always closed again.
CloseClipboard();
}
if (!result && !copyHandle.Equals(IntPtr.Zero)) {
DeleteEnhMetaFile(copyHandle);
}
DeleteEnhMetaFile(metafileHandle);
return result;
}
	}
	/// <summary>
	/// Framed record holding a payload, a revision number and an int array.
	/// </summary>
	public class ArrayRecord : ISampleProcessor, ISampleWriter, IBoxed, IEditable {
		private int revision;
		private Payload payload = new Payload();
		private int[] values = new int[0];

public ArrayRecord() {
}

/// <summary>
/// The values array is duplicated and the payload goes through its own Clone, so replacing elements
/// in the copy does not touch this instance's array.
/// </summary>
public ArrayRecord Copy() {
ArrayRecord copy = new ArrayRecord();
copy.Payload = payload.Clone();
copy.Revision = revision;
copy.Values = values.Clone() as int[];
return copy;
}

public Payload Payload {
get {
return payload;
}
set {
payload = value;
}
}

public int Revision {
get {
return revision;
}
set {
revision = value;
}
}

public int[] Values {
get {
return values;
}
set {
values = value;
}
}

/// <summary>
/// Returns 0 on success and -1 on failure. A non-positive length returns at once without seeking,
/// because no frame end is known. In every other case the reader ends at start plus length; for
/// example, start 1000 and length 48 leave it at 1048 however many bytes the body used.
/// </summary>
public int Process(IIntegerReader reader) {
long start = reader.ReadInt64();
int length = reader.ReadInt32();
if (length <= 0) {
return -1;
}
short version = reader.ReadInt16();
if (version != 0) {
reader.SeekInt64(start + (long)length);
return -1;
}
// A negative flag skips the body yet still returns 0, leaving all fields at their previous values.
short flag = reader.ReadInt16();
if (flag >= 0) {
if (payload.Process(reader) != 0) {
reader.SeekInt64(start + (long)length);
return -1;
}
revision = reader.ReadInt32();
int count = reader.ReadInt32();
// Each value takes 4 bytes, so count times 4 may not exceed the frame length; length 48 allows at
// most 12 values. The long arithmetic keeps a huge count from overflowing past the check, and a
// negative count is rejected.
if (count < 0 || (long)count * 4L > (long)length) {
reader.SeekInt64(start + (long)length);
return -1;
}
// The array is replaced only after the bound check passes, so a rejected count keeps the old
// array, although payload and revision have already been overwritten.
values = new int[count];
for (int index = 0; index < values.Length; index++) {
	values[index] = reader.ReadInt32();
	}
}
// Seeking to the frame end skips any trailing bytes the body did not read and leaves the reader at
// the next record.
reader.SeekInt64(start + (long)length);
return 0;
}

/// <summary>
/// Writes fields in the order Process reads them. Version 0 and flag 0 are the values Process
/// accepts for reading the body. Begin must come before and End after the body.
/// </summary>
public void Write(IIntegerWriter writer) {
ByteWriterScope scope = new ByteWriterScope(writer);
scope.Begin();
writer.WriteInt16((short)0);
writer.WriteInt16((short)0);
payload.Write(writer);
writer.WriteInt32(revision);
writer.WriteInt32(values.Length);
for (int index = 0; index < values.Length; index++) {
	writer.WriteInt32(values[index]);
	}
scope.End();
}

/// <summary>
/// Boxing returns a copy, so callers holding the boxed value cannot change this instance through
/// it.
/// </summary>
object IBoxed.GetValue() {
return this.Copy();
}
	}
	public class KindFactory {
		/// <summary>
		/// Maps four Severity values to source objects; any other value returns null, so callers
		/// must check the result.
		/// </summary>
		public static IComposite Create(Severity kind) {
switch (kind) {
case Severity.Trace:
return new NullSource();
case Severity.Debug:
return new OmnidirectionalSource();
case Severity.Info:
return new CircularPistonSource();
case Severity.Error:
return new RectangularPistonSource();
default:
break;
}
return null;
}
public KindFactory() {
}
	}
	internal class ProgressLogger {
		private string name;

/// <summary>
/// Attaching the handler keeps this logger reachable for as long as the notifier holds the
/// delegate.
/// </summary>
public ProgressLogger(string name, Notifier notifier) {
this.name = name;
notifier.Received += new Notifier.MessageHandler(this.OnReceived);
}

private void OnReceived(object sender, Notifier.MessageEventArgs e) {
for (int index = 0; index < 10000000; index++) {
	System.Math.Log((double)index);
	}
}
	}
	public class QrList : CopyableList<Box> {
		/// <summary>
		/// Builds a new list of the derived type and fills it through the base CopyTo.
		/// </summary>
		public QrList Copy() {
QrList copy = new QrList();
this.CopyTo(copy);
return copy;
}
	}
	/// <summary>
	/// Framed record of a text label and a numeric amount.
	/// </summary>
	public class NamedValue : ISampleProcessor, ISampleWriter, IBoxed, IEditable {
		private double amount;
		private string label = "";

public NamedValue() {
}

public NamedValue(string label, double amount) {
this.label = label;
this.amount = amount;
}

public NamedValue Copy() {
NamedValue copy = new NamedValue();
copy.Amount = amount;
copy.Label = label;
return copy;
}

public double Amount {
get {
return amount;
}
set {
amount = value;
}
}

public string Label {
get {
return label;
}
set {
label = value;
}
}

/// <summary>
/// Same frame as ArrayRecord; the body is the label string followed by the double. A negative flag
/// returns 0 with both fields unchanged.
/// </summary>
public int Process(IIntegerReader reader) {
long start = reader.ReadInt64();
int length = reader.ReadInt32();
if (length <= 0) {
return -1;
}
short version = reader.ReadInt16();
if (version != 0) {
reader.SeekInt64(start + (long)length);
return -1;
}
short flag = reader.ReadInt16();
if (flag >= 0) {
label = reader.ReadString();
amount = reader.ReadDouble();
}
reader.SeekInt64(start + (long)length);
return 0;
}

/// <summary>
/// Mirrors Process: header shorts, then label, then amount.
/// </summary>
public void Write(IIntegerWriter writer) {
ByteWriterScope scope = new ByteWriterScope(writer);
scope.Begin();
writer.WriteInt16((short)0);
writer.WriteInt16((short)0);
writer.WriteString(label);
writer.WriteDouble(amount);
scope.End();
}

object IBoxed.GetValue() {
return this.Copy();
}
	}
	/// <summary>
	/// Framed record tying an integer id and a text to a PositionVector.
	/// </summary>
	public class PositionedLabel : ISampleProcessor, ISampleWriter, IBoxed, IEditable {
		private int id;
		private PositionVector position;
		private string text;

public PositionedLabel() {
position = new PositionVector();
}

public PositionedLabel(string text, double x, double y, double z) {
position = new PositionVector();
this.text = text;
position.Set(x, y, z);
}

/// <summary>
/// The position is cloned so the copy does not share the vector object; the text string is
/// immutable, so sharing it is harmless.
/// </summary>
public PositionedLabel Copy() {
PositionedLabel copy = new PositionedLabel();
copy.Position = position.Clone();
copy.Id = id;
copy.Text = text;
return copy;
}

/// <summary>
/// Forwards coordinate access to the position vector, which decides the valid index range.
/// </summary>
public double this[int iCoord] {
get {
return position[iCoord];
}
set {
position[iCoord] = value;
}
}

public PositionVector Position {
get {
return position;
}
set {
position = value;
}
}

public int Id {
get {
return id;
}
set {
id = value;
}
}

public string Text {
get {
return text;
}
set {
text = value;
}
}

/// <summary>
/// The body is id, then the position through its own Process, then text. If the position fails, -1
/// is returned with id already overwritten.
/// </summary>
public int Process(IIntegerReader reader) {
long start = reader.ReadInt64();
int length = reader.ReadInt32();
if (length <= 0) {
return -1;
}
short version = reader.ReadInt16();
if (version != 0) {
reader.SeekInt64(start + (long)length);
return -1;
}
short flag = reader.ReadInt16();
if (flag >= 0) {
id = reader.ReadInt32();
if (position.Process(reader) != 0) {
reader.SeekInt64(start + (long)length);
return -1;
}
text = reader.ReadString();
}
reader.SeekInt64(start + (long)length);
return 0;
}

/// <summary>
/// Writes id, position and text in the same order Process reads them.
/// </summary>
public void Write(IIntegerWriter writer) {
ByteWriterScope scope = new ByteWriterScope(writer);
scope.Begin();
writer.WriteInt16((short)0);
writer.WriteInt16((short)0);
writer.WriteInt32(id);
position.Write(writer);
writer.WriteString(text);
scope.End();
}

object IBoxed.GetValue() {
return this.Copy();
}
	}
	public class PositionedLabelList : ItemCollection<PositionedLabel> {
		/// <summary>
		/// Returns a new list of the derived type filled through the base CopyTo.
		/// </summary>
		public PositionedLabelList Copy() {
PositionedLabelList copy = new PositionedLabelList();
this.CopyTo(copy);
return copy;
}

public int IndexOfItem(PositionedLabel item) {
return this.Add(item);
}
	}
	/// <summary>
	/// Room record stored unframed: no start or length precedes it, so reading must take exactly
	/// one record's bytes in a fixed order.
	/// </summary>
	public class RoomData : ISampleProcessor, ISampleWriter {
		private RoomData.RoomRecord record;

/// <summary>
/// The record is a struct field, so its members can be assigned directly without allocating it
/// first.
/// </summary>
public RoomData() {
record.Coefficients = new float[(int)4, (int)3];
record.Code = "A0";
record.ExtendedCode = "A0*";
record.Title = "";
record.Description = "";
record.Rows = (short)4;
record.Columns = (short)4;
}

public float[,] Coefficients {
get {
return record.Coefficients;
}
set {
record.Coefficients = value;
}
}

/// <summary>
/// Tests bit 0 of Flags only; Flags 5 gives true and Flags 4 gives false.
/// </summary>
public bool IsEnabled {
get {
return ((record.Flags & 1) != 0);
}
}

public string Code {
get {
return record.Code;
}
set {
record.Code = value;
}
}

/// <summary>
/// Layout: two strings, version, flags, twelve floats in row-major order (row 0 columns 0 to 2,
/// then row 1), two shorts, two strings, mode, two floats, three ints. Code, ExtendedCode and
/// Version are held in locals and stored only at the end. Always returns 0; truncated input
/// surfaces as whatever the reader does.
/// </summary>
public int Process(IIntegerReader reader) {
string code = reader.ReadString();
string extendedCode = reader.ReadString();
int version = reader.ReadInt32();
record.Flags = reader.ReadInt32();
record.Coefficients = new float[(int)4, (int)3];
for (int row = 0; row < 4; row++) {
for (int column = 0; column < 3; column++) {
	record.Coefficients[row, column] = reader.ReadSingle();
	}
	}
record.Rows = reader.ReadInt16();
record.Columns = reader.ReadInt16();
record.Title = reader.ReadString();
record.Description = reader.ReadString();
record.Mode = reader.ReadInt32();
record.Scale = reader.ReadSingle();
record.Offset = reader.ReadSingle();
record.Order = reader.ReadInt32();
record.Index = reader.ReadInt32();
record.Count = reader.ReadInt32();
record.Code = code;
record.ExtendedCode = extendedCode;
record.Version = version;
return 0;
}

/// <summary>
/// Exact mirror of Process. Coefficients must be at least 4 by 3, or indexing throws partway
/// through a write.
/// </summary>
public void Write(IIntegerWriter writer) {
writer.WriteString(record.Code);
writer.WriteString(record.ExtendedCode);
writer.WriteInt32(record.Version);
writer.WriteInt32(record.Flags);
for (int row = 0; row < 4; row++) {
for (int column = 0; column < 3; column++) {
	writer.WriteSingle(record.Coefficients[row, column]);
	}
	}
writer.WriteInt16(record.Rows);
writer.WriteInt16(record.Columns);
writer.WriteString(record.Title);
writer.WriteString(record.Description);
writer.WriteInt32(record.Mode);
writer.WriteSingle(record.Scale);
writer.WriteSingle(record.Offset);
writer.WriteInt32(record.Order);
writer.WriteInt32(record.Index);
writer.WriteInt32(record.Count);
}

public struct RoomRecord {
public string Code;
public string ExtendedCode;
public int Version;
public int Flags;
public float[,] Coefficients;
public short Rows;
public short Columns;
public string Title;
public string Description;
public int Mode;
public float Scale;
public float Offset;
public int Order;
public int Index;
public int Count;
}
/// <summary>
/// Reads a file header from offset 0, then one room record, then header.Entries further records
/// back to back, each decoded into the same instance so each overwrites the last.
/// </summary>
public static void LoadDefaultRoom() {
string path = "u:/EASE40Data/Shoe40b/shoebox.far";
byte[] data = (byte[])default;
FileStore2.TryReadAllBytes(path, out data);
ByteBuffer buffer = new ByteBuffer();
buffer.Load(data);
buffer.SeekInt64(0L);
FileHeader header = new FileHeader();
header.Process(buffer);
RoomData room = new RoomData();
room.Process(buffer);
for (int index = 0; index < header.Entries; index++) {
	room.Process(buffer);
	}
}
	}
	/// <summary>
	/// Read-only speaker record with fixed-width strings and fixed-size arrays; with no Write
	/// counterpart, the layout is defined only by Process.
	/// </summary>
	public class SpeakerData : ISampleProcessor {
		private SpeakerData.SpeakerRecord record;

		/// <summary>
		/// Any non-zero Enabled reads as true; setting stores -1 for true and 0 for false.
		/// </summary>
		public bool Flag {
get {
return (record.Enabled != 0);
}
set {
record.Enabled = (short)((value) ? (-1) : (0));
}
}

		/// <summary>
		/// Reads and writes the MinFrequency field, converting between double and float, so a set
		/// value keeps only float precision.
		/// </summary>
		public double Sensitivity {
get {
return (double)record.MinFrequency;
}
set {
record.MinFrequency = (float)value;
}
}

/// <summary>
/// Fields come in a fixed order with fixed string widths. Weights holds 7 floats and Labels 3
/// strings of width 30. Curve, Magnitude and Angle hold 22 floats each, with Points read between
/// Magnitude and Angle. Always returns 0.
/// </summary>
public int Process(IIntegerReader reader) {
record.Name = reader.ReadStringLength(18);
record.Kind = reader.ReadInt16();
record.Header = reader.ReadStringLength(10);
record.Gain = reader.ReadSingle();
record.Order = reader.ReadInt16();
record.Channels = reader.ReadInt16();
record.Frequency = reader.ReadSingle();
record.Impedance = reader.ReadSingle();
record.Resistance = reader.ReadSingle();
record.Inductance = reader.ReadSingle();
record.Capacitance = reader.ReadSingle();
record.Power = reader.ReadSingle();
record.Offset = reader.ReadSingle();
record.Ratio = reader.ReadSingle();
record.Slope = reader.ReadSingle();
record.Limit = reader.ReadSingle();
record.Type = reader.ReadInt16();
record.Phase = reader.ReadInt16();
record.Polarity = reader.ReadInt16();
record.Delay = reader.ReadInt16();
record.Gate = reader.ReadInt16();
record.Mode = reader.ReadInt16();
record.Enabled = reader.ReadInt16();
record.MinFrequency = reader.ReadSingle();
record.MaxFrequency = reader.ReadSingle();
record.Level = reader.ReadSingle();
record.Width = reader.ReadSingle();
record.Tilt = reader.ReadSingle();
record.Pan = reader.ReadSingle();
record.Distance = reader.ReadSingle();
record.Units = reader.ReadInt16();
record.Grid = reader.ReadInt16();
record.ItemCount = reader.ReadInt16();
record.Index = reader.ReadInt16();
record.Weights = new float[(int)7];
for (int index = 0; index < 7; index++) {
record.Weights[index] = reader.ReadSingle();
}
record.Code = reader.ReadStringLength(1);
record.Revision = reader.ReadInt16();
record.Separator = reader.ReadStringLength(1);
record.Marker = reader.ReadStringLength(1);
record.Extension = reader.ReadStringLength(3);
record.Status = reader.ReadInt16();
record.Scale = reader.ReadSingle();
record.Shift = reader.ReadInt16();
record.Bank = reader.ReadInt16();
record.Group = reader.ReadInt16();
record.Labels = new string[(int)3];
for (int index = 0; index < 3; index++) {
record.Labels[index] = reader.ReadStringLength(30);
}
record.Tolerance = reader.ReadSingle();
record.Reference = reader.ReadSingle();
record.Bias = reader.ReadSingle();
record.Exponent = reader.ReadSingle();
record.Factor = reader.ReadSingle();
record.Multiplier = reader.ReadSingle();
record.Format = reader.ReadInt16();
record.Serial = reader.ReadStringLength(8);
record.Owner = reader.ReadStringLength(16);
record.Date = reader.ReadStringLength(10);
record.Curve = new float[(int)22];
for (int index = 0; index < 22; index++) {
record.Curve[index] = reader.ReadSingle();
}
record.Magnitude = new float[(int)22];
for (int index = 0; index < 22; index++) {
record.Magnitude[index] = reader.ReadSingle();
}
record.Points = reader.ReadInt16();
record.Angle = new float[(int)22];
for (int index = 0; index < 22; index++) {
record.Angle[index] = reader.ReadSingle();
}
record.Version = reader.ReadInt16();
record.Build = reader.ReadInt16();
record.DataStart = reader.ReadInt32();
record.DataLength = reader.ReadInt32();
return 0;
}

public struct SpeakerRecord {
public string Name;
public short Kind;
public string Header;
public float Gain;
public short Order;
public short Channels;
public float Frequency;
public float Impedance;
public float Resistance;
public float Inductance;
public float Capacitance;
public float Power;
public float Offset;
public float Ratio;
public float Slope;
public float Limit;
public short Type;
public short Phase;
public short Polarity;
public short Delay;
public short Gate;
public short Mode;
public short Enabled;
public float MinFrequency;
public float MaxFrequency;
public float Level;
public float Width;
public float Tilt;
public float Pan;
public float Distance;
public short Units;
public short Grid;
public short ItemCount;
public short Index;
public float[] Weights;
public string Code;
public short Revision;
public string Separator;
public string Marker;
public string Extension;
public short Status;
public float Scale;
public short Shift;
public short Bank;
public short Group;
public string[] Labels;
public float Tolerance;
public float Reference;
public float Bias;
public float Exponent;
public float Factor;
public float Multiplier;
public short Format;
public string Serial;
public string Owner;
public string Date;
public float[] Curve;
public float[] Magnitude;
public short Points;
public float[] Angle;
public short Version;
public short Build;
public int DataStart;
public int DataLength;
}
/// <summary>
/// Skips the first 30 bytes, then reads two consecutive records into the same object, so the second
/// overwrites the first.
/// </summary>
public static void LoadDefaultSpeaker() {
SpeakerData speaker = new SpeakerData();
string path = "U:/EASE SpeakerLab/FS/jbl4887.frd";
byte[] data = (byte[])default;
FileStore2.TryReadAllBytes(path, out data);
ByteBuffer buffer = new ByteBuffer();
buffer.Load(data);
buffer.SeekInt64(30L);
speaker.Process(buffer);
speaker.Process(buffer);
}
		public SpeakerData() {
		}
	}
	public class ItemList : CopyableList<TransformerTap> {
		/// <summary>
		/// Returns a new list of the derived type filled through the base CopyTo.
		/// </summary>
		public ItemList Copy() {
ItemList copy = new ItemList();
this.CopyTo(copy);
return copy;
}
	}
	/// <summary>
	/// Holds licensee data, feature codes and per-kind key and value lists, all filled by
	/// LoadLicense and read by the query methods.
	/// </summary>
	public class LicenseVerifier {
		private const int LineArrayFeatureCode = 928317;
		private const int AlphaFeatureCode = 237529301;
		private const int ExtendedFeatureCode = 574024863;
		public enum LicenseKind : int {
			Alpha = 0, 
			Beta = 1, 
			Gamma = 2, 
			Delta = 3
		}
		/// <summary>
		/// Ordered Beta, Alpha, Gamma, Delta, which differs from the enum's numeric order.
		/// </summary>
		private static LicenseVerifier.LicenseKind[] kinds;
		private string licensee = "";
		private double version;
		private DateTime expiryDate = default(DateTime);
		private List<int> featureCodes = new List<int>();
		private List<string> betaKeys;
		private double[] coefficients = new double[4];
		private List<string> betaValues;
		private List<string> alphaKeys;
		private List<string> alphaValues;
		private List<string> gammaKeys;
		private List<string> gammaValues;
		private List<string> deltaKeys;
		private List<string> deltaValues;
		private bool isBlocked;

		public LicenseVerifier() {
		}

		/// <summary>
		/// Fails if loading fails. Otherwise the first 2n bytes of the produced array must read the
		/// same forwards and backwards, with n taken from the input length. Data of length 17 gives
		/// n = 2: byteArray[0] must equal [3] and [1] must equal [2], and each pair is checked
		/// twice.
		/// </summary>
		public bool VerifyChain(byte[] data) {
			byte[] byteArray;
			nj.b(data, out byteArray);
			if (!this.LoadLicense(byteArray)) {
				return false;
			}
			int nEntries = (data.Length - 1) / 8;
			for (int idx = 1; idx <= 2 * nEntries; idx++) {
				if (byteArray[idx - 1] != byteArray[2 * nEntries - idx]) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Every out field is reassigned by the call even when it returns false, so a failed load
		/// replaces any previously loaded values.
		/// </summary>
		private bool LoadLicense(byte[] licenseData) {
ByteBuffer buffer;
buffer = new ByteBuffer(true);
buffer.Load(licenseData);
DSACryptoServiceProvider provider = nj.d();
if (nj.a(buffer, provider, out licensee, out version, out expiryDate, out featureCodes, out betaKeys, out this.betaValues, out this.alphaKeys, out this.alphaValues, out this.gammaKeys, out this.gammaValues, out this.deltaKeys, out this.deltaValues, out this.isBlocked)) {
return true;
}
return false;
}

		public string Licensee {
get {
return licensee;
}
}

		public double Version {
get {
return version;
}
}

		public DateTime ExpiryDate {
get {
return expiryDate;
}
}

		/// <summary>
		/// Beta grants a feature only for line-array speakers, and Alpha grants one regardless of
		/// speaker kind; Gamma and Delta always return false. The literals equal the private
		/// constants above.
		/// </summary>
		public bool HasFeature(LicenseVerifier.LicenseKind kind, SpeakerItem.SpeakerKind speakerKind) {
switch (kind) {
case LicenseVerifier.LicenseKind.Beta:
switch (speakerKind) {
case SpeakerItem.SpeakerKind.LineArray:
return featureCodes.Contains(928317);
}
break;
case LicenseVerifier.LicenseKind.Alpha:
return featureCodes.Contains(237529301);
}
return false;
}

		public bool HasExtendedFeature {
get {
return featureCodes.Contains(574024863);
}
}

		/// <summary>
		/// Uses string equality, which is ordinal and case-sensitive.
		/// </summary>
		public bool IsLicensee(string name) {
return (Licensee == name);
}

		/// <summary>
		/// Key and value are looked up in separate lists, not as pairs. For example, values
		/// ["a","b"] and keys ["k"] accept ("k","b"). A blocked license always returns false. The
		/// lists stay null until LoadLicense runs, so an earlier call throws.
		/// </summary>
		public bool ValidateEntry(LicenseVerifier.LicenseKind kind, string key, string value) {
if (isBlocked) {
return false;
}
List<string> values, keys;
switch (kind) {
case LicenseVerifier.LicenseKind.Alpha:
values = alphaValues;
keys = alphaKeys;
break;
case LicenseVerifier.LicenseKind.Beta:
values = betaValues;
keys = betaKeys;
break;
case LicenseVerifier.LicenseKind.Gamma:
values = gammaValues;
keys = gammaKeys;
break;
case LicenseVerifier.LicenseKind.Delta:
values = deltaValues;
keys = deltaKeys;
break;
default:
return false;
}
bool found = false;
for (int index = 0; index < values.Count; index++) {
if (values[index] == value) {
found = true;
break;
}
}
if (!(found)) {
return false;
}
found = false;
for (int index = 0; index < keys.Count; index++) {
if (keys[index] == key) {
found = !(isBlocked);
break;
}
}
return found;
}

		/// <summary>
		/// Licensee "Lab" with version 3.1 yields "Lab (Author Code Version 3.10 from " plus the
		/// expiry date text and ")". Both the number and the date are formatted with the current
		/// culture.
		/// </summary>
		public string GetDisplayName() {
string[] parts;
parts = new string[]{Licensee, " (Author Code Version ", Version.ToString("0.00"), " from ", ExpiryDate.ToString(), ")"};
return string.Concat(parts);
}

		public double GetBaseValue() {
return coefficients[0];
}

		/// <summary>
		/// Multiplies by element 1 of coefficients. Element 0 serves as the base value, and
		/// elements 2 and 3 are returned as a pair.
		/// </summary>
		public double ScaleValue(double value) {
return coefficients[1] * value;
}

		public void GetCoefficients(out double first, out double second) {
first = coefficients[2];
second = coefficients[3];
}
		/// <summary>
		/// Fills the shared kinds array once per type, before first use.
		/// </summary>
		static LicenseVerifier() {
kinds = new LicenseVerifier.LicenseKind[]{LicenseVerifier.LicenseKind.Beta, LicenseVerifier.LicenseKind.Alpha, LicenseVerifier.LicenseKind.Gamma, LicenseVerifier.LicenseKind.Delta};
}
	}
	public class ValueList : ItemCollection<CabinetEntry> {
		/// <summary>
		/// Returns a new list of the derived type filled through the base CopyTo.
		/// </summary>
		public ValueList Copy() {
ValueList copy = new ValueList();
this.CopyTo(copy);
return copy;
}
	}
}
