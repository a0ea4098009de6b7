/*
 * Places flat line endpoints inside a sphere of radius sphereRadius as seen from the camera.
 * SetTangentZR must run first, because it derives tangentZ and ratioR from the camera's distance.
 * For each endpoint, SetStartEndPoint intersects a camera line with the sphere to get a lower
 * bound, startPoint, and an upper bound, endPoint. A random depth between them is then chosen on
 * the camera ray through startPoint, and a line's second end stays within distBetweenPoints of the
 * first end's depth. All intermediate results are kept in static fields, so calls must not
 * overlap.
 */
using UnityEngine;

public class SpherePos : MonoBehaviour
{
    private static float distBetweenPoints = 0f;
    public static float sphereRadius = 5f;

    //FORM FUNC START-------------------------------ММ
    public static void CalcLinesPos(Vector3[] points) //Calc+Set
    {
        //RADIUS
        points[0] *= ratioR;
        // The array elements are changed in place, so the caller's Line holds the new positions
        // afterwards. With ratioR at 0.866, (5, 0) becomes (4.33, 0).
        points[1] *= ratioR;

        //DIST
        distBetweenPoints = Mathf.Min(Vector2.Distance(points[0], points[1]) * 2.2f, sphereRadius * 0.6f);

        // distBetweenPoints is 2.2 times the scaled 2D length, capped at 0.6 × sphereRadius. A
        // segment of length 1 gives 2.2, and one of length 2 gives 3 for radius 5.
        if (A.isRandomForm)
        {
            points[0] = CalculateRandomFormPointPos(points[0], 0); //SET Z POS FOR POINT 0
            points[1] = CalculateRandomFormPointPos(points[1], points[0].z); //SET Z POS FOR POINT 1 (Distrance depends)
        }
        else
        {
            points[0] = CalculatePointPos(points[0], 0); //SET Z POS FOR POINT 0
            points[1] = CalculatePointPos(points[1], points[0].z); //SET Z POS FOR POINT 1 (Distrance depends)
        }
    }

    private static Vector3 startPoint;
    private static Vector3 endPoint;
    private static Vector3 curPoint;
    private static float ratioR;
    private static float tangentZ;
    private static float ins_point1X, ins_point1Z, ins_point2X, ins_point2Z;

    private static void SetStartEndPoint()
    {
        startPoint = endPoint = Vector3.zero;

        // Finds where the camera ray through this point's radius enters and leaves the sphere,
        // then turns those points back toward the point's own angle. At the centre (hyp 0) x and y
        // stay 0.
        float hyp = Mathf.Sqrt(Mathf.Pow(curPoint.x, 2) + Mathf.Pow(curPoint.y, 2)); //hypotenuse
        if (hyp != 0)
        {
            CalculateIntersectionPoints(hyp, tangentZ);
            float angle = Mathf.Asin(curPoint.y / hyp);
            startPoint.y = Mathf.Sin(angle) * ins_point2X;
            // Asin keeps only the sign of y, so x comes from Pythagoras as a positive value, and
            // its sign is restored below from curPoint.x.
            startPoint.x = Mathf.Sqrt(Mathf.Abs(Mathf.Pow(ins_point2X, 2) - Mathf.Pow(startPoint.y, 2)));

            endPoint.y = Mathf.Sin(angle) * ins_point1X;
            endPoint.x = Mathf.Sqrt(Mathf.Abs(Mathf.Pow(ins_point1X, 2) - Mathf.Pow(endPoint.y, 2)));
        }
        else
        {
            // The camera ray through the centre crosses the sphere at its near and far poles.
            ins_point2Z = -sphereRadius;
            ins_point1Z = sphereRadius;
        }

        // The retry loops treat startPoint.z as the lower bound and endPoint.z as the upper one.
        startPoint.z = ins_point2Z;
        endPoint.z = ins_point1Z;

        if (curPoint.x < 0)
        {
            startPoint.x *= -1;
            endPoint.x *= -1;
        }
    }

    public static Vector3 CalculateRandomFormPointPos(Vector3 _point, float _offsetRelativeZ)
    {
        curPoint = _point;
        SetStartEndPoint();

        Vector3 Calc()
        {
            float pointZ;
            // An offset of exactly 0 is read as a first point, so a second point whose partner
            // sits at z = 0 also gets an independent depth.
            if (_offsetRelativeZ == 0)
            {
                if (Random.Range(0f, 1f) > 0.9f)
                {
                    // The nested Range first picks an upper limit between the bounds, which skews
                    // this 10% case toward endPoint.z.
                    pointZ = Random.Range(endPoint.z, Random.Range(endPoint.z, startPoint.z));
                }
                else
                {
                    pointZ = Random.Range(endPoint.z, startPoint.z);
                }

                if (Random.Range(0f, 1f) > 0.1f)
                {
                    float hyp = Vector2.Distance(Vector2.zero, new Vector2(_point.x, _point.y));
                    // About 90% of the time z is pulled toward 0 by a factor between hyp/radius
                    // and 1, so outer points vary less in depth.
                    pointZ *= Random.Range(hyp / sphereRadius, 1f);
                }
            }
            else
            {
                pointZ = _offsetRelativeZ + Random.Range(-distBetweenPoints, distBetweenPoints);
            }

            // Every candidate lies on the camera ray through startPoint, and k stretches that ray
            // until its z equals pointZ.
            Vector3 dir = startPoint - A.camTf.position;
            float k = (pointZ - A.camTf.position.z) / dir.z;

            return A.camTf.position + dir * k;
        }

        Vector3 pos = Calc();
        int maxSearch = 0;
        // Out-of-range candidates are drawn again. After 50 retries, a result still out of range
        // is replaced by the bound it crossed, which ends the loop.
        while (pos.z > endPoint.z || pos.z < startPoint.z)
        {
            maxSearch++;
            pos = Calc();
            if (maxSearch > 50)
            {
                if (pos.z > endPoint.z)
                {
                    pos = endPoint;
                }
                else if (pos.z < startPoint.z)
                {
                    pos = startPoint;
                }
            }
        }

        return pos;
    }

