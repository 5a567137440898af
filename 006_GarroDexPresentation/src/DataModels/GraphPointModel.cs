/*
 * A mutable X/Y pair; the parameterless constructor leaves both coordinates at 0.
 */
namespace GarroDex.Presentation.DataModels
{
    public class GraphPointModel
    {
        public double X { get; set; }
        public double Y { get; set; }

        public GraphPointModel() { }

        public GraphPointModel(double x, double y) : this()
        {
            this.X = x;
            this.Y = y;
        }
    }
}
