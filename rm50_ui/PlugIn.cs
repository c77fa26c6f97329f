/*
 * Gives a membrane panel live counts of the selected nodes, cables and meshes. On load the plug-in
 * registers the rmproperty panel and subscribes to Rhino's selection events. On each select or
 * deselect event it tallies the event's objects, or their selected mesh components, into three
 * count records. It then hands them to the panel control through SetProperties. Deselect-all
 * clears the panel instead, and both handlers do nothing while UserControl is null.
 */
using Rhino;
using Rhino.Commands;
using Rhino.UI;

namespace rm50_ui
{
    /// <summary>
    /// Count pair shared by the three record kinds; the constructor zeroes both, and each nb
    /// property reads and writes its public field directly, so either route changes the same value.
    /// </summary>
    public class rmData
    {
        public int _nbRecords;
        public int _nbFilledRecords;

        public rmData()
        {
            _nbRecords = _nbFilledRecords = 0;
        }
        public int nbRecords
        {
            get { return _nbRecords; }
            set { _nbRecords = value; }
        }
        public int nbFilledRecords
        {
            get { return _nbFilledRecords; }
            set { _nbFilledRecords = value; }
        }
    }

    /// <summary>
    /// Node record: adds a flags value starting at 0, reachable both as field _mflags and as
    /// property flags.
    /// </summary>
    public class rmNodeData : rmData
    {
        public short _mflags;
        public rmNodeData()
        {
            _mflags = 0;
        }
        public short flags
        {
            get { return _mflags; }
            set { _mflags = value; }
        }
    }

    /// <summary>
    /// Cable record with flags plus one warp and one weft value, all starting at 0; QWarp and QWeft
    /// are the same storage as fields Qwarp and Qweft, which differ only in letter case.
    /// </summary>
    public class rmCableData : rmData
    {
        public short _mflags;

        public double Qwarp;
        public double Qweft;

        public rmCableData()
        {
            _mflags = 0;
            Qwarp = Qweft = 0;
        }

        public short flags
        {
            get { return _mflags; }
            set { _mflags = value; }
        }

        public double QWarp
        {
            get { return Qwarp; }
            set { Qwarp = value; }
        }
        public double QWeft
        {
            get { return Qweft; }
            set { Qweft = value; }
        }

    }
    /// <summary>
    /// Mesh record with flags and three warp/weft pairs, all zeroed; QWarp/QWeft map to
    /// Qwarp/Qweft, the Lin pair to Qwarp1/Qweft1 and the Quad pair to Qwarp2/Qweft2.
    /// </summary>
    public class rmMeshData : rmData
    {
        public short _mflags;

        public double Qwarp;
        public double Qweft;
        public double Qwarp1;
        public double Qweft1;
        public double Qwarp2;
        public double Qweft2;

        public rmMeshData()
        {
            _mflags = 0;
            Qwarp = Qweft = Qwarp1 = Qweft1 = Qwarp2 = Qweft2 = 0;
        }

        public short flags
        {
            get { return _mflags; }
            set { _mflags = value; }
        }

        public double QWarp
        {
            get { return Qwarp; }
            set { Qwarp = value; }
        }
        public double QWeft
        {
            get { return Qweft; }
            set { Qweft = value; }
        }
        public double QWarpLin
        {
            get { return Qwarp1; }
            set { Qwarp1 = value; }
        }
        public double QWeftLin
        {
            get { return Qweft1; }
            set { Qweft1 = value; }
        }
        public double QWarpQuad
        {
            get { return Qwarp2; }
            set { Qwarp2 = value; }
        }
        public double QWeftQuad
        {
            get { return Qweft2; }
            set { Qweft2 = value; }
        }
    }

    public class rm50uiPlugIn : Rhino.PlugIns.PlugIn
    {
        public rm50uiPlugIn()
        {
          Instance = this;
        }

        ///<summary>Gets the only instance of the rm50uiPlugIn plug-in.</summary>
        public static rm50uiPlugIn Instance
        {
          get; private set;
        }

        protected override Rhino.PlugIns.LoadReturnCode OnLoad(ref string errorMessage)
        {
            System.Type panelType = typeof(rmproperty);
            // Registers rmproperty as the panel type shown as RhinoMembrane with a stock
            // question-mark icon; the rmProperties command later opens it through
            // rmproperty.PanelId.
            Rhino.UI.Panels.RegisterPanel(this, panelType, "RhinoMembrane", System.Drawing.SystemIcons.Question);

            // Selecting and deselecting share one handler, so the panel gets recounted after
            // either; deselect-all goes to a separate handler that clears the panel.
            RhinoDoc.SelectObjects += RhinoDoc_SelectObjects;
            RhinoDoc.DeselectObjects += RhinoDoc_SelectObjects;
            RhinoDoc.DeselectAllObjects += RhinoDoc_DeSelectObjects;

            return Rhino.PlugIns.LoadReturnCode.Success;
        }

        public rmproperty UserControl
        {
            get;
            set;
        }

        void RhinoDoc_SelectObjects(object sender, Rhino.DocObjects.RhinoObjectSelectionEventArgs e)
        {

            if (UserControl == null)
                return;

            // Slots are fixed by kind, 0 nodes, 1 cables and 2 meshes, and SetProperties receives
            // them in that order; only the objects carried by this event are counted, not the
            // whole document selection.
            rmData[] rm = new rmData[3];
            rm[0] = new rmNodeData();
            rm[1] = new rmCableData();
            rm[2] = new rmMeshData();

            foreach (Rhino.DocObjects.RhinoObject rObj in e.RhinoObjects)
            {
                // IsSelected(true) also checks sub-objects: 1 and 2 mean the whole object is
                // selected, and 3 means only some of its components are. 1 and 2 are counted here
                // by object type; 0, an object just deselected, is not.
                int selState = rObj.IsSelected(true);
                if (selState > 0 && selState < 3)
                {
                    if (rObj.ObjectType == Rhino.DocObjects.ObjectType.Point || rObj.ObjectType == Rhino.DocObjects.ObjectType.MeshVertex)
                        rm[0].nbRecords++;
                    if (rObj.ObjectType == Rhino.DocObjects.ObjectType.Curve)
                        rm[1].nbRecords++;
                    if (rObj.ObjectType == Rhino.DocObjects.ObjectType.Mesh)
                        rm[2].nbRecords++;

                }
                else if (selState == 3)
                {
                    // For a partly selected object each selected component is counted instead: a
                    // mesh vertex as a node, a topology edge as a cable and a face as a mesh, so
                    // three faces and one edge of a mesh give counts 0, 1, 3.
                    Rhino.Geometry.ComponentIndex[] cis = rObj.GetSelectedSubObjects();
                    foreach (Rhino.Geometry.ComponentIndex ci in cis)
                    {
                        if (ci.ComponentIndexType == Rhino.Geometry.ComponentIndexType.MeshVertex)
                            rm[0].nbRecords++;
                        if (ci.ComponentIndexType == Rhino.Geometry.ComponentIndexType.MeshTopologyEdge)
                            rm[1].nbRecords++;
                        if (ci.ComponentIndexType == Rhino.Geometry.ComponentIndexType.MeshFace)
                            rm[2].nbRecords++;

                    }
                }
            }
            UserControl.SetProperties(rm);
        }
        void RhinoDoc_DeSelectObjects(object sender, Rhino.DocObjects.RhinoDeselectAllObjectsEventArgs e)
        {
            if (UserControl == null)
                return;

            UserControl.Clear();
        }
    }
}
