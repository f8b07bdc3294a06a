/*
 * A 2D affine transform stored as six floats in row-vector form: a point (x, y) maps to (x*M11 +
 * y*M21 + OffsetX, x*M12 + y*M22 + OffsetY). The * operator composes so that the left matrix
 * applies first, and the rotate, scale and translate helpers build a basic matrix and multiply it
 * after the current one or, in the Prepend forms, before it. Because this is a struct, the helpers
 * reassign this, so calling them on a copy leaves the original unchanged. Transform maps points
 * and rectangles and skips the work for an identity matrix.
 */
using System;
using System.Drawing;

namespace TalbeRia.Core.Media
{
    public struct Matrix
    {
        private float m11;
        private float m12;
        private float m21;
        private float m22;
        private float offsetX;
        private float offsetY;

        /// <summary>
        /// Built once by the static constructor; default(Matrix) is all zeros, not this identity.
        /// </summary>
        private static readonly Matrix _identity;

        // Properties.
        public float M11
        {
            get
            {
                return m11;
            }
            set
            {
                m11 = value;
            }
        }

        public float M12
        {
            get
            {
                return m12;
            }
            set
            {
                m12 = value;
            }
        }

        public float M21
        {
            get
            {
                return m21;
            }
            set
            {
                m21 = value;
            }
        }

        public float M22
        {
            get
            {
                return m22;
            }
            set
            {
                m22 = value;
            }
        }

        public float OffsetX
        {
            get
            {
                return offsetX;
            }
            set
            {
                offsetX = value;
            }
        }

        public float OffsetY
        {
            get
            {
                return offsetY;
            }
            set
            {
                offsetY = value;
            }
        }

        public bool IsIdentity
        {
            // Exact float comparison, so a matrix that is only within rounding of identity takes
            // the full transform path.
            get { return this.Equals(_identity); }
        }

        // Constructor.
        public Matrix(float m11, float m12, float m21, float m22, float offsetX, float offsetY)
        {
            // Every field of the struct must be assigned before the property setters can be called
            // on this, so all six are zeroed first.
            this.m11 = 0;
            this.m12 = 0;
            this.m21 = 0;
            this.m22 = 0;
            this.offsetX = 0;
            this.offsetY = 0;
            this.M11 = m11;
            this.M12 = m12;
            this.M21 = m21;
            this.M22 = m22;
            this.OffsetX = offsetX;
            this.OffsetY = offsetY;
        }

        static Matrix()
        {
            _identity = new Matrix(1, 0, 0, 1, 0, 0);
        }

        public static Matrix Identity
        {
            get { return _identity; }
        }

        public override string ToString()
        {
            return string.Format("{0},{1} {2},{3} {4},{5}", this.M11, this.M12, this.M21, this.M22, this.OffsetX, this.OffsetY);
        }

        // Override methods.
        public override int GetHashCode()
        {
            // Equal matrices give equal hashes; XOR ignores order, so matrices whose field values
            // are swapped collide.
            return this.M11.GetHashCode() ^ this.M12.GetHashCode() ^ this.M21.GetHashCode() ^
                    this.M22.GetHashCode() ^ this.OffsetX.GetHashCode() ^ this.OffsetY.GetHashCode();
        }

