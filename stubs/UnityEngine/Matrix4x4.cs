// Plain stand-in of the Unity engine, not Unity's code: a 4x4 matrix acting on column vectors, with
// mRC the entry at row R, column C (stored column by column, as in Unity).
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Matrix4x4
    {
        public float m00, m10, m20, m30;
        public float m01, m11, m21, m31;
        public float m02, m12, m22, m32;
        public float m03, m13, m23, m33;

        internal float this[int row, int column]
        {
            get { return Unsafe.Add(ref m00, row + column * 4); }
            set { Unsafe.Add(ref m00, row + column * 4) = value; }
        }

        public static Matrix4x4 identity
        {
            get { return new Matrix4x4 { m00 = 1, m11 = 1, m22 = 1, m33 = 1 }; }
        }

        public static Matrix4x4 Scale(Vector3 v)
        {
            return new Matrix4x4 { m00 = v.x, m11 = v.y, m22 = v.z, m33 = 1 };
        }

        /// <summary>Translation and rotation, no scale: all that Transform needs.</summary>
        internal static Matrix4x4 TRS(Vector3 position, Quaternion rotation)
        {
            Matrix4x4 m = identity;
            Vector3[] axes = { rotation * Vector3.right, rotation * Vector3.up, rotation * Vector3.forward, position };
            for (int column = 0; column < 4; column++)
            {
                m[0, column] = axes[column].x;
                m[1, column] = axes[column].y;
                m[2, column] = axes[column].z;
            }
            return m;
        }

        public Vector4 GetRow(int index)
        {
            return new Vector4(this[index, 0], this[index, 1], this[index, 2], this[index, 3]);
        }

        public void SetRow(int index, Vector4 row)
        {
            for (int column = 0; column < 4; column++)
                this[index, column] = row[column];
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            Matrix4x4 m = new Matrix4x4();
            for (int row = 0; row < 4; row++)
                for (int column = 0; column < 4; column++)
                    for (int k = 0; k < 4; k++)
                        m[row, column] += a[row, k] * b[k, column];
            return m;
        }

        public static Vector4 operator *(Matrix4x4 m, Vector4 v)
        {
            return new Vector4(Vector4.Dot(m.GetRow(0), v), Vector4.Dot(m.GetRow(1), v), Vector4.Dot(m.GetRow(2), v), Vector4.Dot(m.GetRow(3), v));
        }

        /// <summary>Transforms a point, with the perspective divide.</summary>
        public Vector3 MultiplyPoint(Vector3 point)
        {
            Vector4 v = this * new Vector4(point.x, point.y, point.z, 1);
            return new Vector3(v.x, v.y, v.z) / v.w;
        }

        public Vector3 MultiplyVector(Vector3 vector)
        {
            return this * (Vector4)vector;
        }

        /// <summary>Gauss-Jordan elimination with partial pivoting; a singular matrix gives zero.</summary>
        public Matrix4x4 inverse
        {
            get
            {
                double[,] a = new double[4, 8];
                for (int row = 0; row < 4; row++)
                {
                    for (int column = 0; column < 4; column++)
                        a[row, column] = this[row, column];
                    a[row, row + 4] = 1;
                }
                for (int column = 0; column < 4; column++)
                {
                    int pivot = column;
                    for (int row = column + 1; row < 4; row++)
                        if (Math.Abs(a[row, column]) > Math.Abs(a[pivot, column]))
                            pivot = row;
                    if (Math.Abs(a[pivot, column]) < 1e-12)
                        return new Matrix4x4();
                    for (int k = 0; k < 8; k++)
                        (a[column, k], a[pivot, k]) = (a[pivot, k], a[column, k]);
                    double scale = a[column, column];
                    for (int k = 0; k < 8; k++)
                        a[column, k] /= scale;
                    for (int row = 0; row < 4; row++)
                    {
                        double factor = a[row, column];
                        if (row != column && factor != 0)
                            for (int k = 0; k < 8; k++)
                                a[row, k] -= factor * a[column, k];
                    }
                }
                Matrix4x4 m = new Matrix4x4();
                for (int row = 0; row < 4; row++)
                    for (int column = 0; column < 4; column++)
                        m[row, column] = (float)a[row, column + 4];
                return m;
            }
        }
    }
}
