// Stand-in for Rhino's RhinoCommon (the Rhino host can't run here): the plain geometry value types
// that the plug-ins use, computed for real.
using System;
using System.Collections.Generic;

namespace Rhino
{
    /// <summary>
    /// Value types with public fields, computed in double arithmetic, except Point3f, whose float
    /// coordinates widen into a Point3d. Unset values are built from RhinoMath.UnsetValue, and the
    /// IsValid checks compare against that value. The three-argument Plane constructor unitizes the
    /// X axis, takes Z as the unit cross product of the given axes and rebuilds Y from Z and X, so
    /// a zero or parallel pair leaves a plane that fails IsValid.
    /// </summary>
    public static class RhinoMath
    {
        public const double UnsetValue = -1.23432101234321E+308;
    }
}

namespace Rhino.Geometry
{
    public struct Point3f
    {
        public float X, Y, Z;
        public Point3f(float x, float y, float z) { X = x; Y = y; Z = z; }
        public static implicit operator Point3d(Point3f p) { return new Point3d(p.X, p.Y, p.Z); }
        public override string ToString() { return new Point3d(X, Y, Z).ToString(); }
    }

    public struct Point3d
    {
        public double X, Y, Z;
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static Point3d Unset { get { return new Point3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue); } }
        public double DistanceTo(Point3d p) { return (this - p).Length; }
        public static Vector3d operator -(Point3d a, Point3d b) { return new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static Point3d operator +(Point3d a, Vector3d v) { return new Point3d(a.X + v.X, a.Y + v.Y, a.Z + v.Z); }
        public override string ToString() { return FormattableString.Invariant($"{X:0.####},{Y:0.####},{Z:0.####}"); }
    }

    public struct Vector3d
    {
        public double X, Y, Z;
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static Vector3d Unset { get { return new Vector3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue); } }
        /// <summary>
        /// Only the unset value is rejected here. RhinoCommon's IsValid also rejects NaN and
        /// infinite components, which pass this check.
        /// </summary>
        public bool IsValid { get { return X != RhinoMath.UnsetValue && Y != RhinoMath.UnsetValue && Z != RhinoMath.UnsetValue; } }
        public double Length { get { return Math.Sqrt(X * X + Y * Y + Z * Z); } }
        public bool Unitize()
        {
            double l = Length;
            if (!IsValid || l == 0) return false;
            X /= l; Y /= l; Z /= l;
            return true;
        }
        public static Vector3d CrossProduct(Vector3d a, Vector3d b) { return new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X); }
        public static double operator *(Vector3d a, Vector3d b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z; }
        public static Vector3d operator *(Vector3d a, double s) { return new Vector3d(a.X * s, a.Y * s, a.Z * s); }
        public static Vector3d operator +(Vector3d a, Vector3d b) { return new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vector3d operator -(Vector3d a, Vector3d b) { return new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public override string ToString() { return FormattableString.Invariant($"{X:0.####},{Y:0.####},{Z:0.####}"); }
    }

    public struct Interval
    {
        public double T0, T1;
        public Interval(double t0, double t1) { T0 = t0; T1 = t1; }
        public double Min { get { return Math.Min(T0, T1); } }
        public double Max { get { return Math.Max(T0, T1); } }
    }

    public struct Line
    {
        public Point3d From, To;
        public Line(Point3d from, Point3d to) { From = from; To = to; }
        public static Line Unset { get { return new Line(Point3d.Unset, Point3d.Unset); } }
        public Vector3d Direction { get { return To - From; } }
        public double Length { get { return Direction.Length; } }
    }

    public struct Plane
    {
        public Point3d Origin;
        public Vector3d XAxis, YAxis, ZAxis;
        public Plane(Point3d origin, Vector3d xAxis, Vector3d yAxis)
        {
            Origin = origin;
            XAxis = xAxis; XAxis.Unitize();
            ZAxis = Vector3d.CrossProduct(xAxis, yAxis); ZAxis.Unitize();
            YAxis = Vector3d.CrossProduct(ZAxis, XAxis);
        }
        public Plane(Point3d origin, Vector3d normal) : this(origin, Perpendicular(normal), Vector3d.CrossProduct(normal, Perpendicular(normal))) { }
        static Vector3d Perpendicular(Vector3d n) { return Vector3d.CrossProduct(Math.Abs(n.X) < 0.9 ? new Vector3d(1, 0, 0) : new Vector3d(0, 1, 0), n); }
        public static Plane WorldXY { get { return new Plane(new Point3d(0, 0, 0), new Vector3d(1, 0, 0), new Vector3d(0, 1, 0)); } }
        public static Plane Unset { get { return new Plane { Origin = Point3d.Unset, XAxis = Vector3d.Unset, YAxis = Vector3d.Unset, ZAxis = Vector3d.Unset }; } }
        public Vector3d Normal { get { return ZAxis; } }
        public bool IsValid
        {
            get
            {
                return Origin.X != RhinoMath.UnsetValue && XAxis.IsValid && YAxis.IsValid && ZAxis.IsValid
                    && Math.Abs(ZAxis.Length - 1) < 1e-9 && Math.Abs(XAxis * YAxis) < 1e-9;
            }
        }
    }

    public struct BoundingBox
    {
        public Point3d Min, Max;
        public BoundingBox(IEnumerable<Point3d> points)
        {
            Min = new Point3d(double.MaxValue, double.MaxValue, double.MaxValue);
            Max = new Point3d(double.MinValue, double.MinValue, double.MinValue);
            foreach (Point3d p in points)
            {
                Min = new Point3d(Math.Min(Min.X, p.X), Math.Min(Min.Y, p.Y), Math.Min(Min.Z, p.Z));
                Max = new Point3d(Math.Max(Max.X, p.X), Math.Max(Max.Y, p.Y), Math.Max(Max.Z, p.Z));
            }
        }
    }

    public struct Box
    {
        public Plane Plane;
        public Interval X, Y, Z;
        public Box(Plane plane, Interval x, Interval y, Interval z) { Plane = plane; X = x; Y = y; Z = z; }
        public static Box Unset { get { return new Box(Plane.Unset, new Interval(RhinoMath.UnsetValue, RhinoMath.UnsetValue), new Interval(RhinoMath.UnsetValue, RhinoMath.UnsetValue), new Interval(RhinoMath.UnsetValue, RhinoMath.UnsetValue)); } }
    }

    public enum ComponentIndexType { InvalidType = 0, MeshVertex = 3, MeshTopologyVertex = 4, MeshTopologyEdge = 5, MeshFace = 6 }

    public struct ComponentIndex
    {
        public ComponentIndexType ComponentIndexType;
        public int Index;
        public ComponentIndex(ComponentIndexType type, int index) { ComponentIndexType = type; Index = index; }
        public static ComponentIndex Unset { get { return new ComponentIndex(ComponentIndexType.InvalidType, -1); } }
    }
}
