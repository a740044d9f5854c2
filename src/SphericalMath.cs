/*
 * Provides angle conversions and a spherical sampling grid. CartesianToSpherical turns a point
 * through a Rotation3D built from center, then derives an angle in the x-z plane and one from the
 * y component. ComputeGridCell maps two angles onto neighbouring cells of a fixed 5-degree grid
 * with fractional weights. SymmetryGrid lays out nodes from its step sizes, hemisphere flag and
 * symmetry kind. Changing any of these marks its index stale, and queries rebuild the index on
 * demand. Interpolate folds a direction into the stored sector and returns four nodes with
 * bilinear weights, while Write and Process store and restore the settings.
 */
namespace BrivaTia
{
    using System;

    
    public class SphericalMath
    {
        /// <summary>
        /// The private constructor keeps this a holder of static methods and the nested grid types.
        /// </summary>
        private SphericalMath()
        {
        }

        /// <summary>
        /// Kartesische Koordinaten in Kugelkoordinaten Phi und Theta [0 .. 2 pi),
        /// inklusive Drehung um ein beliebiges Zentrum im Raum.
        /// </summary>
        public static void CartesianToSpherical(double[] position, double[] center, out double phi, out double theta)
        {
            // position is copied into this array before the rotation, so the caller's array is
            // never handed to Transform.
            double[] array = new double[3];
            phi = 0.0;
            theta = 0.0;
            Rotation3D rotation = new Rotation3D(center[0], center[1], center[2]);
            // The length comes from the unrotated position and later divides the rotated copy.
            double num = 0.0;
            for (int i = 0; i <= 2; i++)
            {
                num += position[i] * position[i];
            }
            num = Math.Sqrt(num);
            // A point within 1E-06 of the origin has no direction, so both angles stay 0 and the
            // rotation is skipped.
            if (num < 1E-06)
            {
                return;
            }
            for (int i = 0; i <= 2; i++)
            {
                array[i] = position[i];
            }
            rotation.Transform(array, true);
            for (int i = 0; i <= 2; i++)
            {
                array[i] /= num;
            }
            // atan of z/x only covers (-π/2, π/2), so the two x < 0 quadrants are shifted by π;
            // together with the wrap below, theta becomes the angle of (x, z) from +x toward +z in
            // [0, 2π). Example: x = -1, z = 1 gives -π/4 - π, then +2π, which is 3π/4.
            if ((array[0] != 0.0) && (array[2] != 0.0))
            {
                theta = Math.Atan(array[2] / array[0]);
                if ((array[0] < 0.0) && (array[2] > 0.0))
                {
                    theta = theta - 3.141592653589793;
                }
                if ((array[0] < 0.0) && (array[2] < 0.0))
                {
                    theta = theta + 3.141592653589793;
                }
            }
            else
            {
                // On an axis the division is avoided: x = 0 gives π/2 or 3π/2 by the sign of z, z
                // = 0 gives 0 or π by the sign of x, and both zero leave 0.
                if (array[0] == 0.0)
                {
                    if (array[2] < 0.0)
                    {
                        theta = 4.71238898038469;
                    }
                    if (array[2] > 0.0)
                    {
                        theta = 1.5707963267948966;
                    }
                    if (array[2] == 0.0)
                    {
                        theta = 0.0;
                    }
                }
                if (array[2] == 0.0)
                {
                    if (array[0] < 0.0)
                    {
                        theta = 3.141592653589793;
                    }
                    if (array[0] > 0.0)
                    {
                        theta = 0.0;
                    }
                }
            }
            // Only the x > 0, z < 0 quadrant is still negative here, and adding 2π moves it into
            // (3π/2, 2π).
            if (theta < 0.0)
            {
                theta = theta + 6.283185307179586;
            }
            // Phi is pi minus the value TrigHelpers.SafeAcos gives for the normalised y component.
            phi = 3.141592653589793 - TrigHelpers.SafeAcos(array[1]);
        }

