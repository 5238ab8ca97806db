// Engine stand-in (written from the game's calls): UnityEngine.Matrix4x4 (column vectors, as the
// engine), used by Transform for its world values.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Matrix4x4 also has a constructor from four Vector4 columns, GetColumn, GetRow,
    /// MultiplyPoint, MultiplyVector, transpose, determinant, == and a ToString that lists the
    /// entries. This stub has none of these, so printing one gives only the type name.
    /// </summary>
    [Serializable]
    public struct Matrix4x4
    {
        public float m00, m10, m20, m30;
        public float m01, m11, m21, m31;
        public float m02, m12, m22, m32;
        public float m03, m13, m23, m33;

        public static Matrix4x4 identity
        {
            get { var m = new Matrix4x4(); m.m00 = m.m11 = m.m22 = m.m33 = 1f; return m; }
        }

        public static Matrix4x4 zero => new Matrix4x4();

        public float this[int row, int column]
        {
            get { return this[row + column * 4]; }
            set { this[row + column * 4] = value; }
        }

        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
                    case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
                    case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
                    case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
                    default: throw new IndexOutOfRangeException();
                }
            }
            set
            {
                switch (index)
                {
                    case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
                    case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
                    case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
                    case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }

        public void SetColumn(int index, Vector4 column)
        {
            this[0, index] = column.x; this[1, index] = column.y; this[2, index] = column.z; this[3, index] = column.w;
        }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Vector3 cx = q * new Vector3(s.x, 0f, 0f), cy = q * new Vector3(0f, s.y, 0f), cz = q * new Vector3(0f, 0f, s.z);
            var m = new Matrix4x4();
            m.SetColumn(0, new Vector4(cx.x, cx.y, cx.z, 0f));
            m.SetColumn(1, new Vector4(cy.x, cy.y, cy.z, 0f));
            m.SetColumn(2, new Vector4(cz.x, cz.y, cz.z, 0f));
            m.SetColumn(3, new Vector4(pos.x, pos.y, pos.z, 1f));
            return m;
        }

        public Matrix4x4 inverse
        {
            get
            {
                // Gauss-Jordan elimination on [A | I].
                var m = new float[4, 8];
                for (int r = 0; r < 4; r++)
                {
                    for (int c = 0; c < 4; c++) m[r, c] = this[r, c];
                    m[r, 4 + r] = 1f;
                }
                for (int col = 0; col < 4; col++)
                {
                    int pivot = col;
                    for (int r = col + 1; r < 4; r++) if (Math.Abs(m[r, col]) > Math.Abs(m[pivot, col])) pivot = r;
                    if (Math.Abs(m[pivot, col]) < 1E-12f) return zero;
                    for (int c = 0; c < 8; c++) { float t = m[col, c]; m[col, c] = m[pivot, c]; m[pivot, c] = t; }
                    float d = m[col, col];
                    for (int c = 0; c < 8; c++) m[col, c] /= d;
                    for (int r = 0; r < 4; r++)
                    {
                        if (r == col) continue;
                        float f = m[r, col];
                        if (f == 0f) continue;
                        for (int c = 0; c < 8; c++) m[r, c] -= f * m[col, c];
                    }
                }
                var result = new Matrix4x4();
                for (int r = 0; r < 4; r++) for (int c = 0; c < 4; c++) result[r, c] = m[r, 4 + c];
                return result;
            }
        }

        public Vector3 MultiplyPoint3x4(Vector3 p)
            => new Vector3(m00 * p.x + m01 * p.y + m02 * p.z + m03, m10 * p.x + m11 * p.y + m12 * p.z + m13, m20 * p.x + m21 * p.y + m22 * p.z + m23);

        /// <summary>
        /// Unity's Matrix4x4 also multiplies a matrix by a Vector4 with this operator; here only
        /// matrix times matrix is defined.
        /// </summary>
        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            var m = new Matrix4x4();
            for (int r = 0; r < 4; r++)
            {
                for (int c = 0; c < 4; c++)
                {
                    m[r, c] = a[r, 0] * b[0, c] + a[r, 1] * b[1, c] + a[r, 2] * b[2, c] + a[r, 3] * b[3, c];
                }
            }
            return m;
        }

    }
}