        public static bool Equals(Matrix matrix1, Matrix matrix2)
        {
            // Uses float.Equals, so two NaN fields count as equal here, unlike the == operator on
            // float.
            return matrix1.M11.Equals(matrix2.M11) &&
                   matrix1.M12.Equals(matrix2.M12) &&
                   matrix1.M21.Equals(matrix2.M21) &&
                   matrix1.M22.Equals(matrix2.M22) &&
                   matrix1.OffsetX.Equals(matrix2.OffsetX) &&
                   matrix1.OffsetY.Equals(matrix2.OffsetY);
        }

        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is Matrix))
            {
                return false;
            }

            return Equals(this, (Matrix)obj);
        }

        public static bool operator ==(Matrix lmtx, Matrix rmtx)
        {
            return Equals(lmtx, rmtx);
        }

        public static bool operator !=(Matrix lmtx, Matrix rmtx)
        {
            return !Equals(lmtx, rmtx);
        }

        public static Matrix operator *(Matrix lmtx, Matrix rmtx)
        {
            // Row-vector product, so the result applies lmtx then rmtx: a translation by (5, 0)
            // times a scale of 2 gives OffsetX 10 and maps (1, 0) to (12, 0).
            return new Matrix(lmtx.M11 * rmtx.M11 + lmtx.M12 * rmtx.M21,
                              lmtx.M11 * rmtx.M12 + lmtx.M12 * rmtx.M22,
                              lmtx.M21 * rmtx.M11 + lmtx.M22 * rmtx.M21,
                              lmtx.M21 * rmtx.M12 + lmtx.M22 * rmtx.M22,
                              lmtx.OffsetX * rmtx.M11 + lmtx.OffsetY * rmtx.M21 + rmtx.OffsetX,
                              lmtx.OffsetX * rmtx.M12 + lmtx.OffsetY * rmtx.M22 + rmtx.OffsetY);
        }

        public System.Drawing.PointF Transform(System.Drawing.PointF point)
        {
            var p = point;
            if (this.IsIdentity)
            {
                return p;
            }
            // Computes the mapping in two parts. A 90° rotation about the origin (M11 about 0, M12
            // = 1, M21 = -1, M22 about 0) sends (1, 0) to about (0, 1).
            var x = (p.Y * this.M21) + this.OffsetX;
            var y = (p.X * this.M12) + this.OffsetY;

            return new System.Drawing.PointF((p.X * this.M11) + x, (p.Y * this.M22) + y);
        }

        public System.Drawing.RectangleF Transform(System.Drawing.RectangleF rect)
        {
            // RectangleF.IsEmpty is true for zero or negative width or height, so such a rectangle
            // comes back unchanged, location included.
            if (rect.IsEmpty || this.IsIdentity)
            {
                return rect;
            }
            var corners = this.TransformCorners(rect);

            // The result is the axis-aligned box around the four transformed corners, so a 10 by
            // 10 square rotated 45° grows to about 14.1 by 14.1.
            var minX = Math.Min(Math.Min(corners[0].X, corners[1].X), Math.Min(corners[2].X, corners[3].X));
            var minY = Math.Min(Math.Min(corners[0].Y, corners[1].Y), Math.Min(corners[2].Y, corners[3].Y));
            var w = Math.Max(Math.Max(corners[0].X, corners[1].X), Math.Max(corners[2].X, corners[3].X)) - minX;
            var h = Math.Max(Math.Max(corners[0].Y, corners[1].Y), Math.Max(corners[2].Y, corners[3].Y)) - minY;

            return new System.Drawing.RectangleF(minX, minY, w, h);
        }

        public System.Drawing.PointF[] TransformCorners(System.Drawing.RectangleF rect)
        {
            // Corners in the order Location, (Right, Top), (Right, Bottom), (Left, Bottom); they
            // are returned untransformed for an empty rectangle or an identity matrix.
            var corners = new System.Drawing.PointF[] {
                rect.Location,
                new System.Drawing.PointF(rect.Right, rect.Top),
                new System.Drawing.PointF(rect.Right, rect.Bottom),
                new System.Drawing.PointF(rect.Left, rect.Bottom)
            };

            if (!rect.IsEmpty && !this.IsIdentity)
            {
                corners[0] = Transform(corners[0]);
                corners[1] = Transform(corners[1]);
                corners[2] = Transform(corners[2]);
                corners[3] = Transform(corners[3]);
            }

            return corners;
        }

        public void Rotate(float angle)
        {
            RotateAt(angle, 0, 0);
        }

        public void RotateAt(float angle, float centerX, float centerY)
        {
            // Degrees are reduced modulo 360 keeping the sign, so -450 becomes -90, then converted
            // to radians; the rotation applies after the existing transform.
            angle %= 360;
            this = this * Rotation((float)(angle * Math.PI / 180), centerX, centerY);
        }

        public void Scale(float scaleX, float scaleY)
        {
            this = this * Scaling(scaleX, scaleY);
        }

        public void ScalePrepend(float scaleX, float scaleY)
        {
            // Multiplying on the left makes the scale act on points before the existing transform
            // does.
            this = Scaling(scaleX, scaleY) * this;
        }

        public void ScaleAt(float scaleX, float scaleY, float centerX, float centerY)
        {
            this = this * Scaling(scaleX, scaleY, centerX, centerY);
        }

        public void ScaleAtPrepend(float scaleX, float scaleY, float centerX, float centerY)
        {
            this = Scaling(scaleX, scaleY, centerX, centerY) * this;
        }

        public void TranslatePrepend(float offsetX, float offsetY)
        {
            this = Translation(offsetX, offsetY) * this;
        }

        public void RotateAtPrepend(float angle, float centerX, float centerY)
        {
            angle %= 360;
            this = Rotation(angle * Convert.ToSingle(Math.PI / 180), centerX, centerY) * this;
        }

        private static Matrix Rotation(float a, float b, float c)
        {
            var m21 = Math.Sin(a);
            var m11 = Math.Cos(a);
            // These offsets keep the center (b, c) fixed: for 90° about (10, 0), offsetX is 10 and
            // offsetY is -10, and (10, 0) maps back to (10, 0).
            var offsetX = b * (1 - m11) + c * m21;
            var offsetY = c * (1 - m11) - b * m21;

            return new Matrix((float)m11, (float)m21, (float)-m21, (float)m11, (float)offsetX, (float)offsetY);
        }

        private static Matrix Translation(float a, float b)
        {
            return new Matrix(1, 0, 0, 1, a, b);
        }

        private static Matrix Scaling(float a, float b, float c, float e)
        {
            // The offsets c - a*c and e - b*e keep (c, e) fixed: scaling by 2 about (5, 5) gives
            // offsets of -5, so (6, 5) maps to (7, 5).
            return new Matrix(a, 0, 0, b, c - a * c, e - b * e);
        }

        private static Matrix Scaling(float a, float b)
        {
            return new Matrix(a, 0, 0, b, 0, 0);
        }
    }
}
