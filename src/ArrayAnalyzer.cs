/*
 * Holds a speaker-array model and a placement transform (feed), and lazily derives two collections
 * from them: one transformed element per cabinet, and groups of each cabinet's sections. The dirty
 * flag starts true and is set again by Invalidate. Elements, Segments and the compute and measure
 * methods call Rebuild while it is set, and Rebuild clears cachedResponse and marks the level
 * stale. Response methods map a listening position into the model frame with the inverse of feed,
 * take a waveform from the model, and then shift it by the path length to a reference point.
 * Evaluate and EvaluateSubset turn model results into min/max levels, and GetLevel keeps one
 * figure from the full evaluation until levelDirty is set again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrivaTia
{
    public class ArrayAnalyzer
    {
        /// <summary>
        /// Used in Rebuild in two ways: as the largest section spread for a cabinet to stay one
        /// group, and as the edge length of the grid cells that split wider cabinets.
        /// </summary>
        private const double GroupingDistance = 0.5; 
        private SpeakerArray3 model;
        private NoDescriptor elements;
        private SegmentCollection segments;
        private Payload feed;
        private double[] magnitudes, phases;
        /// <summary>
        /// True until Rebuild has run for the current model and feed. Assigning Model or Feed
        /// leaves it unchanged, so Invalidate must be called afterwards for elements and segments
        /// to follow.
        /// </summary>
        private bool dirty;
        /// <summary>
        /// Nothing in this class computes it. Invalidate and Rebuild only reset it to null.
        /// </summary>
        private Waveform cachedResponse;
        /// <summary>
        /// Set whenever the derived groups change. GetLevel recomputes level only while this flag
        /// is true.
        /// </summary>
        private bool levelDirty;
        private double level;
        public ArrayAnalyzer() 
        {
            this.model = new SpeakerArray3();
            this.elements = new NoDescriptor();
            this.segments = new SegmentCollection();
            this.feed = new Payload();
            this.magnitudes = new double[21];
            this.phases = new double[21];
            this.dirty = true;
            this.levelDirty = true;
            this.Invalidate();
        }
        /// <summary>
        /// The new instance keeps dirty set from its constructor, so its elements and segments are
        /// rebuilt from the cloned model and feed on first access. The cached response and level
        /// are not carried over.
        /// </summary>
        public ArrayAnalyzer Clone()
        {
            ArrayAnalyzer newDoc = new ArrayAnalyzer();
            newDoc.model = this.model.Clone();
            newDoc.elements = this.elements.Copy();
            newDoc.segments = this.segments.Copy();
            newDoc.feed = this.feed.Clone();
            return newDoc;
        }
        /// <summary>
        /// Replacing the model does not set dirty.
        /// </summary>
        public SpeakerArray3 Model
        {
            set { this.model = value; }
            get { return this.model; }
        }
        /// <summary>
        /// Replacing the transform does not set dirty.
        /// </summary>
        public Payload Feed
        {
            set { this.feed = value; }
            get { return this.feed; }
        }
        public Waveform CachedResponse
        {
            set { this.cachedResponse = value; }
            get { return this.cachedResponse; }
        }
        /// <summary>
        /// Returns the stored array itself, so writes by callers change this instance.
        /// </summary>
        public double[] Magnitudes
        {
            get { return this.magnitudes; }
        }
        public double[] Phases
        {
            get { return this.phases; }
        }
        /// <summary>
        /// Fills elements with one entry per cabinet, then fills segments with groups of section
        /// indices per cabinet. Each item gets its placement from the model and is then moved by
        /// feed.
        /// </summary>
        private void Rebuild()
        {
            // Returns at once when clean, so repeated calls cost nothing until Invalidate.
            if (!dirty) return;
            this.elements.Clear();
            for(int pvv_Speaker = 0; pvv_Speaker < this.model.Cabinets.Count; pvv_Speaker++)
            {
                this.elements.Add(new Container());
                this.elements[pvv_Speaker].Data.Position = this.model.GetCabinetPosition(pvv_Speaker).Clone();
                this.elements[pvv_Speaker].Data.Direction = this.model.GetCabinetDirection(pvv_Speaker).Clone();
                // TransformBy is applied to the clones taken from the model, after position and
                // direction are both set.
                this.elements[pvv_Speaker].Data.TransformBy(this.feed);
            }
            bool pvv_Speaker_KeineZeitverzoegerung_fuer_verschiedene_Messpunkte = false;
            this.segments.Clear();
            for (int pvv_Speaker = 0; pvv_Speaker < this.model.Cabinets.Count; pvv_Speaker++)
            {
                // Largest pairwise distance between the cabinet's sections. With fewer than two
                // sections it stays 0, so the cabinet becomes a single group.
                double pvt_max_abstand = 0;
                for (int pvv_Messpunkt = 0; pvv_Messpunkt < this.model.Cabinets[pvv_Speaker].Loudspeaker.Sections.Count; pvv_Messpunkt++)
                    for (int pvt_Messpunkt = pvv_Messpunkt + 1; pvt_Messpunkt < this.model.Cabinets[pvv_Speaker].Loudspeaker.Sections.Count; pvt_Messpunkt++)
                        pvt_max_abstand = Math.Max(pvt_max_abstand, (this.model.Cabinets[pvv_Speaker].Loudspeaker.Sections[pvv_Messpunkt].Placement.Position - this.model.Cabinets[pvv_Speaker].Loudspeaker.Sections[pvt_Messpunkt].Placement.Position).Length);
                // Example: sections 0.2 and 0.3 apart give a maximum of 0.3, which is below 0.5,
                // so the cabinet becomes one group holding all indices at the cabinet's own
                // position.
                pvv_Speaker_KeineZeitverzoegerung_fuer_verschiedene_Messpunkte = pvt_max_abstand < GroupingDistance;
                if (pvv_Speaker_KeineZeitverzoegerung_fuer_verschiedene_Messpunkte)
                {
                    ArrayRecord pvv_Speakergruppe = new ArrayRecord() { Revision = pvv_Speaker, Values = new int[this.model.Cabinets[pvv_Speaker].Loudspeaker.Sections.Count] };
                    for (int pvv_Messpunkt = 0; pvv_Messpunkt < pvv_Speakergruppe.Values.Length; pvv_Messpunkt++)
                        pvv_Speakergruppe.Values[pvv_Messpunkt] = pvv_Messpunkt;
                    pvv_Speakergruppe.Payload.Position = this.model.GetCabinetPosition(pvv_Speaker).Clone();
                    pvv_Speakergruppe.Payload.Direction = this.model.GetCabinetDirection(pvv_Speaker).Clone();
                    pvv_Speakergruppe.Payload.TransformBy(this.feed);
                    this.segments.Add(pvv_Speakergruppe);
                }
                else
                {
                    //Komponentenweise raeumliche Sortierung
                    double[] pvt_ax_k_max = new double[3], pvt_ax_k_min = new double[3];
                    // Per-axis bounding box of the section positions. The first section seeds both
                    // min and max.
                    for (int pvt_k = 0; pvt_k < this.model.Cabinets[pvv_Speaker].Loudspeaker.Sections.Count; pvt_k++)
                    {
                        PositionVector qvt_dx_k = this.model.GetCabinetPartPosition(pvv_Speaker, pvt_k);
                        for (int pvt_i = 0; pvt_i < 3; pvt_i++)
                            if (pvt_k == 0)
                            {
                                pvt_ax_k_max[pvt_i] = qvt_dx_k[pvt_i];
                                pvt_ax_k_min[pvt_i] = qvt_dx_k[pvt_i];
                            }
                            else
                            {
                                if (pvt_ax_k_max[pvt_i] < qvt_dx_k[pvt_i]) pvt_ax_k_max[pvt_i] = qvt_dx_k[pvt_i];
                                if (pvt_ax_k_min[pvt_i] > qvt_dx_k[pvt_i]) pvt_ax_k_min[pvt_i] = qvt_dx_k[pvt_i];
                            }
                    }

                    int[] pvt_jmax = new int[3];
                    // Cells per axis. Example: an extent of 1.2 gives ceil(2.4)+1 = 4. With an
                    // extent of 1.0, the top coordinate maps to index floor(2) = 2, and the +1
                    // keeps that index inside the 3 cells.
                    for (int pvt_i = 0; pvt_i < 3; pvt_i++) pvt_jmax[pvt_i] = 1 + (int)Math.Ceiling((pvt_ax_k_max[pvt_i] - pvt_ax_k_min[pvt_i]) / GroupingDistance);

                    // Sparse grid. A cell's list is created only when a section lands in it, so
                    // empty cells stay null.
                    List<int>[, ,] pvt_j = new List<int>[pvt_jmax[0], pvt_jmax[1], pvt_jmax[2]];
                    for (int pvt_k = 0; pvt_k < this.model.Cabinets[pvv_Speaker].Loudspeaker.Sections.Count; pvt_k++)
                    {
                        PositionVector qvt_dx_k = this.model.GetCabinetPartPosition(pvv_Speaker, pvt_k);
                        int[] pvt_jk = new int[3];
                        // Cell index per axis, counted from the box minimum. Every index is 0 or
                        // more and below the matching entry of pvt_jmax.
                        for (int pvt_j1 = 0; pvt_j1 < 3; pvt_j1++) pvt_jk[pvt_j1] = (int)Math.Floor((qvt_dx_k[pvt_j1] - pvt_ax_k_min[pvt_j1]) / GroupingDistance);
                        if (pvt_j[pvt_jk[0], pvt_jk[1], pvt_jk[2]] == null) pvt_j[pvt_jk[0], pvt_jk[1], pvt_jk[2]] = new List<int>();
                        pvt_j[pvt_jk[0], pvt_jk[1], pvt_jk[2]].Add(pvt_k);
                    }
                    // Cells are visited x-major, then y, then z. Within a cell the indices are in
                    // ascending section order, so segment order is deterministic for a given
                    // model.
                    for (int pvt_i = 0; pvt_i < pvt_jmax[0]; pvt_i++)
                        for (int pvt_i1 = 0; pvt_i1 < pvt_jmax[1]; pvt_i1++)
                            for (int pvt_i2 = 0; pvt_i2 < pvt_jmax[2]; pvt_i2++)
                            {
                                if (pvt_j[pvt_i, pvt_i1, pvt_i2] != null && pvt_j[pvt_i, pvt_i1, pvt_i2].Count > 0)
                                {
                                    // Revision holds the cabinet index. ComputeSegmentResponse
                                    // passes it on as the speaker.
                                    ArrayRecord pvv_Speakergruppe = new ArrayRecord() { Revision = pvv_Speaker, Values = new int[pvt_j[pvt_i, pvt_i1, pvt_i2].Count] };
                                    for (int pvt = 0; pvt < pvt_j[pvt_i, pvt_i1, pvt_i2].Count; pvt++)
                                        pvv_Speakergruppe.Values[pvt] = pvt_j[pvt_i, pvt_i1, pvt_i2][pvt];
                                    // The group is placed at its first section's part position and
                                    // direction.
                                    pvv_Speakergruppe.Payload.Position = this.model.GetCabinetPartPosition(pvv_Speaker, pvt_j[pvt_i, pvt_i1, pvt_i2][0]).Clone();
                                    pvv_Speakergruppe.Payload.Direction = this.model.GetCabinetPartDirection(pvv_Speaker, pvt_j[pvt_i, pvt_i1, pvt_i2][0]).Clone();
                                    pvv_Speakergruppe.Payload.TransformBy(this.feed);
                                    this.segments.Add(pvv_Speakergruppe);
                                }
                            }
                }
            }
            // The groups have changed, so the cached response and the level are dropped. dirty is
            // cleared only after both collections are complete.
            this.cachedResponse = null;
            this.levelDirty = true;
            this.dirty = false;
        }
        /// <summary>
        /// Marks all derived state as stale. The next access to Elements, Segments, a compute
        /// method or GetLevel rebuilds or recomputes it.
        /// </summary>
        public void Invalidate()
        {
            this.dirty = true;
            this.cachedResponse = null;
            this.levelDirty = true;
        }
        public void Reset()
        {
            this.Invalidate();
        }
        /// <summary>
        /// Rebuilds first while dirty, so the returned collection always matches the current model
        /// as of the last Invalidate.
        /// </summary>
        public NoDescriptor Elements
        {
            get
            {
                if (this.dirty) this.Rebuild();
                return this.elements;
            }
        }
        public SegmentCollection Segments
        {
            get 
            {
                if (this.dirty) this.Rebuild();
                return this.segments;
            }
        }
        /// <summary>
        /// The model is queried with the position in its own frame, restricted to pvv_Empf_Index
        /// (null from ComputeElementResponse). The path length uses the untransformed position and
        /// the reference, which callers take from the already transformed elements or segments.
        /// </summary>
        public void ComputeResponse(int pvv_Speaker, PositionVector pvv_Position, IExtendedGainControls pvv_Freq, bool pvv_pn, PositionVector pvv_Ref_Position, int[] pvv_Empf_Index, Spectrum pvv_Win, out Waveform pvv_Pegel, out double pvv_Time)
        {
            if (this.dirty) this.Rebuild();
            Payload pvt_Trafo = new Payload();
            pvt_Trafo.Position = pvv_Position.Clone();
            pvt_Trafo.InverseTransformBy(this.feed);
            Waveform pvt_Pegel;
            this.model.ComputeResponseAt(pvv_Speaker, pvt_Trafo.Position, pvv_Freq, pvv_Empf_Index, pvv_Win, out pvt_Pegel);
            // Example: a position 10 units from the reference with MasterGain 5 gives pvv_Time =
            // 2, and the waveform is passed to Accumulate(-2).
            double pvt_dSchallweg = (pvv_Position - pvv_Ref_Position).Length;
            if (pvv_pn)
            {
                double[] pvt_phi, pvt_a;
                double pvt_t0;
                // Unpack writes into the pvv_Win parameter, and that returned spectrum is the one
                // passed to Store.
                pvt_Pegel.Unpack(out pvv_Win, out pvt_phi, out pvt_a, out pvt_t0);
                for (int pvt = 0; pvt < pvt_Pegel.Settings.Count; pvt++)
                    pvt_phi[pvt] = pvt_phi[pvt] - pvt_dSchallweg * pvv_Freq.GetGainAt(pvt);
                pvt_Pegel.Store(pvv_Win, pvt_phi, pvt_a, pvt_t0);
            }
            // A MasterGain of zero makes the double division give infinity or NaN rather than
            // throwing.
            pvv_Time = pvt_dSchallweg / pvv_Freq.MasterGain;
            pvt_Pegel.Accumulate(-pvv_Time);
            pvv_Pegel = pvt_Pegel;
        }
        /// <summary>
        /// Uses the cabinet's transformed element position as the reference, with no section
        /// restriction.
        /// </summary>
        public void ComputeElementResponse(int pvv_Speaker, PositionVector pvv_Position, IExtendedGainControls pvv_Freq, bool pvv_pn, Spectrum pvv_Win, out Waveform pvv_Pegel, out double pvv_Time)
        {
            if (this.dirty) this.Rebuild();
            this.ComputeResponse(pvv_Speaker, pvv_Position, pvv_Freq, pvv_pn, this.elements[pvv_Speaker].Data.Position.Clone(), null, pvv_Win, out pvv_Pegel, out pvv_Time);
        }
        /// <summary>
        /// Uses the group's cabinet, position and section indices. pvv_Group indexes segments, not
        /// cabinets.
        /// </summary>
        public void ComputeSegmentResponse(int pvv_Group, PositionVector pvv_Position, IExtendedGainControls pvv_Freq, bool pvv_pn, Spectrum pvv_Win, out Waveform pvv_Pegel, out double pvv_Time)
        {
            if (this.dirty) this.Rebuild();
            this.ComputeResponse(segments[pvv_Group].Revision, pvv_Position, pvv_Freq, pvv_pn, segments[pvv_Group].Payload.Position.Clone(), segments[pvv_Group].Values, pvv_Win, out pvv_Pegel, out pvv_Time);
        }

        /// <summary>
        /// These delegating queries rebuild first, so the derived state is current before the model
        /// is asked.
        /// </summary>
        public PointSet GetPoints(int pvv_Speaker)
        {
            if (this.dirty) this.Rebuild();
            return this.model.GetCabinetInfo(pvv_Speaker);
        }
        public MainSection GetFieldAt(int pvv_Speaker, Spectrum pvv_Win)
        {
            if (this.dirty) this.Rebuild();
            return this.model.GetCabinetResult(pvv_Speaker, pvv_Win);
        }
        public MainSection GetSubsetField(int pvv_Group, int[] pvv_Empf_Index, Spectrum pvv_Win)
        {
            if (this.dirty) this.Rebuild();
            return this.model.GetCabinetResultByIndices(pvv_Group, pvv_Empf_Index, pvv_Win);
        }
        public double MeasureValue(int pvv_Speaker, MainSection pvv_Pegel, out double pvv_Pegel_Max)
        {
            if (this.dirty) this.Rebuild();
            return this.model.GetCabinetLevel(pvv_Speaker, pvv_Pegel, out pvv_Pegel_Max);
        }
        public double MeasureSubsetValue(int pvv_Group, int[] pvv_Empf_Index, MainSection pvv_Pegel, out double pvv_Pegel_Max)
        {
            if (this.dirty) this.Rebuild();
            return this.model.GetCabinetAttenuation(pvv_Group, pvv_Empf_Index, pvv_Pegel, out pvv_Pegel_Max);
        }
        /// <summary>
        /// Each cabinet's response is passed to Accumulate with its positive time, the opposite
        /// sign of the shift applied inside ComputeResponse. With no cabinets the result is the
        /// empty Waveform built from pvv_Win.
        /// </summary>
        public void ComputeAllResponses(PositionVector pvv_Position, IExtendedGainControls pvv_Freq, bool pvv_pn, Spectrum pvv_Win, out Waveform pvv_je)
        {
            pvv_je = new Waveform(pvv_Win);
            for (int pvt_Speaker = 0; pvt_Speaker < this.Model.Cabinets.Count; pvt_Speaker++)
            {
                Waveform pvt_Speaker_je;
                double pvt_Speaker_time;
                this.ComputeElementResponse(pvt_Speaker, pvv_Position, pvv_Freq, pvv_pn, pvv_Win, out pvt_Speaker_je, out pvt_Speaker_time);
                pvt_Speaker_je.Accumulate(pvt_Speaker_time);
                // The first cabinet replaces the placeholder. Later ones are combined into it with
                // AttachFirst.
                if (pvt_Speaker == 0) pvv_je = pvt_Speaker_je;
                else pvv_je.AttachFirst(pvt_Speaker_je);
            }
        }
        /// <summary>
        /// Concatenates the per-cabinet point sets in cabinet order.
        /// </summary>
        public PointSet SumPoints()
        {
            PointSet pvv_ha = new PointSet();
            for (int pvt_Speaker = 0; pvt_Speaker < this.Model.Cabinets.Count; pvt_Speaker++)
                pvv_ha.AddRange(this.GetPoints(pvt_Speaker));
            return pvv_ha;
        }
        /// <summary>
        /// Takes the per-index minimum over all cabinets, with cabinet 0 seeding every entry.
        /// Example: [-3, -6] and [-5, -2] give [-5, -6]. With no cabinets every entry stays 0.
        /// </summary>
        private MainSection GetMinimumLevel(Spectrum pvv_Win)
        {
            double[] pvt_Pegel_min = new double[pvv_Win.Count];
            for (int pvv_Speaker = 0; pvv_Speaker < this.Model.Cabinets.Count; pvv_Speaker++)
            {
                MainSection pvt_Speaker_pegel = this.GetFieldAt(pvv_Speaker, pvv_Win);
                Spectrum pvt_Speaker_win;
                double[] pvt_Speaker_dB;
                pvt_Speaker_pegel.Export(out pvt_Speaker_win, out pvt_Speaker_dB);
                for (int pvt = 0; pvt < pvv_Win.Count; pvt++) 
                    if (pvt_Speaker_dB[pvt] < pvt_Pegel_min[pvt] || pvv_Speaker == 0) pvt_Pegel_min[pvt] = pvt_Speaker_dB[pvt];
            }
            MainSection pvv_jc = new MainSection(pvv_Win);
            pvv_jc.Import(pvv_Win, pvt_Pegel_min);
            return pvv_jc;
        }
        /// <summary>
        /// Takes the smallest level and the smallest maximum over all cabinets, seeded by cabinet
        /// 0. With no cabinets both results are 0.
        /// </summary>
        private double GetMinimumValue(MainSection pvv_Pegel, out double pvv_Pegel_Max_db)
        {
            double pvt_Pegel_min_db = 0;
            pvv_Pegel_Max_db = 0;
            for (int pvv_Speaker = 0; pvv_Speaker < this.Model.Cabinets.Count; pvv_Speaker++)
            {
                double pvt_Speaker_Pegel_max_db;
                double pvt_Speaker_Pegel_db = this.MeasureValue(pvv_Speaker, pvv_Pegel, out pvt_Speaker_Pegel_max_db);
                if (pvt_Speaker_Pegel_db < pvt_Pegel_min_db || pvv_Speaker == 0) pvt_Pegel_min_db = pvt_Speaker_Pegel_db;
                if (pvt_Speaker_Pegel_max_db < pvv_Pegel_Max_db || pvv_Speaker == 0) pvv_Pegel_Max_db = pvt_Speaker_Pegel_max_db;
            }
            return pvt_Pegel_min_db;
        }
        /// <summary>
        /// The reference field is mode 0 of pvv_Mp. pvv_LF chooses between a per-spectrum path that
        /// returns early and a single-value path. pvv_Pegel_max_db stays 0 on the early-return
        /// path.
        /// </summary>
        public void Evaluate(bool pvv_LF, Spectrum pvv_Win, SpeakerArray pvv_Mp, out MainSection pvv_Pegel_min, out MainSection pvv_Pegel_max, out double pvv_Pegel_min_db, out double pvv_Pegel_max_db)
        {
            MainSection pvv_Pegel = pvv_Mp.ComputeForMode(0, pvv_Win);
            pvv_Pegel_max_db = 0;
            if (pvv_LF)
            {
                MainSection pvt_Pegel = this.GetMinimumLevel(pvv_Win).WithSpectrum(Catalog.Get(Catalog.CatalogKind.d));
                // The minimum output is cloned before SwapSegment runs.
                pvv_Pegel_min = pvt_Pegel.Clone4();
                MainSection pvt_Pegel_rel = pvv_Pegel.WithSpectrum(Catalog.Get(Catalog.CatalogKind.d));
                LogResponseModel qvt_Pegel_mv = new LogResponseModel(Catalog.Get(Catalog.CatalogKind.d));
                pvt_Pegel.SwapSegment(pvt_Pegel_rel, qvt_Pegel_mv);
                // SwapSegment fills qvt_Pegel_mv, and its maximum becomes the reported minimum in
                // dB.
                pvv_Pegel_min_db = qvt_Pegel_mv.MaximumValue();
                pvt_Pegel_rel.SetValue(pvv_Pegel_min_db);
                pvv_Pegel_max = pvt_Pegel_rel.Clone4();
                return;
            }
            else
            {
                double pvt_Pegel_max_db, pvt_Pegel_max;
                pvt_Pegel_max = this.GetMinimumValue(pvv_Pegel, out pvt_Pegel_max_db);
                // Example: return values 0.5 and 0.25 give 20*log10(0.5) ≈ -6.02 and
                // 20*log10(0.25/0.5) ≈ -6.02. A return value of 0 gives negative infinity.
                pvv_Pegel_min_db = 20 * Math.Log10(pvt_Pegel_max);
                pvv_Pegel_max_db = 20 * Math.Log10(pvt_Pegel_max_db / pvt_Pegel_max);
            }
            // Reached only on the non-LF path. Both outputs are separate clones of the reference
            // set to the same value.
            pvv_Pegel.SetValue(pvv_Pegel_min_db);
            pvv_Pegel_min = pvv_Pegel.Clone4();
            pvv_Pegel_max = pvv_Pegel.Clone4();
        }
        /// <summary>
        /// Same flow as Evaluate, but restricted to one group and its section indices through
        /// GetSubsetField and MeasureSubsetValue.
        /// </summary>
        public void EvaluateSubset(int pvv_Group, int[] pvv_Empf_Index, bool pvv_LF, Spectrum pvv_Win, SpeakerArray pvv_Mp, out MainSection pvv_Pegel_min, out MainSection pvv_Pegel_max, out double pvv_Pegel_min_db, out double pvv_Pegel_max_db)
        {
            MainSection pvv_Pegel = pvv_Mp.ComputeForMode(0, pvv_Win);
            pvv_Pegel_max_db = 0;
            if (pvv_LF)
            {
                MainSection pvt_Pegel = this.GetSubsetField(pvv_Group, pvv_Empf_Index, pvv_Win).WithSpectrum(Catalog.Get(Catalog.CatalogKind.d));
                pvv_Pegel_min = pvt_Pegel.Clone4();
                MainSection pvt_Pegel_rel = pvv_Pegel.WithSpectrum(Catalog.Get(Catalog.CatalogKind.d));
                LogResponseModel qvt_Pegel_mv = new LogResponseModel(Catalog.Get(Catalog.CatalogKind.d));
                pvt_Pegel.SwapSegment(pvt_Pegel_rel, qvt_Pegel_mv);
                pvv_Pegel_min_db = qvt_Pegel_mv.MaximumValue();
                pvt_Pegel_rel.SetValue(pvv_Pegel_min_db);
                pvv_Pegel_max = pvt_Pegel_rel.Clone4();
                return;
            }
            else
            {
                double pvt_Pegel_max_db, pvt_Pegel_max;
                pvt_Pegel_max = this.MeasureSubsetValue(pvv_Group, pvv_Empf_Index, pvv_Pegel, out pvt_Pegel_max_db);
                pvv_Pegel_min_db = 20 * Math.Log10(pvt_Pegel_max);
                pvv_Pegel_max_db = 20 * Math.Log10(pvt_Pegel_max_db / pvt_Pegel_max);
            }
            pvv_Pegel.SetValue(pvv_Pegel_min_db);
            pvv_Pegel_min = pvv_Pegel.Clone4();
            pvv_Pegel_max = pvv_Pegel.Clone4();
        }

        /// <summary>
        /// Sums all cabinets at a point 1000 units along negative y, with gain controls built from
        /// the window and no phase adjustment. It then calls SetValue with 20*log10(1000) = 60.
        /// </summary>
        public Waveform ComputeCombinedResponse(Spectrum pvv_la_win)
        {
            Environment2 pvt_fs = new Environment2(new BaseEnvironment(), pvv_la_win);
            double pvt_d = 1000;
            Waveform qvt_je;
            this.ComputeAllResponses(new PositionVector(0, -pvt_d, 0), pvt_fs, false, pvv_la_win, out qvt_je);
            qvt_je.SetValue(20 * Math.Log10(pvt_d));
            return qvt_je;
        }
        /// <summary>
        /// Evaluates on the non-LF path over the height range of all cabinet points, using the Hann
        /// catalog spectrum. It subtracts 20*log10(2.828427) ≈ 9.03 from the total power of the max
        /// result.
        /// </summary>
        private void UpdateLevel()
        {
            if (!this.levelDirty) return;
            Spectrum qvv_win = Catalog.Get(Catalog.CatalogKind.Hann);
            PointSet pvt_ha = SumPoints();
            double pvt_ha_min, pvt_ha_max;
            pvt_ha.GetHeightRange(out pvt_ha_min, out pvt_ha_max);
            SpeakerArray pvt_ma = new SpeakerArray(pvt_ha_min, pvt_ha_max);
            MainSection pvt_Pegel_min, pvt_Pegel_max;
            double pvt_Pegel_min_db, pvt_Pegel_max_db;
            this.Evaluate(false, qvv_win, pvt_ma, out pvt_Pegel_min, out pvt_Pegel_max, out pvt_Pegel_min_db, out pvt_Pegel_max_db);
            this.level = pvt_Pegel_max.TotalPowerDb() - 20 * Math.Log10(2.828427);
            this.levelDirty = false;
        }
        /// <summary>
        /// Recomputed only while levelDirty is set, which Invalidate and Rebuild both do. Otherwise
        /// the stored value is returned.
        /// </summary>
        public double GetLevel()
        {
            if (this.levelDirty) this.UpdateLevel();
            return this.level;
        }
    }
}
