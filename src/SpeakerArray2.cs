/*
 * Keeps one Waveform per node of a SymmetryGrid and derives the response for any direction by
 * weighting the responses of the nodes that the grid's Interpolate returns, with each node's phase
 * unwrapped against the first contributing node. ComputeResponse keeps a lazily built, per-node
 * array of wrapped phases with the node delay removed; UpdateSpeaker, SetSpeaker and Process throw
 * it away by setting m_invalid. Band levels, two directivity index variants, the integrated power
 * per frequency and steering angles are all built from these direction evaluations on a 5 degree
 * grid of 72 azimuths by 37 polar angles. Write and Process carry the symmetry flag, the mesh and
 * the responses, and after a positive size has been read, Process seeks to start + size on every
 * exit.
 */
using System;

namespace BrivaTia
{
  public class SpeakerArray2 : ISampleProcessor, ISampleWriter
  {
    #region private members
    
    // symmetry flag, stored as bit 0 of the serialized flags
    private bool m_two_way_sym; 
    
    // the spatial mesh which indicates the relative position of the single loudspeakers
    private SphericalMath.SymmetryGrid m_sp_mesh;
    
    // array of responses; there is one response for each 
    // node given by the spatial mesh
    private Waveform[] m_resps;
    
    // spectrum the frequency array has been taken from
    private Spectrum m_fr_mesh;
    
    // frequency array (copy from m_fr_mesh ...)
    private double[] m_fre;
    
    // true, if the cached phases have to be recalculated because some of the 
    // responses have changed
    private bool m_invalid; 

    // cached phase arrays, one for each node of the spatial mesh
    private PhaseCache[] m_rotation_arrays;

    #endregion

    #region public methods

    // creates and returns an instance initialized with default values
    public SpeakerArray2()
    {
        m_two_way_sym = true;
        // m_fre starts empty and is filled by UpdateFrequencies on the first ComputeResponse,
        // because m_fr_mesh is still null then.
        m_fre = new double[0];
        // Starting invalid makes the first ComputeResponse allocate m_rotation_arrays, which stays
        // null until then.
        m_invalid = true;

        // Each node receives its own Waveform built on the same frequency weighting.
        Initialize(new SphericalMath.SymmetryGrid(), Catalog.Get(Catalog.CatalogKind.Hann));
    }

    // creates and returns an instance initialized with the given values
    public SpeakerArray2(SphericalMath.SymmetryGrid sp_mesh, Spectrum frequency_weighting)
    {
        m_two_way_sym = true;
        m_fre = new double[0];
        m_invalid = true;

        Initialize(sp_mesh, frequency_weighting);
    }

    // initialize the current object with the given values
    private void Initialize(SphericalMath.SymmetryGrid sp_mesh, Spectrum frequency_weighting)
    {
        m_sp_mesh = sp_mesh;
        // The node count fixes the length of m_resps, and LookupNode results are used directly as
        // indices into it.
        int n = m_sp_mesh.NodeCount();

        m_resps = new Waveform[n];
        for (int i = 0; i < n; i++)
        {
            m_resps[i] = new Waveform(frequency_weighting);
        }
    }

    // return a deep copy of the current object
    public SpeakerArray2 Clone()
    {
        // Mesh and frequency weighting of node 0 are cloned; the default responses created by the
        // constructor are then replaced one by one.
        SpeakerArray2 result = new SpeakerArray2(m_sp_mesh.Clone(), m_resps[0].Settings.Clone());
        SpeakerArray2 mls = result;
        bool twsym = m_two_way_sym;
        // Needed because the constructor always sets the flag to true.
        mls.m_two_way_sym = twsym;
        for (int i = 0; i < m_resps.Length; i++)
        {
            // SetSpeaker also marks the copy's phase cache invalid, so the clone rebuilds it on
            // first use.
            result.SetSpeaker(i, m_resps[i].Clone2());
        }
        return result;
    }

    // returns the spatial mesh of the loudspeaker setup
    public SphericalMath.SymmetryGrid Geometry
    {
        get { return m_sp_mesh; }
    }

    // returns the frequency weighting of the loudspeaker setup
    public Spectrum Grid
    {
        // Node 0 stands for the whole array, so at least one response must exist; Process leaves
        // m_resps null when it reads a count of zero or less.
        get { return m_resps[0].Settings; }
    }

