/*
 * Turns SVG path data into a flat list of end points for drawing. Each M, L and A command,
 * absolute or relative, adds one PathSegment, arcs also carry a bulge, and Z repeats the subpath
 * start. GetSegments walks the commands in order and threads the current point through the
 * per-command parsers. GetSubPaths splits the data at each moveto and passes each relative subpath
 * the end point of the previous one as its origin. Any other command letter throws
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace acad_bimtools.Cadastre.Objects
{
    public class PathSegment
    {
        public Point Coords { get; set; }
        public bool IsArc { get; set; }
        public ArcParams ArcParams { get; set; }
    }

    /// <summary>
    /// Bulge is only meaningful after CalculateBulge has run with the segment's endpoints.
    /// </summary>
    public class ArcParams
    {
        public double Rx { get; set; } // Radius in the X direction
        public double Ry { get; set; } // Radius in the Y direction
        public double Rotation { get; set; } // Rotation angle in degrees
        public bool LargeArc { get; set; } // Large Arc flag
        public bool Sweep { get; set; } // Sweep flag
        public double Bulge { get; private set; } // calculated bulge

        /// <summary>
        /// Bulge is the tangent of a quarter of the included angle, taken from the chord and the
        /// mean radius. Radius 10 and chord 10 give asin(0.5) = PI/6, an angle of PI/3 and a bulge
        /// of tan(PI/12), about 0.268. With the large-arc flag the angle becomes 5PI/3. The sign is
        /// negative when sweep is off.
        /// </summary>
        public void CalculateBulge(Point start, Point end)
        {
            var avgRadius = (Rx + Ry) / 2;
            var length = Math.Sqrt(Math.Pow((end.X - start.X), 2) + Math.Pow((end.Y - start.Y), 2));
            // Radius 5 with chord 10, or zero radii with distinct ends, give a ratio of at least
            // 1, an angle of PI and a bulge of 1.
            var angle = 2 * Math.Asin(Math.Min(length / 2 / avgRadius, 1.0)); // radius too small: scaled up to a half circle
            if (LargeArc)
            {
                angle = 2 * Math.PI - angle;
            }
            Bulge = Math.Tan(angle / 4);
            if (!Sweep)
            {
                Bulge = -Bulge;
            }
        }
    }

    public class Path
    {
        [XmlAttribute("id")]
        public string Id { get; set; }
        [XmlAttribute("style")]
        public string Style { get; set; }
        // path d (data) attribute
        [XmlAttribute("d")]
        public string Coords { get; set; }
        /// <summary>
        /// GetSegments sets this to true when the data ends with Z or z and never resets it, so a Z
        /// earlier in the string leaves it unchanged.
        /// </summary>
        public bool Closed { get; set; }
        // where the path's pen stands before its first command: the end of the previous subpath
        private Point origin;

        // an SVG number: a sign, digits with a point, an exponent; numbers may follow without a separator (10-5, 1.5.5)
        private const string Number = @"[+-]?(?:\d+\.?\d*|\.\d+)(?:[eE][+-]?\d+)?";

        /// <summary>
        /// Throws if Coords is null. Each match is a command letter plus the text up to the next
        /// letter; e and E are left out of the letter set so exponents stay with their numbers. The
        /// current point starts at origin, or at (0, 0) when there is none.
        /// </summary>
        public IEnumerable<PathSegment> GetSegments()
        {
            if(Coords.TrimEnd().EndsWith("Z", StringComparison.OrdinalIgnoreCase))
            {
                Closed = true;
            }
            var matches = Regex.Matches(Coords, @"([MmLlHhVvCcSsQqTtAaZz])([^a-df-zA-DF-Z]*)");
            List<PathSegment> pathSegments = new List<PathSegment>();
            Point currentCoords = origin ?? new Point { X = 0, Y = 0 };
            // This stays null until the first moveto, so a Z before any M adds nothing.
            Point initialCoords = null;
            bool isFirstMove = true;
            if (matches.Count > 0)
            {
                foreach (Match match in matches)
                {
                    var command = match.Groups[1].Value;
                    var parameters = match.Groups[2].Value.Trim();
                    if (command == "A" || command == "a") // arc flags may be packed: 0110 is 0, 1, 10
                    {
                        // \G makes each match start where the last one ended, so seven-value
                        // groups are split in sequence. For example, 5 5 0 1120 0 becomes 5 5 0 1
                        // 1 20 0, where the tokenizer would otherwise read 1120 as one number.
                        parameters = Regex.Replace(parameters, $@"\G[\s,]*({Number})[\s,]*({Number})[\s,]*({Number})[\s,]*([01])[\s,]*([01])[\s,]*({Number})[\s,]*({Number})", "$1 $2 $3 $4 $5 $6 $7 ");
                    }
                    var tokens = Regex.Matches(parameters, Number).Cast<Match>().Select(number => number.Value).ToArray();
                    switch (command)
                    {
                        case "M":
                        case "m":
                            currentCoords = ParseMoveTo(tokens, command == "m", currentCoords, pathSegments, isFirstMove);
                            initialCoords = currentCoords; // Z returns to the start of the current subpath
                            isFirstMove = false;
                            break;
                        case "L":
                        case "l":
                            currentCoords = ParseLineTo(tokens, command == "l", currentCoords, pathSegments);
                            break;
                        case "A":
                        case "a":
                            currentCoords = ParseArcTo(tokens, command == "a", currentCoords, pathSegments);
                            break;
                        case "Z":
                        case "z":
                            if (initialCoords != null)
                            {
                                // A closed shape starting with M 0 0 therefore lists (0, 0) at
                                // both ends.
                                pathSegments.Add(new PathSegment
                                {
                                    Coords = initialCoords
                                });
                                currentCoords = initialCoords;
                            }
                            break;
                        default:
                            throw new NotSupportedException($"SVG command {command} is not supported yet.");
                    }
                }
            }
            return pathSegments;
        }

        /// <summary>
        /// Each pair adds a plain segment, so extra pairs act as line-to points. Relative pairs
        /// chain: m 1 1 2 2 from (0, 0) gives (1, 1) and then (3, 3). An odd count throws
        /// FormatException, and no tokens returns the point unchanged.
        /// </summary>
        private Point ParseMoveTo(string[] tokens, bool isRelative, Point currentPoint, List<PathSegment> pathSegments, bool isFirstMove)
        {
            for (int i = 0; i < tokens.Length; i += 2)
            {
                if (i + 1 >= tokens.Length)
                {
                    throw new FormatException("Insufficient parameters for MoveTo command.");
                }
                double x = double.Parse(tokens[i], CultureInfo.InvariantCulture);
                double y = double.Parse(tokens[i + 1], CultureInfo.InvariantCulture);
                if (isRelative)
                {
                    x += currentPoint.X;
                    y += currentPoint.Y;
                }
                Point newCoords = new Point { X = x, Y = y };
                if (isFirstMove)
                {
                    pathSegments.Add(new PathSegment { Coords = newCoords, IsArc = false });
                }
                else
                {
                    pathSegments.Add(new PathSegment { Coords = newCoords, IsArc = false });
                }
                currentPoint = newCoords;
            }
            return currentPoint;
        }

        /// <summary>
        /// The pair rules match the moveto parser: l 5 0 from (10, 10) appends (15, 10).
        /// </summary>
        private Point ParseLineTo(string[] tokens, bool isRelative, Point currentPoint, List<PathSegment> pathSegments)
        {
            for (int i = 0; i < tokens.Length; i += 2)
            {
                if (i + 1 >= tokens.Length)
                {
                    throw new FormatException("Insufficient parameters for LineTo command.");
                }
                double x = double.Parse(tokens[i], CultureInfo.InvariantCulture);
                double y = double.Parse(tokens[i + 1], CultureInfo.InvariantCulture);
                if (isRelative)
                {
                    x += currentPoint.X;
                    y += currentPoint.Y;
                }
                Point newCoords = new Point { X = x, Y = y };
                pathSegments.Add(new PathSegment { Coords = newCoords, IsArc = false });
                currentPoint = newCoords;
            }
            return currentPoint;
        }

        /// <summary>
        /// Each arc takes seven tokens, in the order radii, axis rotation, two flags and end point,
        /// and fewer than seven remaining throws FormatException. The flags must be separate 0 or 1
        /// tokens, which the rewrite in GetSegments provides. The bulge is computed from the
        /// current point to the end point before the current point advances.
        /// </summary>
        private Point ParseArcTo(string[] tokens, bool isRelative, Point currentPoint, List<PathSegment> pathSegments)
        {
            for (int i = 0; i < tokens.Length; i += 7)
            {
                if (i + 6 >= tokens.Length)
                {
                    throw new FormatException("Insufficient parameters for ArcTo command.");
                }
                double rx = double.Parse(tokens[i], CultureInfo.InvariantCulture);
                double ry = double.Parse(tokens[i + 1], CultureInfo.InvariantCulture);
                double xAxisRotation = double.Parse(tokens[i + 2], CultureInfo.InvariantCulture);
                bool largeArc = tokens[i + 3] == "1" || tokens[i + 3].ToLower() == "true";
                bool sweep = tokens[i + 4] == "1" || tokens[i + 4].ToLower() == "true";
                double x = double.Parse(tokens[i + 5], CultureInfo.InvariantCulture);
                double y = double.Parse(tokens[i + 6], CultureInfo.InvariantCulture);

                if (isRelative)
                {
                    x += currentPoint.X;
                    y += currentPoint.Y;
                }

                var arcParams = new ArcParams
                {
                    Rx = rx,
                    Ry = ry,
                    Rotation = xAxisRotation,
                    LargeArc = largeArc,
                    Sweep = sweep
                };
                arcParams.CalculateBulge(currentPoint, new Point(x, y));

                pathSegments.Add(new PathSegment
                {
                    Coords = new Point(x, y),
                    IsArc = true,
                    ArcParams = arcParams
                });

                currentPoint = new Point(x, y);
            }
            return currentPoint;
        }
        /// <summary>
        /// The lookahead split keeps each piece's leading M or m, and blank pieces are skipped. The
        /// lazy iterator re-parses the previous piece to find its last point. For example, M 0 0 L
        /// 10 0 Z m 5 5 gives the second piece origin (0, 0), the Z point, so it starts at (5, 5).
        /// </summary>
        public IEnumerable<Path> GetSubPaths()
        {
            var subPaths = System.Text.RegularExpressions.Regex.Split(Coords, @"(?=[Mm])");
            Path previous = null;
            foreach (var path in subPaths)
            {
                if (!string.IsNullOrWhiteSpace(path))
                {
                    // a relative moveto starts where the previous subpath ended
                    Point start = path.TrimStart()[0] == 'm' ? previous?.GetSegments().LastOrDefault()?.Coords : null;
                    // Id and Style are copied, and Closed stays false until this sub-path's own
                    // GetSegments runs.
                    previous = new Path { Coords = path.Trim(), Id = Id, Style = Style, origin = start };
                    yield return previous;
                }
            }
        }
    }
}
