/*
 * Defines two Rhino commands. rmProperties only brings the membrane panel into view. rmTooltest
 * runs one form-finding pass on a picked mesh with an rmToolClass session. It sends fixed points,
 * the mesh's nodes and faces, one warp direction and a cable object for each naked boundary, then
 * calls formFind. When that returns 0, it adds a copy of the mesh, moved to the solved node
 * positions, to the document.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.UI;
using rmToolCommon;
using System.Runtime.InteropServices;

namespace rm50_ui
{
    [System.Runtime.InteropServices.Guid("5deded74-071e-47cc-b12f-f8143f0f17be")]
    public class rm50uiCommand : Rhino.Commands.Command
    {
        public rm50uiCommand()
        {
            // Rhino only creates one instance of each command class defined in a
            // plug-in, so it is safe to store a refence in a static property.
            Instance = this;
        }

        ///<summary>The only instance of this command.</summary>
        public static rm50uiCommand Instance
        {
            get; private set;
        }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName
        {
            get { return "rmProperties"; }
        }

        /// <summary>
        /// Opens the panel when it is hidden and leaves it as it is when already shown; either way
        /// the command reports success.
        /// </summary>
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
        {
            System.Guid pid = rmproperty.PanelId;
            Boolean visible = Rhino.UI.Panels.IsPanelVisible(pid);
            if (!visible)
                Rhino.UI.Panels.OpenPanel(pid);
            return Rhino.Commands.Result.Success;
        }
    }

    [System.Runtime.InteropServices.Guid("00b278e9-b2e5-4eb6-a190-9a7ef1149ef6")]
    public class rmTooltest : Command
    {
        static rmTooltest _instance;
        public rmTooltest()
        {
            _instance = this;
        }

        ///<summary>The only instance of the rmTooltest command.</summary>
        public static rmTooltest Instance
        {
            get { return _instance; }
        }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName
        {
            get { return "rmTooltest"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            Rhino.DocObjects.ObjectType geomFilter = Rhino.DocObjects.ObjectType.Mesh;
            Rhino.DocObjects.ObjRef objref;
            // The false argument means an empty pick is not accepted, so only a picked mesh lets
            // the command go on.
            Result rc = Rhino.Input.RhinoGet.GetOneObject("Select mesh", false, geomFilter, out objref);

            if (rc != Result.Success || objref == null)
                return rc;

            Rhino.Geometry.Mesh m = objref.Geometry() as Rhino.Geometry.Mesh;
            if (m == null)
                return Result.Failure;

            Rhino.Geometry.Line l = Line.Unset;
            // The picked line's direction becomes the warp direction passed to setWarpWeftDirs.
            rc = Rhino.Input.RhinoGet.GetLine(out l);
            if (rc != Result.Success)
                return rc;

            System.Collections.ArrayList fPoints = new System.Collections.ArrayList();

            // select nodes inside a mesh

            Rhino.Input.Custom.GetObject go = new Rhino.Input.Custom.GetObject();
            go.SetCommandPrompt("Select Mesh Nodes ");
            go.GeometryFilter = Rhino.DocObjects.ObjectType.MeshVertex;
            // Minimum 1 and maximum 0 ask for at least one vertex with no upper limit.
            go.GetMultiple(1, 0);
            if (go.CommandResult() != Result.Success)
                return go.CommandResult();

            Rhino.DocObjects.ObjRef[] objrefNodes = go.Objects();
            if (objrefNodes == null)
                return Result.Nothing;


            int i;
            for (i = 0; i < objrefNodes.Length; i++)
            {
                Mesh nodeMesh = objrefNodes[i].Mesh();

                if (nodeMesh == null)
                    continue;
                // Vertices picked on any other object are skipped, so only vertices of the chosen
                // mesh become fixed points.
                if (objrefNodes[i].ObjectId != objref.ObjectId)
                    continue;

                Rhino.Geometry.Collections.MeshTopologyVertexList mv = nodeMesh.TopologyVertices;

                Rhino.Geometry.ComponentIndex ci = objrefNodes[i].GeometryComponentIndex;
                int index = ci.Index;
                if (index < 0)
                    continue;

                // A picked mesh vertex index is turned into its topology vertex index, so coincident
                // mesh vertices give one point.
                Rhino.Geometry.Point3f point = mv[ci.ComponentIndexType == Rhino.Geometry.ComponentIndexType.MeshVertex ? mv.TopologyVertexIndex(index) : index];

                fpoint f = new fpoint();
                // Fixed points get restraint 7, while the mesh nodes and boundary nodes built
                // later get 0.
                f.restraint = 7;
                f.x = point.X;
                f.y = point.Y;
                f.z = point.Z;

                fPoints.Add(f);

            }

            rmToolCommon.rmToolClass mytool = new rmToolCommon.rmToolClass();
            // Calls on mytool run in a set order: Begin, then makeGlobNodes, then each object's
            // data between beginObject and endObject, then formFind, and End last.
            int res = mytool.Begin();
            // set FF steps

            mytool.setFFSteps(1, 1, 0.001, false); //ffsteps, ffback, tolerance=0.001, oneStep

            fpoint[] fixedNodes;
            // makeGlobNodes is called only when at least one vertex passed the checks above.
            if (fPoints.Count > 0)
            {
                fixedNodes = new fpoint[fPoints.Count];
                for (int k=0; k<fPoints.Count; k++)
                {
                    fixedNodes[k] = (fpoint)fPoints[k];
                }
                res = mytool.makeGlobNodes(fixedNodes);


            }

            mytool.beginObject(objref.ObjectId);

            // set fabric directions at vertex 0
            // find direction
            Rhino.Geometry.Vector3d v = l.Direction;
            // Only the warp direction comes from the line; the second entry is filled from
            // Vector3d.Unset.
            Rhino.Geometry.Vector3d w = Vector3d.Unset;

            fpoint[] dirs = new fpoint[2];
            dirs[0].x = v.X; dirs[0].y = v.Y; dirs[0].z = v.Z;
            dirs[1].x = w.X; dirs[1].y = w.Y; dirs[1].z = w.Z;

            mytool.setWarpWeftDirs(dirs);


            // nodes

            if (m.Vertices.Count == 0)
                return Result.Success;

            // Node j is mesh vertex j, so the face corner indices below refer straight into fp,
            // and GetNodes later writes positions back by the same index.
            fpoint[] fp = new fpoint[m.Vertices.Count];
            for (int j=0; j<m.Vertices.Count;j++)
            {
                     fp[j].restraint = 0;
                     fp[j].x = m.Vertices[j].X;
                     fp[j].y = m.Vertices[j].Y;
                     fp[j].z = m.Vertices[j].Z;
            }

            faceData[] fD = new faceData[m.Faces.Count];
            for (int j = 0; j < m.Faces.Count; j++)
            {
                fD[j] = new faceData();
                fD[j].index[0] = m.Faces[j].A;
                fD[j].index[1] = m.Faces[j].B;
                fD[j].index[2] = m.Faces[j].C;
                // Rhino stores a triangle's fourth corner D equal to C, so triangles and quads
                // both fill four slots.
                fD[j].index[3] = m.Faces[j].D;
                // Every face gets Qwarp 5, Qweft 1 and pressure 0.
                fD[j].Qwarp = 5;
                fD[j].Qweft = 1;
                fD[j].pressure = 0;
            }
            res = mytool.makeNodes(fp);
            res = mytool.makeFaces(fD);

            mytool.endObject();

            // now get boundaries (only for naked boundaries, if they are closed, then also)

            Polyline[] polylines = m.GetNakedEdges();
            if (polylines != null)
            {
                for (int j=0; j<polylines.Length; j++)
                {
                    int count = polylines[j].Count;

                    fpoint [] fpc = new fpoint[count];
                    cableData[] cd = new cableData[count-1];

                    for (int l1 = 0; l1 < polylines[j].Count; l1++)
                    {
                        Rhino.Geometry.Point3d p = polylines[j][l1];
                        fpc[l1].restraint = 0;
                        fpc[l1].x = p.X;
                        fpc[l1].y = p.Y;
                        fpc[l1].z = p.Z;

                        if (l1 < polylines[j].Count-1)
                        {
                            cd[l1] = new cableData();
                            // Every boundary cable gets E 1e10, Qwarp 100 and type 0.
                            cd[l1].E = 10000000000;
                            cd[l1].index[0] = l1;
                            cd[l1].index[1] = l1 + 1;
                            cd[l1].Qwarp = 100;
                            cd[l1].type = 0; // cable
                        }
                    }

                    mytool.beginObject(System.Guid.NewGuid());
                    res = mytool.makeNodes(fpc);
                    res = mytool.makeCables(cd);
                    mytool.endObject();

                }
            }


            res = mytool.formFind();

            if (res == 0)
            {
                Rhino.Geometry.Mesh m1 = new Mesh();
                // The solved shape goes into a copy, so the picked mesh is left unchanged.
                m1.CopyFrom(m);

                // GetNodes fills fp for the mesh's Guid; vertex j then takes fp[j], narrowed to
                // float because Point3f holds single precision.
                mytool.GetNodes(objref.ObjectId, fp);

                for (int j = 0; j < m1.Vertices.Count; j++)
                {
                    m1.Vertices[j] = new Rhino.Geometry.Point3f((float)fp[j].x, (float)fp[j].y, (float)fp[j].z);
                }

                Guid gid = doc.Objects.Add(m1);
                Rhino.DocObjects.RhinoObject rObj;
                rObj = doc.Objects.Find(gid);
                if (rObj == null)
                    return Result.Failure;


                rObj.Attributes.LayerIndex = 3; // RMcopy layer
                rObj.CommitChanges();

            }

            // End is reached whether or not formFind returned 0.
            res = mytool.End();
            return Result.Success;
        }
    }
}
