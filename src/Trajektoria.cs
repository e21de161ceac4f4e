/*
 * Builds a piecewise cubic Hermite spline through a list of points and samples it by a time from 0
 * to 1, spread along the summed chord lengths between nodes. Points come from a list or from JSON
 * holding a flat array of x, y, z values; the JSON path builds a first spline, resamples it into
 * 30 points and rebuilds from those. BuildSpline fills each node's length, tangent and coefficient
 * matrix, which GetPosition relies on. An editor-only preview polyline feeds DrawGizmosSelected.
 */
using System.Collections.Generic;
using Prime31;
using UnityEngine;

/// <summary>
/// One node: distance is the chord length to the next node, velocity the tangent, and m the
/// coefficient matrix of the segment starting here.
/// </summary>
public class RNSData
{
    public Vector3 position;
    public Vector3 velocity;
    public float distance;
    public Matrix4x4 m;
}

public class Trajektoria
{
    public enum eTrajectoryWrapMode
    {
        DestroyUnit,
        StopAnim,
        LoopAnim,
        MoveForward,
        RandomBossTrajectory
    }

    private Vector3 root_position;
    /// <summary>
    /// Hermite basis: times the rows P0, P1, T0, T1 it gives the coefficients of t cubed, t
    /// squared, t and 1.
    /// </summary>
    private Matrix4x4 hermite;
    private List<RNSData> m_Nodes = new List<RNSData>();
    /// <summary>
    /// Sum of chord lengths, used by GetPosition to scale time; GetMaxDistance returns
    /// realMaxDistance instead.
    /// </summary>
    private float maxDistance;

    private float realMaxDistance;
    private List<Vector3> podglad;

    public Trajektoria()
    {
        hermite.SetRow(0, new Vector4(2, -2, 1, 1));
        hermite.SetRow(1, new Vector4(-3, 3, -2, -1));
        hermite.SetRow(2, new Vector4(0, 0, 1, 0));
        hermite.SetRow(3, new Vector4(1, 0, 0, 0));
    }

    /// <summary>
    /// Needs at least two points, since BuildSpline reads the first node, its neighbour and the
    /// last node.
    /// </summary>
    public Trajektoria(List<Vector3> nodes)
    {
        hermite.SetRow(0, new Vector4(2, -2, 1, 1));
        hermite.SetRow(1, new Vector4(-3, 3, -2, -1));
        hermite.SetRow(2, new Vector4(0, 0, 1, 0));
        hermite.SetRow(3, new Vector4(1, 0, 0, 0));

        for (var i = 0; i < nodes.Count; i++)
        {
            var r = new RNSData();
            r.position = nodes[i];
            m_Nodes.Add(r);
        }
        BuildSpline();
        CalcRealMaxDistance();
        CalcPodglad();
    }

    /// <summary>
    /// The root is stored first because ReadDataFile subtracts it from the resampled points.
    /// </summary>
    public Trajektoria(string file, Vector3 root)
    {
        hermite.SetRow(0, new Vector4(2, -2, 1, 1));
        hermite.SetRow(1, new Vector4(-3, 3, -2, -1));
        hermite.SetRow(2, new Vector4(0, 0, 1, 0));
        hermite.SetRow(3, new Vector4(1, 0, 0, 0));
        root_position = root;
        ReadDataFile(file);
    }

    public void SwapTrajectoryData(string file)
    {
        ReadDataFile(file);
    }

    public void setRootPosition(Vector3 root)
    {
        root_position = root;
    }

    private void ReadDataFile(string file)
    {
        // Expects three numbers per node, so the list length must be a multiple of three.
        var l = (List<object>) Json.decode(file);

        m_Nodes.Clear();
        for (var i = 0; i < l.Count; i += 3)
        {
            var r = new RNSData();
            double x = float.Parse(l[i].ToString());
            double y = float.Parse(l[i + 1].ToString());
            double z = float.Parse(l[i + 2].ToString());
            var w = new Vector3((float) x, (float) y, (float) z);

            r.position = w;
            m_Nodes.Add(r);
        }

        // Sampling at j/29 includes both ends. GetPosition adds root_position and the subtraction
        // below removes it again, so the resampled nodes stay in the file's own coordinates.
        BuildSpline();
        var tmpPositions = new List<Vector3>();
        for (var j = 0; j != 30; j++)
            tmpPositions.Add(GetPosition(j/29f));

        m_Nodes.Clear();
        for (var k = 0; k != tmpPositions.Count; k++)
        {
            var r = new RNSData();

            r.position = tmpPositions[k] - root_position;
            m_Nodes.Add(r);
        }
        BuildSpline();
        CalcRealMaxDistance();
        CalcPodglad();
    }

    private void CalcPodglad()
    {
        if (!Application.isEditor)
            return;

        podglad = new List<Vector3>();
        // Steps of about 1/150 give roughly 150 preview points.
        for (var m = 0f; m < 1; m += 0.006666667f)
            podglad.Add(GetPosition(m));
    }