        /// <summary>
        /// Converts two angles in radians to degrees, then to 5-degree steps (the factor 0.2), and
        /// returns the lower and upper neighbour plus the fraction toward the upper. The first
        /// angle has rows 0 to 36, with the upper clamped there, and the second wraps over 72
        /// columns. The first angle's results go out through thetaB, thetaBp and wThetaB, and the
        /// second's through phiL, phiU and wPhiU.
        /// </summary>
        public static void ComputeGridCell(double Phi, double Theta, out int thetaB, out int thetaBp, out double wThetaB, out int phiL, out int phiU, out double wPhiU)
        {
            // The 1E-05 nudge lets an angle a rounding error short of a whole step count as that
            // step. Example: Phi = 0.5 gives about 5.7296, so lower 5, upper 6 and weight about
            // 0.7296.
            double phiPosition = ((Phi * 0.2) * 57.29577951308232) + 1E-05;
            int phiLower = (int)phiPosition;
            phiPosition -= (int)phiPosition;
            int phiUpper;
            // From row 36 (180 degrees) on, upper stays equal to lower, so no row beyond the last
            // is named.
            if (phiLower < 36)
            {
                phiUpper = phiLower + 1;
            }
            else
            {
                phiUpper = phiLower;
            }
            double thetaPosition = ((Theta * 0.2) * 57.29577951308232) + 1E-05;
            // Theta = 6.2 gives about 71.0468: lower 71, upper wraps to 0, and weight about
            // 0.0468.
            int thetaLower = ((int)thetaPosition) % 72;
            thetaPosition -= (int)thetaPosition;
            int thetaUpper = (thetaLower + 1) % 72;
            thetaB = phiLower;
            thetaBp = phiUpper;
            wThetaB = phiPosition;
            phiL = thetaLower;
            phiU = thetaUpper;
            wPhiU = thetaPosition;
        }


        /// <summary>
        /// Holds four settings and an index derived from them, which maps each (theta column, phi
        /// row) cell to a node number and merges the pole rows so each pole is a single node.
        /// RebuildIndex rebuilds the index only while indexDirty is set, and every setter and
        /// Process set it.
        /// </summary>
        public class SymmetryGrid : ISampleProcessor, ISampleWriter, IBoxed
        {
            private bool halfSphere;
            private SphericalMath.SymmetryKind symmetry;
            /// <summary>
            /// Phi row and theta column of each node, in node-number order; both are filled by
            /// RebuildIndex.
            /// </summary>
            private short[] phiIndex;
            private short[] thetaIndex;
            /// <summary>
            /// Cell to node number, indexed [theta, phi]; merged pole cells hold -1, and LookupNode
            /// redirects them to column 0.
            /// </summary>
            private int[,] nodeLookup;
            /// <summary>
            /// Phi step in degrees, used by PhiCount and for the phi angles.
            /// </summary>
            private double radialStep = 5.0;
            /// <summary>
            /// Theta step in degrees, used by ThetaCount, for the theta angles and in Interpolate.
            /// </summary>
            private double angularStep = 5.0;
            /// <summary>
            /// Starts true because the index arrays have not yet been built.
            /// </summary>
            private bool indexDirty = true;

            public SymmetryGrid()
            {
            }

            /// <summary>
            /// meshType becomes Symmetry, highPointSouth becomes HalfSphere, azResolution becomes
            /// AngularStep and eleResolution becomes RadialStep, each through its setter.
            /// </summary>
            public SymmetryGrid(SphericalMath.SymmetryKind meshType, bool highPointSouth, double azResolution, double eleResolution)
            {
                this.Symmetry = meshType;
                this.HalfSphere = highPointSouth;
                this.AngularStep = azResolution;
                this.RadialStep = eleResolution;
            }

            /// <summary>
            /// Any value outside the five named kinds gives ???.
            /// </summary>
            public static string SymmetryName(SphericalMath.SymmetryKind meshType)
            {
                SphericalMath.SymmetryKind kind = meshType;
                switch (kind)
                {
                    case SphericalMath.SymmetryKind.Axial:
                        return "Axial";
                    case SphericalMath.SymmetryKind.Quarter:
                        return "Quarter";
                    case SphericalMath.SymmetryKind.Horizontal:
                        return "Horizontal";
                    case SphericalMath.SymmetryKind.Vertical:
                        return "Vertical";
                    case SphericalMath.SymmetryKind.None:
                        return "None";
                    default:
                        return "???";
                }
            }

