// Stand-in for Grasshopper's kernel (the Grasshopper host can't run here): the component base
// class, its parameter managers and data access, and the host's own part: solving a component
// once on given inputs and handing back its outputs and messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    /// <summary>
    /// Components register their inputs and outputs into lists when they are constructed, and each
    /// registration returns its index. Solve clears earlier messages and fills each input from the
    /// given argument, or else from the registered default. It hands those values to SolveInstance
    /// through a DataAccess object and returns the output lists that SolveInstance set, leaving
    /// unset outputs null. Runtime messages collect until the next Solve.
    /// </summary>
    public enum GH_ParamAccess { item, list, tree }
    public enum GH_RuntimeMessageLevel { Blank, Remark, Warning, Error }

    public abstract class GH_AssemblyInfo
    {
        public virtual string Name { get { return string.Empty; } }
        public virtual string Description { get { return string.Empty; } }
        public virtual string Version { get { return string.Empty; } }
        public virtual Guid Id { get { return Guid.Empty; } }
        public virtual string AuthorName { get { return string.Empty; } }
        public virtual string AuthorContact { get { return string.Empty; } }
    }

    /// <summary>One registered input or output: its names, access, and default (null: none).</summary>
    public class GH_Param
    {
        public string Name, NickName, Description;
        public GH_ParamAccess Access;
        public object Default;
    }

    public interface IGH_DataAccess
    {
        bool GetData<T>(int index, ref T destination);
        bool GetDataList<T>(int index, List<T> list);
        bool SetData(int index, object data);
        bool SetDataList(int index, IEnumerable data);
    }

    public abstract class GH_Component
    {
        public abstract class GH_ParamManager
        {
            public readonly List<GH_Param> Params = new List<GH_Param>();
            protected int Add(string name, string nickname, string description, GH_ParamAccess access, object def)
            {
                Params.Add(new GH_Param { Name = name, NickName = nickname, Description = description, Access = access, Default = def });
                return Params.Count - 1;
            }
            public int AddGeometryParameter(string name, string nickname, string description, GH_ParamAccess access) { return Add(name, nickname, description, access, null); }
            public int AddMeshParameter(string name, string nickname, string description, GH_ParamAccess access) { return Add(name, nickname, description, access, null); }
            public int AddCurveParameter(string name, string nickname, string description, GH_ParamAccess access) { return Add(name, nickname, description, access, null); }
            public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access) { return Add(name, nickname, description, access, null); }
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) { return Add(name, nickname, description, access, null); }
        }

        public class GH_InputParamManager : GH_ParamManager
        {
            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access, int def) { return Add(name, nickname, description, access, def); }
            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access, IEnumerable<int> def) { return Add(name, nickname, description, access, def.ToList()); }
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, double def) { return Add(name, nickname, description, access, def); }
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, IEnumerable<double> def) { return Add(name, nickname, description, access, def.ToList()); }
            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, bool def) { return Add(name, nickname, description, access, def); }
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access, string def) { return Add(name, nickname, description, access, def); }
            public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access) { return Add(name, nickname, description, access, null); }
            public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access, Plane def) { return Add(name, nickname, description, access, def); }
        }

        public class GH_OutputParamManager : GH_ParamManager { }

        /// <summary>The inputs of one solution and the outputs it sets.</summary>
        class DataAccess : IGH_DataAccess
        {
            readonly object[] inputs;
            public readonly List<object>[] Outputs;
            public DataAccess(object[] inputs, int outputs)
            {
                this.inputs = inputs;
                Outputs = new List<object>[outputs];
            }
            static T Cast<T>(object o)
            {
                return o is T ? (T)o : (T)Convert.ChangeType(o, typeof(T));
            }
            public bool GetData<T>(int index, ref T destination)
            {
                if (inputs[index] == null) return false;
                // Here a value that is neither of type T nor convertible makes Convert.ChangeType
                // throw. Grasshopper's GetData instead returns false and adds an error message.
                destination = Cast<T>(inputs[index]);
                return true;
            }
            public bool GetDataList<T>(int index, List<T> list)
            {
                if (inputs[index] == null) return false;
                list.AddRange(((IEnumerable)inputs[index]).Cast<object>().Select(o => o == null ? default(T) : Cast<T>(o)));
                return true;
            }
            public bool SetData(int index, object data)
            {
                Outputs[index] = new List<object> { data };
                return true;
            }
            public bool SetDataList(int index, IEnumerable data)
            {
                Outputs[index] = data.Cast<object>().ToList();
                return true;
            }
        }

        readonly List<Tuple<GH_RuntimeMessageLevel, string>> messages = new List<Tuple<GH_RuntimeMessageLevel, string>>();
        public readonly GH_InputParamManager Inputs = new GH_InputParamManager();
        public readonly GH_OutputParamManager Outputs = new GH_OutputParamManager();

        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name;
            NickName = nickname;
            Description = description;
            Category = category;
            SubCategory = subCategory;
            RegisterInputParams(Inputs);
            RegisterOutputParams(Outputs);
        }

        public string Name { get; private set; }
        public string NickName { get; private set; }
        public string Description { get; private set; }
        public string Category { get; private set; }
        public string SubCategory { get; private set; }
        public abstract Guid ComponentGuid { get; }
        protected virtual Bitmap Icon { get { return null; } }
        public Bitmap Icon_24x24 { get { return Icon; } }

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);

        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text) { messages.Add(Tuple.Create(level, text)); }
        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level) { return messages.Where(m => m.Item1 == level).Select(m => m.Item2).ToList(); }

        public virtual void AppendAdditionalMenuItems(ToolStripDropDown menu) { }
        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text, null, click);
            menu.Items.Add(item);
            return item;
        }

        /// <summary>
        /// The host's part: solves once on the given inputs, by index (null or left out: not connected,
        /// so the registered default, if any, is used), and returns each output's items (null: not set).
        /// </summary>
        public List<object>[] Solve(params object[] inputs)
        {
            messages.Clear();
            object[] data = Inputs.Params.Select((p, i) => i < inputs.Length && inputs[i] != null ? inputs[i] : p.Default).ToArray();
            DataAccess da = new DataAccess(data, Outputs.Params.Count);
            SolveInstance(da);
            return da.Outputs;
        }
    }
}
