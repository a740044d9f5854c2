/*
 * Fan-triangulates a polygon from its first vertex. For n vertices, both methods give n − 2
 * triangles in the same order, each made of vertex 0, i−1 and i. TriangulateFan returns Triangle2D
 * copies and FanIndices returns index triples. A polygon with fewer than three vertices yields an
 * empty list.
 */
using System;
using System.Collections.Generic;


namespace BrivaTia
{
  public class TriangulationHelpers
  {
    /// <summary>
    /// Splits the polygon into a fan of triangles around its first vertex.
    /// </summary>
    public static IList<Triangle2D> TriangulateFan(Polygon polygon)
    {
      List<Triangle2D> triangles = new List<Triangle2D>();

      // For 5 vertices the loop gives (0,1,2), (0,2,3) and (0,3,4).
      for (int i = 2; i < polygon.Count; i++)
      {
        Triangle2D triangle = new Triangle2D();
        triangle[0] = polygon[0];
        triangle[1] = polygon[i - 1];
        triangle[2] = polygon[i];
        triangles.Add(triangle);
      }

      return triangles;
    }

    public static IList<Tuple<int, int, int>> FanIndices(Polygon polygon)
    {
      List<Tuple<int, int, int>> triangles = new List<Tuple<int, int, int>>();
      // These indices match TriangulateFan triangle for triangle, so position k in one list
      // describes the same triangle as position k in the other.
      for (int i = 2; i < polygon.Count; i++)
      {
        Tuple<int, int, int> triangle = new Tuple<int, int, int>(0, i - 1, i);
        triangles.Add(triangle);
      }

      return triangles;
    }
  }
}
