/*
 * Builds a triangulated planar surface from a dictionary of 2D coordinates paired with monitorable
 * values, and can show it in an interactive VTK window. The constructor runs the whole pipeline
 * once. CreatePolyData copies the points with z = 0 and an RGB colour per point, and thins them
 * with vtkMaskPoints if asked. The result then goes through RemoveDuplicates, then
 * CalculateNormals, which reverses cell order and normals, then Del2D, which produces the stored
 * m_Mesh. m_Data keeps the input coordinates rounded to three places so that FindOriginalPoint can
 * map a VTK point back to its value.
 */
using Kitware.VTK;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities.Extensions.Collections;
using PointsLib.Monitoring;
using System.Collections.Immutable;
using PointsLib.VTKFunctions;
using PointsLib.Monitoring.Technical;

namespace PointsLib.VTK
{
    public class MeshMaker
    {
        /// <summary>
        /// Coordinates here are rounded to s_DecimalPlaces, while the VTK points keep full
        /// precision; lookups must round the same way, so 2.0004 is stored as 2.0 and matches any
        /// point that also rounds to 2.0.
        /// </summary>
        private List<Tuple<I2DCoordinate, IMonitorable>> m_Data;
        private vtkPoints m_Points;
        private vtkPolyData m_Mesh;
        private const int s_DecimalPlaces = 3;
        /// <summary>
        /// One tolerance of 0.0015 is shared by RemoveDuplicates and Del2D, so both steps treat
        /// closeness the same way.
        /// </summary>
        private const double s_PointTolerance = 1.5 * 1E-3;
        private const double s_MaxArea = 0.1;
        private const double s_MaxSideLength = 0.5;

        public Action<string> StatusUpdate { get; set; }
        /// <summary>
        /// A decimationRatio of 0 skips thinning, which is also what the one-argument constructor
        /// does through the default.
        /// </summary>
        public MeshMaker(IDictionary<I2DCoordinate, IMonitorable> changePoints, int decimationRatio)
        {
            InitialiseMesh(changePoints, decimationRatio);
        }
        public MeshMaker(IDictionary<I2DCoordinate, IMonitorable> changePoints)
        {
            InitialiseMesh(changePoints);
        }


        /// <summary>
        /// Must run before DisplayMesh, because m_Mesh is only assigned here.
        /// </summary>
        private void InitialiseMesh(IDictionary<I2DCoordinate, IMonitorable> changePoints, int decimationRatio = 0)
        {
            var polyData = CreatePolyData(changePoints, decimationRatio);

            // Read from the inside out: duplicates are merged first, then cell order is reversed,
            // then the points are triangulated.
            m_Mesh  = Del2D(CalculateNormals(RemoveDuplicates(polyData)));

            m_Mesh.Update();
        }

        private vtkPolyData CreatePolyData(IDictionary<I2DCoordinate, IMonitorable> changePoints, int decimationRatio = 0)
        {
            // Built from the same dictionary that the loop below walks, so m_Data has one entry
            // per input pair.
            m_Data = changePoints.Select(x => new Tuple<I2DCoordinate, IMonitorable>(new PointXY(System.Math.Round(x.Key.X, s_DecimalPlaces), System.Math.Round(x.Key.Y, s_DecimalPlaces)), x.Value)).ToList();
            m_Points = new vtkPoints();
            vtkUnsignedCharArray colors = vtkUnsignedCharArray.New();
            colors.SetNumberOfComponents(3);
            colors.SetName("Colors");

            foreach (var point in changePoints)
            {
                var oldpt = point.Key;
                // z is fixed at 0 so the points lie in the plane that the 2D Delaunay filter
                // triangulates.
                m_Points.InsertNextPoint(oldpt.X, oldpt.Y, 0);

                // The cast throws InvalidCastException if any value is not a
                // MonitoringPsuedoPoint.
                var axisPoint = (PointsLib.Monitoring.Technical.MonitoringPsuedoPoint)point.Value;
                // Colours are inserted in the same order as the points, so colour tuple i belongs
                // to point i.
                colors.InsertNextTuple3(axisPoint.Red, axisPoint.Green, axisPoint.Blue);
            }

            var polydata = vtkPolyData.New();
            polydata.SetPoints(m_Points);
            polydata.Update();
            // Colours are attached before thinning, so the mask keeps each remaining point's colour
            // with it and the colour array matches the points that remain.
            polydata.GetPointData().SetScalars(colors);
            if (decimationRatio != 0)
            {
                polydata = DecimatePoints(polydata, decimationRatio);
                polydata.Update();
            }
            polydata.Update();

            return polydata;
        }

