using System;
using System.Collections.Generic;

using Grasshopper;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;


using System.Drawing;

using System.Windows.Forms;

namespace rmSolve
    {
    /// <summary>
    /// Lists the seed names reported by the external ixCube COM model. There are no inputs, so the
    /// list is read on each solve.
    /// </summary>
    public class rmIxFortenDB : GH_Component
        {
        /// <summary>
        /// Initializes a new instance of the rmIxFortenDB class.
        /// </summary>
        public rmIxFortenDB()
            : base("rmIxCubeDB", "rmIxCubeDB",
                "Get the list of seeds from ixCube 4-10",
                "rmSolver", "ixCube")
            {
            }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
            {
           
            }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
            {
            pManager.AddTextParameter("DB_List", "Seeds", "List of seeds from ixCube database (profiles-materials)",GH_ParamAccess.list);
            }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
            {

            // COM creation or call failures, such as an unregistered library, become an error
            // message on the component instead of an exception.
            try
                {
                // A new COM model is created on every solve.
                ixcube_4_10Lib.ixFortenComModel mdl = new ixcube_4_10Lib.ixFortenComModel(); //From ixCube interop library
                Array seeds = mdl.getSeedList();
                
                // The returned Array is passed straight to the output list. Its elements are
                // output as returned by the model.
                DA.SetDataList(0, seeds);
                }
            catch (Exception e)
                {
               AddRuntimeMessage(GH_RuntimeMessageLevel.Error, e.Message);
                }
            }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
            {
            get
                {
                return rmSolve.Resource1.dati_generali;
                }
            }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
            {
            get { return new Guid("{45531dce-c6ff-41f9-9f60-fbc260002bd3}"); }
            }
        }
    }
