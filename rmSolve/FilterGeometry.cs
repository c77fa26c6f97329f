using System;
using System.Collections.Generic;

using Grasshopper;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

using System.Drawing;

namespace rmSolve 
    {
    /// <summary>
    /// Keeps curves that lie entirely within a slab of half-thickness Distance around the plane.
    /// </summary>
    public class FilterGeometry : GH_Component
        {
        /// <summary>
        /// Initializes a new instance of the FilterGeometry class.
        /// </summary>
        public FilterGeometry()
            : base("rmFilterGeometry", "Filter",
                "Filter curves on plane",
                 "rmSolver", "Util")
            {
            }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
            {
            pManager.AddGeometryParameter("Curves", "Curves", "Curves to filter", GH_ParamAccess.list);
            // The plane has no default, so the component does nothing until a plane is connected.
            pManager.AddPlaneParameter("Plane", "Plane", "Reference plane", GH_ParamAccess.item);
            pManager.AddNumberParameter("Distance", "Distance", "Min distance from plane", GH_ParamAccess.item,0.5);
            }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
            {
            pManager.AddGeometryParameter("Curves", "Curves", "Filtered curves", GH_ParamAccess.list);
            }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
            {
            List<Curve> crvs = new List<Curve>();
            if (!(DA.GetDataList(0, crvs)))
                return;

            Plane pln = Plane.Unset;
            if (!(DA.GetData(1, ref pln)))
                return;

            double Min = Double.NaN;
            if (!(DA.GetData(2, ref Min)))
                return;


            List<Curve> newcrv = new List<Curve>();
            for (int i = 0; i < crvs.Count; i++)
                {
                Box BBOX = Box.Unset;
                // The box is aligned to the plane, so its Z interval is the signed distance from
                // the plane.
                crvs[i].GetBoundingBox(pln, out BBOX);
                // Both ends of the interval must lie within ±Min. For example, with Min 0.5, Z in
                // [-0.2, 0.4] is kept and [0.3, 0.6] is rejected. A negative Min keeps nothing.
                if (BBOX.Z.Min >= -Min && BBOX.Z.Max <= Min)                
                    {
                    newcrv.Add(crvs[i]);
                    }
                                   
                }

            DA.SetDataList(0, newcrv);
            }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
            {
            get
                {
                return rmSolve.Resource1.Line__perpend;
                }
            }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
            {
            get { return new Guid("{a2883432-08ec-44b6-9424-1bb01ddb95a8}"); }
            }
        }
    }