    // returns the response for the loudspeaker given by 
    // horizontal and vertical index
    public Waveform GetSpeaker(int ha, int va)
    {
        int idx = m_sp_mesh.LookupNode(ha, va);
        // No range check happens here; the index is whatever LookupNode returns.
        return m_resps[idx];
    }
    
    // stores the given data into the response of the node given by 
    // horizontal and vertical index
    public void UpdateSpeaker(int ha, int va, Spectrum spectrum, double[] levels, double[] phases, double reference_distance)
    {
      int idx = m_sp_mesh.LookupNode(ha, va);
      m_resps[idx].Store(spectrum, levels, phases, reference_distance);
      // Any change to a response invalidates every cached phase array, not only the one for this
      // node.
      m_invalid = true;
    }

    // sets the response of the loudspeaker for a given node index
    public void SetSpeaker(int index, Waveform directivity)
    {
        // The given object is stored by reference; a null entry is allowed, because every
        // weighting loop skips null responses.
        m_resps[index] = directivity;
        m_invalid = true;
    }

    // sums the weighted levels and the weighted, unwrapped phases of the given nodes
    // returns true if at least one node has been used
    private bool AccumulateNodes(double frequency, double scaled_frequency, double[] weights, int[] nodes,
        out double level, out double phase, out double unused)
    {
        bool found = false;
        bool has_reference = false;
        level = 0d;
        phase = 0d;
        unused = 0d;
        double sum_phase = 0d;
        double reference = 0d;
        double current = 0d;
        // nodes must hold at least as many entries as weights, since both are indexed by i.
        for (int i = 0; i < weights.Length; i++)
        {
            // A node contributes only with a positive weight, a non-negative index and a non-null
            // response.
            if (weights[i] > 0d && nodes[i] >= 0 && m_resps[nodes[i]] != null)
            {
                double node_level, node_phase;
                m_resps[nodes[i]].Project(frequency, out node_level, out node_phase);
                // Levels are mixed as weighted dB values, not as powers.
                level = level + weights[i] * node_level;
                // The linear phase of the node delay, 2*pi*f*delay, is removed before unwrapping,
                // so nodes with different delays are compared on their residual phase only.
                current = TrigHelpers.WrapAngle(node_phase - 2d * Math.PI * scaled_frequency * m_resps[nodes[i]].Delay, Math.PI);
                // The first contributing node becomes the reference that later phases are
                // unwrapped against.
                if (!has_reference)
                {
                    reference = current;
                    has_reference = true;
                }
                else
                {
                    // Keeps each later phase within pi of the reference; for example reference 3.0
                    // and current -3.0 differ by 6.0, so current becomes 3.28 and the weighted
                    // mean stays near pi instead of collapsing towards zero.
                    if (reference - current > Math.PI)
                    {
                        current += 2d * Math.PI;
                    }
                    if (reference - current < -Math.PI)
                    {
                        current -= 2d * Math.PI;
                    }
                }
                sum_phase += weights[i] * current;
                found = true;
            }
        }
        // unused is left at zero on every path.
        phase = sum_phase;
        return found;
    }

    // calculates level and phase for one frequency and direction
    // returns 0 on success and -1 otherwise
    private int EvaluateDirection(double frequency, double azimuth, double polar, out double level, out double phase)
    {
        // A level of -200 dB stands for no data and is what callers get on failure.
        level = -200d;
        phase = 0d;
        double unused = 0d;
        int[] nodes;
        double[] weights;
        // A non-zero status means the mesh cannot interpolate this direction.
        if (m_sp_mesh.Interpolate(azimuth, polar, out nodes, out weights) != 0)
        {
            return -1;
        }
        // Only the delay term uses the converted frequency; Project receives the frequency
        // unchanged.
        double scaled_frequency = Scaling.ToHertz(frequency);
        double node_level, node_phase;
        if (AccumulateNodes(frequency, scaled_frequency, weights, nodes, out node_level, out node_phase, out unused))
        {
            level = node_level;
            phase = node_phase;
            return 0;
        }
        return -1;
    }

