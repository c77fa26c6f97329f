using System.Windows.Forms;

namespace rmSolve
{
    /// <summary>
    /// Shows the licensed customer and the licence text with its degrees of freedom.
    /// </summary>
    public class LicenseInfo : Form
    {
        Label customerLabel = new Label { Name = "customer", Left = 10, Top = 10, Width = 320 };
        Label textLabel = new Label { Name = "text", Left = 10, Top = 40, Width = 320 };

        public LicenseInfo()
        {
            Text = "License info";
            Width = 360;
            Height = 120;
            Controls.Add(customerLabel);
            Controls.Add(textLabel);
        }

        public void SetUserText(string customer, string text)
        {
            customerLabel.Text = customer;
            textLabel.Text = text;
        }
    }
}
