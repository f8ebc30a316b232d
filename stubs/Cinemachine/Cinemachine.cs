// Stand-in for Cinemachine (Cinemachine): only what the game's scripts use; the virtual cameras keep the values set on them; the brain puts its camera at the live one.
using System;
using System.Linq;
using UnityEngine;

namespace Cinemachine
{
    [Serializable]
    public struct LensSettings
    {
        public static LensSettings Default => new LensSettings { FieldOfView = 40f };
        public float FieldOfView;
    }

    public abstract class CinemachineVirtualCameraBase : MonoBehaviour
    {
        static int _enableCount;
        [NonSerialized] internal int enableOrder;
        [SerializeField] int m_Priority = 10;
        public int Priority { get => m_Priority; set => m_Priority = value; }
        public abstract Transform Follow { get; set; }
        public abstract Transform LookAt { get; set; }

        void OnEnable() => enableOrder = ++_enableCount;
    }

    /// <summary>On the camera: each LateUpdate the camera takes the pose and lens of the live virtual camera of highest priority (the one enabled last on a tie); no blends, no noise. With none live the camera stays where it is.</summary>
    public class CinemachineBrain : MonoBehaviour
    {
        void LateUpdate()
        {
            var live = FindObjectsOfType<CinemachineVirtualCameraBase>().Where(v => v.isActiveAndEnabled)
                .OrderByDescending(v => v.Priority).ThenByDescending(v => v.enableOrder).FirstOrDefault();
            if (live == null) return;
            transform.SetPositionAndRotation(live.transform.position, live.transform.rotation);
            var cam = GetComponent<Camera>();
            if (live is CinemachineVirtualCamera v && cam != null) cam.fieldOfView = v.m_Lens.FieldOfView;
        }
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public LensSettings m_Lens = LensSettings.Default;
        public Transform m_Follow;
        public Transform m_LookAt;

        public override Transform Follow { get => m_Follow; set => m_Follow = value; }
        public override Transform LookAt { get => m_LookAt; set => m_LookAt = value; }
    }

    public abstract class CinemachineComponentBase : MonoBehaviour { }

    public class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
    {
        public float m_AmplitudeGain = 1f;
        public float m_FrequencyGain = 1f;
    }
}