    // calculates the energy average level of the given band and the phase at the 
    // band center for the given direction
    public void ComputeBandLevel(double center, double width, double azimuth, double polar, out double level, out double phase)
    {
        // Band edges are turned into fractional bin indices; the rounded indices bound the loop,
        // and the first and last bins are clipped to the exact edge frequencies.
        Spectrum grid = m_resps[0].Settings.Clone();
        double lower = grid.FractionalIndex(center - 0.5 * width);
        int lower_index = (int)Math.Round(lower);
        double upper = grid.FractionalIndex(center + 0.5 * width);
        int upper_index = (int)Math.Round(upper);
        // total is the band width measured on the grid, used to normalize the per-bin weights.
        double total = grid.FrequencyAt(upper) - grid.FrequencyAt(lower);
        double sum = 0d;
        double band_level = 0d;
        double band_phase = 0d;
        for (int i = lower_index; i <= upper_index; i++)
        {
            if (i >= 0 && i < grid.Count)
            {
                double from = grid.LowerEdge(i);
                double to = grid.UpperEdge(i);
                if (i == lower_index)
                {
                    from = grid.FrequencyAt(lower);
                }
                if (i == upper_index)
                {
                    to = grid.FrequencyAt(upper);
                }
                // Fraction of the band covered by this bin; a bin spanning half of a band that
                // covers two full bins gets weight 0.25.
                double weight = (to - from) / total;
                double frequency = grid.CenterFrequency(i);
                // The return status is ignored; on failure band_level is -200 dB and adds only
                // about 1e-20 to the power sum.
                EvaluateDirection(frequency, azimuth, polar, out band_level, out band_phase);
                // Each bin's dB level is turned into power before averaging, so the result is an
                // energy average.
                sum += weight * Math.Pow(10d, band_level / 10d);
            }
        }
        // If no bin falls inside the grid, sum stays zero and Math.Log10 returns negative
        // infinity.
        level = 10d * Math.Log10(sum);
        // The phase is taken at the band center rather than averaged across the band.
        EvaluateDirection(center, azimuth, polar, out band_level, out band_phase);
        phase = band_phase;
    }

    // takes over the frequencies of the given spectrum if it differs from the current one
    private void UpdateFrequencies(Spectrum spectrum)
    {
        // A cached spectrum that differs from the requested one is dropped so that the frequency
        // array is rebuilt.
        if (m_fr_mesh != null && !m_fr_mesh.IsSameAs(spectrum))
        {
            m_fr_mesh = null;
        }
        if (m_fr_mesh == null)
        {
            m_fre = spectrum.GetFrequencies();
            m_fr_mesh = spectrum.Clone();
        }
    }

