using System;
using System.Windows.Forms;

namespace rm50_ui
{
    /// <summary>
    /// The properties panel: the counts of the selected nodes, cables and fabric.
    /// </summary>
    [System.Runtime.InteropServices.Guid("3f1d6c2a-8b4e-4f0e-9a57-2c6b1e7d9a10")]
    public class rmproperty : UserControl
    {
        static readonly string[] captions = { "Nodes", "Cables", "Fabric" };
        Label[] counts = new Label[3];

        public rmproperty()
        {
            for (int i = 0; i < 3; i++)
            {
                counts[i] = new Label { Name = captions[i], Left = 10, Top = 10 + 25 * i, Width = 200 };
                Controls.Add(counts[i]);
            }
            Clear();
            // Selection events reach the panel through the plug-in once it exists.
            rm50uiPlugIn.Instance.UserControl = this;
        }

        ///<summary>The panel's id, as RegisterPanel knows its type.</summary>
        public static Guid PanelId
        {
            get { return typeof(rmproperty).GUID; }
        }

        /// <summary>Shows the counts of the node, cable and fabric slots, in that order.</summary>
        public void SetProperties(rmData[] data)
        {
            for (int i = 0; i < 3; i++)
                counts[i].Text = captions[i] + ": " + data[i].nbRecords;
        }

        public void Clear()
        {
            for (int i = 0; i < 3; i++)
                counts[i].Text = captions[i] + ":";
        }
    }
}