    private void CalcRealMaxDistance()
    {
        var p = GetPosition(0f);

        realMaxDistance = 0;
        // Approximates curve length by summing chords between samples 0.01 apart.
        for (var k = 0f; k < 1f; k += 0.01f)
        {
            var p1 = GetPosition(k);

            realMaxDistance += Vector3.Distance(p, p1);
            p = p1;
        }
    }


    public void DrawGizmosSelected(Vector3 root, AnimationCurve Przechyl, AnimationCurve Wysokosc, float ppodglad,
        GameObject ghost = null, Transform modelTransform = null, bool blokujRotacje = false)
    {
        var color = Color.magenta;

        color.a = 0.25f;
        Gizmos.color = color;
        var scale = new Vector3(0.5f, 0, 0.25f);
        var extra_root = root - root_position;
        var base_matrix = Gizmos.matrix;

        if (podglad != null)
        {
            var o = podglad[0];

            for (var i = 0; i != podglad.Count; i++)
            {
                var time = i/(float) podglad.Count;
                var wysokosc = Vector3.zero;

                if (Wysokosc != null)
                    wysokosc = Vector3.up*Wysokosc.Evaluate(time);

                Gizmos.DrawLine(o + extra_root, podglad[i] + wysokosc + extra_root);
                o = podglad[i] + wysokosc;
            }

            // Window of 0.1 either side of ppodglad, clamped to the curve. For ppodglad 0.05 it
            // spans 0 to 0.15, stepped in 25ths of its width, 0.006.
            var start = Mathf.Clamp01(ppodglad - 0.1f);
            var end = Mathf.Clamp01(ppodglad + 0.1f);

            o = GetPosition(start);
            start += (end - start)*0.04f;
            var wasPosition = false;

            for (var p = start; p < end; p += (end - start)*0.04f)
            {
                var rotation = 0f;
                var wysokosc = Vector3.zero;

                if (Wysokosc != null)
                    wysokosc = Vector3.up*Wysokosc.Evaluate(p);
                if (Przechyl != null)
                    rotation = -Przechyl.Evaluate(p);
                // Cube length is the step between samples, measured without the height offset.
                scale.z = (GetPosition(p) - o).magnitude;

                var direction = GetPosition(p) + wysokosc - o;

                direction.Normalize();
                // Normalize leaves a zero vector at zero, so coincident samples fall back to
                // forward instead of giving LookRotation a zero direction.
                if (direction.magnitude < 0.1f)
                    direction = Vector3.forward;

                var r2 = Quaternion.LookRotation(direction);

                Gizmos.matrix = Matrix4x4.TRS(o + extra_root, r2*
                                                              Quaternion.AngleAxis(rotation, Vector3.forward),
                    Vector3.one);
                Gizmos.DrawCube(Vector3.zero, scale);
                Gizmos.matrix = base_matrix;
                // Only the first sample past ppodglad moves the ghost; blokujRotacje leaves its
                // rotation and the model's roll untouched.
                if (p > ppodglad && !wasPosition && ghost)
                {
                    wasPosition = true;
                    ghost.transform.position = GetPosition(p) + wysokosc + extra_root;
                    if (!blokujRotacje)
                    {
                        ghost.transform.rotation = r2;
                        if (modelTransform)
                        {
                            modelTransform.localRotation = Quaternion.AngleAxis(rotation, Vector3.forward);
                        }
                    }
                }

                o = GetPosition(p) + wysokosc;
            }
        }
    }

    public void DrawGizmos(Vector3 root)
    {
        Vector3 m;
        //Trajektoria are stored without taking startPosition in account.
        // so we have to add it here.

        if (m_Nodes != null && m_Nodes.Count > 0)
        {
            m = m_Nodes[0].position;
            for (var i = 0; i != m_Nodes.Count; i++)
            {
                Gizmos.DrawLine(root + m, root + m_Nodes[i].position);
                m = m_Nodes[i].position;
            }
        }
    }

    public float GetStartAngle()
    {
        // Heading about Y in degrees, from the chord over the first hundredth of the curve.
        return Quaternion.LookRotation((GetPosition(0.01f) - GetPosition(0f)).normalized).eulerAngles.y;
    }

    public float GetMaxDistance()
    {
        return realMaxDistance;
    }