            /// <summary>
            /// Only the four settings are copied, through the target's setters, so the target's
            /// index is marked stale and built on its next query rather than shared.
            /// </summary>
            public void CopyTo(SphericalMath.SymmetryGrid mesher)
            {
                mesher.AngularStep = this.angularStep;
                mesher.RadialStep = this.radialStep;
                mesher.HalfSphere = this.halfSphere;
                mesher.Symmetry = this.symmetry;
            }


            public SphericalMath.SymmetryGrid Clone()
            {
                SphericalMath.SymmetryGrid mesher = new SphericalMath.SymmetryGrid();
                this.CopyTo(mesher);
                return mesher;
            }


            /// <summary>
            /// Each setter marks the index stale even when the value does not change, so the next
            /// query rebuilds it.
            /// </summary>
            public double RadialStep
            {
                get
                {
                    return this.radialStep;
                }
                set
                {
                    this.indexDirty = true;
                    this.radialStep = value;
                }
            }

            public double AngularStep
            {
                get
                {
                    return this.angularStep;
                }
                set
                {
                    this.indexDirty = true;
                    this.angularStep = value;
                }
            }

            public bool HalfSphere
            {
                get
                {
                    return this.halfSphere;
                }
                set
                {
                    this.indexDirty = true;
                    this.halfSphere = value;
                }
            }

            public SphericalMath.SymmetryKind Symmetry
            {
                get
                {
                    return this.symmetry;
                }
                set
                {
                    this.indexDirty = true;
                    this.symmetry = value;
                }
            }


            /// <summary>
            /// Columns around the axis. None covers 360 degrees with no closing column, since 360
            /// lands on 0 (step 5 gives 72). Vertical and Horizontal cover 180 degrees with both
            /// ends (37), Quarter covers 90 (19), and Axial keeps one column. A value outside the
            /// enum gives 0.
            /// </summary>
            public int ThetaCount()
            {
                int count = 0;
                double step = this.angularStep;
                switch (this.symmetry)
                {
                    case SphericalMath.SymmetryKind.None:
                        count = (int)(360.0 / step);
                        break;
                    case SphericalMath.SymmetryKind.Vertical:
                    case SphericalMath.SymmetryKind.Horizontal:
                        count = ((int)(180.0 / step)) + 1;
                        break;
                    case SphericalMath.SymmetryKind.Quarter:
                        count = ((int)(90.0 / step)) + 1;
                        break;
                    case SphericalMath.SymmetryKind.Axial:
                        count = 1;
                        break;
                }
                return count;
            }


            /// <summary>
            /// Rows from pole to pole, both included: step 5 gives 37, or 19 when only the half
            /// down to 90 degrees is kept.
            /// </summary>
            public int PhiCount()
            {
                double step = this.radialStep;
                int count = ((int)(180.0 / step)) + 1;
                if (this.halfSphere)
                {
                    count = ((int)(90.0 / step)) + 1;
                }
                return count;
            }


            /// <summary>
            /// Every column shares the row 0 pole, and on a full sphere the last row as well, so
            /// those cells count once. Step 5 with None on a full sphere gives 37 * 72 - 2 * 71 =
            /// 2522, matching RebuildIndex's 37 nodes in column 0 plus 35 in each of the other 71.
            /// </summary>
            public int NodeCount()
            {
                int phiCount = this.PhiCount();
                int thetaCount = this.ThetaCount();
                if (this.halfSphere)
                {
                    return phiCount * thetaCount - (thetaCount - 1);
                }
                return phiCount * thetaCount - (2 * (thetaCount - 1));
            }

