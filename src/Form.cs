/*
 * Rebuilds the static point and line lists, through Generator for random forms or SVG by id. It
 * then copies each line point unscaled into points and scales it by 0.01 in place: (250, 100, 0)
 * stays so in points and becomes (2.5, 1, 0) in the line.
 */
using System.Collections.Generic;
using QuameTec;
using UnityEngine;

public class Form : MonoBehaviour {
    public static readonly float scale = 0.01f;
    public static List<Vector3> points = new List<Vector3>();
    public static List<Line> linesList = new List<Line>();

    public static void CreateLines(int _id) {
        points.Clear();
        linesList.Clear();

        if(A.isRandomForm) {
            Generator.SetRandom();
        } else {
            SVG.SetLines(_id);
        }

        Line line;
        for(int i = 0;i < linesList.Count;i++) {
            line = linesList[i];
            for(int j = 0;j < line.points.Length;j++) {
                points.Add(line.points[j]);
                line.points[j] *= scale;
            }
        }
    }
}
