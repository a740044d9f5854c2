/*
 * Holds a box made of sections and layers, with start, end and center positions and an offset,
 * scale and tolerance. It copies itself, reads and writes itself as a versioned binary record, and
 * computes acoustic results over its sections. Write emits version 1; Process also accepts version
 * 0 records, which leave scale and tolerance unchanged. AnalyzeSubset sums per-section responses
 * at a point. The MinimumResponse and MinimumRatio methods reduce per-section values to a per-bin
 * or overall minimum, each pairing a section with config.Predict for the same index. Validation
 * and translation calls go down through the layers to their items.
 */
using System;
using System.Collections.Generic;

namespace BrivaTia {
	
	public partial class Box : ISampleProcessor, ISampleWriter, IBoxed, IEditable, INamedValue, IDisplayable {
		
		/* --- members --- */
		
		private string name3 = "";
		
		public Box() {
		}
		
		public Box(string name, string name3) {
			this.name = name;
			this.name3 = name3;
		}
		
		/// <summary>
		/// Copies every field into target. The compound members are assigned as their Clone()
		/// results rather than this box's own instances, and the doubles are plain values.
		/// </summary>
		public void CopyTo(Box target) {
			target.Name3 = name3;
			target.Name = name;
			target.Sections = sections.Clone();
			target.Layers = layers.Clone();
			target.Options = options.Clone();
			target.Start = start.Clone();
			target.End = end.Clone();
			target.Center = center.Clone();
			target.Offset = offset;
			target.Scale = scale;
			target.Tolerance = tolerance;
		}
		
		/// <summary>
		/// Fills a new empty box through CopyTo; IBoxed.GetValue hands out this result instead of
		/// the instance itself.
		/// </summary>
		public Box Duplicate() {
			Box copy = new Box();
			this.CopyTo(copy);
			return copy;
		}
		
		
		/* --- properties --- */
		
		public string Name3 {
			get {
				return name3;
			}
			
			set {
				name3 = value;
			}
		}
		
		public string Name {
			get {
				return name;
			}
			
			set {
				name = value;
			}
		}
		
		public double Offset {
			get {
				return offset;
			}
			
			set {
				offset = value;
			}
		}
		
		public SectionList Sections {
			get {
				return sections;
			}
			
			set {
				sections = value;
			}
		}
		
		public LayerList Layers {
			get {
				return layers;
			}
			
			set {
				layers = value;
			}
		}
		
		public Skeleton Options {
			get {
				return options;
			}
			
			set {
				options = value;
			}
		}
		
		public PositionVector Start {
			get {
				return start;
			}
			
			set {
				start = value;
			}
		}
		
		public PositionVector End {
			get {
				return end;
			}
			
			set {
				end = value;
			}
		}
		
		public PositionVector Center {
			get {
				return center;
			}
			
			set {
				center = value;
			}
		}
		
		public double Scale {
			get {
				return scale;
			}
			
			set {
				scale = value;
			}
		}
		
		public double Tolerance {
			get {
				return tolerance;
			}
			
			set {
				tolerance = value;
			}
		}
		
		
		/* --- members --- */
		
		private string name = "";
		private double offset = 0.0;
		private SectionList sections = new SectionList();
		private LayerList layers = new LayerList();
		private Skeleton options = new Skeleton();
		private PositionVector start = new PositionVector();
		private PositionVector end = new PositionVector();
		private PositionVector center = new PositionVector();
		/// <summary>
		/// Scale and tolerance start at 0.0 and are read from a record only when its version is 1
		/// or higher.
		/// </summary>
		private double scale = 0.0;
		private double tolerance = 0.0;
		
		/// <summary>
		/// Passes both strings to ApplySecondary on every layer, which in turn calls ApplySecondary
		/// on each of that layer's items.
		/// </summary>
		public void ApplyToLayers(string restoreTranslation, string toTranslate) {
			for (int index = 0; index < this.Layers.Count; index++) {
				InputConfiguration layer = layers[index];
				layer.ApplySecondary(restoreTranslation, toTranslate);
			}
		}
		
		/// <summary>
		/// Stops at the first layer whose ValidateOtherItems fails. That method already prefixes
		/// the layer name, so a failure reads like "Box Type B: Input Configuration L: ...". With
		/// no layers, or all passing, message is empty and the result is true.
		/// </summary>
		public bool Validate(string key, out string message) {
			for (int index = 0; index < this.Layers.Count; index++) {
				if (!this.Layers[index].ValidateOtherItems(key, out message)) {
					message = "Box Type " + this.Name + ": " + message;
					return false;
				}
			}
			
			message = "";
			return true;
		}
		
