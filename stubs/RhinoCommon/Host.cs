// Stand-in for the Rhino host and RhinoCommon's document, command, plug-in, panel and input
// classes (Rhino can't run here). Its own part: a plug-in loader, a command line that runs
// commands by name and the host's SelID/SelNone, and prompts answered from the console.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino
{
    /// <summary>
    /// A single ActiveDoc owns the object table, which gives each added geometry a new Guid and
    /// raises selection events through the document. RunScript looks up commands by English name,
    /// without regard to case, after LoadPlugIn has created and registered them, and runs them in
    /// Interactive mode. RhinoGet and GetObject read answers from console lines, where an empty
    /// line cancels. They parse object ids as Guids and points as three invariant-culture numbers
    /// separated by commas.
    /// </summary>
    public class RhinoDoc
    {
        public static event EventHandler<RhinoObjectSelectionEventArgs> SelectObjects;
        public static event EventHandler<RhinoObjectSelectionEventArgs> DeselectObjects;
        public static event EventHandler<RhinoDeselectAllObjectsEventArgs> DeselectAllObjects;

        public static RhinoDoc ActiveDoc { get; } = new RhinoDoc();
        public Rhino.DocObjects.Tables.ObjectTable Objects { get; private set; }
        RhinoDoc() { Objects = new Rhino.DocObjects.Tables.ObjectTable(this); }

        internal void RaiseSelection(bool select, params RhinoObject[] objects)
        {
            EventHandler<RhinoObjectSelectionEventArgs> handler = select ? SelectObjects : DeselectObjects;
            handler?.Invoke(this, new RhinoObjectSelectionEventArgs(select, objects));
        }
        internal void RaiseDeselectAll(int count)
        {
            DeselectAllObjects?.Invoke(this, new RhinoDeselectAllObjectsEventArgs(count));
        }
    }

    public static class RhinoApp
    {
        /// <summary>Runs a command by its English name, or the host's own "SelID id [id ...]" and "SelNone".</summary>
        public static bool RunScript(string script, bool echo)
        {
            // Only the first word names the command, and only SelID uses the rest of the line.
            // Rhino instead passes the remainder of a macro on to the command's prompts.
            string[] words = script.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return false;
            if (echo) Console.WriteLine("Command: " + script.Trim());
            // Rhino's dash prefix, which asks for a command's scripted form, is stripped here and
            // changes nothing, since Run always passes RunMode.Interactive.
            string name = words[0].TrimStart('_', '-');
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            if (name.Equals("SelID", StringComparison.OrdinalIgnoreCase) && words.Length > 1)
                return doc.Objects.Select(words[1].Split(' ').Where(w => w.Length > 0).Select(w => { Guid id; return Guid.TryParse(w, out id) ? id : Guid.Empty; })) > 0;
            if (name.Equals("SelNone", StringComparison.OrdinalIgnoreCase))
                return doc.Objects.UnselectAll() >= 0;
            Command cmd = Command.Find(name);
            if (cmd == null)
            {
                Console.WriteLine("Unknown command: " + name);
                return false;
            }
            return cmd.Run(doc) == Result.Success;
        }
    }
}

namespace Rhino.DocObjects
{
    [Flags]
    public enum ObjectType : uint { None = 0, Point = 1, Curve = 4, Mesh = 32, MeshVertex = 0x800, MeshEdge = 0x1000, MeshFace = 0x2000, AnyObject = 0xFFFFFFFF }

    public class ObjectAttributes
    {
        public int LayerIndex { get; set; }
    }

    public class RhinoObject
    {
        readonly RhinoDoc doc;
        bool selected;
        ObjectAttributes attributes = new ObjectAttributes(), edited;
        readonly List<ComponentIndex> subObjects = new List<ComponentIndex>();

        internal RhinoObject(RhinoDoc doc, GeometryBase geometry)
        {
            this.doc = doc;
            Geometry = geometry;
            Id = Guid.NewGuid();
        }

