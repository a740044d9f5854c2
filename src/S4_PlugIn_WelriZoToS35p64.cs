/*
 * Provides 2D line and segment geometry, plus one-time registration of serializable geometry
 * types. Line2D stores a line as a unit normal and an offset, so that the points p on it satisfy
 * normal·p = distance; projection and intersection then reduce to short dot-product formulas.
 * LineSegment2D builds temporary Line2D objects from its two endpoints for its distance and
 * intersection queries. It measures positions along itself in length units, not as 0–1 fractions.
 * Bootstrap.Initialize registers the segment's archive factory once, together with the other
 * types' registrations.
 */
namespace BrivaTia {
    using System;
    using System.Linq;
    
    
    public class Line2D {
        
        private Point2D normal;
        
        private double distance;
        
        private Line2D() {
            this.normal = default(Point2D);
        }
        
        /// <summary>
        /// The normal is (first - second) turned a quarter turn and normalized. For example, first
        /// (0,0) and second (2,0) give delta (-2,0), perpendicular (0,-2), normal (0,-1) and
        /// distance 0.
        /// </summary>
        public Line2D(Point2D first, Point2D second) {
            Point2D delta = first - second;
            Point2D perpendicular = new Point2D(-delta.Y, delta.X);
            this.normal = perpendicular.Normalized();
            this.distance = (this.normal * first);
        }
        
        /// <summary>
        /// Removes the point's signed offset along the normal. On the line y=0 above, (1,3) has
        /// offset -3 and projects to (1,3) - (0,3) = (1,0).
        /// </summary>
        public Point2D Project(Point2D point) {
            double offset = ((point * this.normal) - this.distance);
            return (point - (this.normal * offset));
        }
        
        /// <summary>
        /// Solves both normal·p = distance equations with Cramer's rule. For y=0 and x=1 (normal
        /// (1,0), distance 1), the determinant is 1, giving (1,0). result is assigned only when
        /// this returns true.
        /// </summary>
        public bool Intersect(Line2D other, ref Point2D result) {
            double nx1 = this.normal.X;
            double ny1 = this.normal.Y;
            double nx2 = other.normal.X;
            double ny2 = other.normal.Y;
            double determinant = ((nx1 * ny2) 
                        - (ny1 * nx2));
            // Only a determinant below this tiny threshold counts as parallel.
            if ((Math.Abs(determinant) < 5e-323)) {
                return false;
            }
            double d1 = this.distance;
            double d2 = other.distance;
            double inverse = (1 / determinant);
            double x = (inverse 
                        * ((d1 * ny2) 
                            - (d2 * ny1)));
            double y = (inverse 
                        * ((d2 * nx1) 
                            - (d1 * nx2)));
            result = new Point2D(x, y);
            return true;
        }
    }
    
    public class LineSegment2D : INamed, IFilterSink, IFilterSource, IDeserializable {
        
        private Point2D[] points;
        
        private readonly CloneContext metadata = new CloneContext();
        
        private LineSegment2D() {
            this.points = new Point2D[2];
        }
        
        public LineSegment2D(Point2D start, Point2D end) {
            this.points = new Point2D[2];
            this.points[0] = start;
            this.points[1] = end;
        }
        
        public LineSegment2D(LineSegment2D other) {
            // ToArray gives the copy its own array, so changing one segment's points does not
            // affect the other.
            this.points = other.points.ToArray<Point2D>();
        }
        
        public Point2D Start {
            get {
                return this.points[0];
            }
        }
        
        public Point2D End {
            get {
                return this.points[1];
            }
        }
        
        public Point2D Direction {
            get {
                return (this.points[1] - this.points[0]);
            }
        }
        
        public double Length {
            get {
                return ((this.points[0] - this.points[1]).Length());
            }
        }
        
        public double LengthSquared {
            get {
                return (this.points[0] - this.points[1]).LengthSquared;
            }
        }
        
        public CloneContext Metadata {
            get {
                return this.metadata;
            }
        }
        
        public string Title {
            get {
                return "S4.Geometry.LineSegment2D";
            }
        }
        
        public Version Owner {
            get {
                return Registration.TypeKey;
            }
        }
        