            /// <summary>
            /// Numbers nodes column by column with phi varying fastest, so column 0 owns nodes 0 to
            /// PhiCount - 1, both poles included, while pole cells in later columns get -1.
            /// NodeCount must equal the number of unmerged cells here, since it sizes the node
            /// arrays.
            /// </summary>
            private void RebuildIndex()
            {
                if (!this.indexDirty)
                {
                    return;
                }
                int node = 0;
                int count = this.NodeCount();
                int thetaCount = this.ThetaCount();
                int phiCount = this.PhiCount();
                this.phiIndex = new short[count];
                this.thetaIndex = new short[count];
                this.nodeLookup = new int[thetaCount, phiCount];
                for (int theta = 0; theta < thetaCount; theta++)
                {
                    for (int phi = 0; phi < phiCount; phi++)
                    {
                        bool merged = false;
                        if ((phi == 0) && (theta > 0))
                        {
                            merged = true;
                        }
                        if ((phi == (phiCount - 1)) && (theta > 0) && !this.halfSphere)
                        {
                            merged = true;
                        }
                        if (!merged)
                        {
                            this.phiIndex[node] = (short)phi;
                            this.thetaIndex[node] = (short)theta;
                            this.nodeLookup[theta, phi] = node;
                            node++;
                        }
                        else
                        {
                            this.nodeLookup[theta, phi] = -1;
                        }
                    }
                }
                this.indexDirty = false;
            }


            /// <summary>
            /// Returns fresh copies, so the caller can change them without touching the index;
            /// data1 gets phi rows and data2 theta columns.
            /// </summary>
            public void GetNodeIndices(out short[] data1, out short[] data2)
            {
                this.RebuildIndex();
                int count = this.thetaIndex.Length;
                data2 = new short[count];
                data1 = new short[count];
                for (int i = 0; i < count; i++)
                {
                    data1[i] = this.phiIndex[i];
                    data2[i] = this.thetaIndex[i];
                }
            }


            /// <summary>
            /// Converts indices to radians by multiplying by the step in degrees and by π / 180.
            /// Horizontal columns start at π/2, matching the shift Interpolate subtracts: with
            /// 10-degree steps, column 0 is π/2 and column 18 is 3π/2.
            /// </summary>
            public void GetNodeAngles(out double[] data1, out double[] data2)
            {
                this.RebuildIndex();
                int count = this.thetaIndex.Length;
                data2 = new double[count];
                data1 = new double[count];
                for (int i = 0; i < count; i++)
                {
                    data1[i] = (0.017453292519943295 * this.phiIndex[i]) * this.radialStep;
                    if (this.symmetry == SphericalMath.SymmetryKind.Horizontal)
                    {
                        data2[i] = 1.5707963267948966 + (0.017453292519943295 * this.thetaIndex[i]) * this.angularStep;
                    }
                    else
                    {
                        data2[i] = (0.017453292519943295 * this.thetaIndex[i]) * this.angularStep;
                    }
                }
            }


            /// <summary>
            /// u is the theta column and v the phi row. On a pole row (row 0, and the last row on a
            /// full sphere) any column is sent to column 0, where the pole's node number is stored.
            /// Indices outside the grid raise IndexOutOfRangeException.
            /// </summary>
            public int LookupNode(int u, int v)
            {
                this.RebuildIndex();
                if ((v == 0) || ((v == (this.PhiCount() - 1)) && !this.halfSphere))
                {
                    u = 0;
                }
                return this.nodeLookup[u, v];
            }


