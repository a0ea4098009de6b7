/*
 * Animates a field of drifting points and draws a fading line between every pair closer than
 * minPointDist. Points live in a grid of equal regions, so each pair is tested only when both
 * points share a region or sit in neighbouring ones. Call SetRandomProp after construction: it
 * places the points and registers Move for updates. Each Move advances the points, re-files them
 * into region lists, rebuilds lines from a growing pool, then hides the pool entries left unused.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Plexus {

    private int regionsCountByX = 4;
    private int regionsCountByY = 8;
    private float plexusWidth = 15;
    private float plexusHeight = 30;

    /// <summary>
    /// Indexed by point id, while regionsLists holds the same points grouped by the region they
    /// currently occupy.
    /// </summary>
    private List<Point> points = new List<Point>();
    private List<LinePlexus> lines = new List<LinePlexus>();

    private int pointsCount = 100;
    private float speedLimit = 0.004f;

    private int regionsCount;
    private const float maxLineAlpha = 0.1f;
    private const float lineWidth = 0.09f;

    private GameObject plexusCont;

    private float plexusHalfWidth;
    private float plexusHalfHeight;
    private float regionWidth;
    private float regionHeight;
    private float minPointDist;
    private float pointDist;
    private float plexusRadius = 22;

    private GameObject linePref;

    private Color lineColor;

    /// <summary>
    /// One list per region, indexed by idY * regionsCountByX + idX; every point is always in
    /// exactly the list matching its regionId.
    /// </summary>
    private List<List <Point>> regionsLists = new List<List<Point>> ();

    /// <summary>
    /// Pairs of (dx, dy) offsets: right, down-left, down, down-right. Only half of the eight
    /// neighbours are visited, so each pair of adjacent regions is compared once, from the earlier
    /// region.
    /// </summary>
    private int[] neighborsRegions = new int[] {
        1, 0,
        -1, 1,
        0, 1,
        1, 1,
    };

    /// <summary>
    /// Working fields reused by Move, SetPlexusForPoints and JoinByLine instead of locals, so these
    /// methods share state through them.
    /// </summary>
    private Point point;
    private float lineAlpha;

    private List<Point> pointsList, nPointsList;
    private Vector2 speed;
    private Point neighboringPoint;

    private int id, regionId, pointId, lineId, updateId;

    private int idX, idY;
    private int nId, nRegId, rId;

    public Plexus() {
        if (!A.isVertical) {
            regionsCountByX = 8;
            regionsCountByY = 4;
            plexusWidth = 30;
            plexusHeight = 15;
        }

        plexusHalfWidth = plexusWidth / 2.0f;
        plexusHalfHeight = plexusHeight / 2.0f;
        regionWidth = plexusWidth / regionsCountByX;
        regionHeight = plexusHeight / regionsCountByY;
        // Regions are 3.75 units square in both orientations (15/4 and 30/8), so a link length of
        // 3.375 can never reach past an adjacent region.
        minPointDist = regionWidth * 0.9f;

        plexusCont = GameObject.Find("plexusCont");
        plexusCont.transform.position = new Vector3(0, 0, 6);

        linePref = Resources.Load<GameObject>("prefabs/linePlexus");

        lineColor = new Color(0.3f, 1, 1, maxLineAlpha);

        regionsCount = regionsCountByX * regionsCountByY;
        for (int i = 0; i < regionsCount; i ++) {
            regionsLists.Add(new List<Point>());
        }

        // New points start with regionId 0 and are filed in region 0; the first Move moves each
        // one to its real region.
        for (int i = 0; i < pointsCount; i ++) {
            CreatePoint(i);
        }
    }

    public void SetRandomProp() {
        for (int i = 0; i < pointsCount; i ++) {
            point = points[i];
            point.speed = new Vector2(Random.Range(-speedLimit, speedLimit), Random.Range(-speedLimit, speedLimit));
            // Positions are spread over the whole rectangle; the z of 9 is dropped because pos is
            // a Vector2.
            point.pos = new Vector3(Random.Range(-plexusHalfWidth, plexusHalfWidth), Random.Range(-plexusHalfHeight, plexusHalfHeight), 9);
        }

        E.AddUpdate(Move);
    }

    private void CreatePoint(int id) {
        point = new Point();
        point.id = id;
        points.Add(point);
        regionsLists[0].Add(point);
    }

    private void CreateLine() {
        lines.Add(new LinePlexus(linePref, plexusCont.transform, lineWidth, lineColor));
    }

    /// <summary>
    /// Alpha grows as the pair gets closer and as the line's midpoint gets farther from the origin.
    /// Example: a pair at half of minPointDist gives 0.5, a midpoint 11 units out multiplies it by
    /// (11/22)^2 = 0.25, giving 0.125, capped to 0.1.
    /// </summary>
    private void SetLineAlphaByDistance(LinePlexus line, float _pointDist) {
        lineAlpha = Mathf.Abs(1 - _pointDist / minPointDist);

        lineAlpha *= Mathf.Pow(Vector3.Distance(Vector3.zero, line.tf.localPosition) / plexusRadius, 2);

        if (lineAlpha > maxLineAlpha) lineAlpha = maxLineAlpha;

        line.SetAlpha(lineAlpha);
    }

    private void Move() {
        // With updateId starting at 0, the body runs once every fourth call.
        if (updateId < 3) {
            updateId ++;
            return;
        }
        updateId = 0;


        pointId = 0;
        while (pointId < pointsCount) {
            point = points[pointId];
            // After an edge is crossed, the speed is flipped and applied once, so the point ends
            // one step back inside the bounds.
            point.pos += point.speed * 2;

            if (Mathf.Abs(point.pos.x) >= plexusHalfWidth) {
                point.speed.x *= -1;
                point.pos += point.speed;
            }
            if (Mathf.Abs(point.pos.y) >= plexusHalfHeight) {
                point.speed.y *= -1;
                point.pos += point.speed;
            }

            // Column counts from the left edge. Example: x = 0 gives (0 + 7.5) / 3.75 = 2. A point
            // exactly on the right edge would give regionsCountByX, so it is clamped.
            point.idX = (int)((point.pos.x + plexusHalfWidth) / regionWidth);
            if (point.idX > regionsCountByX - 1) { // https://forum.unity.com/threads/clean-est-way-to-find-in-between-two-float.504338/
                point.idX = regionsCountByX - 1;
            }

            // Row counts from the top edge. Example: y = 0 in the vertical layout gives 15 / 3.75
            // = 4, so the region is 4 * 4 + 2 = 18.
            point.idY = (int)(-(point.pos.y - plexusHalfHeight) / regionHeight);
            if (point.idY > regionsCountByY - 1) {
                point.idY = regionsCountByY - 1;
            }

            regionId = GetRegionId(point.idX, point.idY);

            if (regionId != point.regionId) {
                regionsLists[point.regionId].Remove(point);
                regionsLists[regionId].Add(point);
                point.regionId = regionId;
            }

            point.isChecked = false;

            pointId ++;
        }

        // SetPlexusForPoints leaves lineId at the number of lines used, and HideInactiveLines
        // depends on that value, so the two calls must stay in this order.
        SetPlexusForPoints();

        HideInactiveLines();
    }

    private void HideInactiveLines() {
        // Lines are never destroyed; the entries past lineId stay in the pool and are made
        // invisible.
        while (lineId < lines.Count) {
            lines[lineId].SetAlpha(0);
            lineId ++;
        }
    }

    private int GetRegionId(int idX, int idY) {
        if (idX < 0 || idY < 0 || idX >= regionsCountByX || idY >= regionsCountByY) {
            return -1;
        }
        return idY * regionsCountByX + idX;
    }

    /// <summary>
    /// For each point, it compares the points later in its own region and every point in the four
    /// forward neighbouring regions, so each close pair gets one line.
    /// </summary>
    private void SetPlexusForPoints() {

        lineId = 0;
        regionId = 0;

        while (regionId < regionsCount) {
            pointsList = regionsLists[regionId];

            id = 0;
            while (id < pointsList.Count) {
                point = pointsList[id];

                nId = id + 1;
                while (nId < pointsList.Count) {
                    neighboringPoint = pointsList[nId];
                    JoinByLine();
                    nId ++;
                }

                // Recovers the region's column and row from its flat index.
                idY = Mathf.FloorToInt(regionId / regionsCountByX);
                idX = regionId - regionsCountByX * idY;

                rId = 0;
                while (rId < neighborsRegions.Length) {
                    nRegId = GetRegionId(idX + neighborsRegions[rId], idY + neighborsRegions[rId + 1]);
                    if (nRegId != - 1) {
                        nPointsList = regionsLists[nRegId];
                        nId = 0;
                        while (nId < nPointsList.Count) {
                            neighboringPoint = nPointsList[nId];
                            JoinByLine();
                            nId ++;
                        }
                    }
                    rId += 2;
                }

                id ++;
            }

            regionId ++;
        }
    }

    /// <summary>
    /// Reuses the line at lineId, and adds one to the pool when all existing lines are taken this
    /// frame.
    /// </summary>
    private void JoinByLine() {
        pointDist = Vector3.Distance(point.pos, neighboringPoint.pos);
        if (pointDist <= minPointDist) {
            if (lineId > lines.Count - 1) CreateLine();
            lines[lineId].SetPos(point.pos, neighboringPoint.pos);
            SetLineAlphaByDistance(lines[lineId], pointDist);
            lineId ++;
        }
    }

    /// <summary>
    /// Draws thin white lines on the region borders: regionsCountByX + 1 vertical lines and
    /// regionsCountByY + 1 horizontal ones.
    /// </summary>
    private void CreateGrid() {
        int i = 0;
        for (; i <= regionsCountByX; i ++) {
           LinePlexus l = new LinePlexus(linePref, plexusCont.transform, 0.02f, Color.white);
           l.SetPos(-new Vector3(regionWidth * i - plexusHalfWidth, -plexusHalfHeight), -new Vector3(regionWidth * i - plexusHalfWidth, plexusHalfHeight));
        }

        i = 0;

        for (; i <= regionsCountByY; i ++) {
           LinePlexus l = new LinePlexus(linePref, plexusCont.transform, 0.02f, Color.white);
           l.SetPos(-new Vector3(-plexusHalfWidth, regionHeight * i - plexusHalfHeight), -new Vector3(plexusHalfWidth, regionHeight * i - plexusHalfHeight));
        }
    }
}

class Point {
    public Vector2 speed;
    public Vector2 pos;

    public int id;
    public int idX, idY;
    public int regionId;
    public bool isChecked;
}

/// <summary>
/// A sprite stretched and rotated between two points to act as a line segment, under the given
/// parent.
/// </summary>
class LinePlexus {
    public Color color;

    public GameObject go;
    public Transform tf;

    public float width;

    SpriteRenderer sp;

    Vector3 plexusRot;

    float hyp, angle;

    public float widthScale = 1;
    Vector3 scale = new Vector3(1, 1, 1);

    public LinePlexus(GameObject linePref, Transform parent, float _width, Color _color) {
        go = GameObject.Instantiate(linePref, Vector3.zero, Quaternion.identity);
        go.name = "line";
        tf = go.transform;
        tf.parent = parent;
        sp = tf.GetComponent<SpriteRenderer>();
        sp.color = color = _color;
        width = _width;
        scale.x = scale.y = width * 3;
    }

    /// <summary>
    /// Keeps the RGB of the stored colour and changes only its alpha.
    /// </summary>
    public void SetAlpha(float alpha) {
        color.a = alpha;
        sp.color = color;
    }

    /// <summary>
    /// Centres the sprite on the midpoint, scales its y to the segment length and its x to the
    /// width, then rotates it to match the direction.
    /// </summary>
    public void SetPos(Vector3 _p0, Vector3 _p1) {
        tf.localPosition = _p0 + (_p1 - _p0) * 0.5f;
        scale.y = Vector3.Distance(_p0, _p1) * 10;
        scale.x = width * 10;
        tf.localScale = scale;

        plexusRot.z = GetZ(_p0 - _p1) + 90;
        tf.localEulerAngles = plexusRot;
    }

    /// <summary>
    /// Returns the direction angle in degrees, with a negative sign below the x axis. Example: (1,
    /// 0) gives 0 and (0, 1) gives 90, and SetPos adds 90 to both.
    /// </summary>
    private float GetZ(Vector3 dir) {
        hyp = Mathf.Sqrt(Mathf.Pow(dir.x, 2) + Mathf.Pow(dir.y, 2));
        angle = Mathf.Acos(dir.x / hyp) * Mathf.Rad2Deg;
        if (dir.y < 0) {
            angle *= -1;
        }
        return angle;
    }
}
