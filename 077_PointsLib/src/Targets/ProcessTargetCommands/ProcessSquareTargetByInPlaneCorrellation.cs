/*
 * Builds a command whose action finds a square target's position by correlation in the target's
 * own plane. It fits a plane to the points and rasterises their reflectance onto it, with a pixel
 * size of angular increment times scan range. It then correlates that image with the target's
 * model kernel. The first highest-scoring pixel is offset by half the square's side along U and
 * along negative V, and the result is stored as the calculated position.
 */
using MathsLib;
using PointsLib.Images;
using PointsLib.Maths;
using System;
using System.Linq;

namespace PointsLib.Targets.ProcessTargetCommands
{
    [ApplicationDevelopmentAttribute("mutilple maxium", "if there are multiple maxima then the code will only find the use the first vaule")]
    public class ProcessSquareTargetByInPlaneCorrellation : IProcessTargetCommand, IDeepCloneable<IProcessTargetCommand>
    {
        public Action<Target> CreateTargetProcessingAction()
        {
            Action<Target> action = (t) =>
            {
                // The type check is exact, so subclasses of SquareTarget are rejected too.
                if (t.GetType() != typeof(SquareTarget))
                {
                    throw new TargetException(Localisation.locals.TARGET_MUST_BE_SQAURE);
                }

                SquareTarget ts = (SquareTarget)t;
                ControlPoints.ShapeData.SquareShapeData shape_data = (ControlPoints.ShapeData.SquareShapeData)(ts.TimeAssocation.TrueShapeData);

                Plane p = PlaneFitting.FitPlaneToPoints(ts.Points);
                OrientedPlane op = new OrientedPlane(p.PointOnPlane, p.Normal);
                // Pixel size in the plane: for example, an increment of 0.001 at a range of 20
                // gives 0.02.
                double x_increment = ts.TimeAssocation.ScanFieldOfView.HorizontalIncrement * ts.TimeAssocation.ScanRange;
                double y_increment = ts.TimeAssocation.ScanFieldOfView.VerticalIncrement * ts.TimeAssocation.ScanRange;

                RastorisedProjectedDoubleImage<ITargetPoint> pdi = new RastorisedProjectedDoubleImage<ITargetPoint>(ts.Points, op, (pt) => { return pt.Reflectance; }, x_increment, y_increment);
                IDoubleImage kernal = ts.CreateModelKernal(x_increment, y_increment);
                IDoubleImage result = new DoubleImage(ImageProcessing.NormalisedCorrelation2D(pdi.ImageArray, kernal.ImageArray), y_increment, y_increment);
                // Cast flattens the 2D array row by row, so a flat index equals row * width +
                // column.
                var result_list = result.ImageArray.Cast<double>().ToList();

                double max_vaule = result_list.Max();

                int width = result.ImageArray.GetLength(1);

                int height = result.ImageArray.GetLength(0);

                int max_idx = result_list.FindIndex((d) => { return d == max_vaule; });  //Does not deal with multiple maxima

                // The row (max_idx / width) steps along U and the column (max_idx % width) steps
                // along negative V. For example, with width 10, index 23 gives 2 steps along U and
                // 3 along -V, before the half-side offsets are added.
                Vector3d location = pdi.Origin.AsVector3d() + (pdi.ImagePlane.U_UnitVector * x_increment * (max_idx / width)) + (-1.0 * pdi.ImagePlane.V_UnitVector * y_increment * (max_idx % width))
                                    + (pdi.ImagePlane.U_UnitVector * 0.5 * shape_data.Length) + (-1.0 * pdi.ImagePlane.V_UnitVector * 0.5 * shape_data.Length);
                ts.TimeAssocation.CalculatedPosition = CoordinateFactory.Create3DCartesian(location);
            };

            return action;
        }

        public IProcessTargetCommand DeepClone()
        {
            return new ProcessSquareTargetByInPlaneCorrellation();
        }
    }
}
