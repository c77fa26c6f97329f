using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Grasshopper;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

using System.Drawing;



namespace rmSolve
    {
    /// <summary>
    /// Keeps each candidate curve that lies within distance R of at least one pipe spline. Only
    /// line and polyline candidates are ever kept.
    /// </summary>
    public class rmFilterPipe : GH_Component
        {
        /// <summary>
        /// Initializes a new instance of the rmFilterPipe class.
        /// </summary>
        public rmFilterPipe()
            : base("rmFilterPipe", "PipeFilter",
                "Filter curves included in pipe",
                "rmSolver", "Util")
            {
            }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
            {
            pManager.AddGeometryParameter("Ps", "Pipe spline", "Spline of pipes", GH_ParamAccess.list);
            pManager.AddNumberParameter("R", "Radius", "Radius of pipe", GH_ParamAccess.item, 0.5);
            pManager.AddGeometryParameter("Curves", "Curves", "Curves to filter", GH_ParamAccess.list);
            }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
            {
            pManager.AddGeometryParameter("Curves", "Curves", "Filtered curves", GH_ParamAccess.list);
            }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
            {
            //Pipe Spline
            List<Curve> crvs = new List<Curve>();
            // GetDataList returns false when the input is missing, so nothing is output. It also
            // stops here when the Curves input is missing.
            if (!(DA.GetDataList(0, crvs)))
                return;
            //Radius
            double R = Double.NaN;
            if((!DA.GetData(1,ref R)))
                return;
            //toFilter 
            List<Curve> tcurves = new List<Curve>();
            if (!(DA.GetDataList(2, tcurves)))
                return;


            List<Curve> outC = new List<Curve>();
            // Pipes form the outer loop, so a curve that fits inside several pipes is added once
            // for each of those pipes.
            for (int i = 0; i < crvs.Count; i++)
                {
                for (int j = 0; j < tcurves.Count; j++)
                    {
                    // Every candidate is tested against every pipe, so the cost grows with pipes
                    // times candidates.
                    if (Test_Pipe(crvs[i], R,  tcurves[j]))
                        {
                        outC.Add(tcurves[j]);
                        }
                    
                    }
                }
            DA.SetDataList(0, outC);
            }

        /// <summary>
        /// Filter curves contained into pipe
        /// </summary>
        protected bool Test_Pipe(Curve crv, double R, Curve tcrv)
            {
            double t;
            // This is an exact type match, so subclasses of LineCurve and other curve kinds fall
            // through to the final false.
            if ( tcrv.GetType()==typeof(LineCurve))
                {
                LineCurve lc = (LineCurve)tcrv;
                // ClosestPoint with a maximum distance returns false when the curve is farther
                // than R from the point. Each endpoint must therefore sit inside a sphere of
                // radius R around the spline.
                if (crv.ClosestPoint(lc.Line.From, out t, R)) //sphere check
                    {
                    // Only the two endpoints are tested. A straight line between two points that
                    // are both near the spline counts as inside the pipe.
                    if (crv.ClosestPoint(lc.Line.To, out t, R)) //sphere check
                        {
                        return true;
                        }
                    
                    }
                return false;
                }
            else
            if (tcrv.GetType()==typeof(PolylineCurve))
                {
                PolylineCurve lpc = (PolylineCurve)tcrv;
                // Every vertex must be within R, and the first one outside rejects the whole
                // polyline. Segments between vertices are not tested.
                for (int i = 0; i < lpc.PointCount; i++)
                    {
                    if (!crv.ClosestPoint(lpc.Point(i), out t, R)) return false; //sphere check
                    }
                return true;
                }

            // Arcs, NURBS curves and other types are never kept.
            return false;
            }
       
        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
            {
            get
                {
                return rmSolve.Resource1._0007;
                }
            }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
            {
            get { return new Guid("{bde9a658-3a9f-4f3d-91cb-13bf8e5588d7}"); }
            }
        }
    }
