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
    /// Attaches pre-stress, element type, FDM flag, stiffness and seed to each line or polyline as
    /// UserDictionary entries.
    /// </summary>
    public class ExtLink : GH_Component
        {
        /// <summary>
        /// Initializes a new instance of the ExtLink class.
        /// </summary>
        public ExtLink()
            : base("rmExtLink", "ExtendedLink",
                "A link with attributes",
                "rmSolver", "Components")
            {
            }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
            {
            pManager.AddGeometryParameter("Curves", "Curves", "Cables-Truss elements ", GH_ParamAccess.list);
            pManager.AddNumberParameter("Q", "Q", "pre-stress value", GH_ParamAccess.item, 1.0);
            // The type is stored as given, with no check against the 0..2 range named in the
            // description.
            pManager.AddIntegerParameter("Type", "type", "Type of element (0=cable,1=truss,2=beam)", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Fdm", "Fdm", "Controlled by FDM method (only cables)", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("E", "E", "Stiffness (only truss elements)", GH_ParamAccess.item, 1.0);
            string seed = String.Empty;
            pManager.AddTextParameter("Seed", "Seed", "ixCube seed property", GH_ParamAccess.item, seed);
            }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
            {
            pManager.AddGeometryParameter("Curves", "Curves", "Cables-Truss elements ", GH_ParamAccess.item);
            }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
            {
            //CONTROLLO
            //Curves
            List<Curve> crvs = new List<Curve>();
            // GetDataList returns false when the input is missing, so nothing is output.
            if (!(DA.GetDataList(0, crvs)))
                return;
            //Q
            double q = double.NaN;
            if (!(DA.GetData(1, ref q)))  
                return;
            //Type
            int t = 0;
            if (!(DA.GetData(2, ref t)))
                return;
            //Fdm
            bool fdm = false;
            if (!(DA.GetData(3, ref fdm)))
                return;
            //E
            double e = Double.NaN;
            if(!(DA.GetData(4,ref e)))
                return;
            //Seed
            string seed = String.Empty;
            if (!(DA.GetData(5, ref seed)))
                return;

            // Every curve receives the same attribute values. There is no per-curve variation.
            for(int j=0;j<crvs.Count;j++)
                {
                // Null entries are skipped but remain in the output list.
                if (crvs[j] != null)
                    {
                    // This is an exact type match. Curves of any other type pass through to the
                    // output without attributes.
                    if ( crvs[j].GetType()==typeof(LineCurve))
                        {
                        LineCurve  span = (LineCurve)crvs[j];
                        // These keys match those written for polylines below, so both kinds are
                        // read the same way.
                        span.UserDictionary.Set("ixq_", q); 
                        span.UserDictionary.Set("ixt_", t);
                        span.UserDictionary.Set("ixfdm_", fdm);
                        span.UserDictionary.Set("ixE_", e);
                        span.UserDictionary.Set("ixSeed_", seed);
                        }
                    else
                        if (crvs[j].GetType() == typeof(PolylineCurve))
                        {
                        PolylineCurve span = (PolylineCurve)crvs[j];
                        span.UserDictionary.Set("ixq_", q);
                        span.UserDictionary.Set("ixt_", t);
                        span.UserDictionary.Set("ixfdm_", fdm);
                        span.UserDictionary.Set("ixE_", e);
                        span.UserDictionary.Set("ixSeed_", seed);
                        }
                    }
                }
                

        //SetData
        DA.SetDataList(0, crvs);
            }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
            {
            get
                {
                return rmSolve.Resource1.Array_on_Curve;
                }
            }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
            {
            get { return new Guid("{1226db1e-b7f4-4e06-bc78-574f8d25cc62}"); }
            }
        }
    }
