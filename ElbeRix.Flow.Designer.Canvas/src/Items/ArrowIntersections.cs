/*
 * Collects the points where one arrow's rendered polyline meets other arrows, split into merge
 * points and arc (jump) points. A caller clears the lists, then calls CheckIntersections once per
 * other arrow. Each call filters by bounding boxes, then tests every pair of segments. A crossing
 * near a segment end becomes a merge, but only for arrows with the same non-null target. Other
 * crossings become arcs when there is room for a jump, and arcs are kept ordered by distance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
/*
 * A class that stores intersections between two lines
 */

namespace ElbeRix.Flow.Designer.Canvas.Items
{
    internal class ArrowIntersections
    {
        private List<Intersection> Merges { get; set; }
        private List<Intersection> Arcs { get; set; }
        private readonly ArrowItem m_mainArrow;

        /// <summary>
        /// A crossing closer than this to any segment endpoint is handled as a merge, not an arc.
        /// </summary>
        private const float m_mergePrecision = 0.5f;


        /// <summary>
        /// Both point lists are new copies built on each access.
        /// </summary>
        public List<PointF> MergePoints
        {
            get { return Merges.Select(p => p.IntersectionPoint).ToList(); }
        }
        public List<PointF> ArcPoints
        {
            get { return Arcs.Select(p => p.IntersectionPoint).ToList(); }
        }

        public ArrowIntersections(ArrowItem a_arrowItem)
        {
            m_mainArrow = a_arrowItem;
            Merges = new List<Intersection>();
            Arcs = new List<Intersection>();
        }

        /// <summary>
        /// Must run before a new round of checks. Otherwise old points remain, and the
        /// one-merge-per-arrow rule blocks new merges.
        /// </summary>
        public void ClearIntersections()
        {
            Merges.Clear();
            Arcs.Clear();
        }

        /// <summary>
        /// Skips the arrow itself. Segment i runs from RenderLine()[i] to RenderLine()[i + 1], so n
        /// points give n - 1 segments and a single point gives none.
        /// </summary>
        public void CheckIntersections(ArrowItem a_checkedArrow)
        {
            if (m_mainArrow == a_checkedArrow)
            {
                return;
            }
            if (!CheckGlobalConditions(a_checkedArrow))
            {
                return;
            }
            for (int i = 0; i < (m_mainArrow.RenderLine()).Count() - 1; i++)
            {
                if (!CheckPointAgainstGlobalConditions(i, a_checkedArrow))
                {
                    continue;
                }
                for (int j = 0; j < a_checkedArrow.RenderLine().Count() - 1; j++)
                {
                    CheckIntersection(a_checkedArrow, i, j);
                }
            }
        }

        private bool CheckGlobalConditions(ArrowItem a_checkedArrow) //checks if the bounding boxes of the arrows overlap
        {
            return a_checkedArrow.Points.MaxX >= m_mainArrow.Points.MinX
                && a_checkedArrow.Points.MinX <= m_mainArrow.Points.MaxX
                && a_checkedArrow.Points.MaxY >= m_mainArrow.Points.MinY
                && a_checkedArrow.Points.MinY <= m_mainArrow.Points.MaxY;
        }

        /// <summary>
        /// Rejects a main segment when both of its ends lie on the same outer side of the checked
        /// arrow's box. For example, X values 10 and 20 against a box starting at X 30 are skipped.
        /// </summary>
        private bool CheckPointAgainstGlobalConditions(int a_mainIndex, ArrowItem a_checkedArrow)
        {
            if (m_mainArrow.RenderLine()[a_mainIndex].X < a_checkedArrow.Points.MinX && m_mainArrow.RenderLine()[a_mainIndex + 1].X < a_checkedArrow.Points.MinX)
            {
                return false;
            }
            if (m_mainArrow.RenderLine()[a_mainIndex].X > a_checkedArrow.Points.MaxX && m_mainArrow.RenderLine()[a_mainIndex + 1].X > a_checkedArrow.Points.MaxX)
            {
                return false;
            }
            if (m_mainArrow.RenderLine()[a_mainIndex].Y < a_checkedArrow.Points.MinY && m_mainArrow.RenderLine()[a_mainIndex + 1].Y < a_checkedArrow.Points.MinY)
            {
                return false;
            }
            if (m_mainArrow.RenderLine()[a_mainIndex].Y > a_checkedArrow.Points.MaxY && m_mainArrow.RenderLine()[a_mainIndex + 1].Y > a_checkedArrow.Points.MaxY)
            {
                return false;
            }
            return true;
        }

