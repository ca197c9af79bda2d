using System.Collections.Generic;

using Touchless.Vision.Camera;

namespace valdedor
{
    public class CameraManager
    {
        public static CameraManager I;

        public List<Camera> Cameras;

        public CameraManager()
        {
            I = this;
            
            
            this.Cameras = new List<Camera>();

            // Cameras attached later are not picked up without a new manager.
            foreach (Touchless.Vision.Camera.Camera cam in CameraService.AvailableCameras)
            {
                Cameras.Add(cam);
            }

        }

        /// <summary>
        /// Exact, case-sensitive match; the first camera with that name wins, and null is returned
        /// if none matches.
        /// </summary>
        public Camera GetByName(string _Name)
        {
            foreach (Touchless.Vision.Camera.Camera cam in Cameras)
            {
                if (_Name == cam.Name)
                {
                    return cam;
                }
            }

            return null;
        }
    }
}