    // calculates the response for the given direction by weighting the responses 
    // of the neighbouring nodes and stores it into result
    public void ComputeResponse(double azimuth, double polar, Spectrum spectrum, Stage result)
    {
        int[] nodes;
        double[] weights;
        int status = m_sp_mesh.Interpolate(azimuth, polar, out nodes, out weights);
        // For a direction the mesh cannot cover, result gets -200 dB and zero phase on every bin
        // of the requested spectrum.
        if (status != 0)
        {
            double reference_distance = 0d;
            double[] empty_levels = new double[spectrum.Count];
            double[] empty_phases = new double[spectrum.Count];
            // The arrays start at zero, so adding -200 sets every level to -200 dB.
            VectorOps.AddScalar(empty_levels, -200d);
            result.Store(spectrum, empty_levels, empty_phases, reference_distance);
            return;
        }

        // All nodes are evaluated on node 0's frequency grid, and the result is stored on that
        // grid before Refresh is called with the requested spectrum.
        Spectrum grid = m_resps[0].Settings.Clone();
        int count = grid.Count;
        UpdateFrequencies(grid);
        double[] amp = new double[m_fre.Length];
        double[] phase = new double[m_fre.Length];
        double[] reference_phase = new double[m_fre.Length];
        double[] node_levels = new double[m_fre.Length];
        double[] node_phases = new double[m_fre.Length];
      
        // A new array of PhaseCache structs has every Values field null, which marks each node as
        // not yet computed.
        if (m_invalid)
        {
            m_rotation_arrays = new PhaseCache[m_resps.Length];
            m_invalid = false;
        }
        
        bool has_reference = false;
        bool found = false;
        
        for (int j = 0; j < weights.Length; j++)
        {
            if (weights[j] > 0d && nodes[j] >= 0 && m_resps[nodes[j]] != null)
            {
                double delay = 0d;
                // Fills node_levels and node_phases on the grid and returns this node's delay.
                m_resps[nodes[j]].UpdateWithRef(grid, node_levels, node_phases, ref delay);
                double amplitude_factor = weights[j];
                double two_pi = 2d * Math.PI;
                double inv_two_pi = 1d / two_pi;

                // A node's phase array is computed once and reused until the next invalidation.
                if (m_rotation_arrays[nodes[j]].Values == null)
                {
                    float[] values = new float[count];
                    for (int i = 0; i < count; i++)
                    {
                        // Phase in cycles minus f*delay; subtracting the rounded cycle count wraps
                        // the value into plus or minus half a cycle, e.g. phase 1.0 rad at 1000 Hz
                        // with 1.25 ms gives -1.091 cycles, then -0.091 cycles, or -0.571 rad.
                        double cycles = node_phases[i] * inv_two_pi - m_fre[i] * delay;
                        // Values are kept as float to halve the memory of the cache.
                        values[i] = (float)(two_pi * (cycles - Math.Round(cycles)));
                    }
                    m_rotation_arrays[nodes[j]].Values = values;
                }
                float[] cached = m_rotation_arrays[nodes[j]].Values;

                // The first node sets the per-bin reference phase and initializes the weighted
                // sums.
                if (!has_reference)
                {
                    has_reference = true;
                    for (int i = 0; i < count; i++)
                    {
                        double p = cached[i];
                        reference_phase[i] = p;
                        phase[i] = amplitude_factor * p;
                        amp[i] = amplitude_factor * node_levels[i];
                    }
                }
                else
                {
                    for (int i = 0; i < count; i++)
                    {
                        double p = cached[i];
                        // Same rule as in AccumulateNodes: each bin's phase is shifted by 2*pi to
                        // lie within pi of the reference.
                        if (reference_phase[i] - p > Math.PI)
                        {
                            p += two_pi;
                        }
                        if (reference_phase[i] - p < -Math.PI)
                        {
                            p -= two_pi;
                        }
                        phase[i] = phase[i] + amplitude_factor * p;
                        // Levels are again summed as weighted dB values.
                        amp[i] = amp[i] + amplitude_factor * node_levels[i];
                    }
                }
                found = true;
            }
        }
        
        // When every node was skipped, the output falls back to -200 dB and zero phase.
        if (!found)
        {
            for (int i = 0; i < count; i++)
            {
                amp[i] = -200d;
                phase[i] = 0d;
            }  
        } 
        
        double reference = 0d;
        // The reference distance of the interpolated response is always zero.
        result.Store(grid, amp, phase, reference);
        result.Refresh(spectrum);
    }

    // creates and returns the response for the given direction
    public Waveform CreateSpeaker(double azimuth, double polar, Spectrum spectrum)
    {
        // The new Waveform acts as the Stage target of ComputeResponse.
        Waveform result = new Waveform(spectrum);
        ComputeResponse(azimuth, polar, spectrum, result);
        return result;
    }

    // calculates the directivity index of the given band, either by numeric 
    // integration of the interpolated levels or by a discrete sum
    public double ComputeAverageLevel(double center, double width, bool integrated)
    {
        if (integrated)
        {
            return ComputeIntegratedIndex(center, width);
        }
        return ComputeDiscreteIndex(center, width);
    }

    // directivity index from a 5 degree grid, weighted by the area of each ring
    private double ComputeDiscreteIndex(double center, double width)
    {
        double sum = 0d;
        double weight = 0d;
        // 37 polar rings from 0 to 180 degrees in 5 degree steps; the constant converts degrees to
        // radians.
        for (int t = 0; t < 37; t++)
        {
            double polar = t * 5 * 0.017453292519943295;
            switch (t)
            {
            case 0:
                // Each cell weight is its area on the unit sphere divided by 4*pi, a ring from
                // polar-2.5 degrees to polar+2.5 degrees split over 72 azimuths, giving the factor
                // 1/144; the poles are caps of 2.5 degrees, and all weights together sum to one.
                weight = 0.006944444444444444 * (1d - Math.Cos(polar + 0.04363323129985824));
                break;
            case 36:
                weight = 0.006944444444444444 * (Math.Cos(polar - 0.04363323129985824) + 1d);
                break;
            default:
                weight = 0.006944444444444444 * (Math.Cos(polar - 0.04363323129985824) - Math.Cos(polar + 0.04363323129985824));
                break;
            }
            for (int p = 0; p < 72; p++)
            {
                double azimuth = p * 5 * 0.017453292519943295;
                double level, phase;
                ComputeBandLevel(center, width, azimuth, polar, out level, out phase);
                // sum becomes the sphere-averaged power, so uniform 0 dB in every direction gives
                // sum 1 and an index of 0 dB.
                sum += weight * Math.Pow(10d, level / 10d);
            }
        }
        // Rounded to two decimals, like the integrated variant.
        sum = Math.Round(10d * Math.Log10(1d / sum), 2);
        return sum;
    }

