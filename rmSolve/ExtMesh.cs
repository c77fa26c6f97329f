/*
 * Attaches analysis attributes to a mesh as a Grasshopper component. It reads a mesh, two stress
 * values, a pressure, two planes, a flip switch and a seed text, and writes them into the mesh's
 * user dictionary under fixed keys. It can also reverse the mesh's orientation before outputting
 * it. A missing input or an invalid mesh ends the solve with no output.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Rhino.Display;
using Rhino.Geometry.Intersect;
using Rhino.Render;

namespace rmSolve
{
    public class ExtMesh : GH_Component
    {
        public ExtMesh()
            : base("rmExtMesh", "ExtMesh", "Mesh with Attributes", "rmSolver", "Components")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Mesh", "Mesh to attach attributes", GH_ParamAccess.item);
            pManager.AddNumberParameter("Sx", "Sx", "Stress in warp direction", GH_ParamAccess.item, 1.0);
            pManager.AddNumberParameter("Sy", "Sy", "Stress in weft direction", GH_ParamAccess.item, 1.0);
            pManager.AddNumberParameter("Pressure", "P", "Internal Pressure", GH_ParamAccess.item, 0.0);
            // Plane.Unset is the default for both plane inputs, so an unconnected plane reads as
            // invalid and is later left out of the dictionary.
            Plane plane = Plane.Unset;
            pManager.AddPlaneParameter("Warp", "Warp", "Warp plane", GH_ParamAccess.item, plane);
            pManager.AddPlaneParameter("Weft", "Weft", "Weft plane", GH_ParamAccess.item, plane);
            pManager.AddBooleanParameter("Flip", "Flip", "Flip mesh orientation", GH_ParamAccess.item, false);
            String seed = String.Empty;
            pManager.AddTextParameter("Seed", "Seed", "dordaDor seed property", GH_ParamAccess.item, seed);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Mesh", "Mesh with attributes", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Values
            Mesh mesh = new Mesh();
            // An invalid mesh stops the solve here, so the output stays empty.
            if (!DA.GetData<Mesh>(0, ref mesh)) return;
            if (!mesh.IsValid) return;

            double sx = double.NaN;
            if (!DA.GetData<double>(1, ref sx)) return;

            double sy = double.NaN;
            if (!DA.GetData<double>(2, ref sy)) return;

            double p = 0;
            if (!DA.GetData<double>(3, ref p)) return;

            Plane warp = Plane.Unset, weft = Plane.Unset;
            if (!DA.GetData<Plane>(4, ref warp)) return;
            if (!DA.GetData<Plane>(5, ref weft)) return;

            bool flip = false;
            if (!DA.GetData<bool>(6, ref flip)) return;

            String seed = String.Empty;
            if (!DA.GetData<String>(7, ref seed)) return;

            // Dictionary
            mesh.UserDictionary.Set("ixSx_", sx);
            mesh.UserDictionary.Set("ixSy_", sy);
            mesh.UserDictionary.Set("ixP_", p);
            mesh.UserDictionary.Set("ixSeed_", seed);
            // Only the plane's normal vector is stored, not the plane itself. An unset or invalid
            // plane writes no key at all, so readers must handle a missing ixWarp_ or ixWeft_.
            if(warp.IsValid)
                mesh.UserDictionary.Set("ixWarp_", warp.Normal);
            if (weft.IsValid)
                mesh.UserDictionary.Set("ixWeft_", weft.Normal);

            // One flag drives all three Flip arguments, so vertex normals, face normals and face
            // winding are reversed together when true and left untouched when false.
            mesh.Flip(flip, flip, flip);

            // The output is the same mesh object that received the dictionary entries and the
            // flip.
            DA.SetData(0, mesh);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resource1.Separate_1;
            }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper uses this GUID to identify the component in saved files, so it must stay
            // fixed.
            get { return new Guid("{6aaaf3c4-64a0-4795-88ef-69d4633d17d5}"); }
        }
    }
}
