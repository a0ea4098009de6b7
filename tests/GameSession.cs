using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text.RegularExpressions;

/// <summary>
/// One start of the game as `dotnet run --project host` makes it: the host, the scripts and the
/// engine stand-in are loaded afresh (the scripts keep static state), booted with a settings file,
/// and driven by the host's own commands. Do returns what the host printed.
/// </summary>
public sealed class GameSession : IDisposable
{
    sealed class Fresh : AssemblyLoadContext
    {
        public Fresh() : base(true) { }

        protected override Assembly Load(AssemblyName name)
        {
            string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            return name.Name is "Host" or "Game" or "UnityEngine" ? LoadFromAssemblyPath(path) : null;
        }
    }

    readonly Fresh context = new Fresh();
    readonly MethodInfo run;
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;
    public readonly string Prefs;
    public bool Ended { get; private set; }

    public static string NewPrefs() => Path.Combine(Path.GetTempPath(), "game-prefs-" + Guid.NewGuid().ToString("N"));

    public GameSession(string prefs = null)
    {
        Prefs = prefs ?? NewPrefs();
        Environment.SetEnvironmentVariable("GAME_PREFS", Prefs);
        var program = context.LoadFromAssemblyName(new AssemblyName("Host")).GetType("Program");
        run = program.GetMethod("Run");
        Console.SetOut(output);
        program.GetMethod("Boot").Invoke(null, null);
    }

    public string Printed => output.ToString();

    public string Do(params string[] commands)
    {
        int from = output.GetStringBuilder().Length;
        foreach (var c in commands)
            if (!Ended) Ended = !(bool)run.Invoke(null, new object[] { c });
        return output.ToString().Substring(from);
    }

    /// <summary>The saved value of a key, as the settings file holds it, or null.</summary>
    public string Saved(string key) =>
        File.ReadAllLines(Prefs).Select(l => l.Split('\t')).Where(p => p[0] == key).Select(p => p[2]).FirstOrDefault();

    /// <summary>The rotation that `show NAME` prints for the object, as x, y, z, w.</summary>
    public float[] Rotation(string name)
    {
        var m = Regex.Match(Do("show " + name).Split('\n')[0], @"rot \((\S+), (\S+), (\S+), (\S+)\)");
        return m.Success ? Enumerable.Range(1, 4).Select(i => float.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture)).ToArray() : new float[] { 0, 0, 0, 1 };
    }

    /// <summary>
    /// The one-finger drag that turns the object to face the camera: a drag of L pixels turns it
    /// by L/10 degrees about the screen axis across the drag, so it undoes the rotation's part
    /// about an axis in the screen plane and leaves the turn about Z.
    /// </summary>
    public string SolvingDrag(string name = "cont0") => Drag(Swing(name), 1);

    (double dx, double dy) Swing(string name)
    {
        float[] q = Rotation(name);
        double n = Math.Sqrt(q[2] * q[2] + q[3] * q[3]), tz = q[2] / n, tw = q[3] / n;
        double sx = q[0] * tw - q[1] * tz, sy = q[1] * tw + q[0] * tz, sw = q[3] * tw + q[2] * tz;
        if (sw < 0) (sx, sy, sw) = (-sx, -sy, -sw);
        double angle = 2 * Math.Acos(Math.Min(1, sw)) * 180 / Math.PI, s = Math.Sqrt(sx * sx + sy * sy);
        if (s == 0) s = 1;
        return (sy / s * 10 * angle, -sx / s * 10 * angle);
    }

    static string Drag((double dx, double dy) d, int parts) => string.Format(CultureInfo.InvariantCulture,
        "drag {0:0.###} {1:0.###} {2:0.###} {3:0.###}", 540 - d.dx / parts / 2, 960 - d.dy / parts / 2, 540 + d.dx / parts / 2, 960 + d.dy / parts / 2);

    /// <summary>The turn about Z in degrees: what is left when the object faces the camera.</summary>
    public double ZAngle(string name)
    {
        float[] q = Rotation(name);
        return 2 * Math.Atan2(q[2], q[3]) * 180 / Math.PI;
    }

    /// <summary>
    /// Turns each container to face the camera in drags too slow to carry on after the finger
    /// lifts, switching to the next container with btnChangeCont.
    /// </summary>
    public void FaceCamera(params string[] names)
    {
        for (int n = 0; n < names.Length; n++)
        {
            if (n > 0) Do("click btnChangeCont");
            var d = Swing(names[n]);
            int parts = (int)Math.Ceiling(Math.Sqrt(d.dx * d.dx + d.dy * d.dy) / 140);
            for (int i = 0; i < parts; i++) Do(Drag(d, parts));
        }
    }

    /// <summary>With the Z button on, turns the active container about Z in slow drags around the centre.</summary>
    public void TurnZ(double degrees)
    {
        for (double from = 0; Math.Abs(degrees) > 0.5; )
        {
            double step = Math.Clamp(degrees, -60, 60), to = from + step * Math.PI / 180;
            Do(string.Format(CultureInfo.InvariantCulture, "drag {0:0.###} {1:0.###} {2:0.###} {3:0.###}",
                540 + 100 * Math.Cos(from), 960 + 100 * Math.Sin(from), 540 + 100 * Math.Cos(to), 960 + 100 * Math.Sin(to)));
            (from, degrees) = (to, degrees - step);
        }
    }

    /// <summary>How far cont1 must turn about Z to agree with cont0, in -180..180 degrees.</summary>
    public double ZGap()
    {
        double turn = ZAngle("cont0") - ZAngle("cont1");
        return turn - 360 * Math.Round(turn / 360);
    }

    /// <summary>Solves a hard puzzle: both containers face the camera, then cont1 turns to cont0's angle.</summary>
    public void SolveHard()
    {
        FaceCamera("cont0", "cont1");
        Do("click btnZrotation");
        TurnZ(ZGap());
    }

    public void Dispose()
    {
        Console.SetOut(console);
        context.Unload();
    }
}