		/// <summary>
		/// Reads a record header of a 64-bit position and a 32-bit length. Every exit after a
		/// positive length seeks to position + length, so trailing fields not read here are skipped
		/// and the reader lands after the record. A non-positive length returns -1 without seeking.
		/// </summary>
		public int Process(IIntegerReader reader) {
			long position = reader.ReadInt64();
			int length = reader.ReadInt32();
			if (!(length > 0))
				return -1;
			
			short marker = reader.ReadInt16();
			// Only marker 0 is accepted; any other value skips the record and returns -1.
			if (marker < 0 || marker > 0) {
				reader.SeekInt64(position + length);
				return -1;
			}
			
			short version = reader.ReadInt16();
			// Fields are read in the order Write emits them. A failing sub-record returns -1, and
			// the fields read before it have already replaced the old values.
			if (version >= 0) {
				name3 = reader.ReadString();
				name = reader.ReadString();
				if (sections.Process(reader) != 0) {
					reader.SeekInt64(position + length);
					return -1;
				}
				
				if (layers.Process(reader) != 0) {
					reader.SeekInt64(position + length);
					return -1;
				}
				
				if (options.Process(reader) != 0) {
					reader.SeekInt64(position + length);
					return -1;
				}
				
				if (start.Process(reader) != 0) {
					reader.SeekInt64(position + length);
					return -1;
				}
				
				if (end.Process(reader) != 0) {
					reader.SeekInt64(position + length);
					return -1;
				}
				
				if (center.Process(reader) != 0) {
					reader.SeekInt64(position + length);
					return -1;
				}
				
				offset = reader.ReadDouble();
			}
			
			// Version 0 records end after offset, so scale and tolerance keep their current
			// values.
			if (version >= 1) {
				scale = reader.ReadDouble();
				tolerance = reader.ReadDouble();
			}
			
			reader.SeekInt64(position + length);
			return 0;
		}
		
		/// <summary>
		/// Writes marker 0 and version 1 inside the ByteWriterScope, then the fields in the order
		/// Process reads them. Changing one order without the other breaks reading.
		/// </summary>
		public void Write(IIntegerWriter writer) {
			ByteWriterScope scope = new ByteWriterScope(writer);
			scope.Begin();
			writer.WriteInt16(0);
			writer.WriteInt16(1);
			writer.WriteString(name3);
			writer.WriteString(name);
			sections.Write(writer);
			layers.Write(writer);
			options.Write(writer);
			start.Write(writer);
			end.Write(writer);
			center.Write(writer);
			writer.WriteDouble(offset);
			writer.WriteDouble(scale);
			writer.WriteDouble(tolerance);
			scope.End();
		}
		
		object IBoxed.GetValue() {
			return this.Duplicate();
		}
		
		/// <summary>
		/// Passing null parts makes AnalyzeSubset sum all sections.
		/// </summary>
		public void Analyze(PositionVector position, IExtendedGainControls gains, JobConfig config, Spectrum spectrum, out Waveform result) {
			this.AnalyzeSubset(position, gains, config, null, spectrum, out result);
		}
		
		/// <summary>
		/// Sums the responses of the listed sections (all sections when parts is null) at a point
		/// given in box coordinates. Each section contributes its directivity toward the point,
		/// its source curve, its driver and filter data from config, 1/r attenuation and its
		/// propagation delay; the contributions are summed with their phases.
		/// </summary>
		public void AnalyzeSubset(PositionVector position, IExtendedGainControls gains, JobConfig config, int[] parts, Spectrum spectrum, out Waveform result) {
			// A null parts means indices 0 to sections.Count - 1. Otherwise parts lists the
			// section indices to use, and a repeated index is summed once per occurrence.
			int count = (parts == null) ? sections.Count : parts.Length;
			result = new Waveform(spectrum);
			for (int part = 0; part < count; part++) {
				int index = (parts == null) ? part : parts[part];
				Waveform contribution = new Waveform(spectrum);
				Stage curve;
				double attenuation;
				sections[index].Evaluate(position, gains, spectrum, Channel.ChannelKind.Secondary, contribution, out curve, out attenuation);
				contribution.AttachSecond(curve);
				contribution.AttachSecond(config.Predict(index, spectrum));
				// Turns attenuation into a level in dB: 0.5 gives 20 * log10(0.5) ≈ -6.02 dB, and
				// 0 gives negative infinity.
				contribution.SetValue(20.0 * System.Math.Log10(attenuation));
				// The first contribution becomes the result itself, and later ones are attached
				// with AttachFirst. With zero parts the result is the new Waveform created for
				// spectrum.
				if (part == 0)
					result = contribution;
				else
					result.AttachFirst(contribution);
			}
		}
		
