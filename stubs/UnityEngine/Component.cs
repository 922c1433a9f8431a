// Stands in for the engine's Component and Behaviour: something attached to a GameObject
// (Behaviour adds the enabled switch that sends OnEnable/OnDisable).

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObjectCore;
        // life-cycle state (only MonoBehaviours get messages)
        internal bool awoken;
        internal bool enabledSent;
        internal bool started;

        public GameObject gameObject { get { return gameObjectCore; } }
        public Transform transform { get { return gameObjectCore?.transformCore; } }

        internal override string GetNameCore() { return gameObjectCore != null ? gameObjectCore.name : base.GetNameCore(); }
        internal override void SetNameCore(string value) { if (gameObjectCore != null) gameObjectCore.name = value; else base.SetNameCore(value); }

        public T GetComponent<T>() { return gameObjectCore.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObjectCore.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObjectCore.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObjectCore.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObjectCore.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObjectCore.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return gameObjectCore.GetComponentsInParent<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Engine.EnabledChanged(this);
            }
        }

        // True once OnEnable has been sent (enabled, on an object active in the scene), as the engine.
        public bool isActiveAndEnabled { get { return !destroyed && enabledSent; } }
    }
}
