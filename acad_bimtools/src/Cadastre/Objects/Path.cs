/*
 * Turns the d attribute of an SVG path into a flat list of points from which a drawing can be
 * built. GetSegments tokenizes the command string, hands each moveto, lineto and arc command to
 * its own parser, and passes the current pen position from one parser to the next. Each arc point
 * carries ArcParams with a signed bulge. GetSubPaths cuts the string before every moveto and seeds
 * each piece with the previous piece's end, so relative movetos still resolve correctly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.Windows.Media;
using System.IO;

namespace acad_bimtools.Cadastre.Objects
{
    /// <summary>
    /// One vertex of the flattened path: the point reached and, for arcs, the curve that ends
    /// there.
    /// </summary>
    public class PathSegment
    {
        public Point Coords { get; set; }
        public bool IsArc { get; set; }
        public ArcParams ArcParams { get; set; } // Optional: Contains RX, RY, etc., if IsArc is true
    }

    public class ArcParams
    {
        public double Rx { get; set; }
        public double Ry { get; set; }
        public double Rotation { get; set; }
        public bool LargeArc { get; set; }
        public bool Sweep { get; set; }
        /// <summary>
        /// Signed bulge of the arc that ends at the segment's point; only CalculateBulge sets it.
        /// </summary>
        public double Bulge { get; private set; }

        /// <summary>
        /// Treats the ellipse as a circle whose radius is the mean of Rx and Ry and returns
        /// tan(angle/4) for the angle the chord spans. Example: start (0,0), end (10,0) and Rx = Ry
        /// = 5 give a half chord of 5, a ratio of 1, an angle of π and a bulge of 1, which becomes
        /// -1 when Sweep is false. LargeArc uses 2π minus the angle, which gives a bulge of at
        /// least 1.
        /// </summary>
        public void CalculateBulge(Point start, Point end)
        {
            double radius = (this.Rx + this.Ry) / 2.0;
            double halfChord = Math.Sqrt(Math.Pow(end.X - start.X, 2) + Math.Pow(end.Y - start.Y, 2)) / 2.0;
            double angle = 2 * Math.Asin(Math.Min(halfChord / radius, 1.0)); // radius too small: scaled up to a half circle
            if (this.LargeArc) angle = 2 * Math.PI - angle;
            this.Bulge = Math.Tan(angle / 4.0);
            if (!this.Sweep)
            {
                this.Bulge = -this.Bulge; // Negative if the sweep is false
            }
        }
    }

    public class Path
    {
        /// <summary>
        /// Attribute id representing id of path.
        /// </summary>
        [XmlAttribute("id")]
        public string Id { get; set; }
        /// <summary>
        /// Attribute style containing style informations for CSS render.
        /// </summary>
        [XmlAttribute("style")]
        public string Style { get; set; }
        /// <summary>
        /// Attribute d representing coordinates of path nodes.
        /// </summary>
        [XmlAttribute("d")]
        public string Coords { get; set; }
        /// <summary>
        /// Only GetSegments sets this, and only to true, when the trimmed d string ends in Z or z.
        /// </summary>
        public bool Closed { get; set; }
        // where the path's pen stands before its first command: the end of the previous subpath
        private Point origin;

        // an SVG number: a sign, digits with a point, an exponent; numbers may follow without a separator (10-5, 1.5.5)
        private const string Number = @"[+-]?(?:\d+\.?\d*|\.\d+)(?:[eE][+-]?\d+)?";

        /// <summary>
        /// Coords must not be null. Each call rebuilds the list from origin, or from (0,0) when
        /// origin is null. Any command other than M, L, A or Z, such as H, V or a curve, throws
        /// NotSupportedException.
        /// </summary>
        public IEnumerable<PathSegment> GetSegments()
        {
            if (Coords.TrimEnd().EndsWith("Z", StringComparison.OrdinalIgnoreCase)) Closed = true;

            // Each match is one command letter plus everything up to the next letter; e and E are
            // left out of the stop set so that exponents such as 1e-3 stay inside the parameters.
            var tokenMatches = Regex.Matches(Coords, @"([MmLlHhVvCcSsQqTtAaZz])([^a-df-zA-DF-Z]*)");
            var pathSegments = new List<PathSegment>();

            Point start = origin ?? new Point() { X = 0, Y = 0 };
            Point firstPoint = null;
            bool isFirstMove = true;

            if (tokenMatches.Count > 0)
            {
                foreach (Match match in tokenMatches)
                {
                    string token = match.Groups[1].Value;
                    string parameters = match.Groups[2].Value.Trim();
                    // \G keeps the seven-number groups back to back from the start, and the
                    // rewrite spaces out all seven values so each flag is read as one digit
                    // instead of as part of a longer number.
                    if (token == "a" || token == "A") // arc flags may be packed: 0110 is 0, 1, 10
                        parameters = Regex.Replace(parameters, $@"\G[\s,]*({Number})[\s,]*({Number})[\s,]*({Number})[\s,]*([01])[\s,]*([01])[\s,]*({Number})[\s,]*({Number})", "$1 $2 $3 $4 $5 $6 $7 ");
                    // Separators may be spaces, commas or nothing, so "10-5" yields 10 and -5.
                    var tokenParameters = Regex.Matches(parameters, Number).Cast<Match>().Select(number => number.Value).ToArray();

                    switch (token)
                    {
                        case "m":
                        case "M":
                            start = ParseMoveTo(tokenParameters, token == "m", start, pathSegments, isFirstMove);
                            firstPoint = start; // Z returns to the start of the current subpath
                            isFirstMove = false;
                            break;
                        case "l":
                        case "L":
                            start = ParseLineTo(tokenParameters, token == "l", start, pathSegments);
                            break;
                        case "a":
                        case "A":
                            start = ParseArcTo(tokenParameters, token == "a", start, pathSegments);
                            break;
                        case "Z":
                        case "z":
                            // A Z that comes before any moveto adds nothing; otherwise it repeats
                            // the subpath's first point, so a closed ring ends where it started.
                            if (firstPoint != null)
                            {
                                pathSegments.Add(new PathSegment
                                {
                                    Coords = firstPoint,
                                    IsArc = false
                                });
                                start = firstPoint; // Update current point to the subpath's first point
                            }
                            break;
                        default:
                            throw new NotSupportedException($"SVG command {token} is not supported yet.");
                    }
                }
            }
            return pathSegments;
        }

        /// <summary>
        /// Reads x,y pairs, and each relative pair is offset from the point the previous pair
        /// reached: m 10 10 5 0 from (0,0) adds (10,10) and then (15,10). An odd number of values
        /// throws FormatException.
        /// </summary>
        private Point ParseMoveTo(string[] tokens, bool isRelative, Point currentPoint, List<PathSegment> pathSegments, bool isFirstMove)
        {
            for (int i = 0; i < tokens.Length; i += 2)
            {
                if (i + 1 >= tokens.Length)
                    throw new FormatException("Insufficient parameters for MoveTo command.");

                double x = double.Parse(tokens[i], CultureInfo.InvariantCulture);
                double y = double.Parse(tokens[i + 1], CultureInfo.InvariantCulture);
                if (isRelative)
                {
                    x += currentPoint.X;
                    y += currentPoint.Y;
                }

                Point movePoint = new Point()
                {
                    X = x,
                    Y = y,
                };

                if (isFirstMove)
                {
                    pathSegments.Add(new PathSegment { Coords = movePoint, IsArc = false });
                }
                else
                {
                    pathSegments.Add(new PathSegment { Coords = movePoint, IsArc = false });
                }

                currentPoint = movePoint;
            }
            return currentPoint;
        }

        /// <summary>
        /// Handles pairs the same way: l 5 0 0 5 from (10,10) adds (15,10) and (15,15) and returns
        /// the last point.
        /// </summary>
        private Point ParseLineTo(string[] tokens, bool isRelative, Point currentPoint, List<PathSegment> pathSegments)
        {
            for (int i = 0; i < tokens.Length; i += 2)
            {
                if (i + 1 >= tokens.Length)
                    throw new FormatException("Insufficient parameters for LineTo command.");

                double x = double.Parse(tokens[i], CultureInfo.InvariantCulture);
                double y = double.Parse(tokens[i + 1], CultureInfo.InvariantCulture);

                if (isRelative)
                {
                    x += currentPoint.X;
                    y += currentPoint.Y;
                }

                Point linePoint = new Point()
                {
                    X = x,
                    Y = y,
                };
                pathSegments.Add(new PathSegment { Coords = linePoint, IsArc = false });

                currentPoint = linePoint;
            }
            return currentPoint;
        }

        /// <summary>
        /// Reads groups of seven values, and a short final group throws FormatException. In
        /// relative form only the end point is offset. The bulge is computed from the pen position
        /// before the arc.
        /// </summary>
        private Point ParseArcTo(string[] tokens, bool isRelative, Point currentPoint, List<PathSegment> pathSegments)
        {
            for (int i = 0; i < tokens.Length; i += 7) // Arc command requires 7 parameters per segment
            {
                if (i + 6 >= tokens.Length)
                    throw new FormatException("Insufficient parameters for ArcTo command.");

                double rx = double.Parse(tokens[i], CultureInfo.InvariantCulture);
                double ry = double.Parse(tokens[i + 1], CultureInfo.InvariantCulture);
                double rotation = double.Parse(tokens[i + 2], CultureInfo.InvariantCulture);
                // A flag counts as set only for 1 or true.
                bool largeArc = tokens[i + 3] == "1" || tokens[i + 3].ToLower() == "true";
                bool sweep = tokens[i + 4] == "1" || tokens[i + 4].ToLower() == "true";
                double endPointX = double.Parse(tokens[i + 5], CultureInfo.InvariantCulture);
                double endPointY = double.Parse(tokens[i + 6], CultureInfo.InvariantCulture);

                if (isRelative)
                {
                    endPointX += currentPoint.X;
                    endPointY += currentPoint.Y;
                }

                var arcParams = new ArcParams()
                {
                    Rx = rx,
                    Ry = ry,
                    Rotation = rotation,
                    LargeArc = largeArc,
                    Sweep = sweep,
                };
                arcParams.CalculateBulge(currentPoint, new Point(endPointX, endPointY));
                pathSegments.Add(new PathSegment
                {
                    Coords = new Point(endPointX, endPointY),
                    IsArc = true,
                    ArcParams = arcParams
                });

                currentPoint = new Point(endPointX, endPointY);
            }
            return currentPoint;
        }

        /// <summary>
        /// Lazy: each piece is built only when the caller enumerates it. Splitting before each M or
        /// m keeps the letter at the head of its piece, and blank pieces are dropped.
        /// </summary>
        public IEnumerable<Path> GetSubPaths()
        {
            var paths = Regex.Split(Coords, @"(?=[Mm])");
            Path previous = null;
            foreach (var path in paths)
            {
                if (!string.IsNullOrWhiteSpace(path))
                {
                    // a relative moveto starts where the previous subpath ended
                    Point start = path.TrimStart()[0] == 'm' ? previous?.GetSegments().LastOrDefault()?.Coords : null;
                    // For a relative start, the previous piece is parsed again, and it uses its
                    // own origin, so offsets chain across all pieces; a leading m with no previous
                    // piece starts at (0,0).
                    previous = new Path() { Coords = path.Trim(), Id = this.Id, Style = this.Style, origin = start };
                    yield return previous;
                }
            }
        }
    }
}