        public void Apply(IArchive archive, ConfigKey key, ILoadContext context) {
            Serializer.ReadPoints(archive, key + "Points", out this.points);
        }
        
        public void Attach(IArchive archive, ConfigKey key, ISaveContext context) {
            Serializer.WritePoints(archive, key + "Points", this.points);
        }
        
        /// <summary>
        /// Uses the perpendicular distance when the projection lies within the segment, and
        /// otherwise the nearer endpoint. For segment (0,0)-(2,0) and point (3,1), the parameter is
        /// 3 &gt; 2, so the result is min(√10, √2) = √2.
        /// </summary>
        public double DistanceTo(Point2D point) {
            Line2D line = new Line2D(this.points[0], this.points[1]);
            Point2D projected = line.Project(point);
            double parameter = this.ParameterOf(projected);
            if (((parameter >= 0) 
                        && (parameter <= this.Length))) {
                Point2D offset = (point - projected);
                return offset.Length();
            }
            Point2D fromStart = (point - this.points[0]);
            return Math.Min(fromStart.Length(), 
                            (point - this.points[1]).Length());
        }
        
        /// <summary>
        /// Scales the segment about its midpoint by factor. For factor 0.5, margin is 0.25, which
        /// keeps the middle half. Factor 1 returns the same endpoints, 0 collapses to the midpoint,
        /// and 2 extends half a length past each end.
        /// </summary>
        public LineSegment2D PointAt(double factor) {
            Point2D direction = (this.points[1] - this.points[0]);
            double margin = ((1 - factor) / 2);
            Point2D startOffset = (direction * margin);
            Point2D endOffset = (direction * (1 - margin));
            return new LineSegment2D((this.points[0] + startOffset), 
                          (this.points[0] + endOffset));
        }
        
        /// <summary>
        /// When the lines cross outside either segment, this returns false but result already holds
        /// the infinite-line intersection. Endpoint touches count as hits, because both bounds are
        /// inclusive.
        /// </summary>
        public bool TryIntersect(LineSegment2D other, ref Point2D result) {
            Line2D line = new Line2D(this.points[0], this.points[1]);
            Line2D otherLine = 
                new Line2D(other.points[0], other.points[1]);
            if ((line.Intersect(otherLine, ref result) == false)) {
                return false;
            }
            double parameter = this.ParameterOf(result);
            if (((parameter < 0) 
                        || (parameter > this.Length))) {
                return false;
            }
            parameter = other.ParameterOf(result);
            if (((parameter < 0) 
                        || (parameter > other.Length))) {
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Signed distance from Start along the unit direction, so valid positions run from 0 to
        /// Length rather than 0 to 1.
        /// </summary>
        public double ParameterOf(Point2D point) {
            Point2D direction = (this.points[1] - this.points[0]);
            Point2D unit = direction.Normalized();
            return (unit * (point - this.points[0]));
        }
        
        /// <summary>
        /// Produces a segment with two default points, which Apply then fills from the archive.
        /// </summary>
        private static IDeserializable Create() {
            return new LineSegment2D();
        }
        
        internal static void Register() {
            SerializationHelper.RegisterCreator("S4.Geometry.LineSegment2D", Registration.TypeKey, 
                 new Factory(Create));
        }
        
        private static class Registration {
            
            public const string TypeName = "S4.Geometry.LineSegment2D";
            
            public const string PointsKey = "Points";
            
            public static Version TypeKey {
                get {
                    return currentVersion;
                }
            }
            
            private static readonly Version currentVersion = new Version(1, 0);
        }
    }


    internal class Bootstrap {
        
        private static bool initialized;
        
        /// <summary>
        /// Repeated calls return here, so each type is registered at most once per process through
        /// this path.
        /// </summary>
        public static void Initialize() {
            if (Bootstrap.initialized) {
                return;
            }
            // The flag is set before registering, so a call that re-enters Initialize during
            // registration returns early.
            Bootstrap.initialized = true;
            Rotation2D.RegisterType();
            Translation2D.RegisterType();
            PositionOrientation2D.RegisterType();
            LineSegment2D.Register();
            Polygon.RegisterType();
            Triangle2D.RegisterType();
            Rectangle.RegisterType();
        }
    }
}
