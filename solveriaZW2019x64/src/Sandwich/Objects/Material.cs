/*
 * One composition layer: name, hatch pattern name, millimetre width and sort position.
 */
namespace acad_bimtools.Sandwich.Objects
{
    public class Material
    {
        public string Name { get; set; }

        public string Hatch { get; set; }

        public double Width { get; set; }

        public int Order { get; set; }
    }
}
