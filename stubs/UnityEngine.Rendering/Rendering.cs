// Stand-in for Unity's scriptable render pipeline and URP (UnityEngine.Rendering, UnityEngine.Rendering.Universal): nothing is rendered; endCameraRendering is raised for each active camera after each frame, and volume settings keep their values.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.Rendering
{
    public struct ScriptableRenderContext { }

    public static class RenderPipelineManager
    {
        static RenderPipelineManager() { EngineLoop.EndOfFrame += EndFrame; }

        /// <summary>Raised after each frame, once for each enabled camera on an active object.</summary>
        public static event Action<ScriptableRenderContext, Camera> endCameraRendering;

        static void EndFrame()
        {
            if (endCameraRendering == null) return;
            foreach (var camera in Camera.allCameras)
                if (camera && camera.isActiveAndEnabled) endCameraRendering?.Invoke(default, camera);
        }
    }

    public abstract class VolumeParameter
    {
        [SerializeField] bool m_OverrideState;
        public bool overrideState { get => m_OverrideState; set => m_OverrideState = value; }
        public abstract void SetValue(VolumeParameter parameter);
    }

    [Serializable]
    public class VolumeParameter<T> : VolumeParameter
    {
        [SerializeField] protected T m_Value;
        public VolumeParameter() { }
        protected VolumeParameter(T value, bool overrideState) { m_Value = value; this.overrideState = overrideState; }
        /// <summary>Takes the other parameter's value (not its override state), as Unity does.</summary>
        public override void SetValue(VolumeParameter parameter) => m_Value = ((VolumeParameter<T>)parameter).m_Value;
    }

    [Serializable]
    public class Vector4Parameter : VolumeParameter<Vector4>
    {
        public Vector4Parameter(Vector4 value, bool overrideState = false) : base(value, overrideState) { }
    }

    /// <summary>A post-processing effect's settings in a VolumeProfile.</summary>
    public class VolumeComponent : ScriptableObject { }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = components.OfType<T>().FirstOrDefault(c => c.GetType() == typeof(T));
            return component != null;
        }
        public T Add<T>(bool overrides = false) where T : VolumeComponent
        {
            if (components.Any(c => c.GetType() == typeof(T))) throw new InvalidOperationException("Component already exists in the volume");
            var component = ScriptableObject.CreateInstance<T>();
            components.Add(component);
            return component;
        }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public sealed class LiftGammaGain : VolumeComponent
    {
        public Vector4Parameter gain = new Vector4Parameter(new Vector4(1f, 1f, 1f, 0f));
    }
}
