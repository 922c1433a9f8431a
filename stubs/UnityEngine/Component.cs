// Stands in for the engine's Component and Behaviour: something attached to a GameObject
// (Behaviour adds the enabled switch that sends OnEnable/OnDisable).
using System;
using System.Collections.Generic;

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

        public string tag { get { return gameObjectCore.tag; } set { gameObjectCore.tag = value; } }
        public bool CompareTag(string t) { return gameObjectCore.CompareTag(t); }

        public T GetComponent<T>() { return gameObjectCore.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObjectCore.GetComponent(type); }
        public Component GetComponent(string type) { return gameObjectCore.GetComponent(type); }
        public bool TryGetComponent<T>(out T component) { return gameObjectCore.TryGetComponent(out component); }
        public T[] GetComponents<T>() { return gameObjectCore.GetComponents<T>(); }
        public void GetComponents<T>(List<T> results) { gameObjectCore.GetComponents(results); }
        public Component[] GetComponents(Type type) { return gameObjectCore.GetComponents(type); }
        public T GetComponentInChildren<T>() { return gameObjectCore.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return gameObjectCore.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type) { return gameObjectCore.GetComponentInChildren(type); }
        public Component GetComponentInChildren(Type type, bool includeInactive) { return gameObjectCore.GetComponentInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>() { return gameObjectCore.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObjectCore.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(List<T> results) { gameObjectCore.GetComponentsInChildren(results); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { gameObjectCore.GetComponentsInChildren(includeInactive, results); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return gameObjectCore.GetComponentsInChildren(type, includeInactive); }
        public T GetComponentInParent<T>() { return gameObjectCore.GetComponentInParent<T>(); }
        public T GetComponentInParent<T>(bool includeInactive) { return gameObjectCore.GetComponentInParent<T>(includeInactive); }
        public Component GetComponentInParent(Type type) { return gameObjectCore.GetComponentInParent(type); }
        public T[] GetComponentsInParent<T>() { return gameObjectCore.GetComponentsInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return gameObjectCore.GetComponentsInParent<T>(includeInactive); }

        public void SendMessage(string methodName) { gameObjectCore.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { gameObjectCore.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { gameObjectCore.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObjectCore.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName) { gameObjectCore.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object parameter) { gameObjectCore.BroadcastMessage(methodName, parameter); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { gameObjectCore.BroadcastMessage(methodName, parameter, options); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { gameObjectCore.BroadcastMessage(methodName, options); }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObjectCore.SendMessageUpwards(methodName, value, options); }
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