    // directivity index from an integration of the levels, which are 
    // interpolated exponentially between the 5 degree grid points
    private double ComputeIntegratedIndex(double center, double width)
    {
        double sum = 0d;
        double[] levels = new double[37];
        double[] slopes = new double[37];
        double[] linear = new double[37];
        double[] sines = new double[37];
        double[] cosines = new double[37];
        double ln10 = Math.Log(10d);
        for (int p = 0; p <= 71; p++)
        {
            for (int t = 0; t <= 36; t++)
            {
                double level = 0d;
                double phase = 0d;
                ComputeBandLevel(center, width, p * 5 * 0.017453292519943295, t * 5 * 0.017453292519943295, out level, out phase);
                // Converts dB to natural-log units, so Math.Exp gives linear power and levels vary
                // linearly in the exponent between grid points.
                levels[t] = level * 0.1 * ln10;
                linear[t] = Math.Exp(levels[t]);
                if (t != 0)
                {
                    // Slope of the log power per radian over the 5 degree segment that ends at t;
                    // slopes[0] is never used.
                    slopes[t] = (levels[t] - levels[t - 1]) / 0.08726646259971647;
                }
            }
            double ring = 0d;
            for (int t = 0; t <= 36; t++)
            {
                double w = 0d;
                if (t == 0)
                {
                    // Closed form of the integral of exp(a+k*theta)*sin(theta), which is
                    // exp(...)*(k*sin - cos)/(1+k^2); at the pole sin is 0 and cos is 1, so only
                    // the lower limit of the first segment remains.
                    w = 1d / (1d + slopes[1] * slopes[1]);
                }
                else if (t == 36)
                {
                    w = 1d / (1d + slopes[36] * slopes[36]);
                }
                else
                {
                    // Sines and cosines depend only on the polar angle, so they are computed
                    // during the first azimuth pass and reused for the other 71.
                    if (p == 0)
                    {
                        sines[t] = Math.Sin(t * 5 * 0.017453292519943295);
                        cosines[t] = Math.Cos(t * 5 * 0.017453292519943295);
                    }
                    // Interior points collect the upper limit of the segment that ends there minus
                    // the lower limit of the segment that starts there.
                    w = (slopes[t] * sines[t] - cosines[t]) / (1d + slopes[t] * slopes[t]);
                    w -= (slopes[t + 1] * sines[t] - cosines[t]) / (1d + slopes[t + 1] * slopes[t + 1]);
                }
                // ring is the exact integral of power times sin(theta) over 0 to pi under
                // exponential interpolation.
                ring += linear[t] * w;
            }
            sum += ring;
        }
        // Multiplying by the 5 degree azimuth step turns the 72 ring integrals into the integral
        // over the whole sphere.
        sum = sum * 5d * 0.017453292519943295;
        // The sphere integral is compared with 4*pi, the value for uniform 0 dB, so an
        // omnidirectional source gives 0 dB.
        sum = Math.Round(10d * Math.Log10(4d * Math.PI / sum), 2);
        return sum;
    }

