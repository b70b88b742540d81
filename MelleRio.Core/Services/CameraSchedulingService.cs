/*
 * Hands out cameras in round-robin order from a private copy of the assigned list. When a new list
 * is assigned, the camera that was due next stays due next if it is still present; otherwise the
 * rotation restarts at the first camera.
 */
using MelleRio.Core;
using System.Collections.Generic;

namespace MelleRio.Core
{
    public class CameraSchedulingService : ICameraSchedulingService
    {
        private IList<Camera> _cameras;
        private int _listIndex;

        public CameraSchedulingService ()
        {
        }

        public IList<Camera> Cameras {
            get { return _cameras; }
            set {
                // This must run before _cameras is replaced, because it reads the old list and
                // index.
                int currentCameraIndexInNewList = GetCurrentCameraIndexInNewList(value);

                if (value != null) 
                {
                    // The list is copied, so later changes to the caller's list do not affect the
                    // rotation. A null value is ignored entirely.
                    _cameras = new List<Camera>(value);
                    _listIndex = currentCameraIndexInNewList != -1 ? currentCameraIndexInNewList : 0;
                }
            }
        }

        public Camera GetNextCamera()
        {
            if (Cameras != null && Cameras.Count != 0)
            {
                Camera camera = Cameras[_listIndex];
                // With three cameras and _listIndex 2, the third camera is returned and the index
                // wraps to 0.
                _listIndex = (_listIndex + 1) % Cameras.Count; 
                return camera;
            }
            return null;
        }
            
        private int GetCurrentCameraIndexInNewList(IList<Camera> newList) 
        {
            // _listIndex points at the next camera to hand out. For example, with old list A, B, C
            // and index 1, a new list C, B keeps B next at index 1.
            if (_cameras != null && newList != null && _listIndex < _cameras.Count) {
                Camera currentCamera = _cameras[_listIndex];
                if (newList.Contains (currentCamera)) {
                    return newList.IndexOf (currentCamera);
                }
            }
            return -1;
        }
    }
}