    public static Vector3 CalculatePointPos(Vector3 _point, float _offsetRelativeZ)
    {
        curPoint = _point;
        SetStartEndPoint();

        // Both bounds move inward by up to 2% of the span. With z from -5 to 5 and factors 0.99
        // and 0.98, the end becomes 4.9 and the start -4.8. endPoint is copied first because it is
        // overwritten before the new startPoint is computed from it.
        Vector3 delta = startPoint - endPoint;
        Vector3 tempEP = endPoint;
        endPoint = startPoint - delta * Random.Range(0.98f, 1f);
        startPoint = delta * Random.Range(0.98f, 1f) + tempEP;

        Vector3 Calc()
        {
            float pointZ;
            if (_offsetRelativeZ == 0)
            {
                // For a first point, 70% of the time the depth is uniform over the whole range,
                // and otherwise it lies between endPoint.z and 0.
                if (Random.Range(0f, 1f) > 0.3f)
                {
                    pointZ = Random.Range(endPoint.z, startPoint.z);
                }
                else
                {
                    pointZ = Random.Range(endPoint.z, 0);
                }
            }
            else
            {
                pointZ = _offsetRelativeZ + Random.Range(-distBetweenPoints, distBetweenPoints);
            }

            Vector3 dir = startPoint - A.camTf.position;
            float k = (pointZ - A.camTf.position.z) / dir.z;
            return A.camTf.position + dir * k;
        }

        Vector3 pos = Calc();

        // Before the retry loop, an out-of-range candidate is snapped to the bound it crossed 10%
        // of the time.
        if (pos.z > endPoint.z && Random.Range(0f, 1f) > 0.9f)
        {
            pos = endPoint;
        }
        else if (pos.z < startPoint.z && Random.Range(0f, 1f) > 0.9f)
        {
            pos = startPoint;
        }
        int maxSearch = 0;
        while (pos.z > endPoint.z || pos.z < startPoint.z)
        {
            maxSearch++;
            pos = Calc();
            if (maxSearch > 50)
            {
                if (pos.z > endPoint.z)
                {
                    pos = endPoint;
                }
                else if (pos.z < startPoint.z)
                {
                    pos = startPoint;
                }
            }
        }
        return pos;
    }

    public static void GetIntersectionWithSphere(Vector3 _point, ref float _startZ, ref float _endZ)
    {
        // Gives the same bounds as the main branch of SetStartEndPoint, but has no special case
        // for a point at the centre. It needs SetTangentZR to have run first.
        float hyp = Mathf.Sqrt(Mathf.Pow(_point.x, 2) + Mathf.Pow(_point.y, 2));
        CalculateIntersectionPoints(hyp, tangentZ);
        _startZ = ins_point2Z;
        _endZ = ins_point1Z;
    }

    public static void SetTangentZR(float hyp)
    {
        // With the camera at distance hyp from the sphere centre, gives where the tangent from the
        // camera touches: tangentZ is that z and ratioR is the tangent circle's radius over
        // sphereRadius.
        float ratioD = Mathf.Pow(hyp, 2) - Mathf.Pow(sphereRadius, 2); //distance from camera to cicle
        // With the camera at z = -10 and radius 5, ratioD = 75, a = -7.5, tangentZ = -2.5 and
        // ratioR = √18.75 / 5 ≈ 0.866. The sign of a follows the camera's z, so tangentZ always
        // lies between the camera and the centre.
        float a = ratioD / hyp;
        tangentZ = A.camTf.position.z - a;
        ratioR = Mathf.Sqrt(Mathf.Abs(ratioD - Mathf.Pow(a, 2))) / sphereRadius;
    }

    private static void CalculateIntersectionPoints(float linePointX, float linePointY)
    {
        // Intersects the line through the camera's (x, z) and (linePointX, linePointY) with the
        // circle x² + z² = sphereRadius², by solving (1 + fy²)x² + 2·fy·linkP·x + linkP² − r² = 0.
        // Here fy is the slope and linkP is the z-intercept.
        float fy = (A.camTf.position.z - linePointY) / (A.camTf.position.x - linePointX);

        float linkP = A.camTf.position.z - fy * A.camTf.position.x;

        float a = 1 + Mathf.Pow(fy, 2);
        float b = 2 * fy * linkP;
        float c = Mathf.Pow(linkP, 2) - Mathf.Pow(sphereRadius, 2);
        float sqrtD = Mathf.Sqrt(Mathf.Abs(Mathf.Pow(b, 2) - 4 * a * c));
        float ins_x2 = 2 * a;

        // ins_point1 uses the + root and ins_point2 the − root, and callers read both right after
        // this call.
        ins_point1X = (-b + sqrtD) / ins_x2;
        ins_point1Z = fy * ins_point1X + linkP;
        ins_point2X = (-b - sqrtD) / ins_x2;
        ins_point2Z = fy * ins_point2X + linkP;
    }
}