		/// <summary>
		/// Returns one acoustic center per section, in section order.
		/// </summary>
		public PointSet CollectItems() {
			PointSet points = new PointSet();
			for (int index = 0; index < sections.Count; index++) {
				Point3 point = sections[index].Auxiliary.Balloon.GetAcousticCenter();
				points.Add(point);
			}
			
			return points;
		}
		
		/// <summary>
		/// Computes each section's response, writes that section's config.Predict into it, and
		/// keeps the lowest value per frequency bin. Example: bin values 3, -2 and 5 over three
		/// sections leave -2. With no sections every bin stays 0.
		/// </summary>
		public MainSection MinimumResponse(JobConfig config, Spectrum spectrum) {
			double[] minimum = new double[spectrum.Count];
			for (int index = 0; index < sections.Count; index++) {
				MainSection domain = sections[index].Auxiliary.Balloon.ComputeResponse(spectrum);
				domain.WriteLast(config.Predict(index, spectrum));
				Spectrum exported;
				double[] values;
				domain.Export(out exported, out values);
				for (int bin = 0; bin < spectrum.Count; bin++) {
					// The index == 0 test seeds each bin from the first section, so the initial
					// zeros never win a comparison.
					if (values[bin] < minimum[bin] || index == 0)
						minimum[bin] = values[bin];
				}
			}
			
			MainSection result = new MainSection(spectrum);
			result.Import(spectrum, minimum);
			return result;
		}
		
		/// <summary>
		/// Works like MinimumResponse over the listed indices only. The first listed section's
		/// exported array becomes the running minimum, and later sections lower it bin by bin.
		/// </summary>
		public MainSection MinimumResponseSubset(JobConfig config, Spectrum spectrum, int[] indices) {
			double[] minimum = null;
			for (int position = 0; position < indices.Length; position++) {
				int index = indices[position];
				MainSection domain = sections[index].Auxiliary.Balloon.ComputeResponse(spectrum);
				domain.WriteLast(config.Predict(index, spectrum));
				Spectrum exported;
				if (minimum == null)
					domain.Export(out exported, out minimum);
				else {
					double[] values;
					domain.Export(out exported, out values);
					for (int bin = 0; bin < spectrum.Count; bin++) {
						minimum[bin] = System.Math.Min(minimum[bin], values[bin]);
					}
				}
			}
			
			MainSection result = new MainSection(spectrum);
			result.Import(spectrum, minimum);
			return result;
		}
		
		/// <summary>
		/// For each section, divides its balloon pressure by the linear gain of the Clone4 result
		/// of target after that section's prediction is written into it. Returns the smallest
		/// quotient and, through minimumLevel, the smallest pressure. Example: powerDb 6 gives a
		/// factor of 10^(6/20) ≈ 1.995, so pressure 2 yields about 1.0. With no sections both
		/// results are 0.
		/// </summary>
		public double MinimumRatio(JobConfig config, MainSection target, out double minimumLevel) {
			double ratio = 0.0;
			minimumLevel = 0.0;
			for (int index = 0; index < sections.Count; index++) {
				double level = sections[index].Auxiliary.Balloon.GetPressure();
				if (level < minimumLevel || index == 0)
					minimumLevel = level;
				MainSection domain = target.Clone4();
				// target must also be a ResponseModel, or the cast throws InvalidCastException.
				domain.WriteFirst(config.Predict(index, ((ResponseModel)target).Parameters));
				double powerDb = domain.TotalPowerDb();
				double factor = System.Math.Pow(10.0, powerDb / 20.0);
				double current = level / factor;
				if (current < ratio || index == 0)
					ratio = current;
			}
			
			return ratio;
		}
		
		/// <summary>
		/// Computes the same quantity over the listed indices only. Starting from double.MaxValue
		/// lets Math.Min take the first value, and with no indices both results stay
		/// double.MaxValue.
		/// </summary>
		public double MinimumRatioSubset(JobConfig config, MainSection target, out double minimumLevel, int[] indices) {
			double ratio = double.MaxValue;
			minimumLevel = double.MaxValue;
			for (int position = 0; position < indices.Length; position++) {
				int index = indices[position];
				double level = sections[index].Auxiliary.Balloon.GetPressure();
				minimumLevel = System.Math.Min(minimumLevel, level);
				MainSection domain = target.Clone4();
				domain.WriteFirst(config.Predict(index, ((ResponseModel)target).Parameters));
				double powerDb = domain.TotalPowerDb();
				double factor = System.Math.Pow(10.0, powerDb / 20.0);
				double current = level / factor;
				ratio = System.Math.Min(ratio, current);
			}
			
			return ratio;
		}
	}
}