            /// <summary>
            /// Returns 0 with four node numbers and bilinear weights that add to 1. A half-sphere
            /// grid asked for an elevation past π/2 returns -1 with zero-filled arrays. The azimuth
            /// is first folded into the sector that the symmetry stores.
            /// </summary>
            public int Interpolate(double azm, double ele, out int[] soundLevelIndex, out double[] linearInterpolationWeights)
            {
                soundLevelIndex = new int[4];
                linearInterpolationWeights = new double[4];
                if (this.halfSphere && (ele > 1.5707963267948966))
                {
                    return -1;
                }
                switch (this.symmetry)
                {
                    case SphericalMath.SymmetryKind.Axial:
                        azm = 0.0;
                        break;
                    case SphericalMath.SymmetryKind.Quarter:
                        // Quarter mirrors into [0, π/2]: 300 degrees becomes 60, 200 becomes 20,
                        // and 100 becomes 80.
                        if (azm >= 4.71238898038469)
                        {
                            azm = 6.283185307179586 - azm;
                        }
                        else if (azm >= 3.141592653589793)
                        {
                            azm -= 3.141592653589793;
                        }
                        else if (azm >= 1.5707963267948966)
                        {
                            azm = 3.141592653589793 - azm;
                        }
                        break;
                    case SphericalMath.SymmetryKind.Vertical:
                        // Vertical mirrors the upper half onto [0, π], so 270 degrees becomes 90.
                        if (azm >= 3.141592653589793)
                        {
                            azm = 6.283185307179586 - azm;
                        }
                        break;
                    case SphericalMath.SymmetryKind.Horizontal:
                        // Horizontal measures from π/2 and mirrors: 10 and 170 degrees both become
                        // 80, 190 and 350 both become 100, and 90 becomes 0. An elevation within
                        // 0.0001 of 0 or 2π uses azimuth 0.
                        if ((Math.Abs(ele) < 0.0001) || (Math.Abs(ele - 6.283185307179586) < 0.0001))
                        {
                            azm = 0.0;
                        }
                        else
                        {
                            azm -= 1.5707963267948966;
                            if (azm < 0.0)
                            {
                                azm = -azm;
                            }
                            else if (azm >= 3.141592653589793)
                            {
                                azm = 6.283185307179586 - azm;
                            }
                        }
                        break;
                    case SphericalMath.SymmetryKind.None:
                        break;
                }
                // Positions are counted in steps, and the modulo wraps None grids, whose last
                // column neighbours column 0. Example: 5-degree steps and an azimuth of 12.5
                // degrees give 2.5, so columns 2 and 3 with weight 0.5.
                double thetaPosition = (azm / (0.017453292519943295 * this.angularStep)) % this.ThetaCount();
                int thetaLower = (int)Math.Floor(thetaPosition);
                // On an exact step, floor and ceiling coincide and the weight is 0, so the whole
                // weight falls on one column.
                int thetaUpper = ((int)Math.Ceiling(thetaPosition)) % this.ThetaCount();
                double phiPosition = ele / (0.017453292519943295 * this.radialStep);
                int phiLower = (int)Math.Floor(phiPosition);
                int phiUpper = (int)Math.Ceiling(phiPosition);
                soundLevelIndex[0] = this.LookupNode(thetaLower, phiLower);
                soundLevelIndex[1] = this.LookupNode(thetaLower, phiUpper);
                soundLevelIndex[2] = this.LookupNode(thetaUpper, phiLower);
                soundLevelIndex[3] = this.LookupNode(thetaUpper, phiUpper);
                double phiWeight = phiPosition - phiLower;
                double thetaWeight = thetaPosition - thetaLower;
                // Weight order is (lower, lower), (lower, upper), (upper, lower), (upper, upper)
                // in (theta, phi), matching soundLevelIndex.
                linearInterpolationWeights[0] = (1.0 - thetaWeight) * (1.0 - phiWeight);
                linearInterpolationWeights[1] = (1.0 - thetaWeight) * phiWeight;
                linearInterpolationWeights[2] = thetaWeight * (1.0 - phiWeight);
                linearInterpolationWeights[3] = thetaWeight * phiWeight;
                return 0;
            }


