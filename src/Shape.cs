/*
 * Builds the 3D scene from Form.linesList. Create picks a line prefab and point material, then
 * sets the sphere projection from the camera's z. It then moves every segment onto the sphere and
 * gives it a line renderer in a random container. Finally it builds one particle system per
 * container, with a point at each segment end. SpherePos.SetTangentZR must run before the segments
 * are placed, and the particles are created only after every container has been filled.
 */
using UnityEngine;

public class Shape
{
    //CREATE SHAPE-------------------------------------------------------------
    private static ParticleSys pointsPs = null;
    private static float thickness;
    private static GameObject linePref;
    private static Material pointMat;

    public static void Create()
    {
        // In random-form mode a larger Generator.linesSum selects softer assets: below 20000 the
        // bright set, below 42000 the generator set, otherwise the soft set.
        if (A.isRandomForm)
        {
            if (Generator.linesSum < 20000)
            {
                linePref = A.linePrefBright;
                pointMat = A.pointMatBright;
            }
            else if (Generator.linesSum < 42000)
            {
                linePref = A.linePrefGenerator;
                pointMat = A.pointMatGenerator;
            }
            else
            {
                linePref = A.linePrefGeneratorSoft;
                pointMat = A.pointMatGeneratorSoft;
            }
        }
        else
        {
            linePref = A.linePrefBright;
            pointMat = A.pointMatBright;
        }

        SpherePos.SetTangentZR(A.camTf.position.z);
        SetLinesPos();
        CreateParticles();
    }

    private static Line line;
    private static Cont cont;

    private static void SetLinesPos()
    {
        if (A.isRandomForm)
        {
            //LineThickness is max when linesSum is 0. Large thickness shows hidden particles when Linesum is small
            if (Generator.linesSum == 0)
            {
                thickness = 0.45f;
            }
            else
            {
                // The result is clamped to the range 0.365 to 0.45. For example, 10000 lines give
                // 0.53, clamped to 0.45; 50000 give 0.37; and 100000 give 0.35, raised to 0.365.
                thickness = 0.33f + 2000f / Generator.linesSum; //some magic numbers
                if (thickness > 0.45f)
                {
                    thickness = 0.45f;
                }
                else if (thickness < 0.365f)
                {
                    thickness = 0.365f;
                }
            }
        }
        else
        {
            thickness = 0.385f;
        }

        for (int i = 0; i < Form.linesList.Count; i++)
        {
            line = Form.linesList[i];
            // -------------SET LINE RENDERER---------------------
            //GET PARAMS
            SpherePos.CalcLinesPos(line.points);

            //CONTAINER CHOOSE
            cont = A.conts[Random.Range(0, A.conts.Length)];
            cont.linesList.Add(line);
            if (A.isRandomForm)
            {
                Generator.SetLinesColors3D(line);
            }
            line.CreateLineRenderer(cont, linePref, thickness);
            // Endpoints are appended in pairs, so line i of a container owns particles 2i and
            // 2i+1, which CreateParticleSys relies on.
            cont.particlesPosList.Add(line.points[0]);
            cont.particlesPosList.Add(line.points[1]);
        }
    }

    /// <summary>
    /// Point size as a fraction of the line width.
    /// </summary>
    private static float f = 0.75f;
    private static void CreateParticles()
    {
        for (int i = 0; i < A.conts.Length; i++)
        {
            A.conts[i].ps = CreateParticleSys(A.conts[i]);
        }
    }

    private static ParticleSys CreateParticleSys(Cont _cont)
    {
        //CREATE POINTS
        pointsPs = new ParticleSys(_cont.go);
        // One particle is reserved for each stored endpoint, which is two per line in this
        // container.
        pointsPs.Init(_cont.particlesPosList.Count, pointMat);
        for (int i = 0; i < _cont.linesList.Count; i++)
        {
            line = _cont.linesList[i];
            // Each end point takes the colour of its own end of the line.
            pointsPs.SetParticle(i * 2, _cont.particlesPosList[i * 2], line.width * f, line.color0);
            pointsPs.SetParticle(i * 2 + 1, _cont.particlesPosList[i * 2 + 1], line.width * f, line.color1);
        }
        pointsPs.SetAllParticles();
        return pointsPs;
    }
}
