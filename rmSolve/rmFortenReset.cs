using System;

using Grasshopper;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

using System.Drawing;

namespace rmSolve
    {
    /// <summary>
    /// Calls reset on the external ixCube COM model when the input is true.
    /// </summary>
    public class rmFortenReset : GH_Component
        {
        /// <summary>
        /// Initializes a new instance of the rmFortenReset class.
        /// </summary>
        public rmFortenReset()
            : base("rmixCubeReset", "rmixCubeReset",
                "Reset ixCube database",
                "rmSolver", "ixCube")
            {
            }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
            {
            // Because the default is true, an unconnected component resets the model on every
            // solve.
            pManager.AddBooleanParameter("Reset", "Reset", "Reset ixCube",GH_ParamAccess.item,true);
            }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
            {
           
            }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
            {
            // Any COM failure is reported as a runtime error instead of an exception.
            try
                {
                bool reset=false;
                if(!DA.GetData(0,ref reset))
                    return;

                // The model is created even when reset is false, so a missing COM registration is
                // reported in that case too.
                ixcube_4_10Lib.ixFortenComModel mdl = new ixcube_4_10Lib.ixFortenComModel(); //From ixCube interop library
                if (reset)
                    {
                    // Both flags are passed as true; this component never passes any other values.
                    mdl.reset(true, true);
                    }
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
                return rmSolve.Resource1.reset;
                }
            }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
            {
            get { return new Guid("{51e0c644-2fe0-4742-ab48-65337ce22c76}"); }
            }
        }
    }
