/*
 * Runs the random pattern generator twenty times and checks the lines it leaves in the shared
 * static Form.linesList. The lines must not be empty and must be mirrored across the Y axis. They
 * must repeat by rotation for one listed segment count, and stay near the origin. Test
 * parallelization is off for the assembly because every test shares that static list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GeneratorTests
{
    /// <summary>
    /// Matches a segment whatever the order of its ends, so a reversed copy still counts.
    /// </summary>
    static bool Has(List<Line> lines, Vector2 a, Vector2 b) =>
        lines.Any(l => Near(l.points[0], a) && Near(l.points[1], b) || Near(l.points[0], b) && Near(l.points[1], a));

    /// <summary>
    /// The half-unit tolerance absorbs float rounding from the rotation in Turn.
    /// </summary>
    static bool Near(Vector2 p, Vector2 q) => Vector2.Distance(p, q) < 0.5f;

    static Vector2 Turn(Vector2 p, double angle) =>
        new Vector2((float)(p.x * Math.Cos(angle) - p.y * Math.Sin(angle)), (float)(p.x * Math.Sin(angle) + p.y * Math.Cos(angle)));

    [Fact]
    public void RandomPatternIsMirroredAcrossTheYAxisAndClonedIntoEverySegment()
    {
        int[] segmentCounts = { 4, 5, 6, 7, 8, 9, 10, 11, 12, 14, 16, 20, 24 };
        for (int run = 0; run < 20; run++)
        {
            // Clearing the static list before each run keeps lines from earlier runs out of the
            // checks.
            Form.linesList.Clear();
            Generator.SetRandom();
            var lines = Form.linesList;
            Assert.NotEmpty(lines);
            Assert.All(lines, l => Assert.True(Has(lines, new Vector2(-l.points[0].x, l.points[0].y), new Vector2(-l.points[1].x, l.points[1].y))));
            // This passes if one n makes every line reappear after turning by 2π/n; for n = 6 each
            // line is turned by 60°.
            Assert.Contains(segmentCounts, n => lines.All(l => Has(lines, Turn(l.points[0], 2 * Math.PI / n), Turn(l.points[1], 2 * Math.PI / n))));
            Assert.All(lines, l => Assert.True(Vector2.Distance(Vector2.zero, l.points[0]) <= 470.5f));
        }
    }
}