        private void CheckIntersection(ArrowItem a_checkedArrow, int a_mainIndex, int a_checkIndex)
        {
            var l_intersection = new Intersection(a_checkedArrow);
            // Intersects fills the point through ref. Segment pairs that do not cross are dropped.
            if (!Geometry.Intersects(m_mainArrow.RenderLine()[a_mainIndex], m_mainArrow.RenderLine()[a_mainIndex + 1], a_checkedArrow.RenderLine()[a_checkIndex], a_checkedArrow.RenderLine()[a_checkIndex + 1], ref l_intersection.IntersectionPoint))
            {
                return;
            }
            //The intersection point is extremely close to the beginning or end of one of the lines
            if (Geometry.GetDistance(m_mainArrow.RenderLine()[a_mainIndex], l_intersection.IntersectionPoint) < m_mergePrecision || Geometry.GetDistance(m_mainArrow.RenderLine()[a_mainIndex + 1], l_intersection.IntersectionPoint) < m_mergePrecision || Geometry.GetDistance(a_checkedArrow.RenderLine()[a_checkIndex], l_intersection.IntersectionPoint) < m_mergePrecision || Geometry.GetDistance(a_checkedArrow.RenderLine()[a_checkIndex + 1], l_intersection.IntersectionPoint) < m_mergePrecision)
            {
                //We don't need two merge intersections to the same arrow
                if (Merges.Any(p => p.IntersectedArrow == a_checkedArrow))
                {
                    return;
                }
                //Merges are only needed when both arrows share the same target
                if (m_mainArrow.TargetItem != a_checkedArrow.TargetItem || a_checkedArrow.TargetItem == null)
                {
                    return;
                }
                // A merge at the main arrow's own target point, within 0.001 on both axes, is not
                // kept.
                if (Math.Abs(l_intersection.IntersectionPoint.X - m_mainArrow.TargetPoint.X) < 0.001 && Math.Abs(l_intersection.IntersectionPoint.Y - m_mainArrow.TargetPoint.Y) < 0.001)
                {
                    return;
                }
                Merges.Add(l_intersection);
            }
            else
            {
                //For a regular intersection check if a jump is possible
                if (!CanJump(a_mainIndex, l_intersection.IntersectionPoint))
                {
                    return;
                }
                // The insert index comes from distance to this segment's start. With arcs at x 40
                // and 80 on a segment from (0,0) to (100,0), a crossing at x 60 stops at 80 and
                // goes in at index 1.
                var l_intersectionIndex = 0;
                if (ArcPoints.Count != 0)
                {
                    foreach (var l_arc in ArcPoints)
                    {
                        // When intersections are sorted they are listed in a way that every next intersection's 
                        // distance to the first point of the checked line is greater or equal 
                        // to that of it's predecessor
                        float arcDistance = Geometry.GetDistance(m_mainArrow.RenderLine()[a_mainIndex], l_arc);
                        float intersectionDistance = Geometry.GetDistance(m_mainArrow.RenderLine()[a_mainIndex], l_intersection.IntersectionPoint);

                        if (arcDistance > intersectionDistance)
                        {
                            break;
                        }
                        l_intersectionIndex++;
                    }
                }
                Arcs.Insert(l_intersectionIndex, l_intersection);
            }
        }

        /// <summary>
        /// A jump needs at least 30 units from both segment ends and 20 units from every recorded
        /// arc.
        /// </summary>
        private bool CanJump(int index, PointF workspacePoint)
        {
            var p1 = m_mainArrow.RenderLine()[index];
            var p2 = m_mainArrow.RenderLine()[index + 1];
            if (Geometry.GetDistance(p1, workspacePoint) < 30 || Geometry.GetDistance(p2, workspacePoint) < 30) //minimum distance from the ends of the segment
            {
                return false;
            }
            return ArcPoints.All(intersection => Geometry.GetDistance(intersection, workspacePoint) >= 20);
        }
    }
}
