/*
 * Form-finds one or more meshes together with line and polyline elements and fixed points as a
 * Grasshopper component, then writes the solved geometry into an external COM model. SolveInstance
 * checks the license, reads six inputs, creates the COM model and opens a solver session with
 * Begin. Each usable mesh, the whole curve set and the whole fixed-point set are registered as
 * separate objects, each bracketed by beginObject/endObject under its own Guid. After formFind
 * succeeds, results are read back by those Guids into arrays sized as they were sent and written
 * as groups inside one model transaction. The component has no outputs; its context menu opens
 * license entry and license information.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using Grasshopper.Kernel;
using Rhino.Geometry;

using System.Collections.Concurrent;

using rmToolCommon;

namespace rmSolve
{
    public class rmRelaxMultiPipe:GH_Component
    {
        /// <summary>
        /// Passes name, nickname, description, category and subcategory to GH_Component; the last
        /// two decide which tab and panel show the component.
        /// </summary>
        public rmRelaxMultiPipe():
        base("rmRelaxCube","RmRelaxCube","Relax one or more meshes and push solution in ixCube 4-10","rmSolver","ixCube")
        {
            
        }
        /// <summary>
        /// The registration order fixes the input indices 0 to 5 that SolveInstance reads, so
        /// adding or reordering parameters must keep those GetData indices in step.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Steps","Steps","Number of iteration loopse",GH_ParamAccess.item,1);
            // The weld tolerance defaults to 1e-3 and is later handed to setEpsilon before any
            // object is registered.
            pManager.AddNumberParameter("Weld","Weld","Point Welding treshold",GH_ParamAccess.item,1.0e-3);
            pManager.AddMeshParameter("Mesh","Mesh","Meshes to relax",GH_ParamAccess.list);
            pManager.AddCurveParameter("Curves","Curves","Cables-Truss-Beam elements ",GH_ParamAccess.list);
            pManager.AddPointParameter("Fixed Points","FixP","Fixed point list",GH_ParamAccess.list);
            List<int> resDefs=new List<int>();
            // The empty default list lets this input stay unconnected. Entry i overrides the
            // restraint of fixed point i, extra entries are ignored, and points without an entry
            // keep restraint 7.
            pManager.AddIntegerParameter("Optional Restraints","OpR","Optional restraints",GH_ParamAccess.list,resDefs);
        }
      
        /// <summary>
        /// Registers no outputs; the solved results go only into the COM model.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {

        }
      
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int myLicState=0;
            rmToolClass myToolClass=new rmToolClass();
            // Any positive value from mk_expired stops the solve with an error before inputs are
            // read.
            myLicState=myToolClass.mk_expired();
            if(myLicState>0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,"Expired license");
                return;
            }
           
            int steps=1;
            // Each failed input read ends the solve silently, before any solver session is opened.
            if(!DA.GetData<int>(0,ref steps))
            {
                return;
            }
          
            double weld=1.0;
            if(!DA.GetData<double>(1,ref weld))
            {
                return;
            }

            List<Mesh> meshes=new List<Mesh>();
            if(!DA.GetDataList<Mesh>(2,meshes))
            {
                return;
            }

            // An empty mesh list stops here, so curves or fixed points alone are never solved.
            if(meshes.Count==0)
            {
                return;
            }

            List<Curve> curves=new List<Curve>();
            if(!DA.GetDataList<Curve>(3,curves))
            {
                return;
            }
           
            List<Point3d> points=new List<Point3d>();
            if(!DA.GetDataList<Point3d>(4,points))
            {
                return;
            }
           
            List<int> resCodes=new List<int>();
            if(!DA.GetDataList<int>(5,resCodes))
            {
                return;
            }
           

            // The model is created before Begin, so a creation failure exits without a session
            // that would need End.
            ixcube_4_10Lib.ixFortenComModel mdl=null;
            try
            {
                mdl=new ixcube_4_10Lib.ixFortenComModel();
            }
            catch(Exception e)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,e.Message);
                return;
            }

            // One Guid is added per mesh input, including null or vertex-less meshes, so guids[i]
            // stays aligned with meshes[i] when results are read back.
            List<Guid> guids=new List<Guid>();
            // kpress becomes true once any registered mesh has a nonzero pressure and is later
            // passed to setFFSteps.
            bool kpress=false;
            // A nonzero Begin result returns without calling End.
            int res=myToolClass.Begin();
            if(res!=0)
            {
                return;
            }
            myToolClass.setEpsilon(weld);

            // The loop stops at the first nonzero result from makeNodes or makeFaces; that result
            // then triggers End and a return below.
            for(int i=0;i<meshes.Count && res==0;i++)
            {
                Guid guid=Guid.NewGuid();
                guids.Add(guid);

                if(meshes[i]!=null && meshes[i].Vertices.Count>0)
                {
                    List<double> warp_p=null;
                    List<double> weft_p=null;
                    // Optional per-face prestress values are read from the warp_P and weft_P keys,
                    // each cast to List<double>.
                    foreach(KeyValuePair<string,object> item in meshes[i].UserDictionary)
                    {
                        if(item.Key=="warp_P")
                        {
                            warp_p=(List<double>)item.Value;
                        }
                        if(item.Key=="weft_P")
                        {
                            weft_p=(List<double>)item.Value;
                        }
                    }

                    // setWarpWeftDirs, makeNodes and makeFaces run between beginObject and
                    // endObject so they attach to this mesh's Guid; endObject runs even when
                    // makeNodes fails.
                    myToolClass.beginObject(guid);

                    double Qu=1;
                    double Qv=1;
                    double p=0;

                    // Mesh-wide warp and weft prestress default to 1 and pressure to 0 when their
                    // keys are absent.
                    if(!meshes[i].UserDictionary.TryGetDouble("ixSx_",out Qu))
                    {
                        Qu=1.0;
                    }
                    if(!meshes[i].UserDictionary.TryGetDouble("ixSy_",out Qv))
                    {
                        Qv=1.0;
                    }

                    if(!meshes[i].UserDictionary.TryGetDouble("ixP_",out p))
                    {
                        p=0;
                    }

                    // A missing direction key leaves Vector3d.Unset, whose components are passed
                    // on unchanged.
                    Vector3d wdir=Vector3d.Unset;
                    meshes[i].UserDictionary.TryGetVector3d("ixWarp_",out wdir);

                    Vector3d fdir=Vector3d.Unset;
                    meshes[i].UserDictionary.TryGetVector3d("ixWeft_",out fdir);

                    rmToolCommon.fpoint[] two_dirs=new rmToolCommon.fpoint[2];

                    two_dirs[0]=new fpoint();
                    two_dirs[0].x=wdir.X;
                    two_dirs[0].y=wdir.Y;
                    two_dirs[0].z=wdir.Z;

                    two_dirs[1]=new fpoint();
                    two_dirs[1].x=fdir.X;
                    two_dirs[1].y=fdir.Y;
                    two_dirs[1].z=fdir.Z;

                    myToolClass.setWarpWeftDirs(two_dirs);
                    
                    kpress|=Math.Abs(p)>0;
                    rmToolCommon.fpoint[] node=new rmToolCommon.fpoint[meshes[i].Vertices.Count];
                    for(int j=0;j<meshes[i].Vertices.Count;j++)
                    {
                        node[j]=new rmToolCommon.fpoint();
                        // Mesh vertices are registered with restraint 0; support conditions come
                        // only from the fixed-point object.
                        node[j].restraint=0;
                        node[j].x=meshes[i].Vertices[j].X;
                        node[j].y=meshes[i].Vertices[j].Y;
                        node[j].z=meshes[i].Vertices[j].Z;
                    }

                    res=myToolClass.makeNodes(node);
                   
                    rmToolCommon.faceData[] faces=new rmToolCommon.faceData[meshes[i].Faces.Count];
                    for(int j=0;j<meshes[i].Faces.Count;j++)
                    {
                        faces[j]=new rmToolCommon.faceData();
                        // Indices are mesh-local. For a triangle, Rhino stores D equal to C, so
                        // index[3] repeats the third vertex.
                        faces[j].index[0]=meshes[i].Faces[j].A;
                        faces[j].index[1]=meshes[i].Faces[j].B;
                        faces[j].index[2]=meshes[i].Faces[j].C;
                        faces[j].index[3]=meshes[i].Faces[j].D;

                        // A per-face list is used only as far as it reaches. Example: with 10
                        // faces and 6 warp_P values, faces 0 to 5 take the list values and faces 6
                        // to 9 take Qu.
                        if(warp_p!=null && j<warp_p.Count)
                        {
                            faces[j].Qwarp=warp_p[j];
                        }
                        else
                        {
                            faces[j].Qwarp=Qu;
                        }
                        if(weft_p!=null && j<weft_p.Count)
                        {
                            faces[j].Qweft=weft_p[j];
                        }
                        else
                        {
                            faces[j].Qweft=Qv;
                        }
                        faces[j].pressure=p;
                    }

                    // Faces are registered only when the nodes they index were accepted.
                    if(res==0)
                    {
                        res=myToolClass.makeFaces(faces);
                    }

                    myToolClass.endObject();
                }
            }

            if(res!=0)
            {
                myToolClass.End();
                return;
            }


            // This counting pass sizes the curve arrays. A LineCurve adds 2 nodes and 1 cable; a
            // PolylineCurve with n points adds n nodes and n-1 cables. One line plus a 4-point
            // polyline gives 6 nodes and 4 cables. The exact GetType test skips every other curve
            // type and subclasses.
            int nodeCount=0;
            int cableCount=0;
            ArrayList crvList=new ArrayList();

            for(int j=0;j<curves.Count;j++)
            {

                if(curves[j]!=null)
                {
                    if(curves[j].GetType()==typeof(LineCurve))
                    {
                        crvList.Add(curves[j]);
                        nodeCount+=2;
                        cableCount+=1;
                    }
                    else if(curves[j].GetType()==typeof(PolylineCurve))
                    {
                        PolylineCurve polyline=(PolylineCurve)curves[j];
                        crvList.Add(polyline);
                        cableCount+=polyline.PointCount-1;
                        nodeCount+=polyline.PointCount;
                    }
                }
            }
            Guid curveGuid=Guid.NewGuid();
            // When no curves are supplied, these one-element arrays are never filled or sent,
            // because both the build and the export are guarded by crvCnt and nodeCount.
            rmToolCommon.fpoint[] curveNodes=new rmToolCommon.fpoint[1];
            rmToolCommon.cableData[] cells=new rmToolCommon.cableData[1];
            List<string> cableSeeds=new List<string>();
            int crvCnt=crvList.Count;
            if(crvCnt>0)
            {
                // Each curve gets its own nodes, so an endpoint shared by two curves appears twice
                // in curveNodes.
                curveNodes=new fpoint[nodeCount];
                cells=new cableData[cableCount];

                int inode=0;
                int icable=0;
                for(int i=0;i<crvCnt;i++)
                {
                    // Per-curve settings come from the user dictionary: ixq_ prestress (default
                    // 1), ixSeed_, ixt_ type, ixfdm_ flag and ixE_ modulus (default 1e6).
                    GeometryBase item=(GeometryBase)crvList[i];

                    double Q=1;
                    if(!item.UserDictionary.TryGetDouble("ixq_",out Q))
                    {
                        Q=1.0;
                    }
                    string cable_seed=string.Empty;
                    item.UserDictionary.TryGetString("ixSeed_",out cable_seed);


                    int femType=0;
                    int stype=0; 

                    // The stored type is remapped to an index into the femTypes list used at
                    // export: 0 gives 0 ("cable"), 1 gives 3 ("truss"), 2 gives 2 ("beam"), and
                    // any other value or a missing key gives 0.
                    if(item.UserDictionary.TryGetInteger("ixt_",out stype))
                    {
                        switch(stype)
                        {
                            case 0:
                                femType=0;
                                break;
                            case 1:
                                femType=3;
                                break;
                            case 2:
                                femType=2;
                                break;
                            default:
                                femType=0;
                                break;
                        }
                    }

                    bool ffMeth=false;
                    item.UserDictionary.TryGetBool("ixfdm_",out ffMeth);
                    // The boolean flag is stored as 1 or 0 in mflags.
                    uint ffFlag=(uint)(ffMeth?1:0);

                    double E=1000000.0;
                    if(!item.UserDictionary.TryGetDouble("ixE_",out E))
                    {
                        E=1.0E6;
                    }

                    if(crvList[i].GetType()==typeof(LineCurve))
                    {
                        LineCurve lnr=(LineCurve)crvList[i];

                        cells[icable]=new cableData();
                        cells[icable].type=femType;
                        cells[icable].Qwarp=Q;
                        cells[icable].mflags=ffFlag;
                        cells[icable].E=E;
                        // Cable ends index into curveNodes, not into any mesh's nodes.
                        cells[icable].index[0]=inode;
                        cells[icable].index[1]=inode+1;

                        curveNodes[inode]=new rmToolCommon.fpoint();
                        curveNodes[inode+1]=new rmToolCommon.fpoint();

                        curveNodes[inode].x=lnr.Line.From.X;
                        curveNodes[inode].y=lnr.Line.From.Y;
                        curveNodes[inode].z=lnr.Line.From.Z;

                        curveNodes[inode+1].x=lnr.Line.To.X;
                        curveNodes[inode+1].y=lnr.Line.To.Y;
                        curveNodes[inode+1].z=lnr.Line.To.Z;

                        inode+=2;
                        icable+=1;
                        // One seed entry is added per cable element, so cableSeeds[i] stays paired
                        // with cells[i] at export.
                        cableSeeds.Add(cable_seed);
                    }
                    else if(crvList[i].GetType()==typeof(PolylineCurve))
                    {

                        PolylineCurve polyline=(PolylineCurve)crvList[i];
                        int ptCount=polyline.PointCount;
                        // Every polyline point becomes a node, and each point except the last
                        // opens a cable to the next one. A 3-point polyline starting at inode 2
                        // makes nodes 2, 3 and 4 and cables (2,3) and (3,4).
                        for(int j=0;j<ptCount;j++)
                        {
                            curveNodes[inode]=new rmToolCommon.fpoint();

                            curveNodes[inode].x=polyline.Point(j).X;
                            curveNodes[inode].y=polyline.Point(j).Y;
                            curveNodes[inode].z=polyline.Point(j).Z;

                            if(j<ptCount-1)
                            {
                                cells[icable]=new cableData();
                                cells[icable].type=femType;
                                cells[icable].Qwarp=Q;
                                cells[icable].mflags=ffFlag;
                                cells[icable].E=E;

                                cells[icable].index[0]=inode;
                                cells[icable].index[1]=inode+1;

                                icable+=1;
                                cableSeeds.Add(cable_seed);
                            }
                            inode+=1;
                        }
                    }
                } 
            

                // All curves form one object under curveGuid. A failure in makeNodes or makeCables
                // closes both the object and the session before returning.
                myToolClass.beginObject(curveGuid);
                if(myToolClass.makeNodes(curveNodes)!=0)
                {
                    myToolClass.endObject();
                    myToolClass.End();
                    return;
                }

                if(myToolClass.makeCables(cells)!=0)
                {
                    myToolClass.endObject();
                    myToolClass.End();
                    return; 
                }
                myToolClass.endObject();
            }

            rmToolCommon.fpoint[] fixedPoints=new rmToolCommon.fpoint[1];
            int fp_Count=points.Count;
            Guid pointGuid=Guid.NewGuid();
            if(fp_Count>0)
            {
                // The array is sized to the point count so that GetNodes can later read it back
                // under pointGuid.
                fixedPoints=new fpoint[fp_Count];
                for(int i=0;i<fp_Count;i++)
                {
                    fixedPoints[i]=new rmToolCommon.fpoint();

                    fixedPoints[i].x=points[i].X;
                    fixedPoints[i].y=points[i].Y;
                    fixedPoints[i].z=points[i].Z;
                    // Restraint 7 is the default unless resCodes holds an entry for this index.
                    fixedPoints[i].restraint=7;
                    if(i<resCodes.Count)
                    {
                        fixedPoints[i].restraint=resCodes[i];
                    }
                }

                myToolClass.beginObject(pointGuid);
                if(myToolClass.makeNodes(fixedPoints)!=0)
                {
                    myToolClass.endObject();
                    myToolClass.End();
                    return;
                }
                myToolClass.endObject();

            }

            // steps is passed as both of the first two arguments, with a fixed 1e-3 value and the
            // pressure flag.
            myToolClass.setFFSteps(steps,steps,1e-3,kpress);
            int ffResult=myToolClass.formFind();
            // The model is written only when formFind returns 0; any other code is reported below.
            if(ffResult==0)
            {
                // One model transaction wraps every group write and closes after the curve export.
                mdl.TransactionBegin();
                if(fp_Count>0)
                {
                    // The fixed points are read back after form finding using the same array they
                    // were sent in, so the length matches what was registered under pointGuid.
                    myToolClass.GetNodes(pointGuid,fixedPoints);
                    try
                    {
                        // Fixed points are written with their solved coordinates and restraint
                        // codes. An exception is reported, but export of the meshes still
                        // continues.
                        ixcube_4_10Lib.ixFortenGroup agrp=mdl.addGroup("GH_FixP");
                        agrp.TransactionBegin();
                        for(int i=0;i<fixedPoints.Length;i++)
                        {
                            agrp.makeNode(fixedPoints[i].x,fixedPoints[i].y,fixedPoints[i].z,fixedPoints[i].restraint);
                        }
                        agrp.TransactionEnd();
                    }
                    catch(Exception e)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error,e.Message);
                    }
                }

                

                for(int i=0;i<meshes.Count;i++)
                {
                    if(meshes[i]!=null && meshes[i].Vertices.Count>0)
                    {

                        string seed=string.Empty;
                        // The mesh's seed string is applied to every element created for it.
                        meshes[i].UserDictionary.TryGetString("ixSeed_",out seed);


                        rmToolCommon.fpoint[] mNodes=new rmToolCommon.fpoint[meshes[i].Vertices.Count];
                        // Solved vertex positions are read back by the mesh's Guid into an array
                        // with the mesh's own vertex count.
                        myToolClass.GetNodes(guids[i],mNodes);

                        rmToolCommon.faceData[] mFaces=new rmToolCommon.faceData[meshes[i].Faces.Count];
                        for(int j=0;j<meshes[i].Faces.Count;j++)
                        {
                            // Each slot gets a new faceData, so the array holds no null entries
                            // when it is passed to getFaces.
                            mFaces[j]=new rmToolCommon.faceData();
                        }
                        myToolClass.getFaces(guids[i],mFaces);

                        try
                        {
                            // The group name uses the input index. Skipped meshes therefore leave
                            // gaps: meshes 0 and 2 alone give GH_Tenso_0 and GH_Tenso_2.
                            ixcube_4_10Lib.ixFortenGroup mgrp=mdl.addGroup("GH_Tenso_"+i);

                            mgrp.TransactionBegin();
                            ixcube_4_10Lib.ixFortenGroup bgrp=mgrp.addOrGetMeshGroup("Mesh");

                            bgrp.TransactionBegin();

                            List<int> nodeIds=new List<int>();
                            // nodeIds maps each local vertex index to the ID the model assigned. Faces
                            // must refer to these IDs, not to the mesh indices.
                            for(int j=0;j<mNodes.Length;j++)
                            {
                                // Nodes are created in vertex order with restraint 0, so
                                // nodeIds[j] belongs to vertex j.
                                ixcube_4_10Lib.ixFortenNode anode=bgrp.makeNode(mNodes[j].x,mNodes[j].y,mNodes[j].z,0);
                                nodeIds.Add(anode.ID());
                            }

                            for(int j=0;j<meshes[i].Faces.Count;j++)
                            {
                                ixcube_4_10Lib.ixFortenElement anelm=null;

                                // IsQuad picks a four-node element; otherwise only A, B and C form
                                // a triangle.
                                if(meshes[i].Faces[j].IsQuad)
                                {
                                    anelm=bgrp.makeQuad(nodeIds[meshes[i].Faces[j].A],nodeIds[meshes[i].Faces[j].B],nodeIds[meshes[i].Faces[j].C],nodeIds[meshes[i].Faces[j].D]);
                                }
                                else
                                {
                                    anelm=bgrp.makeTriangle(nodeIds[meshes[i].Faces[j].A],nodeIds[meshes[i].Faces[j].B],nodeIds[meshes[i].Faces[j].C]);
                                }

                                if(anelm!=null)
                                {
                                    // Element properties come from the solved face data returned
                                    // by getFaces, not from the input mesh.
                                    double[] warp_weft=new double[2];
                                    warp_weft[0]=mFaces[j].Qwarp;
                                    warp_weft[1]=mFaces[j].Qweft;

                                    anelm.setProperty("urm_pre_stress",warp_weft);
                                    anelm.setProperty("urm_pressure",mFaces[j].pressure);
                                    anelm.setProperty("urm_warp_angle",mFaces[j].warp_angle);

                                    double[] cauchy=new double[3];
                                    cauchy[0]=mFaces[j].cauchy_x;
                                    cauchy[1]=mFaces[j].cauchy_y;
                                    // Only two stress components are read back from the face; the
                                    // third entry is set to 0.
                                    cauchy[2]=0;

                                    anelm.setProperty("urm_cauchy",cauchy);
                                    if(!string.IsNullOrEmpty(seed))
                                    {
                                        anelm.setProperty("seed",seed);
                                    }
                                }

                            }

                            bgrp.TransactionEnd();
                            mgrp.TransactionEnd();

                        }
                        catch(Exception e)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error,e.Message);
                        }

                    }
                }

                // Curve export runs only when the counting pass found curve nodes.
                if(nodeCount>0)
                {
                    ixcube_4_10Lib.ixFortenGroup lgrp=mdl.addGroup("GH_Curves");
                    lgrp.TransactionBegin();
                    // Curve results are read back into the same arrays built before solving, so
                    // curveNodeIds indices line up with cells[i].index.
                    myToolClass.GetNodes(curveGuid,curveNodes);
                    // getCables refills the same cells array, so its index pairs still match the
                    // curveNodes order.
                    myToolClass.getCables(curveGuid,cells);

                    List<int> curveNodeIds=new List<int>();

                    // curveNodeIds maps each curveNodes index to its model node ID. Link ends are looked
                    // up through it.
                    for(int i=0;i<curveNodes.Length;i++)
                    {
                        ixcube_4_10Lib.ixFortenNode anode=lgrp.makeNode(curveNodes[i].x,curveNodes[i].y,curveNodes[i].z,0);
                        curveNodeIds.Add(anode.ID());
                    }

                    // The position in this list is the value stored in cableData.type; the switch
                    // above produces only indices 0, 2 and 3.
                    List<string> femTypes=new List<string>();
                    femTypes.Add("cable");
                    femTypes.Add("membrane");
                    femTypes.Add("beam");
                    femTypes.Add("truss");
                    femTypes.Add("mast");
                    femTypes.Add("connection");
                    femTypes.Add("gap");

                    for(int i=0;i<cells.Length;i++)
                    {
                        // Link ends are translated from curveNodes indices to model node IDs.
                        ixcube_4_10Lib.ixFortenElement link=lgrp.makeLink(curveNodeIds[cells[i].index[0]],curveNodeIds[cells[i].index[1]]);

                        link.setProperty("pretension",cells[i].Qwarp);
                        // The range check leaves fem_type unset for any type outside the list.
                        if(cells[i].type>=0 && cells[i].type<femTypes.Count)
                        {
                            link.setProperty("fem_type",femTypes[cells[i].type]);
                        }
                        // Seeds are matched by element index, because one seed was added for each
                        // cable created.
                        if(i<cableSeeds.Count && !string.IsNullOrEmpty(cableSeeds[i]))
                        {
                            link.setProperty("seed",cableSeeds[i]);
                        }

                    }

                    lgrp.TransactionEnd();
                }


                mdl.TransactionEnd();                
            }
            else
            {
                // Codes 1, 100, 200 and 300 map to specific messages; any other nonzero code
                // returns no message.
                switch(ffResult)
                {
                    case 1:
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error,"Model without nodes");
                        break;
                    case 100:
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error,"Model without degrees of freedom (DOFS)");
                        break;
                    case 200:
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error,"Model without restraints.");
                        break;
                    case 300:
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error,"N° DOFS > Max DOFS.Check license data");
                        break;
                    default:
                        break;
                }

            }

            // End closes the session after both a successful and a failed formFind.
            res=myToolClass.End();
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resource1.ixcube_4_10;
            }
        }
        /// <summary>
        /// The Guid must stay constant so that saved definitions can find this component again.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("95AD4790-70E5-4B16-B1D1-04D088EAD0A9");
            }
        }

        /// <summary>
        /// Adds two license commands to the component's context menu, after the standard items.
        /// </summary>
        public override void AppendAdditionalMenuItems
        (System.Windows.Forms.ToolStripDropDown menu)
        {
            base.AppendAdditionalMenuItems(menu);

            Menu_AppendItem(menu,"Enter License code...",LicenseRoutine);
            Menu_AppendItem(menu,"License info...",LicenseInfoR);
        }

        /// <summary>
        /// Starts the license-key entry through mk_askey on a new tool instance.
        /// </summary>
        private void LicenseRoutine(Object sender,EventArgs e)
        {
            rmToolCommon.rmToolClass tlc=new rmToolCommon.rmToolClass();
            tlc.mk_askey();
        }

        private void LicenseInfoR(Object sender,EventArgs e)
        {
            string customer=string.Empty;
            string soft=string.Empty;
            string info=string.Empty;
            string dofs=string.Empty;

            rmToolCommon.rmToolClass tlc=new rmToolCommon.rmToolClass();
            // mk_askLicenseInfo fills the three strings and returns the DOF limit. When info is
            // "Unlimited", the count is replaced by "inf"; otherwise the number returned is shown.
            int dofsN=tlc.mk_askLicenseInfo(ref customer,ref soft,ref info);
            if(info=="Unlimited")
            {
                dofs=" :inf Dofs";
            }
            else
            {
                dofs=" :"+dofsN+" Dofs";
            }

            // The customer string and the info text with its DOF suffix are shown in a separate
            // LicenseInfo window.
            LicenseInfo li=new LicenseInfo();
            li.SetUserText(customer,info+dofs);
            li.Show();
        }
    }
}
