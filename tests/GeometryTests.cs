/*
 * Tests geometry and persistence helpers through worked cases. Objects are saved through
 * SerializationHelper into a HybridStore backed by a temporary file, then read back by a second
 * store opened on the same file. Other tests cover 2D lines and segments, polygon hit tests and
 * fan triangulation, outline extraction by PlanarMesh, chained coordinate frames, Euler and
 * quaternion round trips, and the edge file reader. Each test is independent, and each test that
 * writes a temporary file deletes it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace BrivaTia.Tests
{
    public class GeometryTests
    {
        /// <summary>
        /// Compares coordinate by coordinate to nine decimal places, because quarter turns built
        /// from Math.PI / 2 leave tiny rounding errors where exact zeros are expected.
        /// </summary>
        static void AssertPoint(Point3D expected, Point3D actual)
        {
            Assert.Equal(expected.X, actual.X, 9);
            Assert.Equal(expected.Y, actual.Y, 9);
            Assert.Equal(expected.Z, actual.Z, 9);
        }

        [Fact]
        public void RegisteredObjectsSaveToAnArchiveFileAndLoadBack()
        {
            // GetTempFileName creates an empty file, and the finally block removes it even when an
            // assertion fails.
            var file = Path.GetTempFileName();
            try
            {
                var polygon = new Polygon(new[] { new Point2D(0, 0), new Point2D(2, 0), new Point2D(1, 3) });
                var segment = new LineSegment2D(new Point2D(1, 2), new Point2D(3, 4));
                var pose = new PositionOrientation(new Quaternion(new Point3D(0, 0, 1), Math.PI / 2), new Translation(new Point3D(1, 2, 3)));

                // Every save shares one SaveContext, and the store is flushed before a second
                // store reopens the file in Load mode, so the loads go through the written file
                // rather than the first store.
                var store = new HybridStore(file, HybridStore.StoreMode.Create, false);
                var saving = new SaveContext();
                SerializationHelper.Save(polygon, store, new ConfigKey("Polygon"), saving);
                SerializationHelper.Save(segment, store, new ConfigKey("Segment"), saving);
                SerializationHelper.Save(pose, store, new ConfigKey("Pose"), saving);
                // The null sits between two values so the load can show that the entries after it
                // survive.
                SerializationHelper.SaveCollection(new List<Quaternion> { new Quaternion(), null, new Quaternion() }, store, new ConfigKey("Turns"), saving);
                SerializationHelper.SaveDictionary(new Dictionary<string, Quaternion> { { "none", null }, { "one", new Quaternion() } }, store, new ConfigKey("Named"), saving);
                store.Flush();

                var reopened = new HybridStore(file, HybridStore.StoreMode.Load, false);
                var loading = new LoadContext();
                var loadedPolygon = (Polygon)SerializationHelper.Load(reopened, new ConfigKey("Polygon"), loading);
                Assert.Equal(new[] { 0.0, 2, 1 }, Enumerable.Range(0, loadedPolygon.Count).Select(i => loadedPolygon[i].X));
                Assert.Equal(3.0, loadedPolygon[2].Y);
                var loadedSegment = (LineSegment2D)SerializationHelper.Load(reopened, new ConfigKey("Segment"), loading);
                Assert.Equal(4.0, loadedSegment.End.Y);
                var loadedPose = (PositionOrientation)SerializationHelper.Load(reopened, new ConfigKey("Pose"), loading);
                // Worked example: a quarter turn about z takes (1,0,0) to (0,1,0), and the
                // translation (1,2,3) then gives (1,3,3).
                AssertPoint(new Point3D(1, 3, 3), loadedPose.ReadAll(new Point3D(1, 0, 0)));
                // The loaded parts report their changes through the pose.
                int changes = 0;
                loadedPose.Changed += () => changes++;
                // Adding to the loaded translation must raise the pose's Changed event exactly
                // once, which shows that the part was wired to its pose during loading.
                loadedPose.Translation.Add(new Translation(new Point3D(1, 0, 0)));
                Assert.Equal(1, changes);
                // A null element or value loads as null and keeps the entries after it.
                var turns = new List<Quaternion>();
                SerializationHelper.LoadCollection(turns, reopened, new ConfigKey("Turns"), loading);
                // The expected pattern false, true, false matches the saved list of value, null,
                // value.
                Assert.Equal(new[] { false, true, false }, turns.Select(turn => turn == null));
                var named = SerializationHelper.LoadDictionary<Quaternion>(reopened, new ConfigKey("Named"), loading);
                Assert.Null(named["none"]);
                Assert.Equal(2, named.Count);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void LoadingAMissingKeyOrAnUnregisteredTypeFails()
        {
            var file = Path.GetTempFileName();
            try
            {
                var store = new HybridStore(file, HybridStore.StoreMode.Create, false);
                // The store is never flushed or reopened here, so both failing loads read from the
                // same store that was just written.
                SerializationHelper.Save(new Orientation2D(new Rotation2D(0.5)), store, new ConfigKey("Unregistered"), new SaveContext());
                // "Nothing" was never saved, and both failures are plain Exception instances told
                // apart only by their message text.
                var missing = Assert.Throws<Exception>(() => SerializationHelper.Load(store, new ConfigKey("Nothing"), new LoadContext()));
                Assert.Contains("does not contain an entry", missing.Message);
                var unregistered = Assert.Throws<Exception>(() => SerializationHelper.Load(store, new ConfigKey("Unregistered"), new LoadContext()));
                Assert.Contains("has not been registered", unregistered.Message);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void LinesAndSegmentsIntersectAndMeasureDistances()
        {
            var crossing = new Point2D();
            // The diagonals of the square from (0,0) to (4,4) cross at its centre (2,2); the two
            // horizontal lines below are parallel, so Intersect returns false.
            Assert.True(new Line2D(new Point2D(0, 0), new Point2D(4, 4)).Intersect(new Line2D(new Point2D(0, 4), new Point2D(4, 0)), ref crossing));
            Assert.Equal(2.0, crossing.X, 9);
            Assert.Equal(2.0, crossing.Y, 9);
            Assert.False(new Line2D(new Point2D(0, 0), new Point2D(1, 0)).Intersect(new Line2D(new Point2D(0, 1), new Point2D(1, 1)), ref crossing));

            var segment = new LineSegment2D(new Point2D(0, 0), new Point2D(2, 0));
            // The vertical segment at x = 1 crosses the segment from (0,0) to (2,0); at x = 3 the
            // infinite lines would still cross, but beyond the segment's end, so TryIntersect
            // fails.
            Assert.True(segment.TryIntersect(new LineSegment2D(new Point2D(1, -1), new Point2D(1, 1)), ref crossing));
            Assert.False(segment.TryIntersect(new LineSegment2D(new Point2D(3, -1), new Point2D(3, 1)), ref crossing));
            // (1,1) projects onto (1,0) inside the segment, giving distance 1; (5,4) projects
            // beyond (2,0), so the distance is measured to that endpoint: sqrt(3² + 4²) = 5.
            Assert.Equal(1.0, segment.DistanceTo(new Point2D(1, 1)), 9);   // projection inside
            Assert.Equal(5.0, segment.DistanceTo(new Point2D(5, 4)), 9);   // nearer endpoint
        }

        [Fact]
        public void PolygonsAndTrianglesHitTestAndTriangulate()
        {
            var square = new Polygon(new[] { new Point2D(0, 0), new Point2D(2, 0), new Point2D(2, 2), new Point2D(0, 2) });
            Assert.True(square.IsPointInside(new Point2D(1, 1)));
            Assert.False(square.IsPointInside(new Point2D(3, 1)));

            // The square splits into two triangles: the first lies below the diagonal from (0,0)
            // to (2,2) and holds (1.5,0.5), and the second lies above it and holds (0.5,1.5).
            var triangles = TriangulationHelpers.TriangulateFan(square);
            Assert.Equal(2, triangles.Count);
            Assert.True(triangles[0].Contains(new Point2D(1.5, 0.5)));
            Assert.False(triangles[0].Contains(new Point2D(0.5, 1.5)));
            Assert.True(triangles[1].Contains(new Point2D(0.5, 1.5)));
        }

        [Fact]
        public void PlanarMeshExtractsTheClosedOutlineFromSegments()
        {
            var segments = new[]
            {
                new LineSegment2D(new Point2D(0, 0), new Point2D(4, 0)),
                new LineSegment2D(new Point2D(4, 0), new Point2D(4, 3)),
                new LineSegment2D(new Point2D(4, 3), new Point2D(0, 3)),
                new LineSegment2D(new Point2D(0, 3), new Point2D(0, 0)),
                new LineSegment2D(new Point2D(4, 3), new Point2D(6, 5)),   // dangling, pruned
            };
            // A segment given twice counts once.
            var polygons = new PlanarMesh(segments.Concat(new[] { segments[0] }), 1e-6).GetPolygons().ToList();
            // Only the 4 by 3 rectangle remains as a closed outline; the segment from (4,3) to
            // (6,5) bounds no area, so (5,4) lies outside the single polygon.
            Assert.Single(polygons);
            Assert.True(polygons[0].IsPointInside(new Point2D(2, 1.5)));
            Assert.False(polygons[0].IsPointInside(new Point2D(5, 4)));
            // Opposite directions are half a turn apart, also where their cosine rounds past -1.
            Assert.Equal(Math.PI, new Point2D(1, 5).AngleTo(new Point2D(-1, -5)).Angle, 9);
        }

        [Fact]
        public void FrameChainsTransformBothWays()
        {
            var system = new HierarchicalCoordinateSystem();
            // Two frames are chained, a pure shift of 10 along x and then a quarter turn with a
            // shift; ReadChannel applied to the result of ReadAll must give back the original
            // point.
            system.AddChild(new PositionModel(new Translation(new Point3D(10, 0, 0))));
            system.AddChild(new PositionOrientation(new Quaternion(new Point3D(0, 0, 1), Math.PI / 2), new Translation(new Point3D(0, 1, 0))));
            var point = new Point3D(1, 2, 3);
            AssertPoint(point, system.ReadChannel(system.ReadAll(point)));
            // A vector takes only the rotation and not the translation (5,5,5), so (0,1,0) comes
            // out as (1,0,0).
            AssertPoint(new Point3D(1, 0, 0), new PositionOrientation(new Quaternion(new Point3D(0, 0, 1), Math.PI / 2), new Translation(new Point3D(5, 5, 5))).TransformVector(new Point3D(0, 1, 0)));
        }

        [Fact]
        public void EulerAnglesAndQuaternionsConvertBothWays()
        {
            // The three angles are small and distinct, so a swap of their order or a sign error
            // would show up in the round trip.
            var q = EulerConversions.FromEulerAngles(0.3, -0.2, 0.1);
            var angles = EulerConversions.ToEulerAngles(q);
            Assert.Equal(0.3, angles.Item1, 9);
            Assert.Equal(-0.2, angles.Item2, 9);
            Assert.Equal(0.1, angles.Item3, 9);

            // QuaternionConverter is checked separately, returning named Roll, Pitch and Yaw
            // components instead of a tuple.
            var converter = new QuaternionConverter();
            var back = converter.ToEulerAngles(converter.FromEulerAngles(0.4, 0.25, -0.6));
            Assert.Equal(0.4, back.Roll, 9);
            Assert.Equal(0.25, back.Pitch, 9);
            Assert.Equal(-0.6, back.Yaw, 9);
        }

        [Fact]
        public void EdgeFileLoaderReadsPointsInMetres()
        {
            var file = Path.GetTempFileName();
            try
            {
                // Two points are given in feet, with a comment line starting with a semicolon; at
                // 0.3048 m per foot, 10 ft becomes 3.048 m and 20 ft becomes 6.096 m, so the
                // average of the two points is (1.524, 3.048).
                File.WriteAllText(file, "FileType Edges\nFormat 4\nLengthUnit ft\n; a comment\n10 0 0\n0 20 0\n1 2\n");
                Assert.True(EdgeFileLoader.TryLoadEdges(file, out var edges));
                Assert.Equal(2, edges.Count);
                Assert.Equal(3.048, edges[0][0], 5);
                var average = EdgeFileLoader.AveragePoint(edges);
                Assert.Equal(1.524, average[0], 5);
                Assert.Equal(3.048, average[1], 5);

                // A header declaring FileType Faces is refused, and TryLoadEdges returns false.
                File.WriteAllText(file, "FileType Faces\nFormat 4\nLengthUnit m\n");
                Assert.False(EdgeFileLoader.TryLoadEdges(file, out edges));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
