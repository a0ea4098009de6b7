/*
 * Moves six large soft particles across the background, bouncing them off the screen bounds. The
 * last three are held in bands above or below a central strip. SetRandomProp picks colours, sizes,
 * positions and fixed-magnitude velocities, then registers Move. Each Move step updates positions
 * and sets alpha from the distance to the centre.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class Spots {

    private float halfX = 9f;
    private float halfY = 18f;
    private float maxSize = 24;
    private float minSize = 22;

    //частиц по краям экрана

    private readonly int spotsLength = 6;
    /// <summary>
    /// Indices above this one are kept at least limitDistFromCenter away from y = 0.
    /// </summary>
    private int spotsPart = 2;
    private Vector3[] speeds;

    public ParticleSystem.Particle particle;

    private float limitDistFromCenter = 4;

    Color color = Color.white, _color = Color.black;

    private float alpha = 0.6f;


    //Game updates
    float speedLimit = 0.018f;

    /// <summary>
    /// Starting at 2 makes the first step run on the second call; after that, one call in four
    /// moves the spots.
    /// </summary>
    private int updateId = 2;

    private ParticleSys partSys;

    private Vector3 center = new Vector3(0, 0, 2);

    private bool isChange;

    public Spots() {
        if (!A.isVertical) {
            halfX = 18f;
            halfY = 9f;
            maxSize = 22;
            minSize = 24;
        }

        speeds = new Vector3[spotsLength];

        color.a = alpha;

        GameObject spotsCont = GameObject.Find("plexusCont");
        partSys = new ParticleSys(spotsCont);
        partSys.Init(spotsLength, Resources.Load<Material>("materials/spotMat"));
    }

    public void SetRandomProp() {
        Color accentColor = Color.black;
        // About 10% of the time all of the first four spots share one random colour, and another
        // 10% of the time they share a colour from A.cleanColors. Otherwise each spot gets its own
        // random colour.
        float accent = UnityEngine.Random.Range(0f, 1f);
        if (accent > 0.9f) {
            accentColor = A.SetRandColor(accentColor, UnityEngine.Random.Range(0f, 1f));
            accentColor = A.SetRandColor(accentColor, 1);
        } else if (accent > 0.8f) {
            accentColor = A.cleanColors[UnityEngine.Random.Range(0, A.cleanColors.Length)];
        }
        for (int i = 0; i < spotsLength; i ++) {
            if (i < 4) {
                if (accentColor != Color.black) {
                    _color = accentColor;
                } else {
                    _color = Color.black;
                    _color = A.SetRandColor(_color, UnityEngine.Random.Range(0f, 1f));
                    _color = A.SetRandColor(_color, 1);
                }
            } else {
                // The spots from index 4 on reuse the start colour of a random lower index, since
                // the int Random.Range excludes i.
                _color = partSys.GetParticle(UnityEngine.Random.Range(0, i)).startColor;
            }

            color.r = _color.r;
            color.g = _color.g;
            color.b = _color.b;

            // The speed magnitude is always speedLimit, with a non-negative y. Example: a = 0.0108
            // gives b = sqrt(0.000324 − 0.00011664) = 0.0144.
            float a = UnityEngine.Random.Range(-speedLimit, speedLimit),
            b = Mathf.Sqrt(speedLimit * speedLimit - a * a);

            speeds[i] = new Vector3(a, b, 0);

            float size = UnityEngine.Random.Range(maxSize, minSize);
            float randX = UnityEngine.Random.Range(-halfX, halfX),
                  randY = UnityEngine.Random.Range(-halfY, halfY);

            if (i > spotsPart) {
                // Index 3 goes to the upper band, and indices 4 and 5 (above spotsLength * 0.5 =
                // 3) go to the lower band.
                randY = limitDistFromCenter + UnityEngine.Random.Range(0, halfY - limitDistFromCenter);
                if (i > spotsLength * 0.5f) {
                    randY *= -1;
                }
            }

            partSys.SetParticle(i, new Vector3(randX, randY, 2), size, color);
        }
        partSys.SetAllParticles();

        E.AddUpdate(Move);
    }

    public void Move() {
        if (updateId < 3) {
            updateId ++;
            return;
        }
        updateId = 0;

        for (int i = 0; i < spotsLength; i ++) {

            isChange = false;

            particle = partSys.particles[i];

            particle.position += speeds[i];

            if (Mathf.Abs(particle.position.x) > halfX) {
                isChange = true;
                speeds[i].x *= -1;
            }
            // Banded spots also bounce off the central strip, so they never cross to the other
            // half.
            if (Mathf.Abs(particle.position.y) > halfY || (i > spotsPart && Mathf.Abs(particle.position.y) < limitDistFromCenter)) {
                isChange = true;
                speeds[i].y *= -1;
            }
            if (isChange) particle.position += speeds[i];

            SetAlphaByDistance();

            partSys.particles[i] = particle;
        }
        partSys.SetAllParticles();
    }

    private void SetAlphaByDistance() {
        color = particle.startColor;
        // Alpha rises with the square of the distance from the centre. Example: a distance of 7
        // gives 0.6 * 1 * 0.4 = 0.24, while a distance of 14 gives 0.96, which is capped to 0.6.
        color.a = alpha * Mathf.Pow(Vector3.Distance(center, particle.position)/7, 2) * 0.4f;
        if (color.a > alpha) color.a = alpha;
        particle.startColor = color;
    }
}
