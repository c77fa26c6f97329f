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
    /// Splits each naked-edge loop of the input meshes at vertices whose corner angle lies within
    /// [Min, Max] degrees.
    /// </summary>
    public class rmMeshEdge : GH_Component
        {
        /// <summary>
        /// Initializes a new instance of the rmMeshEdge class.
        /// </summary>
        public rmMeshEdge()
            : base("rmMeshEdge", "rmmeshEdge",
                "Extract mesh naked edges",
                "rmSolver", "Util")
            {
            }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
            {
            pManager.AddMeshParameter("Mesh", "Mesh", "Mesh to parse", GH_ParamAccess.list);
            // The defaults 89..91 split only at corners that are close to right angles.
            pManager.AddNumberParameter("Min Angle°", "Min Angle°", "Min Break angle in degrees ", GH_ParamAccess.item , 89.0);
            pManager.AddNumberParameter("Max Angle°", "Max Angle°", "Max Break angle in degrees ", GH_ParamAccess.item , 91.0);
            }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
            {
            pManager.AddCurveParameter("Edges", "Edges", "Mesh Edges", GH_ParamAccess.list);
          
            }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
            {
            //Mesh
            List<Mesh> meshes = new List<Mesh>();
            if (!(DA.GetDataList(0, meshes)))
                return;
            if (meshes.Count == 0) return;
            //Min Angle
            double minA = Double.NaN;
            if (!(DA.GetData(1, ref minA)))
                return;
            // Converts degrees to radians. For example, 90 becomes π/2 ≈ 1.5708.
            double rMinA = (minA / 180.0) * Math.PI;
            //Max Angle
            double maxA = Double.NaN;
            if (!(DA.GetData(2, ref maxA)))
                return;
            double rMaxA = (maxA / 180.0) * Math.PI;

            //Naked Edges
            List<Polyline> outpoly = new List<Polyline>();
            for (int j = 0; j < meshes.Count; j++)
                {
                // Null means the mesh has no naked edges, and that mesh is skipped.
                Polyline[] plist = meshes[j].GetNakedEdges(); //I get naked edges as Polyline array
                if (plist != null)
                    {
                    for (int i = 0; i < plist.Length; i++)
                        {
                        List<int> index = new List<int>();
                        int count = plist[i].Count; //count the number of vertices
                        // A closed polyline repeats its first point as its last one. The point at
                        // count-2 is therefore the vertex before the start, which gives the angle
                        // at vertex 0.
                        if (plist[i].IsClosed) //if it's a closed mesh polyline I evaluate the last angle
                            {
                            Vector3d v0 = (plist[i])[1] - (plist[i])[0];
                            Vector3d v1 = (plist[i])[count - 2] - (plist[i])[0];
                            v0.Unitize();
                            v1.Unitize();
                            // Acos of the dot product of unit vectors lies in 0..π, where π means
                            // straight through. Rounding can push the dot product just past ±1.
                            // Acos then returns NaN, both comparisons fail, and the vertex is not
                            // treated as a break.
                            double a = Math.Acos(v0 * v1);
                            if (Math.Abs(a) >= rMinA && Math.Abs(a) <= rMaxA)
                                {
                                index.Add(0); //if is break I add the index for splitting polyline
                                }
                            }

                        // Checks only interior vertices 1..count-2, so index stays in ascending
                        // order. Open ends are never break points.
                        for (int k = 1; k < count - 1; k++) //I check angle from start-end points at polyline
                            {
                            Vector3d v0 = (plist[i])[k - 1] - (plist[i])[k];
                            Vector3d v1 = (plist[i])[k + 1] - (plist[i])[k];
                            v0.Unitize();
                            v1.Unitize();
                            double a = Math.Acos(v0 * v1);
                            if (Math.Abs(a) >= rMinA && Math.Abs(a) <= rMaxA)
                                {
                                index.Add(k); //non-closed polyline so the min index is 1;
                                }
                            }

                        if (index.Count > 0)
                            {
                            //here i have to split the central polyline in many Polylines adding the secondaries if is a naked closed polyline
                            if (!plist[i].IsClosed)
                                {
                                // For open polylines, the first piece runs from the start point to
                                // the first break.
                                int ini = 0; //starting index
                                int fin = index[0]; //ending index
                                if (fin != ini)
                                    {
                                    Polyline splited = new Polyline();
                                    for (int k = ini; k <= fin; k++)
                                        {
                                        splited.Add((plist[i])[k]); //building the Polyline
                                        }
                                    outpoly.Add(splited);
                                    }
                                }

                            // Consecutive pieces share their break vertex. For example, breaks
                            // {1,3} give the piece 1..3.
                            for (int k = 0; k < index.Count - 1; k++)
                                {
                                int ini = index[k]; //starting index
                                int fin = index[k + 1]; //ending index
                                if (fin != ini)
                                    {
                                    Polyline splited = new Polyline();
                                    for (int v = ini; v <= fin; v++)
                                        {
                                        splited.Add((plist[i])[v]); //building the Polyline
                                        }
                                    outpoly.Add(splited);
                                    }
                                }
                            //here the end
                            int ini2 = index[index.Count - 1];
                            // The last piece runs from the final break to the end point.
                            int fin2 = count - 1;
                            if (fin2 != ini2)
                                {
                                Polyline splited = new Polyline();
                                for (int k = ini2; k <= fin2; k++)
                                    {
                                    splited.Add((plist[i])[k]); //building the Polyline
                                    }
                                // For closed polylines, this wraps past the seam from vertex 1 up
                                // to the first break. Vertex 0 is skipped because it duplicates
                                // the last point. For example, count 5 with breaks {1,3} gives
                                // pieces 1..3 and 3,4,1.
                                if (index[0] != 0 && plist[i].IsClosed)
                                    {
                                    for (int k = 1; k <= index[0]; k++)
                                        {
                                        splited.Add((plist[i])[k]); //including the last part of zero :)
                                        }
                                    }
                                outpoly.Add(splited);
                                }
                            //end
                            }
                        else
                            {
                            // Without any break, the whole naked-edge polyline is output
                            // unchanged.
                            outpoly.Add(plist[i]);
                            }

                        }
                    }

                }

            //Output
            DA.SetDataList(0, outpoly);
            }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
            {
            get
                {
                return rmSolve.Resource1.Surfeace_Planer;
                }
            }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
            {
            get { return new Guid("{763ff938-ce4e-4cfb-819d-7699128ff65e}"); }
            }
        }
    }