            /// <summary>
            /// Compares only the four settings, using exact double equality for the steps; the
            /// index is not compared.
            /// </summary>
            public bool IsSameAs(SphericalMath.SymmetryGrid test)
            {
                if (test.AngularStep != this.angularStep)
                {
                    return false;
                }
                if (test.RadialStep != this.radialStep)
                {
                    return false;
                }
                if (test.HalfSphere != this.halfSphere)
                {
                    return false;
                }
                if (test.Symmetry != this.symmetry)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Writes two Int16 zeros that Process reads as version and revision, then a symmetry
            /// code, a flags word with bit 0 for HalfSphere, and finally the angular and radial
            /// steps. The codes (Axial 0 through None 4) differ from the enum's own values, so
            /// Write and Process must use the same table; a kind outside the enum is written as -1.
            /// </summary>
            public void Write(IIntegerWriter writer)
            {
                ByteWriterScope scope = new ByteWriterScope(writer);
                scope.Begin();
                writer.WriteInt16((short)0);
                writer.WriteInt16((short)0);
                int kind = -1;
                switch (this.symmetry)
                {
                    case SphericalMath.SymmetryKind.Axial:
                        kind = 0;
                        break;
                    case SphericalMath.SymmetryKind.Quarter:
                        kind = 1;
                        break;
                    case SphericalMath.SymmetryKind.Vertical:
                        kind = 2;
                        break;
                    case SphericalMath.SymmetryKind.Horizontal:
                        kind = 3;
                        break;
                    case SphericalMath.SymmetryKind.None:
                        kind = 4;
                        break;
                }
                writer.WriteInt32(kind);
                int flags = 0;
                flags |= this.halfSphere ? 1 : 0;
                writer.WriteInt32(flags);
                writer.WriteDouble(this.angularStep);
                writer.WriteDouble(this.radialStep);
                scope.End();
            }


            /// <summary>
            /// Reads an Int64 offset and an Int32 length before the fields Write stores. A
            /// nonpositive length returns -1 without seeking, and every other return seeks to
            /// offset + length, so bytes after the fields read here are skipped. A version other
            /// than 0 returns -1, a negative revision keeps the current settings, and an unknown
            /// symmetry code leaves Symmetry unchanged.
            /// </summary>
            public int Process(IIntegerReader reader)
            {
                long offset = reader.ReadInt64();
                int length = reader.ReadInt32();
                if (!(length > 0))
                {
                    return -1;
                }
                short version = reader.ReadInt16();
                if (version != 0)
                {
                    reader.SeekInt64(offset + length);
                    return -1;
                }
                short revision = reader.ReadInt16();
                if (revision >= 0)
                {
                    int kind = reader.ReadInt32();
                    switch (kind)
                    {
                        case 0:
                            this.symmetry = SphericalMath.SymmetryKind.Axial;
                            break;
                        case 1:
                            this.symmetry = SphericalMath.SymmetryKind.Quarter;
                            break;
                        case 2:
                            this.symmetry = SphericalMath.SymmetryKind.Vertical;
                            break;
                        case 3:
                            this.symmetry = SphericalMath.SymmetryKind.Horizontal;
                            break;
                        case 4:
                            this.symmetry = SphericalMath.SymmetryKind.None;
                            break;
                    }
                    int flags = reader.ReadInt32();
                    this.halfSphere = !((flags & 1) == 0);
                    this.angularStep = reader.ReadDouble();
                    this.radialStep = reader.ReadDouble();
                    // The fields were set directly, bypassing the setters, so the index is marked
                    // stale here.
                    this.indexDirty = true;
                }
                reader.SeekInt64(offset + length);
                return 0;
            }


            /// <summary>
            /// Boxes a copy of the settings, which builds its own index on its first query.
            /// </summary>
            object IBoxed.GetValue()
            {
                return this.Clone();
            }

            /// <summary>
            /// Runs Interpolate on a full-sphere Horizontal grid with 10-degree steps at an
            /// elevation of 10 degrees, for azimuths 10, 170, 90, 190 and 350 degrees, which fold
            /// to 80, 80, 0, 100 and 100.
            /// </summary>
            public static void RunDemo()
            {
                SphericalMath.SymmetryGrid grid = new SphericalMath.SymmetryGrid(SphericalMath.SymmetryKind.Horizontal, false, 10.0, 10.0);
                double[] phiAngles;
                double[] thetaAngles;
                int[] nodes;
                double[] weights;
                grid.GetNodeAngles(out phiAngles, out thetaAngles);
                double elevation = 0.17453292519943295;
                grid.Interpolate(0.17453292519943295, elevation, out nodes, out weights);
                grid.Interpolate(2.9670597283903604, elevation, out nodes, out weights);
                grid.Interpolate(1.5707963267948966, elevation, out nodes, out weights);
                grid.Interpolate(3.3161255787892263, elevation, out nodes, out weights);
                grid.Interpolate(6.1086523819801535, elevation, out nodes, out weights);
            }
        }

        /// <summary>
        /// These numbers are not the codes Write stores; Axial is 4 here but 0 in the written
        /// record.
        /// </summary>
        public enum SymmetryKind
        {
            None = 0,
            Vertical = 1,
            Horizontal = 2,
            Quarter = 3,
            Axial = 4
        }
    }
}