    /// <summary>
    /// Adds segment lengths until the next would pass time*maxDistance, then evaluates that segment
    /// at the leftover length over its own length. For example, segments of 2 and 3 give
    /// maxDistance 5; time 0.5 asks for 2.5, passes segment 0 and evaluates segment 1 at 0.5/3,
    /// about 0.17.
    /// </summary>
    public Vector3 GetPosition(float time)
    {
        var reqLength = time*maxDistance;

        if (time >= 1)
            return root_position + m_Nodes[m_Nodes.Count - 1].position;
        if (time <= 0)
            return root_position + m_Nodes[0].position;

        var dist = 0f;
        var selectNode = 0;

        while (dist + m_Nodes[selectNode].distance < reqLength && selectNode < m_Nodes.Count)
        {
            dist += m_Nodes[selectNode].distance;
            selectNode++;
        }

        // The last node starts no segment, so the index is held at Count - 2.
        if (selectNode >= m_Nodes.Count - 1)
            selectNode = m_Nodes.Count - 2;
        var time01 = reqLength - dist;

        time01 /= m_Nodes[selectNode].distance;

        var curve = new Vector4(time01*time01*time01, time01*time01, time01, 1);

        // Each row of m dotted with (t cubed, t squared, t, 1) yields one coordinate.
        return root_position + (Vector3)(m_Nodes[selectNode].m*curve);
    }

    // Funckcja uzupełnia wewnętrzna strukturę klasy
    public void BuildSpline()
    {
        maxDistance = 0;

        for (var i = 1; i < m_Nodes.Count; i++)
        {
            var magnitude = (m_Nodes[i - 1].position - m_Nodes[i].position).magnitude;

            maxDistance += magnitude;
            m_Nodes[i - 1].distance = magnitude;
        }

        // Interior tangent: unit vector to the next node minus unit vector to the previous one,
        // normalised, which points along the bisector of the turn.
        for (var i = 1; i < m_Nodes.Count - 1; i++)
        {
            var next = m_Nodes[i + 1].position - m_Nodes[i].position;
            var prev = m_Nodes[i - 1].position - m_Nodes[i].position;

            next.Normalize();
            prev.Normalize();
            m_Nodes[i].velocity = next - prev;
            m_Nodes[i].velocity.Normalize();
        }
        // End tangents are three times the chord over its length minus the neighbour's tangent,
        // halved, giving zero second derivative at the ends.
        m_Nodes[0].velocity = GetStartVelocity(0);
        m_Nodes[m_Nodes.Count - 1].velocity = GetEndVelocity(m_Nodes.Count - 1);


        for (var i = 0; i < 5; i++)
            Smooth();

        // Unity's indexer is column-major, so columns 0, 1 and 2 hold the x, y and z of P0, P1 and
        // both tangents. Tangents are scaled by this segment's length because the local parameter
        // runs 0 to 1 across it. The transpose puts one coordinate per row for GetPosition.
        for (var i = 0; i != m_Nodes.Count - 1; i++)
        {
            var mx = m_Nodes[i].velocity*m_Nodes[i].distance;
            var mxp = m_Nodes[i + 1].velocity*m_Nodes[i].distance;
            var cx = new Matrix4x4();

            cx[0] = m_Nodes[i].position.x;
            cx[4] = m_Nodes[i].position.y;
            cx[8] = m_Nodes[i].position.z;
            cx[1] = m_Nodes[i + 1].position.x;
            cx[5] = m_Nodes[i + 1].position.y;
            cx[9] = m_Nodes[i + 1].position.z;
            cx[2] = mx.x;
            cx[6] = mx.y;
            cx[10] = mx.z;
            cx[3] = mxp.x;
            cx[7] = mxp.y;
            cx[11] = mxp.z;
            cx = hermite*cx;
            m_Nodes[i].m = cx.transpose;
        }
    }

    /// <summary>
    /// Replaces each interior tangent with a blend of the end-style estimates from its two
    /// segments, weighted by their lengths. Each result is written one node late through old, so
    /// every estimate in a pass reads only tangents from the previous pass.
    /// </summary>
    private void Smooth()
    {
        var old = GetStartVelocity(0);


        for (var i = 1; i < m_Nodes.Count - 1; i++)
        {
            var next = GetEndVelocity(i)*m_Nodes[i].distance + GetStartVelocity(i)*m_Nodes[i - 1].distance;

            next /= m_Nodes[i - 1].distance + m_Nodes[i].distance;
            m_Nodes[i - 1].velocity = old;
            old = next;
        }
        m_Nodes[m_Nodes.Count - 1].velocity = GetEndVelocity(m_Nodes.Count - 1);
        m_Nodes[m_Nodes.Count - 2].velocity = old;
    }

    private Vector3 GetStartVelocity(int index)
    {
        // Dividing by the segment length assumes consecutive nodes differ.
        var u = 3f*(m_Nodes[index + 1].position - m_Nodes[index].position)/m_Nodes[index].distance;

        return (u - m_Nodes[index + 1].velocity)*0.5f;
    }

    private Vector3 GetEndVelocity(int index)
    {
        var u = 3f*(m_Nodes[index].position - m_Nodes[index - 1].position)/m_Nodes[index - 1].distance;

        return (u - m_Nodes[index - 1].velocity)*0.5f;
    }
}
