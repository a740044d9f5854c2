/*
 * Turns a loose set of 2D line segments into closed polygons by building a planar graph and
 * repeatedly peeling off its largest cycle. The constructor runs a fixed pipeline. Segments become
 * snapped vertices and edges. Edges are split at mutual intersections and at vertices lying on
 * them. Close vertices are merged, parallel and dangling edges are dropped, and then cycles are
 * traced, recorded and deleted until too little remains. Vertex and Edge keep adjacency in sync on
 * both sides, and a seeded random fallback during tracing is reported through IsPristine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using S3.Base;
using S3.Base.Extensions;

namespace BrivaTia
{
	/// <summary>
	/// All work happens in the constructor; afterwards callers only read GetPolygons and
	/// IsPristine.
	/// </summary>
	public class PlanarMesh
	{
		/// <summary>
		/// Seeded with a fixed value, so it yields the same number sequence on every run.
		/// </summary>
		private Random random;
		/// <summary>
		/// Compared against squared distances, so no square roots are needed.
		/// </summary>
		private readonly double toleranceSquared;
		private readonly double tolerance;
		private readonly HashSet<Vertex> vertices;
		private readonly HashSet<Edge> edges;
		/// <summary>
		/// Filled once by the constructor; GetPolygons hands out this same collection.
		/// </summary>
		private readonly IEnumerable<Polygon> polygons;
		private bool isPristine;

		/// <summary>
		/// Order matters: merging can create parallel edges that RemoveDuplicateEdges then drops,
		/// and dangling removal comes last so tracing starts on vertices with at least two edges.
		/// </summary>
		public PlanarMesh(IEnumerable<LineSegment2D> segments, double tolerance)
		{
			random = new Random(70);
			vertices = new HashSet<Vertex>();
			edges = new HashSet<Edge>();
			IsPristine = true;
			this.tolerance = tolerance;
			this.toleranceSquared = System.Math.Pow(tolerance, 2);
			BuildGraph(segments);
			MergeCloseVertices(tolerance);
			RemoveDuplicateEdges();
			RemoveDanglingVertices();
			// Fewer than three vertices cannot form a cycle, so every input segment is returned as
			// a flat polygon, including segments too short to have become edges.
			if (vertices.Count < 3)
			{
				this.polygons = CreateDegeneratePolygons(segments);
				return;
			}
			polygons = ExtractPolygons();
		}

		private static List<Polygon> CreateDegeneratePolygons(IEnumerable<LineSegment2D> segments)
		{
			List<Polygon> result = new List<Polygon>();
			foreach (LineSegment2D segment in segments)
			{
				// Start, end, start gives a closed ring with zero area.
				result.Add(new Polygon(new Point2D[] { segment.Start, segment.End, segment.Start }));
			}
			return result;
		}
		public IEnumerable<Polygon> GetPolygons()
		{
			return polygons;
		}

		/// <summary>
		/// True until NextRandom is first called, that is, until cycle tracing used its random
		/// fallback.
		/// </summary>
		public bool IsPristine
		{
			get
			{
				return isPristine;
			}
			private set
			{
				isPristine = value;
			}
		}

		/// <summary>
		/// Handed to every Vertex as its nextRandom delegate, so any random choice clears
		/// IsPristine.
		/// </summary>
		private int NextRandom(int maxValue)
		{
			IsPristine = false;
			return random.Next(maxValue);
		}
		private void MergeCloseVertices(double distance)
		{
			Dictionary<Vertex, Vertex> replacements = new Dictionary<Vertex, Vertex>();
			List<Vertex> candidates = new List<Vertex>(vertices);
			double threshold = distance * distance;

			// Each later vertex within distance maps to the earliest vertex not yet replaced, and
			// targets are never keys, so there are no chains. For example, with B and C both near
			// A, the map is B→A and C→A.
			for (int first = 0; first < candidates.Count - 1; first++)
			{
				if (replacements.ContainsKey(candidates[first])) continue;
				for (int second = first + 1; second < candidates.Count; second++)
				{
					if (replacements.ContainsKey(candidates[second])) continue;
					if ((candidates[first].Position - candidates[second].Position).LengthSquared < threshold)
					{
						replacements.Add(candidates[second], candidates[first]);
					}
				}
			}

			foreach (KeyValuePair<Vertex, Vertex> replacement in replacements)
			{
				List<Edge> attached = new List<Edge>(replacement.Key.Edges);
				foreach (Edge edge in attached)
				{
					// An edge joining the merged pair would become a self-loop, which
					// ReplaceEndpoint rejects by throwing, so it is removed instead.
					if (edge.Endpoints.Contains(replacement.Value))
					{
						edge.Detach();
						edges.Remove(edge);
					}
					else
					{
						// Rewiring may leave two edges between the same pair; RemoveDuplicateEdges
						// runs next.
						edge.ReplaceEndpoint(replacement.Key, replacement.Value);
					}
				}
				vertices.Remove(replacement.Key);
			}
		}


		/// <summary>
		/// Removes only the first matching edge and returns at once, which also stops enumerating
		/// from.Edges after Detach changed it. If no edge matches, nothing happens.
		/// </summary>
		private void RemoveEdgeBetween(Vertex from, Vertex to)
		{
			foreach (Edge edge in from.Edges)
			{
				if (edge.GetOpposite(from) == to)
				{
					edge.Detach();
					edges.Remove(edge);
					return;
				}
			}
		}

		/// <summary>
		/// Each round records the cycle as a polygon, deletes its edges and prunes leftovers. A
		/// lone triangle yields one polygon, after which all three vertices have no edges, are
		/// pruned, and the loop stops.
		/// </summary>
		private IEnumerable<Polygon> ExtractPolygons()
		{
			List<Polygon> result = new List<Polygon>();
			List<Vertex> cycle = this.FindLargestCycle();
			while (true)
			{
				// Positions in walk order; the start vertex comes last because the walk appends it
				// on its return.
				result.Add(new Polygon(cycle.ConvertAll<Point2D>(delegate(Vertex vertex)
				{
					return vertex.Position;
				})));
				// The modulo wraps the last vertex back to the first, closing the ring.
				for (int index = 0; index < cycle.Count; index++)
				{
					Vertex current = cycle[index];
					Vertex next = cycle[(index + 1) % cycle.Count];
					RemoveEdgeBetween(current, next);
				}
				// Deleting the cycle's edges can leave spurs and isolated vertices; pruning them
				// keeps later walks on vertices with two or more edges.
				RemoveDanglingVertices();
				if (vertices.Count < 3)
				{
					break;
				}
				cycle = FindLargestCycle();
				if (cycle.Count < 3)
				{
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Shoelace sum taken relative to the centroid, with the sign dropped so orientation does
		/// not matter. The factor 0.99999999^n breaks ties toward fewer vertices: two cycles of
		/// area 1 with 4 and 6 vertices score 0.99999996 and 0.99999994.
		/// </summary>
		private double CalculateArea(List<Vertex> cycle)
		{
			Point2D centroid = CalculateCentroid(cycle);
			double sum = 0;
			for (int index = 0; index < cycle.Count; index++)
			{
				int nextIndex = (index + 1) % cycle.Count;
				Point2D current = cycle[index].Position - centroid;
				Point2D next = cycle[nextIndex].Position - centroid;
				sum = sum + (current.X * next.Y - current.Y * next.X);
			}
			return Math.Abs(sum * 0.5 * Math.Pow(0.99999999, cycle.Count));
		}

		/// <summary>
		/// Arithmetic mean of the positions; callers pass non-empty cycles.
		/// </summary>
		private Point2D CalculateCentroid(IEnumerable<Vertex> points)
		{
			Point2D sum = Point2D.Zero();
			double count = 0;
			foreach (Vertex vertex in points)
			{
				count++;
				sum = sum + vertex.Position;
			}
			return sum * (1 / count);
		}

		/// <summary>
		/// Walks once from each of four extreme vertices: largest X, smallest X, largest Y and
		/// smallest Y, taking the first such vertex in set order on ties. The first edge is picked
		/// by angle from the matching outward axis. The walk with the highest CalculateArea score
		/// wins, and a strict comparison keeps the earlier walk on equal scores.
		/// </summary>
		private List<Vertex> FindLargestCycle()
		{
			List<Vertex> starts = new List<Vertex>();
			List<Point2D> directions = new List<Point2D>();

			double maxX = vertices.Max(delegate(Vertex vertex)
			{
				return vertex.Position.X;
			});
			starts.Add(vertices.First(delegate(Vertex vertex)
			{
				return vertex.Position.X == maxX;
			}));
			directions.Add(new Point2D(1, 0));

			double minX = vertices.Min(delegate(Vertex vertex)
			{
				return vertex.Position.X;
			});
			starts.Add(vertices.First(delegate(Vertex vertex)
			{
				return vertex.Position.X == minX;
			}));
			directions.Add(new Point2D(-1, 0));

			double maxY = vertices.Max(delegate(Vertex vertex)
			{
				return vertex.Position.Y;
			});
			starts.Add(vertices.First(delegate(Vertex vertex)
			{
				return vertex.Position.Y == maxY;
			}));
			directions.Add(new Point2D(0, 1));

			double minY = vertices.Min(delegate(Vertex vertex)
			{
				return vertex.Position.Y;
			});
			starts.Add(vertices.First(delegate(Vertex vertex)
			{
				return vertex.Position.Y == minY;
			}));
			directions.Add(new Point2D(0, -1));

			List<Vertex> best = new List<Vertex>();
			double bestArea = -1;
			for (int index = 0; index < 4; index++)
			{
				Vertex start = starts[index];
				Point2D direction = directions[index];
				Vertex current = start;
				Edge edge = start.ChooseEdgeByAngle(direction);
				// Visit counts are fresh for each of the four walks.
				Dictionary<Vertex, int> visitCounts = new Dictionary<Vertex, int>();
				List<Vertex> cycle = new List<Vertex>();
				do
				{
					current = edge.GetOpposite(current);
					// The next edge is chosen before current's count is bumped, so that count
					// excludes the visit in progress.
					edge = current.TraceNextEdge(edge, visitCounts);
					if (visitCounts.ContainsKey(current))
					{
						visitCounts[current] = visitCounts[current] + 1;
					}
					else
					{
						visitCounts.Add(current, 1);
					}
					// The loop ends only on returning to start. If a walk keeps circling, once any
					// count passes 50, TraceNextEdge starts picking edges at random.
					cycle.Add(current);
				}
				while (current != start);

				double area = CalculateArea(cycle);
				if (area > bestArea)
				{
					best = cycle;
					bestArea = area;
				}
			}
			return best;
		}

		/// <summary>
		/// Repeats passes until one removes nothing. Detaching a degree-one vertex's edge lowers
		/// its neighbour's degree, so a hanging chain shrinks pass by pass until it is gone. Set
		/// removal is deferred because the HashSet is being enumerated.
		/// </summary>
		private void RemoveDanglingVertices()
		{
			bool done = false;
			while (!done)
			{
				List<Vertex> removed = new List<Vertex>();

				foreach (Vertex vertex in vertices)
				{
					int edgeCount = vertex.Edges.Count;
					if (edgeCount == 1)
					{
						removed.Add(vertex);
						Edge edge = vertex.Edges.First();
						edge.Detach();
						edges.Remove(edge);
						continue;
					}
					if (vertex.Edges.Count == 0)
					{
						removed.Add(vertex);
						continue;
					}
				}

				if (removed.Count == 0)
				{
					done = true;
				}

				foreach (Vertex vertex in removed)
				{
					vertices.Remove(vertex);
				}
			}
		}

		/// <summary>
		/// Keeps the first edge to each neighbour in set order. Extras are detached after the inner
		/// loop because Detach changes the vertex.Edges set being enumerated.
		/// </summary>
		private void RemoveDuplicateEdges()
		{
			foreach (Vertex vertex in vertices)
			{
				HashSet<Vertex> neighbours = new HashSet<Vertex>();
				List<Edge> duplicates = new List<Edge>();
				foreach (Edge edge in vertex.Edges)
				{
					if (neighbours.Contains(edge.GetOpposite(vertex)))
					{
						duplicates.Add(edge);
					}
					else
					{
						neighbours.Add(edge.GetOpposite(vertex));
					}
				}
				foreach (Edge duplicate in duplicates)
				{
					duplicate.Detach();
					edges.Remove(duplicate);
				}
			}
		}
		/// <summary>
		/// The dictionary must be cleared because CollectVerticesOnEdges adds every current edge as
		/// a key, and the first pass's keys are still live edges, so Dictionary.Add would throw on
		/// them.
		/// </summary>
		private void BuildGraph(IEnumerable<LineSegment2D> segments)
		{
			Dictionary<LineSegment2D, Edge> edgeBySegment = new Dictionary<LineSegment2D, Edge>();
			Dictionary<Edge, List<Vertex>> splitPoints = new Dictionary<Edge, List<Vertex>>();
			List<LineSegment2D> usedSegments = new List<LineSegment2D>();
			AddSegments(segments, usedSegments, edgeBySegment, splitPoints);
			AddIntersections(usedSegments, splitPoints, edgeBySegment);
			SplitEdges(splitPoints);
			splitPoints.Clear();
			// A second pass catches vertices that lie within tolerance of an edge's interior but
			// were neither its endpoints nor its listed intersections.
			CollectVerticesOnEdges(splitPoints);
			SplitEdges(splitPoints);
		}

		/// <summary>
		/// Checks every edge against every vertex. Only points strictly between parameter 0 and the
		/// segment length qualify, so nothing at either end is used to split.
		/// </summary>
		private void CollectVerticesOnEdges(Dictionary<Edge, List<Vertex>> splitPoints)
		{
			foreach (Edge edge in edges)
			{
				splitPoints.Add(edge, new List<Vertex>());
				foreach (Vertex vertex in vertices)
				{
					if (!edge.Endpoints.Contains(vertex))
					{
						LineSegment2D segment = edge.ToSegment();
						if (segment.DistanceTo(vertex.Position) < tolerance)
						{
							double parameter = segment.ParameterOf(vertex.Position);
							if (parameter > 0 && parameter < segment.Length)
							{
								splitPoints[edge].Add(vertex);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// New pieces from SplitAt go into edges, not into this dictionary, so they are not split
		/// again in the same pass.
		/// </summary>
		private void SplitEdges(Dictionary<Edge, List<Vertex>> splitPoints)
		{
			foreach (KeyValuePair<Edge, List<Vertex>> entry in splitPoints)
			{
				entry.Key.SplitAt(entry.Value, edges);
			}
		}

		/// <summary>
		/// Adds the end points of every segment that is long enough as vertices and connects them with an edge
		/// </summary>
		private void AddSegments(IEnumerable<LineSegment2D> segments, List<LineSegment2D> usedSegments, Dictionary<LineSegment2D, Edge> edgeBySegment, Dictionary<Edge, List<Vertex>> splitPoints)
		{
			foreach (LineSegment2D segment in segments)
			{
				// Keeps segments longer than half the tolerance: with tolerance 0.1, a length of
				// 0.04 gives 4·0.0016 = 0.0064 < 0.01, so it is skipped.
				if (4d * segment.LengthSquared > toleranceSquared)
				{
					// A segment equal to one already added is ignored.
					if (edgeBySegment.ContainsKey(segment)) continue;
					Vertex start = GetOrCreateVertex(segment.Start);
					Vertex end = GetOrCreateVertex(segment.End);
					// Both ends snapped to one vertex; an Edge between them would throw.
					if (start == end) continue;
					Edge edge = new Edge(start, end);
					usedSegments.Add(segment);
					edges.Add(edge);
					edgeBySegment.Add(segment, edge);
					// Pre-registered so AddIntersections can index every used segment's edge
					// directly.
					splitPoints.Add(edge, new List<Vertex>());
				}
			}
		}

		/// <summary>
		/// Tests each unordered pair once. The hit point is snapped, so an intersection at a shared
		/// endpoint resolves to that endpoint's vertex, and SplitAt later discards it.
		/// </summary>
		private void AddIntersections(List<LineSegment2D> segments, Dictionary<Edge, List<Vertex>> splitPoints, Dictionary<LineSegment2D, Edge> edgeBySegment)
		{
			for (int first = 0; first < (segments.Count - 1); first++)
			{
				for (int second = (first + 1); second < segments.Count; second++)
				{
					Point2D intersection = default(Point2D);
					if (segments[first].TryIntersect(segments[second], ref intersection))
					{
						Vertex vertex = GetOrCreateVertex(intersection);
						splitPoints[edgeBySegment[segments[first]]].Add(vertex);
						splitPoints[edgeBySegment[segments[second]]].Add(vertex);
					}
				}
			}
		}
		/// <summary>
		/// Returns the first existing vertex strictly within tolerance. With tolerance 0.01, the
		/// point (1.005, 0) has distance² 0.000025 &lt; 0.0001 to (1, 0) and reuses it.
		/// </summary>
		private Vertex GetOrCreateVertex(Point2D point)
		{
			foreach (Vertex existing in vertices)
			{
				if ((point - existing.Position).LengthSquared < toleranceSquared)
				{
					return existing;
				}
			}
			Vertex vertex = new Vertex(point, NextRandom);
			vertices.Add(vertex);
			return vertex;
		}

		/// <summary>
		/// Holds its attached edges; Edge methods update this set from both ends.
		/// </summary>
		private class Vertex
		{
			private Point2D position;
			private readonly Func<int, int> nextRandom;
			private HashSet<Edge> attachedEdges;

			public Vertex(Point2D position, Func<int, int> nextRandom)
			{
				this.position = position;
				this.nextRandom = nextRandom;
				this.attachedEdges = new HashSet<Edge>();
			}

			public Point2D Position
			{
				get
				{
					return position;
				}
			}

			/// <summary>
			/// Exposes the live set, so callers that detach edges while iterating copy it first.
			/// </summary>
			public ISet<Edge> Edges
			{
				get
				{
					return attachedEdges;
				}
			}

			public void AddEdge(Edge edge)
			{
				attachedEdges.Add(edge);
			}

			public void RemoveEdge(Edge edge)
			{
				attachedEdges.Remove(edge);
			}

			public Edge ChooseEdgeByAngle(Point2D direction)
			{
				// A copy is needed because ChooseByAngle removes from the set it is given.
				HashSet<Edge> candidates = new HashSet<Edge>(attachedEdges);
				return ChooseByAngle(direction, candidates);
			}

			/// <summary>
			/// With a single edge the walk turns back along it. Otherwise the incoming edge is
			/// excluded, and edges whose far vertex has fewer visits are preferred. Depth 0 allows
			/// only unvisited neighbours, and depth 1 allows those visited at most once. If no
			/// depth below maxVisits admits any edge, all candidates stay.
			/// </summary>
			public Edge TraceNextEdge(Edge incoming, Dictionary<Vertex, int> visitCounts)
			{
				if (attachedEdges.Count == 1)
				{
					return incoming;
				}
				HashSet<Edge> candidates = new HashSet<Edge>(attachedEdges);
				candidates.Remove(incoming);
				if (visitCounts.Count > 0)
				{
					int maxVisits = visitCounts.Max(delegate(KeyValuePair<Vertex, int> entry)
					{
						return entry.Value;
					});
					if (maxVisits > 50)
					{
						// Above 50 visits the angle rule is skipped for a random pick, which
						// clears IsPristine.
						return candidates.ElementAt<Edge>(this.nextRandom(candidates.Count));
					}
					for (int depth = 0; depth < maxVisits; depth++)
					{
						IEnumerable<Edge> allowed = candidates.Where<Edge>(delegate(Edge candidate)
						{
							return !visitCounts.ContainsKey(candidate.GetOpposite(this)) || !(visitCounts[candidate.GetOpposite(this)] > depth);
						});
						if (allowed.Count<Edge>() > 0)
						{
							candidates = new HashSet<Edge>(allowed);
							break;
						}
					}
				}
				// The reference points back along the incoming edge toward the previous vertex.
				return ChooseByAngle(incoming.DirectionFrom(this), candidates);
			}

			/// <summary>
			/// Picks the candidate with the largest normalized angle from the reference, keeping
			/// the earliest on ties. It removes entries from the set passed in.
			/// </summary>
			private Edge ChooseByAngle(Point2D reference, HashSet<Edge> candidates)
			{
				if (candidates.Count == 1)
				{
					return candidates.First<Edge>();
				}
				Edge best = candidates.First<Edge>();
				candidates.Remove(best);
				double bestAngle = NormalizedAngle(reference, best.DirectionFrom(this));
				foreach (Edge candidate in candidates)
				{
					double angle = NormalizedAngle(reference, candidate.DirectionFrom(this));
					if (angle > bestAngle)
					{
						bestAngle = angle;
						best = candidate;
					}
				}
				return best;
			}

			/// <summary>
			/// Negative angles are shifted up by a full turn, so all candidates compare on one
			/// non-negative scale.
			/// </summary>
			private double NormalizedAngle(Point2D from, Point2D to)
			{
				double angle = AngleExtensions.AngleTo(from, to).Angle;
				if (angle < 0)
				{
					angle = angle + (2 * Math.PI);
				}
				return angle;
			}
		}

		/// <summary>
		/// Joins two distinct vertices and registers itself with both on construction.
		/// </summary>
		private class Edge
		{
			private List<Vertex> endpoints;
			public Edge(Vertex first, Vertex second)
			{
				if (first == second)
				{
					throw new Exception("Invalid Connection");
				}
				endpoints = new List<Vertex>();
				endpoints.Add(first);
				endpoints.Add(second);
				first.AddEdge(this);
				second.AddEdge(this);
			}

			public IEnumerable<Vertex> Endpoints
			{
				get
				{
					return endpoints;
				}
			}

			/// <summary>
			/// If oldVertex is not an endpoint, nothing is rewired, but the self-loop check still
			/// runs and may throw.
			/// </summary>
			public void ReplaceEndpoint(Vertex oldVertex, Vertex newVertex)
			{
				bool contains = endpoints.Contains(oldVertex);
				if (contains)
				{
					oldVertex.RemoveEdge(this);
					newVertex.AddEdge(this);
					if (endpoints[0] == oldVertex)
					{
						endpoints[0] = newVertex;
					}
					else
					{
						endpoints[1] = newVertex;
					}
				}
				if (endpoints[0] == endpoints[1])
				{
					throw new Exception("Invalid Connection");
				}
			}

			/// <summary>
			/// Unregisters from both vertices but keeps its endpoints readable; callers also remove
			/// it from the mesh's edge set.
			/// </summary>
			public void Detach()
			{
				endpoints[0].RemoveEdge(this);
				endpoints[1].RemoveEdge(this);
			}

			public LineSegment2D ToSegment()
			{
				return new LineSegment2D(endpoints[0].Position, endpoints[1].Position);
			}

			/// <summary>
			/// Cuts the edge at the given vertices, sorted along it. This object becomes the first
			/// piece and new edges form the rest: ordered p, q, r, s gives this edge p–q plus new
			/// edges q–r and r–s.
			/// </summary>
			public void SplitAt(IEnumerable<Vertex> splitVertices, HashSet<Edge> allEdges)
			{
				splitVertices = splitVertices.Distinct<Vertex>();
				splitVertices = splitVertices.Except<Vertex>(endpoints);
				Point2D direction = endpoints[1].Position - endpoints[0].Position;
				// SortedSet drops a vertex whose key equals one already present, so two vertices
				// with the same key leave only one.
				SortedSet<Vertex> ordered = new SortedSet<Vertex>(new AngleComparer(direction));
				ordered.UnionWith(splitVertices);
				ordered.Add(endpoints[0]);
				ordered.Add(endpoints[1]);
				// Only the two endpoints remain, so there is nothing to split.
				if (ordered.Count == 2)
				{
					return;
				}
				endpoints[0].RemoveEdge(this);
				endpoints[0] = ordered.First<Vertex>();
				endpoints[0].AddEdge(this);
				endpoints[1].RemoveEdge(this);
				ordered.Remove(ordered.First<Vertex>());
				endpoints[1] = ordered.First<Vertex>();
				endpoints[1].AddEdge(this);
				List<Edge> created = new List<Edge>();
				Vertex previous = ordered.First<Vertex>();
				ordered.Remove(previous);
				foreach (Vertex vertex in ordered)
				{
					created.Add(new Edge(previous, vertex));
					previous = vertex;
				}
				allEdges.UnionWith(created);
			}

			/// <summary>
			/// Throws if the vertex is not one of this edge's endpoints.
			/// </summary>
			public Vertex GetOpposite(Vertex vertex)
			{
				if (!endpoints.Contains(vertex))
				{
					throw new InvalidOperationException("Cannot extact other vertex from vertex that is not linked to connection");
				}
				if (endpoints[0] != vertex)
				{
					return endpoints[0];
				}
				return endpoints[1];
			}

			/// <summary>
			/// Not normalized; its length equals the edge length.
			/// </summary>
			public Point2D DirectionFrom(Vertex vertex)
			{
				Vertex opposite = GetOpposite(vertex);
				return opposite.Position - vertex.Position;
			}

			private class AngleComparer : IComparer<Vertex>
			{
				private Point2D direction;

				public AngleComparer(Point2D direction)
				{
					this.direction = direction;
				}

				/// <summary>
				/// Orders vertices by Position * direction, the sort key along the edge that
				/// SplitAt uses.
				/// </summary>
				public int Compare(Vertex x, Vertex y)
				{
					return (x.Position * this.direction).CompareTo(y.Position * this.direction);
				}
			}
		}
	}
}