        public void DisplayMesh()
        {


            vtkPolyDataMapper mapper = vtkPolyDataMapper.New();
            // The mapper reads the stored mesh through its producer port, so it shows the final
            // triangulated output.
            mapper.SetInputConnection(m_Mesh.GetProducerPort());
            mapper.Update();

            vtkActor actor = vtkActor.New();
            actor.GetProperty().SetPointSize(3);
            actor.SetMapper(mapper);



            vtkRenderer ren = vtkRenderer.New();
            ren.AddActor(actor);
            ren.SetBackground(0, 0, 0);

            vtkRenderWindow renWin = vtkRenderWindow.New();
            renWin.AddRenderer(ren);
            renWin.SetSize(800, 600);
            vtkRenderWindowInteractor iren = vtkRenderWindowInteractor.New();
            iren.SetRenderWindow(renWin);
            iren.Initialize();
            // Start runs the interactor's event loop and blocks until the window is closed.
            iren.Start();

        }

        private vtkPolyData DecimatePoints(vtkPolyData points, int ratio)
        {
            vtkMaskPoints extractPoints = vtkMaskPoints.New();
            extractPoints.SetInputConnection(points.GetProducerPort());

            extractPoints.SetOnRatio(ratio);
            // A vertex cell is created for each kept point, so the thinned points can be rendered
            // and passed to later filters as cells.
            extractPoints.SetGenerateVertices(1);
            extractPoints.SetRandomMode(2);
            extractPoints.Update();
            return extractPoints.GetOutput();
        }

        private vtkUnstructuredGrid Del3D(vtkPolyData data, double tolerance, double? alpha = null)
        {
            vtkPointLocator locator = vtkPointLocator.New();
            locator.SetDataSet(data);
            // Two points per bucket gives a fine locator grid for the 3D triangulation.
            locator.SetNumberOfPointsPerBucket(2);
            locator.BuildLocator();

            vtkDelaunay3D delaunay = vtkDelaunay3D.New();
            delaunay.SetInput(data);
            delaunay.SetLocator(locator);
            delaunay.SetTolerance(tolerance);
            // Alpha is set only when a value is given; otherwise the filter keeps its own default.
            if (alpha.HasValue)
            {
                delaunay.SetAlpha(alpha.Value);
            }
            delaunay.Update();

            return delaunay.GetOutput();
        }

        private vtkPolyData Del2D(vtkPolyData data)
        {
            vtkDelaunay2D delaunay = vtkDelaunay2D.New();
            delaunay.SetInput(data);
            delaunay.SetTolerance(s_PointTolerance);
            delaunay.Update();

            return delaunay.GetOutput();

        }

        private vtkPolyData RemoveDuplicates(vtkPolyData data)
        {
            vtkMergePoints mergePoints = vtkMergePoints.New();

            mergePoints.SetDataSet(data);
            mergePoints.SetTolerance(s_PointTolerance);
            mergePoints.Update();
            return (vtkPolyData)mergePoints.GetDataSet();
        }

        private vtkPolyData FillHoles(vtkPolyData data, double holeSize = 0)
        {
            vtkFillHolesFilter fillholes = vtkFillHolesFilter.New();
            fillholes.SetInput(data);
            // A holeSize of 0 leaves the filter's own default hole size in place.
            if (holeSize != 0)
            {
                fillholes.SetHoleSize(holeSize);
            }
            fillholes.Update();

            return fillholes.GetOutput();
        }

        private vtkPolyData CalculateNormals(vtkPolyData data)
        {
            vtkReverseSense reverse = vtkReverseSense.New();
            reverse.SetInput(data);
            // Reversing cells flips each triangle's vertex order and so its winding; the normals
            // are flipped to match.
            reverse.ReverseCellsOn();
            reverse.ReverseNormalsOn();
            reverse.Update();

            return reverse.GetOutput();
        }


        private class TriangleAreaData
        {
            public double Area { get; set; }
            public double Height { get; set; }

            public TriangleAreaData(double area, double height)
            {
                Area = area;
                Height = height;
            }
        }

        /// <summary>
        /// Rounds the VTK coordinates to three places and scans m_Data in order, returning the
        /// first match's value, or null when no entry has those rounded coordinates.
        /// </summary>
        private MonitoringPsuedoPoint FindOriginalPoint(double[] values)
        {
            var pointX = System.Math.Round(values[0], 3);
            var pointY = System.Math.Round(values[1], 3);


            // Exact equality is used because both sides were rounded to the same number of places.
            var point = m_Data.FirstOrDefault(x => x.Item1.X == pointX && x.Item1.Y == pointY);

            if (point == null) 
            { 
                return null;
            }

            return (MonitoringPsuedoPoint)point.Item2;
        }
        /// <summary>
        /// Average throws InvalidOperationException if no points are passed.
        /// </summary>
        private double AverageHeight(params MonitoringPsuedoPoint[] points)
        {
            return points.Average(x => x.GetThickness());
        }

        private void WritePoly(vtkPolyData data, string path)
        {
            // Writes the given poly data in PLY format to the path.
            vtkPLYWriter writer = vtkPLYWriter.New();
            writer.SetFileName(path);
            writer.SetInputConnection(data.GetProducerPort());
            writer.Write();
        }
    } 
}
