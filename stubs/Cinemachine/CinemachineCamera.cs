// Stand-in for Cinemachine (not the package's code): the camera's follow target and lens are copied to
// the main camera each frame, as the brain would; the noise stage holds its gains.
using UnityEngine;

namespace Unity.Cinemachine
{
    public static class CinemachineCore
    {
        public enum Stage { Noise }
    }

    public struct LensSettings
    {
        public float OrthographicSize;
    }

    public class CinemachineBasicMultiChannelPerlin : Behaviour
    {
        public float AmplitudeGain;
        public float FrequencyGain;
    }

    public class CinemachineCamera : Behaviour
    {
        public LensSettings Lens = new LensSettings { OrthographicSize = 5f };
        public Transform Follow;

        public Component GetCinemachineComponent(CinemachineCore.Stage stage) =>
            stage == CinemachineCore.Stage.Noise ? GetComponent<CinemachineBasicMultiChannelPerlin>() : null;

        private void Update()
        {
            Camera cam = Camera.main;
            if (cam == null) return;
            cam.orthographicSize = Lens.OrthographicSize;
            if (Follow != null)
            {
                Vector3 p = Follow.position;
                cam.transform.position = new Vector3(p.x, p.y, cam.transform.position.z);
            }
        }
    }
}
