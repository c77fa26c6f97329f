using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

using System.Drawing;


namespace rmSolve
    {
    /// <summary>
    /// Stores pre-stress, pressure, direction and seed values in the mesh's UserDictionary, then
    /// outputs the mesh.
    /// </summary>
    public class ExtMeshVar : GH_Component
        {

        /// <summary>
        /// Initializes a new instance of the ExtMeshVar class.
        /// </summary>
        public ExtMeshVar()
            : base("rmExtMeshVar", "ExtMeshVar",
                "Mesh with Attributes and variable prete-stress",
                "rmSolver", "Components")
            {
            }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
            {
            pManager.AddMeshParameter("Mesh", "Mesh", "Mesh to attach attributes", GH_ParamAccess.item);
            pManager.AddNumberParameter("Sx", "Sx", "Stress in warp direction", GH_ParamAccess.item, 1.0);
            pManager.AddNumberParameter("Sy", "Sy", "Stress in weft direction", GH_ParamAccess.item, 1.0);
            pManager.AddNumberParameter("Pressure", "P", "Internal Pressure", GH_ParamAccess.item, 0.0);
            // Plane.Unset lets the plane inputs stay unconnected. An unset plane fails IsValid
            // below, so no direction is stored.
            Plane Pln = Plane.Unset;
            pManager.AddPlaneParameter("Warp", "Warp", "Warp plane", GH_ParamAccess.item, Pln);
            Plane Pln2 = Plane.Unset;
            pManager.AddPlaneParameter("Weft", "Weft", "Weft plane", GH_ParamAccess.item, Pln2);
            pManager.AddBooleanParameter("Flip", "Flip", "Flip mesh orientation", GH_ParamAccess.item, false);
            string seed = String.Empty;
            pManager.AddTextParameter("Seed", "Seed", "ixForten seed property", GH_ParamAccess.item, seed);
            // The empty list defaults let the tension lists stay unconnected. In that case empty
            // lists are stored.
            List<Double> wlist = new List<double>();
            pManager.AddNumberParameter("WarpT", "Warp List", "List of warp pre-tensions", GH_ParamAccess.list, wlist);
            List<Double> wflist = new List<double>();
            pManager.AddNumberParameter("WeftT", "Weft List", "List of weft pre-tensions", GH_ParamAccess.list, wflist);
            }


        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
            {
            pManager.AddMeshParameter("Mesh", "Mesh", "Mesh with attributes",GH_ParamAccess.item);
            }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
            {
            //Mesh
            Mesh MSH = new Mesh();
            if (!(DA.GetData(0, ref MSH)))
                return;
            // Invalid meshes produce no output at all.
            if (!MSH.IsValid) return;
            //Sx
            double sx = Double.NaN;
            if (!(DA.GetData(1, ref sx)))
                return;
            //Sy
            double sy = Double.NaN;
            if (!(DA.GetData(2, ref sy)))
                return;
            //Pressure
            double p = 0.0;
            if (!(DA.GetData(3, ref p)))
                return;
            //Warp
            Plane Pwarp = Plane.Unset;
            if (!(DA.GetData(4, ref Pwarp)))
                return;
            //Weft
            Plane Pweft = Plane.Unset;
            if (!(DA.GetData(5, ref Pweft)))
                return;
            //flip
            bool flip = false;
            if (!(DA.GetData(6, ref flip)))
                return;
            //seed
            string seed = String.Empty;
            if (!(DA.GetData(7, ref seed)))
                return;
            //wlist
            List<double> wlist = new List<double>();
            if (!(DA.GetDataList(8, wlist)))
                return;
            //wflist
            List<double> wflist = new List<double>();
            if (!(DA.GetDataList(9, wflist)))
                return;

            // The key strings are the only link to whatever reads these attributes back, so they
            // must match exactly.
            MSH.UserDictionary.Set("ixSx_", sx);
            MSH.UserDictionary.Set("ixSy_", sy);
            MSH.UserDictionary.Set("ixP_", p);
            // The warp and weft lists are stored without checking their length against the mesh.
            MSH.UserDictionary.Set("warp_P", wlist);
            MSH.UserDictionary.Set("weft_P", wflist);
            MSH.UserDictionary.Set("ixSeed_", seed);
            // Only the plane's normal is stored; its origin and in-plane axes are dropped.
            if (Pwarp.IsValid)
                {
                MSH.UserDictionary.Set("ixWarp_", Pwarp.Normal);
                }
            if (Pweft.IsValid)
                {
                MSH.UserDictionary.Set("ixWeft_", Pweft.Normal);
                }

            // The same flag is passed for vertex normals, face normals and face orientation. When
            // flip is false, the mesh is left unchanged.
            MSH.Flip(flip, flip, flip);

            //output
            DA.SetData(0, MSH);
            }
        
        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
            {
            get
                {
                return rmSolve.Resource1.Separate_2;
                }
            }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
            {
            get { return new Guid("275A7C18-98BE-4AF7-9CF7-08C6155D7547"); }
            }
        }
    }