        public Guid Id { get; private set; }
        public GeometryBase Geometry { get; private set; }
        /// <summary>Each read hands out a copy of the object's attributes; CommitChanges keeps the last copy handed out.</summary>
        public ObjectAttributes Attributes { get { return edited = new ObjectAttributes { LayerIndex = attributes.LayerIndex }; } }
        public bool CommitChanges()
        {
            if (edited != null) attributes = edited;
            edited = null;
            return true;
        }
        public ObjectType ObjectType
        {
            get { return Geometry is Mesh ? ObjectType.Mesh : Geometry is Curve ? ObjectType.Curve : Geometry is Point ? ObjectType.Point : ObjectType.None; }
        }

        /// <summary>0 not selected, 1 selected, 3 only some sub-objects selected (with checkSubObjects).</summary>
        public int IsSelected(bool checkSubObjects)
        {
            if (selected) return 1;
            return checkSubObjects && subObjects.Count > 0 ? 3 : 0;
        }

        public ComponentIndex[] GetSelectedSubObjects() { return subObjects.ToArray(); }

        /// <summary>
        /// syncHighlight is ignored, as nothing is drawn here.
        /// </summary>
        public int SelectSubObject(ComponentIndex componentIndex, bool select, bool syncHighlight)
        {
            subObjects.Remove(componentIndex);
            if (select) subObjects.Add(componentIndex);
            doc.RaiseSelection(select, this);
            return select ? 1 : 0;
        }

        internal void Select(bool on)
        {
            selected = on;
            if (!on) subObjects.Clear();
        }
    }

    public class ObjRef
    {
        readonly RhinoObject obj;
        internal ObjRef(RhinoObject obj, ComponentIndex ci) { this.obj = obj; GeometryComponentIndex = ci; }
        public Guid ObjectId { get { return obj.Id; } }
        public ComponentIndex GeometryComponentIndex { get; private set; }
        public RhinoObject Object() { return obj; }
        public GeometryBase Geometry() { return obj.Geometry; }
        public Mesh Mesh() { return obj.Geometry as Mesh; }
    }

    public class RhinoObjectSelectionEventArgs : EventArgs
    {
        internal RhinoObjectSelectionEventArgs(bool selected, params RhinoObject[] objects) { Selected = selected; RhinoObjects = objects; }
        public bool Selected { get; private set; }
        public RhinoObject[] RhinoObjects { get; private set; }
    }

    public class RhinoDeselectAllObjectsEventArgs : EventArgs
    {
        internal RhinoDeselectAllObjectsEventArgs(int count) { ObjectCount = count; }
        public int ObjectCount { get; private set; }
    }
}

namespace Rhino.DocObjects.Tables
{
    public class ObjectTable : IEnumerable<RhinoObject>
    {
        readonly RhinoDoc doc;
        readonly List<RhinoObject> objects = new List<RhinoObject>();
        internal ObjectTable(RhinoDoc doc) { this.doc = doc; }

        public Guid Add(GeometryBase geometry)
        {
            RhinoObject obj = new RhinoObject(doc, geometry);
            objects.Add(obj);
            return obj.Id;
        }
        public Guid AddPoint(Point3d point) { return Add(new Point(point)); }
        public Guid AddCurve(Curve curve) { return Add(curve); }
        public RhinoObject Find(Guid id) { return objects.FirstOrDefault(o => o.Id == id); }

        public bool Select(Guid id, bool select)
        {
            RhinoObject obj = Find(id);
            if (obj == null) return false;
            obj.Select(select);
            doc.RaiseSelection(select, obj);
            return true;
        }

        /// <summary>Selects the objects in one selection event; returns how many were found.</summary>
        public int Select(IEnumerable<Guid> objectIds)
        {
            RhinoObject[] found = objectIds.Select(Find).Where(o => o != null).ToArray();
            foreach (RhinoObject o in found) o.Select(true);
            if (found.Length > 0) doc.RaiseSelection(true, found);
            return found.Length;
        }