    // calculates the integrated power level over all directions for each 
    // frequency and returns it resampled onto the given spectrum
    public Waveform ComputeSurfaceGrid(Spectrum spectrum)
    {
        int azimuth_count = 72;
        int polar_count = 37;
        double step = 0.08726646259971647;
        double[] levels = new double[polar_count];
        double[] slopes = new double[polar_count];
        double[] linear = new double[polar_count];
        double[] sines = new double[polar_count];
        double[] cosines = new double[polar_count];
        Waveform[,] responses = new Waveform[azimuth_count, polar_count];
        Spectrum grid = m_resps[0].Settings.Clone();
        double[] sums = new double[grid.Count];
        double ln10 = Math.Log(10d);
        for (int a = 0; a < azimuth_count; a++)
        {
            for (int p = 0; p < polar_count; p++)
            {
                // 72 by 37 directions, 2664 responses in all, are computed once on node 0's grid
                // and reused for every frequency.
                responses[a, p] = CreateSpeaker(a * step, p * step, grid);
            }
        }
        for (int f = 0; f < grid.Count; f++)
        {
            for (int a = 0; a < azimuth_count; a++)
            {
                for (int p = 0; p < polar_count; p++)
                {
                    // Each frequency bin repeats the exponential-interpolation integral of
                    // ComputeIntegratedIndex.
                    double value = responses[a, p].Value(grid.CenterFrequency(f));
                    levels[p] = value * 0.1 * ln10;
                    linear[p] = Math.Exp(levels[p]);
                    if (p != 0)
                    {
                        slopes[p] = (levels[p] - levels[p - 1]) / step;
                    }
                }
                double ring = 0d;
                for (int p = 0; p < polar_count; p++)
                {
                    double w = 0d;
                    if (p == 0)
                    {
                        w = 1d / (1d + slopes[1] * slopes[1]);
                    }
                    else if (p == polar_count - 1)
                    {
                        w = 1d / (1d + slopes[polar_count - 1] * slopes[polar_count - 1]);
                    }
                    else
                    {
                        if (a == 0)
                        {
                            sines[p] = Math.Sin(p * step);
                            cosines[p] = Math.Cos(p * step);
                        }
                        w = (slopes[p] * sines[p] - cosines[p]) / (1d + slopes[p] * slopes[p]);
                        w -= (slopes[p + 1] * sines[p] - cosines[p]) / (1d + slopes[p + 1] * slopes[p + 1]);
                    }
                    ring += linear[p] * w;
                }
                sums[f] = sums[f] + ring;
            }
            // Integrated power in dB per bin; uniform 0 dB gives 10*log10(4*pi), about 10.99 dB.
            sums[f] = 10d * Math.Log10(sums[f] * step);
        }
        Waveform result = new Waveform(grid);
        double[] phases = new double[grid.Count];
        // Phases are zero, and FromSamples then turns the grid values into a Waveform on the given
        // spectrum.
        result.Store(grid, sums, phases, 0d);
        result = result.FromSamples(spectrum);
        return result;
    }

    // returns the directivity index derived from the integrated power level, 
    // scaled by the given factor
    public Waveform ComputeSliceAt(Spectrum spectrum, double factor)
    {
        Waveform result = ComputeSurfaceGrid(spectrum).Scaled(factor);
        Spectrum grid;
        double[] levels;
        double[] phases;
        double reference_distance;
        result.Unpack(out grid, out levels, out phases, out reference_distance);
        // Negating and adding 10*log10(4*pi) yields 10*log10(4*pi/integral), so an integral of
        // 4*pi maps to 0 dB before any scaling.
        VectorOps.MultiplyScalar(levels, -1d);
        VectorOps.AddScalar(levels, 10d * Math.Log10(4d * Math.PI));
        result.Store(grid, levels, phases, reference_distance);
        return result;
    }

    // walks through the polar angles in 5 degree steps and returns for each 
    // frequency the interpolated angle in degrees where the level crosses the threshold
    public void ComputeSteeringAngles(double azimuth, Spectrum spectrum, double bandwidth, bool from_back, double threshold, out double[] angles)
    {
        angles = new double[spectrum.Count];
        double level = 0d;
        double phase = 0d;
        double[] previous = new double[spectrum.Count];
        Waveform response = null;
        double max_angle = 180d;
        double step = 5d;
        // 37 steps from 0 to 180 degrees.
        int count = (int)Math.Round(max_angle / step) + 1;
        for (int s = 0; s < count; s++)
        {
            // With from_back the walk starts at 180 degrees and moves towards 0.
            double polar = (from_back ? count - 1 - s : s) * step * 0.017453292519943295;
            response = CreateSpeaker(azimuth, polar, spectrum);
            for (int f = 0; f < spectrum.Count; f++)
            {
                if (s == 0)
                {
                    // 180 degrees serves as the marker for no crossing found yet; only entries
                    // still at this value are evaluated further.
                    angles[f] = (float)max_angle;
                }
                if (angles[f] == (float)max_angle)
                {
                    // Band level around the bin's center frequency for the current direction.
                    response.GetCentered(spectrum.CenterFrequency(f), bandwidth, out level, out phase);
                    if (from_back)
                    {
                        if (level > threshold)
                        {
                            if (s > 0)
                            {
                                double next = polar + Math.PI / (count - 1);
                                // Linear interpolation between this angle and the one visited
                                // before it, which lies 5 degrees higher when walking from the
                                // back.
                                angles[f] = (float)((polar + (next - polar) * (threshold - level) / (previous[f] - level)) * 57.29577951308232);
                            }
                            else
                            {
                                angles[f] = (float)(polar * 57.29577951308232);
                            }
                        }
                    }
                    else if (level < threshold)
                    {
                        if (s > 0)
                        {
                            double last = polar - Math.PI / (count - 1);
                            // Example: -4 dB at 25 degrees, -8 dB at 30 degrees and threshold -6
                            // give 30 + (25 - 30) * 2/4 = 27.5 degrees.
                            angles[f] = (float)((polar + (last - polar) * (threshold - level) / (previous[f] - level)) * 57.29577951308232);
                        }
                        else
                        {
                            angles[f] = (float)(polar * 57.29577951308232);
                        }
                    }
                    // The level is kept only while the entry is unresolved, for the next
                    // interpolation.
                    previous[f] = level;
                }
            }
        }
    }

