/*
 * Splits each input curve into N pieces at evenly spaced parameter values and returns all the
 * pieces in one flat list, in input order. When N is one or less, the input curves pass through
 * unsplit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Windows.Forms;

namespace rmSolve
{
    public class SplitCurve : GH_Component
    {
        public SplitCurve()
            : base("SplitCurve", "SplitCurve", "Split curves", "rmSolver", "Util")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Curves", "Curves", "Curves to split", GH_ParamAccess.list);
            pManager.AddIntegerParameter("N", "N", "Number of curves", GH_ParamAccess.item, 2);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Curves", "Curves", "List of suburves", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> curves = new List<Curve>();
            if (!DA.GetDataList<Curve>(0, curves))
                return;

            int num = 0;
            if (!DA.GetData<int>(1, ref num))
                return;

            if (num <= 1)
            {
                DA.SetDataList(0, curves);
                return;
            }

            List<Curve> allcurves = new List<Curve>();
            for (int i = 0; i < curves.Count; i++)
            {
                Interval range = curves[i].Domain;
                // Spacing is measured in curve parameter, not arc length, so the pieces have equal
                // length only if the curve's parametrization is uniform in length. For example, a
                // domain from 0 to 1 with N of 4 gives d of 0.25.
                double d = (range.Max - range.Min) / num;

                List<double> cuts = new List<double>();
                // N minus one interior cuts make N pieces, and the domain ends are never cut. In
                // the example, the cuts fall at 0.25, 0.5 and 0.75.
                for (int j = 0; j < num - 1; j++)
                {
                    double t = range.Min + (j+1) * d;
                    cuts.Add(t);
                }

                Curve[] c = curves[i].Split(cuts);
                // Each curve's pieces are appended together before the next curve's, with no
                // marker separating one source curve from the next.
                for (int k = 0; k < c.Length; k++)
                {
                    allcurves.Add(c[k]);
                }
            }

            DA.SetDataList(0, allcurves);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resource1.Spilt_Curve;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{9d68303a-e083-449e-adce-d7b878b80ca4}"); }
        }
    }
}
