// Stand-in for the CAD host's geometry types (Autodesk.AutoCAD.Geometry): plain points, vectors and scales.
using System;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point3d
    {
        public Point3d(double x, double y, double z)
            : this()
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Point3d Origin
        {
            get { return new Point3d(0, 0, 0); }
        }

        public double X { get; private set; }
        public double Y { get; private set; }
        public double Z { get; private set; }

        public override string ToString()
        {
            return Coordinates.Format(X, Y, Z);
        }
    }

    public struct Point2d
    {
        public Point2d(double x, double y)
            : this()
        {
            X = x;
            Y = y;
        }

        public double X { get; private set; }
        public double Y { get; private set; }

        public override string ToString()
        {
            return "(" + Coordinates.Number(X) + "," + Coordinates.Number(Y) + ")";
        }
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z)
            : this()
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; private set; }
        public double Y { get; private set; }
        public double Z { get; private set; }

        public Vector3d CrossProduct(Vector3d vector)
        {
            return new Vector3d(Y * vector.Z - Z * vector.Y, Z * vector.X - X * vector.Z, X * vector.Y - Y * vector.X);
        }

        public override string ToString()
        {
            return Coordinates.Format(X, Y, Z);
        }
    }

    public struct Scale3d
    {
        public Scale3d(double factor)
            : this(factor, factor, factor)
        {
        }

        public Scale3d(double x, double y, double z)
            : this()
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; private set; }
        public double Y { get; private set; }
        public double Z { get; private set; }

        public override string ToString()
        {
            return Coordinates.Format(X, Y, Z);
        }
    }

    internal static class Coordinates
    {
        internal static string Number(double value)
        {
            return Math.Round(value, 6).ToString("0.######", CultureInfo.InvariantCulture);
        }

        internal static string Format(double x, double y, double z)
        {
            return "(" + Number(x) + "," + Number(y) + "," + Number(z) + ")";
        }
    }
}
