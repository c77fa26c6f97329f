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
    /// Outputs one point per face, in mesh order and then face order. Each point is the plain
    /// average of the face's vertices.
    /// </summary>
    public class rmMeshFaceCenter : GH_Component
        {
        /// <summary>
        /// Initializes a new instance of the rmMeshFaceCenter class.
        /// </summary>
        public rmMeshFaceCenter()
            : base("rmMeshFaceCenter", "rmMeshFaceCenter",
                "Outputs a list of centroid points for mesh faces",
               "rmSolver", "Util")
            {
            }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
            {
            pManager.AddMeshParameter("Mesh", "Mesh", "Mesh to parse", GH_ParamAccess.list);
            }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
            {
            pManager.AddPointParameter("Centroid", "Centroid", "Mesh face centroid's", GH_ParamAccess.list);
            }


        protected override void SolveInstance(IGH_DataAccess DA)
            {
            //Mesh to Parse
            List<Mesh> mIn = new List<Mesh>();
            if (!(DA.GetDataList(0, mIn)))
                return;
            // An empty list produces no output.
            if (mIn.Count == 0) return;
            List<Point3d> cntr = new List<Point3d>();
            for(int i =0;i<mIn.Count;i++)
                {
                for (int j = 0; j < mIn[i].Faces.Count; j++)
                    {
                    // D is read for triangles too. For a triangle, D repeats C, so the index is
                    // valid.
                    Point3f a = mIn[i].Vertices[mIn[i].Faces[j].A];
                    Point3f b = mIn[i].Vertices[mIn[i].Faces[j].B];
                    Point3f c = mIn[i].Vertices[mIn[i].Faces[j].C];
                    Point3f d = mIn[i].Vertices[mIn[i].Faces[j].D];
                    if (mIn[i].Faces[j].IsQuad)
                        {
                        // This is the vertex average computed in float, not the area centroid. For
                        // example, a quad at (0,0),(2,0),(2,2),(0,2) gives (1,1).
                        Point3d cp = new Point3d((a.X + b.X + c.X + d.X) / 4f, (a.Y + b.Y + c.Y + d.Y) / 4f, (a.Z + b.Z + c.Z + d.Z) / 4f);
                        cntr.Add(cp);
                        }
                    else
                        {
                        // For a triangle at (0,0),(3,0),(0,3), the result is (1,1).
                        Point3d cp = new Point3d((a.X + b.X + c.X) / 3f, (a.Y + b.Y + c.Y) / 3f, (a.Z + b.Z + c.Z) / 3f);
                        cntr.Add(cp);
                        }
                    
                    }

                }

            DA.SetDataList(0, cntr);
            }


        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
            {
            get
                {
                return rmSolve.Resource1.face_center;
                }
            }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
            {
            get { return new Guid("{4a5266b9-2990-4b10-9a0c-ae374293b4cf}"); }
            }
        }
    }
