// Stand-in for Touchless.Vision (camera listing and the camera's property page), which no registry
// serves: it lists the cameras of the camera folder, the same ones the DirectShow stand-in offers,
// and the property page is a plain dialog with the camera's name.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Devices;

namespace Touchless.Vision.Contracts
{
    public interface IFrameSource
    {
        string Name { get; }
    }
}

namespace Touchless.Vision.Camera
{
    public class Camera : Touchless.Vision.Contracts.IFrameSource
    {
        internal Camera(string name) { Name = name; }

        public string Name { get; private set; }

        public void ShowPropertiesDialog()
        {
            using (Form dialog = new Form())
            {
                dialog.Text = "Propiedades de la cámara";
                dialog.ClientSize = new Size(300, 90);
                dialog.StartPosition = FormStartPosition.CenterScreen;
                dialog.Controls.Add(new Label { Text = Name, Location = new Point(12, 12), AutoSize = true });
                Button ok = new Button { Text = "Aceptar", DialogResult = DialogResult.OK, Location = new Point(210, 55) };
                dialog.Controls.Add(ok);
                dialog.AcceptButton = ok;
                dialog.ShowDialog();
            }
        }
    }

    public static class CameraService
    {
        public static IList<Camera> AvailableCameras
        {
            get
            {
                List<Camera> cameras = new List<Camera>();
                foreach (string image in CameraFolder.Images())
                    cameras.Add(new Camera(CameraFolder.Name(image)));
                return cameras;
            }
        }
    }
}
