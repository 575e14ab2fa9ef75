/*
 * Resamples a few user points into 128 evenly spaced points over [x0, x0 + range]. Two points give
 * a straight line; three or more give, for each sample, a quadratic through the three input points
 * nearest to it in x.
 */
using System;
using System.Collections.Generic;

namespace Math_Algorithm
{
    public class UserDefinedScaleGenerator
    {
        /// <summary>
        /// Lagrange quadratic through three points, for example (0,0), (1,1), (2,4) at x=3: a1=1,
        /// a2=-3, a3=3, so the result is 0*1 + 1*(-3) + 4*3 = 9. Two points with equal x make a
        /// denominator zero.
        /// </summary>
        public double IntervPoint(uPoint p1, uPoint p2, uPoint p3, double x)
        {
            double a1 = 0;
            double a2 = 0;
            double a3 = 0;

            double result = 0;

            //基本插值函数
            a1 = (x - p2.x) * (x - p3.x) / ((p1.x - p2.x) * (p1.x - p3.x));
            a2 = (x - p1.x) * (x - p3.x) / ((p2.x - p1.x) * (p2.x - p3.x));
            a3 = (x - p1.x) * (x - p2.x) / ((p3.x - p1.x) * (p3.x - p2.x));

            //插值
            result = p1.y * a1 + p2.y * a2 + p3.y * a3;

            return result;
        }

        //获取距离目标点最近的三个点
        public uPoint[] GetTheNearestThreePoint(uPoint[] points, double tagetPointX)
        {
            uPoint[] points3 = new uPoint[3];

            double[] distance = new double[points.Length];

            for (int i = 0; i < points.Length; i++)
            {
                distance[i] = Math.Abs(points[i].x - tagetPointX);
            }

            // Each pass selects the smallest remaining distance, with ties going to the later
            // index, then sets it to MaxValue so it is not picked again; the result is ordered
            // nearest first.
            for (int i = 0; i < 3; i++)
            {
                double min = distance[0];
                int index = 0;
                for (int j = 0; j < points.Length; j++)
                {
                    if (min < distance[j]) continue;
                    min = distance[j];
                    index = j;
                }
                distance[index] = double.MaxValue;
                points3[i] = points[index];
            }
            return points3;
        }
        
        //根据inPoints插值得到128个点返回
        public uPoint[] Generate128Point(uPoint[] inPoints, int iPointNum, double x0, double range)
        {
            uPoint[] gPoints = new uPoint[128];
            List<uPoint> lstPoints = new List<uPoint>();
            uPoint[] points=new uPoint[3];
            // Only the first iPointNum entries of inPoints are used, and a count above its length
            // throws here before the size checks below.
            for (int i = 0; i < iPointNum; i++)
            {
                lstPoints.Add(inPoints[i]);
            }

            // Points are sorted by ascending x, and the sorted copy points2 is what the
            // nearest-point search scans.
            lstPoints.Sort((uPoint p1, uPoint p2) => 
                {
                    return p1.x.CompareTo(p2.x);
                }
            );
            uPoint[] points2 = new uPoint[lstPoints.Count];
            for (int i = 0; i < lstPoints.Count; i++)
            {
                points2[i] = lstPoints[i];
            }
            if (iPointNum <=1)
                return null;
            if (iPointNum == 2)
            {//两个点插值
                for (int i = 0; i < 128; i++)
                {
                    // The step is range/127, so i=0 gives x0 and i=127 gives x0 + range; x0=0 and
                    // range=127 give x = 0, 1, …, 127.
                    gPoints[i].x = x0 + i * range / 127;
                    // Line through the two points, extended beyond them for samples outside their
                    // x span.
                    gPoints[i].y = lstPoints[0].y + (gPoints[i].x - lstPoints[0].x) * (lstPoints[1].y - lstPoints[0].y) / (lstPoints[1].x - lstPoints[0].x);
                }
                return gPoints;
            }
            if (iPointNum >= 3)
            {
                for (int i = 0; i < 128; i++)
	            {
                    gPoints[i].x = x0+(i*range/127);
                    points = GetTheNearestThreePoint(points2, gPoints[i].x);
		            gPoints[i].y = IntervPoint(points[0],points[1],points[2],gPoints[i].x) ; 
	            }
                return gPoints;                            
            }
            return null;
        }
    }
}