        public int UnselectAll()
        {
            List<RhinoObject> on = objects.Where(o => o.IsSelected(true) > 0).ToList();
            foreach (RhinoObject o in on) o.Select(false);
            doc.RaiseDeselectAll(on.Count);
            return on.Count;
        }

        public IEnumerator<RhinoObject> GetEnumerator() { return objects.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}

namespace Rhino.Commands
{
    public enum Result { Success = 0, Cancel = 1, Nothing = 2, Failure = 3 }
    public enum RunMode { Interactive = 0, Scripted = 1 }

    public abstract class Command
    {
        static readonly Dictionary<string, Command> commands = new Dictionary<string, Command>(StringComparer.OrdinalIgnoreCase);
        public abstract string EnglishName { get; }
        protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);

        internal static void Register(Command cmd) { commands[cmd.EnglishName] = cmd; }
        internal static Command Find(string name)
        {
            Command cmd;
            return commands.TryGetValue(name, out cmd) ? cmd : null;
        }
        internal Result Run(RhinoDoc doc) { return RunCommand(doc, RunMode.Interactive); }
    }
}

namespace Rhino.PlugIns
{
    public enum LoadReturnCode { Success = 1, ErrorShowDialog = 0, ErrorNoDialog = -1 }

    public abstract class PlugIn
    {
        protected virtual LoadReturnCode OnLoad(ref string errorMessage) { return LoadReturnCode.Success; }

        /// <summary>The host's loader: creates the assembly's plug-in and each of its commands, then calls OnLoad.</summary>
        public static LoadReturnCode LoadPlugIn(Assembly assembly, out string errorMessage)
        {
            errorMessage = string.Empty;
            Type[] types = assembly.GetTypes().Where(t => !t.IsAbstract).ToArray();
            PlugIn plugIn = (PlugIn)Activator.CreateInstance(types.First(t => typeof(PlugIn).IsAssignableFrom(t)));
            foreach (Type t in types.Where(t => typeof(Command).IsAssignableFrom(t)))
                Command.Register((Command)Activator.CreateInstance(t));
            return plugIn.OnLoad(ref errorMessage);
        }
    }
}

namespace Rhino.UI
{
    /// <summary>Panels of registered types, each opened in a window of its own.</summary>
    public static class Panels
    {
        static readonly Dictionary<Guid, Type> types = new Dictionary<Guid, Type>();
        static readonly Dictionary<Guid, string> captions = new Dictionary<Guid, string>();
        static readonly Dictionary<Guid, Form> windows = new Dictionary<Guid, Form>();

        /// <summary>
        /// The plug-in and icon arguments are ignored here.
        /// </summary>
        public static void RegisterPanel(Rhino.PlugIns.PlugIn plugin, Type type, string caption, System.Drawing.Icon icon)
        {
            types[type.GUID] = type;
            captions[type.GUID] = caption;
        }

        public static bool IsPanelVisible(Guid panelId)
        {
            Form f;
            return windows.TryGetValue(panelId, out f) && !f.IsDisposed && f.Visible;
        }

        /// <summary>
        /// Each call makes a new window and replaces the one stored for the id, whereas Rhino shows
        /// the panel's existing instance. An unregistered id does nothing.
        /// </summary>
        public static void OpenPanel(Guid panelId)
        {
            Type type;
            if (!types.TryGetValue(panelId, out type)) return;
            Form f = new Form { Text = captions[panelId], Width = 300, Height = 200 };
            Control panel = (Control)Activator.CreateInstance(type);
            panel.Dock = DockStyle.Fill;
            f.Controls.Add(panel);
            windows[panelId] = f;
            f.Show();
        }
    }
}

namespace Rhino.Input
{
    /// <summary>Prompts answered on the console, as on Rhino's command line; an empty line cancels.</summary>
    public static class RhinoGet
    {
        internal static string Ask(string prompt)
        {
            Console.Write(prompt + ": ");
            string answer = Console.ReadLine();
            Console.WriteLine();
            return string.IsNullOrWhiteSpace(answer) ? null : answer.Trim();
        }

