/*
 * Turns a level's SVG text into coloured 2D segments and appends them to Form.linesList. SetLines
 * loads the SVG from Resources and collects the stroke colours declared in its .str style rules
 * into colorsDic. It then scans the raw text for line, polyline, polygon and path elements, in
 * that order, and splits each one into two-point Line objects. Parsing is plain IndexOf and
 * Substring search over the text, so it depends on the exact attribute order and spacing the
 * searches expect. Every segment has its y negated, is shifted by imageHalfWidth and takes the
 * colour of the class named in its element.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

//FROM LEVELS AS SVG FILES TO LIST OF LINES
public class SVG
{
    /// <summary>
    /// Keyed by class name without the leading dot, such as "str0". GetColors fills it and
    /// SetLineColor reads it for every segment. It is cleared at the start of each SetLines call,
    /// so it only holds the current level's colours.
    /// </summary>
    public static Dictionary<string, Color> colorsDic = new Dictionary<string, Color>(); //COLORS

    private static TextAsset textAsset;
    private static string numberStr;
    private static float number;
    /// <summary>
    /// Scratch positions shared by the Find methods, each of which resets them at its start.
    /// GetColors declares its own local startId, so this field is left alone there.
    /// </summary>
    private static int startId;
    private static int endId;
    private static string stringSVG;
    private static string url;
    private static float colorSum;
    private static float minColor;
    /// <summary>
    /// Tokens of the element being parsed. FindPoly fills it before calling CreateLine, which reads
    /// it by index, and FindPath reuses it for each command's numbers.
    /// </summary>
    private static string[] strPoints;

    /// <summary>
    /// GetColors must run before the Find methods, because every segment looks up its colour in
    /// colorsDic and a missing class throws KeyNotFoundException.
    /// </summary>
    public static void SetLines(int _id)
    {
        // Only the colours are reset here; segments are appended to Form.linesList, which this
        // method does not clear.
        colorsDic.Clear();
        Read(A.GetStringLevel(_id)); //Read(lvl ID)
        GetColors(); //SET colorsDic
        FindLines(); //SET lines list
        FindPoly();
        FindPath();
    }

    private static void Read(string _imageName)
    {
        // There is no file extension because Resources.Load takes asset paths without one. The
        // name is the string returned by A.GetStringLevel(_id).
        url = "images/" + A.imagesGroupName + "/" + _imageName;
        textAsset = Resources.Load<TextAsset>(url);
        // If the level's asset is not found, the group's "0001" asset is loaded instead and
        // A.imageId is set to 1 to match it.
        if (textAsset == null)
        {
            textAsset = Resources.Load<TextAsset>("images/" + A.imagesGroupName + "/0001");
            A.imageId = 1;
        }
        stringSVG = textAsset.text;
    }

    //COLORS-----------------------------------------------------------------------------------------------------------
    private static void GetColors()
    {
        int end1;
        int end2;
        string colorName;
        string colorVal;
        // Each style rule is expected to look like .str0 {stroke:#FF0000;...}, and the loop runs
        // until no further ".str" is found.
        int startId = stringSVG.IndexOf(".str", 0);
        int colIndex = 0;
        while (startId != -1)
        {
            // The name runs from just after the dot up to " {stroke:". The value starts 9
            // characters past end1, which is the length of " {stroke:", and ends at the next
            // semicolon. For the rule above this gives "str0" and "#FF0000".
            end1 = stringSVG.IndexOf(" {stroke:", startId);
            colorName = stringSVG.Substring(startId + 1, end1 - startId - 1);
            end2 = stringSVG.IndexOf(";", end1 + 8);
            colorVal = stringSVG.Substring(end1 + 9, end2 - end1 - 9);
            if (colorVal.IndexOf("#") == -1) //If there is standard color name (RED, ORANGE...)
            {
                // The lookup is case-sensitive against the lowercase keys of colorsNames, and a
                // name missing from that table throws KeyNotFoundException.
                colorVal = colorsNames[colorVal];
            }
            // The next search starts after this rule's value, so each rule is read only once.
            startId = stringSVG.IndexOf(".str", end2);
            Color newColor;
            // ColorUtility gives channels in the range 0 to 1, so #FF0000 becomes (1, 0, 0).
            ColorUtility.TryParseHtmlString(colorVal, out newColor);

            newColor = MaximizeColor(newColor);

            // Colours whose weighted sum exceeds 1.8 are scaled so the sum becomes 1.8. For white,
            // MaximizeColor gives (0.5, 0.5, 0.5), the sum is about 0.599 + 1.090 + 0.5 = 2.188,
            // and scaling by 1.8 / 2.188 ≈ 0.823 leaves about 0.411 per channel.
            colorSum = newColor.r * redFactor + newColor.g * greenFactor + newColor.b;
            if (colorSum > 1.8f)
            {
                newColor *= 1.8f / colorSum;
            }
            // Multiplying the whole Color also scales alpha, so alpha is set back to 1 afterwards.
            newColor.a = 1;

            // Add throws ArgumentException if the same class name appears in two rules.
            colorsDic.Add(colorName, newColor);
            colIndex++;
        }
    }

    //MAKE COLOR MORE VIVID
    private static Color MaximizeColor(Color _color)
    {
        // Every channel equal to the smallest one is halved, which widens its gap to the others,
        // and tied channels are all halved. Tomato, #FF6347 or (1, 0.388, 0.278), becomes (1,
        // 0.388, 0.139), while a grey with all channels at 0.5 becomes (0.25, 0.25, 0.25).
        minColor = Mathf.Min(_color.r, _color.g, _color.b);
        if (minColor == _color.r)
        {
            _color.r *= 0.5f;
        }
        if (minColor == _color.g)
        {
            _color.g *= 0.5f;
        }
        if (minColor == _color.b)
        {
            _color.b *= 0.5f;
        }

        return _color;
    }

    //USEFUL FUNCTIONS------------------------------------------------------------
    private static float GetFloatFromStr(string _str)
    {
        // InvariantCulture makes "." the decimal separator whatever the device locale is. Text
        // that is not a number throws FormatException.
        return float.Parse(_str, CultureInfo.InvariantCulture);
    }

    private static void SetLineColor(Line _line, int _startId)
    {
        // Takes the first "str" after the element's opening '<', so the element's class value must
        // be the first such text in it. The name ends at the next double quote, so class="str0"
        // gives "str0".
        int colorNameStart = stringSVG.IndexOf("str", _startId + 1);
        int colorNameEnd = stringSVG.IndexOf("\"", colorNameStart + 1);
        string colorName = stringSVG.Substring(colorNameStart, colorNameEnd - colorNameStart);
        _line.color0 = colorsDic[colorName];
        // The same colour is passed for both gradient ends, so each SVG segment has a single
        // colour.
        _line.SetGradient(colorsDic[colorName], colorsDic[colorName]);
    }

    private static void AddLineToList(Line _line, int _startId)
    {
        SetLineColor(_line, _startId);
        // Moves the origin to the image centre. Because y was already negated, SVG (0, 0) becomes
        // (-500, 500) and (1000, 1000) becomes (500, -500), with the same offset used for both
        // axes.
        _line.points[0].x -= imageHalfWidth;
        _line.points[0].y += imageHalfWidth;
        _line.points[1].x -= imageHalfWidth;
        _line.points[1].y += imageHalfWidth;
        Form.linesList.Add(_line);
    }

    /// <summary>
    /// Half the image size in SVG units, used by AddLineToList for both x and y.
    /// </summary>
    private static float imageHalfWidth = 500;
    //LINE----------------------------------------------------------------------------
    private static readonly string[] linesPoints = new string[] { "x1", "y1", "x2", "y2" };

    private static void FindLines()
    {
        // "<line" does not match "<polyline", because the '<' has to come directly before "line".
        startId = stringSVG.IndexOf("<line", 0);
        while (startId != -1) //ПОКА НАХОДИТСЯ КООРДИНАТА (цвет)
        {
            // Kept because startId moves on through the attributes, while SetLineColor needs the
            // element's start.
            int startId0 = startId;
            Line line = new Line("line");

            // linesPoints is searched in order, each search starting where the previous one ended,
            // so a line element's attributes must appear as x1, y1, x2, y2.
            for (int i = 0; i < linesPoints.Length; i++)
            {
                startId = stringSVG.IndexOf(linesPoints[i], startId); //ЭТОТ ЦИКЛ НАХОДИТ ЗНАЧЕНИЯ КООРДИНАТ И ЗАПИСЫВАЕТ ИХ В ПЕРЕМЕННУЮ "number"
                startId = stringSVG.IndexOf("\"", startId + 1);
                // The value is the text between the attribute's pair of quotes.
                endId = stringSVG.IndexOf("\"", startId + 1);
                numberStr = stringSVG.Substring(startId + 1, (endId - startId - 1));
                number = GetFloatFromStr(numberStr);
                if (i == 0)
                {
                    line.points[0].x = number;
                }
                else if (i == 1)
                {
                    // SVG y grows downward, so y values are negated here and in the other parsers.
                    line.points[0].y = -number;
                }
                else if (i == 2)
                {
                    line.points[1].x = number;
                }
                else if (i == 3)
                {
                    line.points[1].y = -number;
                }
            }

            AddLineToList(line, startId0);
            // Resuming from y2's closing quote moves past the element just read.
            startId = stringSVG.IndexOf("<line", endId);
        }
    }

    //PRE PATH-------------------------------------------------------------------------
    //SET POLY (LINE AND POLYGON)
    private static void FindPoly()
    {
        // All polylines are read first, then all polygons, and neither tag search matches the
        // other tag.
        string[] polyTypeName = new string[] { "<polyline", "<polygon" };
        for (int j = 0; j < 2; j++)
        {
            string polyType = polyTypeName[j];
            startId = stringSVG.IndexOf(polyType, 0);
            while (startId != -1)
            {
                int startId0 = startId;
                // The points value begins after the first double quote that follows "points".
                startId = stringSVG.IndexOf("points", startId + 1);
                startId = stringSVG.IndexOf('"', startId + 1);
                endId = stringSVG.IndexOf("\"", startId + 2);
                if (endId == -1)
                {
                    endId = stringSVG.IndexOf('"', startId + 2);
                }
                numberStr = stringSVG.Substring(startId + 1, (endId - startId - 2));
                // Splitting on both comma and space gives a flat x, y, x, y list, so "10,20 30,40
                // 50,60" becomes six entries.
                strPoints = numberStr.Split(',', ' ');
                // Each step of 2 joins one point to the next. With six entries i takes 0 and 2,
                // giving (10,20)-(30,40) and (30,40)-(50,60); fewer than four entries make no
                // segment.
                for (int i = 0; i < strPoints.Length - 3; i += 2)
                {
                    CreateLine(i, i + 1, i + 2, i + 3, startId0);
                }
                if (polyType == "<polygon")
                {
                    // A polygon also gets the closing edge from its first point to its last, here
                    // (10,20)-(50,60).
                    CreateLine(0, 1, strPoints.Length - 2, strPoints.Length - 1, startId0);
                }
                // Resuming from the value's closing quote moves past the current element.
                startId = stringSVG.IndexOf(polyType, endId);
            }
        }
    }

    /// <summary>
    /// Arguments are indexes into strPoints, not coordinates; startId0 is the element's start
    /// index, used to find its colour class.
    /// </summary>
    private static void CreateLine(int x0, int y0, int x1, int y1, int startId0)
    {
        Line line = new Line("line");
        line.points[0].x = GetFloatFromStr(strPoints[x0]);
        line.points[0].y = -GetFloatFromStr(strPoints[y0]);
        line.points[1].x = GetFloatFromStr(strPoints[x1]);
        line.points[1].y = -GetFloatFromStr(strPoints[y1]);
        AddLineToList(line, startId0);
    }

    //PATH---------------------------------------------------------------------------
    private static void FindPath()
    {
        // The current pen position. It is set from each path's absolute start point and then moved
        // only by relative commands.
        Vector2 keyPoint = new Vector2();
        // Each command letter is stored together with its index in the path data, so the numbers
        // for command i lie between numbersId[i] and the next recorded index.
        List<char> actions = new List<char>();
        List<int> numbersId = new List<int>();
        string[] numbers;

        startId = stringSVG.IndexOf("<path", 0);
        while (startId != -1)
        {
            int startId0 = startId;
            // Adding 4 skips the characters d="M, which leaves startId on the first number of the
            // absolute start point.
            startId = stringSVG.IndexOf("d=\"M", startId + 1) + 4;
            endId = stringSVG.IndexOf("\"", startId);
            // A trailing 'z' is left out of the data, so no closing segment is added for a closed
            // path.
            if (stringSVG[endId - 1] == 'z')
            {
                endId--;
            }
            string pathValues = stringSVG.Substring(startId, (endId - startId));

            actions.Clear();
            numbersId.Clear();
            for (int i = 0; i < pathValues.Length; i++) //SET ACTIONS (l and m) WITH ID MARDS IN NUMBERS
            {
                // Only lowercase l and m are recorded as commands.
                if (pathValues[i] == 'l')
                {
                    actions.Add('l');
                    numbersId.Add(i);
                }
                else if (pathValues[i] == 'm')
                {
                    actions.Add('m');
                    numbersId.Add(i);
                }
            }

            // The numbers before the first command form the absolute start point, split on single
            // spaces. At least one l or m must follow, because numbersId[0] is read here.
            numbers = pathValues.Substring(0, numbersId[0]).Split(' ');
            keyPoint.x = GetFloatFromStr(numbers[0]);
            keyPoint.y = -GetFloatFromStr(numbers[1]);
            for (int i = 0; i < actions.Count; i++) //CREATE LINES
            {
                // A command's numbers run from just after its letter to the next command, or to
                // the end of the data.
                int startNumPos = numbersId[i] + 1;
                int lenNumPos;
                if (i + 1 < numbersId.Count)
                {
                    lenNumPos = numbersId[i + 1] - startNumPos;
                }
                else
                {
                    lenNumPos = pathValues.Length - startNumPos;
                }

                strPoints = pathValues.Substring(startNumPos, lenNumPos).Split(' ');

                // m moves the pen by a relative offset without drawing, and y is subtracted
                // because the axis is flipped.
                if (actions[i] == 'm')
                {
                    keyPoint.x += GetFloatFromStr(strPoints[0]);
                    keyPoint.y -= GetFloatFromStr(strPoints[1]);
                }
                else
                {
                    // Trace for "100 200l50 0 0 50": the pen starts at (100, -200), l draws (100,
                    // -200)-(150, -200), and the inner loop reads the next pair as another
                    // relative step, drawing (150, -200)-(150, -250).
                    Line line = new Line("line");
                    line.points[0].x = keyPoint.x;
                    line.points[0].y = keyPoint.y;
                    // The compound assignment moves the pen and records the new position as the
                    // segment end in the same step.
                    line.points[1].x = keyPoint.x += GetFloatFromStr(strPoints[0]);
                    line.points[1].y = keyPoint.y -= GetFloatFromStr(strPoints[1]);
                    AddLineToList(line, startId0);

                    for (int j = 0; j < strPoints.Length - 2; j += 2)
                    {
                        Line line1 = new Line("line");
                        line1.points[0].x = keyPoint.x;
                        line1.points[0].y = keyPoint.y;
                        line1.points[1].x = keyPoint.x += GetFloatFromStr(strPoints[j + 2]);
                        line1.points[1].y = keyPoint.y -= GetFloatFromStr(strPoints[j + 3]);
                        AddLineToList(line1, startId0);
                    }
                }
            }
            // Resuming from the end of the data moves past the current path.
            startId = stringSVG.IndexOf("<path", endId);
        }
    }

    /// <summary>
    /// Standard lowercase colour names mapped to #RRGGBB strings, used by GetColors when a stroke
    /// value has no '#'. Keys are matched exactly, so mixed-case names are not found.
    /// </summary>
    private static Dictionary<string, string> colorsNames = new Dictionary<string, string>
    {
        { "black", "#000000" },
        { "navy", "#000080" },
        { "darkblue", "#00008B" },
        { "mediumblue", "#0000CD" },
        { "blue", "#0000FF" },
        { "darkgreen", "#006400" },
        { "green", "#008000" },
        { "teal", "#008080" },
        { "darkcyan", "#008B8B" },
        { "deepskyblue", "#00BFFF" },
        { "darkturquoise", "#00CED1" },
        { "mediumspringgreen", "#00FA9A" },
        { "lime", "#00FF00" },
        { "springgreen", "#00FF7F" },
        { "cyan", "#00FFFF" },
        { "aqua", "#00FFFF" },
        { "midnightblue", "#191970" },
        { "dodgerblue", "#1E90FF" },
        { "lightseagreen", "#20B2AA" },
        { "forestgreen", "#228B22" },
        { "seagreen", "#2E8B57" },
        { "darkslategray", "#2F4F4F" },
        { "darkslategrey", "#2F4F4F" },
        { "limegreen", "#32CD32" },
        { "mediumseagreen", "#3CB371" },
        { "turquoise", "#40E0D0" },
        { "royalblue", "#4169E1" },
        { "steelblue", "#4682B4" },
        { "darkslateblue", "#483D8B" },
        { "mediumturquoise", "#48D1CC" },
        { "indigo", "#4B0082" },
        { "darkolivegreen", "#556B2F" },
        { "cadetblue", "#5F9EA0" },
        { "cornflowerblue", "#6495ED" },
        { "mediumaquamarine", "#66CDAA" },
        { "dimgrey", "#696969" },
        { "dimgray", "#696969" },
        { "slateblue", "#6A5ACD" },
        { "olivedrab", "#6B8E23" },
        { "slategrey", "#708090" },
        { "slategray", "#708090" },
        { "lightslategray", "#778899" },
        { "lightslategrey", "#778899" },
        { "mediumslateblue", "#7B68EE" },
        { "lawngreen", "#7CFC00" },
        { "chartreuse", "#7FFF00" },
        { "aquamarine", "#7FFFD4" },
        { "maroon", "#800000" },
        { "purple", "#800080" },
        { "olive", "#808000" },
        { "gray", "#808080" },
        { "grey", "#808080" },
        { "skyblue", "#87CEEB" },
        { "lightskyblue", "#87CEFA" },
        { "blueviolet", "#8A2BE2" },
        { "darkred", "#8B0000" },
        { "darkmagenta", "#8B008B" },
        { "saddlebrown", "#8B4513" },
        { "darkseagreen", "#8FBC8F" },
        { "lightgreen", "#90EE90" },
        { "mediumpurple", "#9370DB" },
        { "darkviolet", "#9400D3" },
        { "palegreen", "#98FB98" },
        { "darkorchid", "#9932CC" },
        { "yellowgreen", "#9ACD32" },
        { "sienna", "#A0522D" },
        { "brown", "#A52A2A" },
        { "darkgray", "#A9A9A9" },
        { "darkgrey", "#A9A9A9" },
        { "lightblue", "#ADD8E6" },
        { "greenyellow", "#ADFF2F" },
        { "paleturquoise", "#AFEEEE" },
        { "lightsteelblue", "#B0C4DE" },
        { "powderblue", "#B0E0E6" },
        { "firebrick", "#B22222" },
        { "darkgoldenrod", "#B8860B" },
        { "mediumorchid", "#BA55D3" },
        { "rosybrown", "#BC8F8F" },
        { "darkkhaki", "#BDB76B" },
        { "silver", "#C0C0C0" },
        { "mediumvioletred", "#C71585" },
        { "indianred", "#CD5C5C" },
        { "peru", "#CD853F" },
        { "chocolate", "#D2691E" },
        { "tan", "#D2B48C" },
        { "lightgray", "#D3D3D3" },
        { "lightgrey", "#D3D3D3" },
        { "thistle", "#D8BFD8" },
        { "orchid", "#DA70D6" },
        { "goldenrod", "#DAA520" },
        { "palevioletred", "#DB7093" },
        { "crimson", "#DC143C" },
        { "gainsboro", "#DCDCDC" },
        { "plum", "#DDA0DD" },
        { "burlywood", "#DEB887" },
        { "lightcyan", "#E0FFFF" },
        { "lavender", "#E6E6FA" },
        { "darksalmon", "#E9967A" },
        { "violet", "#EE82EE" },
        { "palegoldenrod", "#EEE8AA" },
        { "lightcoral", "#F08080" },
        { "khaki", "#F0E68C" },
        { "aliceblue", "#F0F8FF" },
        { "honeydew", "#F0FFF0" },
        { "azure", "#F0FFFF" },
        { "sandybrown", "#F4A460" },
        { "wheat", "#F5DEB3" },
        { "beige", "#F5F5DC" },
        { "whitesmoke", "#F5F5F5" },
        { "mintcream", "#F5FFFA" },
        { "ghostwhite", "#F8F8FF" },
        { "salmon", "#FA8072" },
        { "antiquewhite", "#FAEBD7" },
        { "linen", "#FAF0E6" },
        { "lightgoldenrodyellow", "#FAFAD2" },
        { "oldlace", "#FDF5E6" },
        { "red", "#FF0000" },
        { "fuchsia", "#FF00FF" },
        { "magenta", "#FF00FF" },
        { "deeppink", "#FF1493" },
        { "orangered", "#FF4500" },
        { "tomato", "#FF6347" },
        { "hotpink", "#FF69B4" },
        { "coral", "#FF7F50" },
        { "darkorange", "#FF8C00" },
        { "lightsalmon", "#FFA07A" },
        { "orange", "#FFA500" },
        { "lightpink", "#FFB6C1" },
        { "pink", "#FFC0CB" },
        { "gold", "#FFD700" },
        { "peachpuff", "#FFDAB9" },
        { "navajowhite", "#FFDEAD" },
        { "moccasin", "#FFE4B5" },
        { "bisque", "#FFE4C4" },
        { "mistyrose", "#FFE4E1" },
        { "blanchedalmond", "#FFEBCD" },
        { "papayawhip", "#FFEFD5" },
        { "lavenderblush", "#FFF0F5" },
        { "seashell", "#FFF5EE" },
        { "cornsilk", "#FFF8DC" },
        { "lemonchiffon", "#FFFACD" },
        { "floralwhite", "#FFFAF0" },
        { "snow", "#FFFAFA" },
        { "yellow", "#FFFF00" },
        { "lightyellow", "#FFFFE0" },
        { "ivory", "#FFFFF0" },
        { "white", "#FFFFFF" },
    };

    /// <summary>
    /// Weights for red and green in the sum that GetColors compares with 1.8; blue has weight 1.
    /// </summary>
    private static float greenFactor = 2.1794872f;
    private static float redFactor = 1.1971831f;
}