    // writes the current object
    public void Write(IIntegerWriter writer)
    {
        // Begin and End bracket the payload; Process expects a 64-bit start position and a 32-bit
        // size ahead of the version field.
        ByteWriterScope scope = new ByteWriterScope(writer);
        scope.Begin();
        // Process accepts versions 0 and 1.
        short version = 1;
        writer.WriteInt16(version);
        short reserved = 0;
        writer.WriteInt16(reserved);
        int flags = 0;
        flags |= m_two_way_sym ? 1 : 0;
        writer.WriteInt32(flags);
        m_sp_mesh.Write(writer);
        if (m_resps == null)
        {
            // Null responses are written as a count of zero, which Process reads back as null.
            writer.WriteInt32(0);
        }
        else
        {
            writer.WriteInt32(m_resps.Length);
            for (int i = 0; i < m_resps.Length; i++)
            {
                m_resps[i].Write(writer);
            }
        }
        scope.End();
    }

    // reads the current object, returns 0 on success and -1 otherwise
    public int Process(IIntegerReader reader)
    {
        long start = reader.ReadInt64();
        int size = reader.ReadInt32();
        // Fails without seeking, since no block end is known.
        if (size <= 0)
        {
            return -1;
        }
        short version = reader.ReadInt16();
        if (version < 0 || version > 1)
        {
            // Jumping to start + size lets the caller continue after this block even when the
            // content is rejected.
            reader.SeekInt64(start + size);
            return -1;
        }
        short reserved = reader.ReadInt16();
        if (reserved < 0)
        {
            reader.SeekInt64(start + size);
            // A negative reserved value skips the block and reports success, leaving all fields as
            // they were.
            return 0;
        }
        int flags = reader.ReadInt32();
        // Only bit 0 of the flags is used.
        m_two_way_sym = (flags & 1) != 0;
        m_sp_mesh = new SphericalMath.SymmetryGrid();
        if (m_sp_mesh.Process(reader) != 0)
        {
            reader.SeekInt64(start + size);
            return -1;
        }
        int count = reader.ReadInt32();
        // A count of zero or less leaves m_resps null and still counts as success.
        if (count <= 0)
        {
            m_resps = null;
            reader.SeekInt64(start + size);
            return 0;
        }
        m_resps = new Waveform[count];
        // The phase cache must be rebuilt for the newly read responses.
        m_invalid = true;
        for (int i = 0; i < count; i++)
        {
            // Version 0 stores SourceData, which is converted into a Waveform; version 1 stores
            // Waveforms directly.
            if (version == 0)
            {
                SourceData source = new SourceData(Catalog.Get(Catalog.CatalogKind.Hann));
                if (source.Process(reader) != 0)
                {
                    reader.SeekInt64(start + size);
                    return -1;
                }
                m_resps[i] = new Waveform(source);
            }
            else
            {
                m_resps[i] = new Waveform(Catalog.Get(Catalog.CatalogKind.Hann));
                if (m_resps[i].Process(reader) != 0)
                {
                    reader.SeekInt64(start + size);
                    return -1;
                }
            }
        }
        // The final seek skips any trailing bytes of the block.
        reader.SeekInt64(start + size);
        return 0;
    }

    #endregion

    #region private classes

    /// <summary>
    /// Struct elements let a freshly allocated array carry null Values for every node, the marker
    /// that ComputeResponse checks.
    /// </summary>
    private struct PhaseCache
    {
        public float[] Values;
    }
    #endregion
  }
}