        public static Result GetOneObject(string prompt, bool acceptNothing, ObjectType filter, out ObjRef rhObject)
        {
            rhObject = null;
            string answer;
            while ((answer = Ask(prompt + " (object id)")) != null)
            {
                Guid id;
                RhinoObject obj = Guid.TryParse(answer, out id) ? RhinoDoc.ActiveDoc.Objects.Find(id) : null;
                if (obj != null && (obj.ObjectType & filter) != 0)
                {
                    rhObject = new ObjRef(obj, ComponentIndex.Unset);
                    return Result.Success;
                }
                Console.WriteLine("No such object.");
            }
            return acceptNothing ? Result.Nothing : Result.Cancel;
        }

        internal static bool TryPoint(string text, out Point3d point)
        {
            double[] c = new double[3];
            string[] parts = (text ?? "").Split(',');
            bool ok = parts.Length == 3 && Enumerable.Range(0, 3).All(i => double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out c[i]));
            point = new Point3d(c[0], c[1], c[2]);
            return ok;
        }

        public static Result GetLine(out Line line)
        {
            line = Line.Unset;
            Point3d[] ends = new Point3d[2];
            string[] prompts = { "Start of line (x,y,z)", "End of line (x,y,z)" };
            for (int i = 0; i < 2; i++)
            {
                string answer;
                do
                {
                    answer = Ask(prompts[i]);
                    if (answer == null) return Result.Cancel;
                } while (!TryPoint(answer, out ends[i]));
            }
            line = new Line(ends[0], ends[1]);
            return Result.Success;
        }
    }
}

namespace Rhino.Input.Custom
{
    public enum GetResult { Object, Cancel, Nothing }

    /// <summary>Picks mesh vertices typed as "objectId:vertexIndex", separated by spaces.</summary>
    public class GetObject
    {
        string prompt = "Select objects";
        readonly List<ObjRef> picked = new List<ObjRef>();
        Result result = Result.Cancel;

        public ObjectType GeometryFilter { get; set; }
        public void SetCommandPrompt(string prompt) { this.prompt = prompt; }

        static ObjRef Pick(string token)
        {
            string[] parts = token.Split(':');
            Guid id;
            int index;
            RhinoObject obj = parts.Length == 2 && Guid.TryParse(parts[0], out id) ? RhinoDoc.ActiveDoc.Objects.Find(id) : null;
            Mesh mesh = obj == null ? null : obj.Geometry as Mesh;
            if (mesh == null || !int.TryParse(parts[1], out index) || index < 0 || index >= mesh.Vertices.Count)
                return null;
            return new ObjRef(obj, new ComponentIndex(ComponentIndexType.MeshVertex, index));
        }

        /// <summary>
        /// GeometryFilter is never read: only mesh vertices typed as id:index are accepted,
        /// whatever filter is set, whereas Rhino limits picks to the filter's types.
        /// </summary>
        public GetResult GetMultiple(int minimumNumber, int maximumNumber)
        {
            string answer;
            while ((answer = RhinoGet.Ask(prompt + " (id:index ...)")) != null)
            {
                ObjRef[] refs = answer.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(Pick).ToArray();
                if (refs.All(r => r != null) && refs.Length >= minimumNumber && (maximumNumber <= 0 || refs.Length <= maximumNumber))
                {
                    picked.AddRange(refs);
                    result = Result.Success;
                    return GetResult.Object;
                }
                Console.WriteLine("Type mesh vertices as id:index.");
            }
            return GetResult.Cancel;
        }

        public Result CommandResult() { return result; }
        public int ObjectCount { get { return picked.Count; } }
        public ObjRef[] Objects() { return picked.ToArray(); }
    }
}

namespace Rhino.Display
{
    /// <summary>Placeholder: nothing is drawn here.</summary>
    public class DisplayPipeline { }
}

namespace Rhino.Render
{
    /// <summary>Placeholder: nothing is rendered here.</summary>
    public class RenderMaterial { }
}

namespace Rhino.Geometry.Intersect
{
    /// <summary>Placeholder: the plug-ins intersect nothing.</summary>
    public static class Intersection { }
}
