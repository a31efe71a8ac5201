using System;
using System.Linq;
using OpenCvSharp;
using ZXing;
using ZXing.Common;

namespace BarcodeReaderExample
{
    public static class QrOverlay
    {
        /// <summary>
        /// Углы: реальные 3 угла + вычисленный 4-й.
        /// margin: доля расширения от близкого ребра до линии через далёкие углы (0.1 = 10% за квадратик).
        /// Используем homography [0,1]² → corners, применяем к точкам (-margin..1+margin)².
        /// </summary>
        public static Pt[] GetExpandedCorners(Pt[] rawPoints, float margin = 0.12f)
        {
            var sorted = Sort(rawPoints);
            // Only tl, tr and bl are used: br from the sort is replaced by tr + bl - tl, so tl
            // (0,0), tr (10,0), bl (0,10) gives br (10,10).
            var tl = sorted[0]; var tr = sorted[1]; var br = sorted[2]; var bl = sorted[3];
            // Вычисленный 4-й corner = BR
            br = new Pt(tr.X + bl.X - tl.X, tr.Y + bl.Y - tl.Y);

            // Homography: [0,1]² (sorted unit square) → observed [TL,TR,BR,BL]
            var src = new[] { new Pt(0f,0f), new Pt(1f,0f), new Pt(1f,1f), new Pt(0f,1f) };
            // Because br completes a parallelogram, the mapping is affine, and w in Transform
            // comes out 1 up to rounding.
            var dst = new[] { tl, tr, br, bl };
            var Hmat = FindHomography(src, dst);

            // Margin is in unit-square coordinates, so 0.12 on a 100-pixel side pushes each edge
            // out by 12 pixels.
            var outer = new[] { new Pt(-margin, -margin), new Pt(1f+margin, -margin), new Pt(1f+margin, 1f+margin), new Pt(-margin, 1f+margin) };
            var result = new Pt[4];
            for (int i = 0; i < 4; i++)
                result[i] = Transform(Hmat, outer[i]);
            return result;
        }

        /// <summary>
        /// Quadrants are taken around the centroid of the points, and points on the
        /// centroid line count as right or bottom. When two points share a quadrant the later one
        /// wins, and an unreached slot stays (0,0).
        /// </summary>
        static Pt[] Sort(Pt[] pts)
        {
            float cx = pts.Average(p => p.X);
            float cy = pts.Average(p => p.Y);
            Pt tl=default, tr=default, br=default, bl=default;
            foreach (var p in pts) {
                if (p.X < cx && p.Y < cy) tl = p;
                else if (p.X >= cx && p.Y < cy) tr = p;
                else if (p.X >= cx && p.Y >= cy) br = p;
                else bl = p;
            }
            return new[] { tl, tr, br, bl };
        }

        static Pt Transform(float[] H, Pt p)
        {
            // H 3x3 in row-major as float[9]
            float w = H[6]*p.X + H[7]*p.Y + H[8];
            float x = H[0]*p.X + H[1]*p.Y + H[2];
            float y = H[3]*p.X + H[4]*p.Y + H[5];
            return new Pt(x/w, y/w);
        }

        /// <summary>Solve homography: [0,1]² → dst quad using DLT.</summary>
        static float[] FindHomography(Pt[] src, Pt[] dst)
        {
            // Two rows per correspondence, with h8 fixed at 1 and column 8 holding the constant
            // term.
            var A = new float[8, 9];
            for (int i = 0; i < 4; i++) {
                float sx=src[i].X, sy=src[i].Y, dx=dst[i].X, dy=dst[i].Y;
                A[i*2, 0]=sx; A[i*2, 1]=sy; A[i*2, 2]=1; A[i*2, 6]=-dx*sx; A[i*2, 7]=-dx*sy; A[i*2, 8]=-dx;
                A[i*2+1, 3]=sx; A[i*2+1, 4]=sy; A[i*2+1, 5]=1; A[i*2+1, 6]=-dy*sx; A[i*2+1, 7]=-dy*sy; A[i*2+1, 8]=-dy;
            }
            // Gaussian elimination for 8x9 augmented system → solve 8 unknowns
            for (int col = 0; col < 8; col++) {
                int pivot = col;
                for (int r = col+1; r < 8; r++) if (Math.Abs(A[r, col]) > Math.Abs(A[pivot, col])) pivot = r;
                for (int c = 0; c < 9; c++) (A[col, c], A[pivot, c]) = (A[pivot, c], A[col, c]);
                float div = A[col, col];
                if (Math.Abs(div) < 1e-8f) continue;
                for (int c = col; c < 9; c++) A[col, c] /= div;
                for (int r = 0; r < 8; r++) {
                    if (r == col) continue;
                    float f = A[r, col];
                    for (int c = col; c < 9; c++) A[r, c] -= f * A[col, c];
                }
            }
            var Hm = new float[9];
            // Each reduced row reads h_i + A[i,8] = 0, hence the negation.
            for (int i = 0; i < 8; i++) Hm[i] = -A[i, 8];
            Hm[8] = 1f;
            return Hm;
        }

        public struct Pt
        {
            public float X;
            public float Y;

            public Pt(float x, float y)
            {
                X = x;
                Y = y;
            }
        }
    }
}
