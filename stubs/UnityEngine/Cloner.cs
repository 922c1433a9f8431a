// Stands in for the engine's Instantiate: a deep clone of the whole hierarchy. Each component is created anew
// (so field initializers run), then its serialized fields are copied; references into the source hierarchy
// point at the clones, [Serializable] plain classes and lists/arrays are copied by value, other references kept.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const int MaxDepth = 10;

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsDead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObjectCore;
            if (srcRoot == null) return ShallowClone(original);

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            bool wasTemplate = Engine.creatingTemplate;
            Engine.creatingTemplate = false;
            GameObject root;
            try { root = CreateShell(srcRoot, map); }
            finally { Engine.creatingTemplate = wasTemplate; }
            root.name = srcRoot.name + "(Clone)";

            foreach (var kv in map)
                if (kv.Key is Component src) CopyFields(src, kv.Value, src.GetType(), map, 0);

            var rt = root.transformCore;
            if (parent != null && !parent.destroyed)
            {
                rt.parentCore = parent;
                parent.children.Add(rt);
            }
            if (position.HasValue) rt.position = position.Value;
            else if (worldSpace && parent != null) rt.position = srcRoot.transformCore.position;
            if (rotation.HasValue) rt.rotation = rotation.Value;

            if (root.activeInHierarchy) Engine.ActiveChanged(root, true);
            return map[original];
        }

        static Object ShallowClone(Object original)
        {
            // MemberwiseClone copies every field, serialized or not, and the copy shares any lists
            // and objects the original refers to. Unity copies only the serialized data of such an
            // object.
            var copy = (Object)typeof(object).GetMethod("MemberwiseClone", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(original, null);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CreateShell(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            go.activeSelfCore = src.activeSelfCore;
            go.isPlaceholder = src.isPlaceholder;
            go.layer = src.layer;
            go.tag = src.tag;
            go.isStatic = src.isStatic;
            map[src] = go;
            map[src.transformCore] = go.transformCore;
            foreach (var c in src.components)
            {
                if (c.destroyed || c is Transform) continue;
                map[c] = Engine.CreateComponent(c.GetType(), go);
            }
            foreach (var child in src.transformCore.children)
            {
                if (child.destroyed) continue;
                var cgo = CreateShell(child.gameObjectCore, map);
                cgo.transformCore.parentCore = go.transformCore;
                go.transformCore.children.Add(cgo.transformCore);
            }
            return go;
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in SerializedFields.Of(type))
            {
                object value;
                try { value = f.GetValue(src); } catch { continue; }
                if (TryCopy(value, f.FieldType, map, depth, out var copy))
                {
                    try { f.SetValue(dst, copy); } catch { }
                }
            }
        }

        // The value as the engine would save and load it; false when the engine would not save it.
        static bool TryCopy(object value, Type declared, Dictionary<Object, Object> map, int depth, out object copy)
        {
            copy = null;
            if (SerializedFields.IsObjectRef(declared))
            {
                if (value is Object o && map.TryGetValue(o, out var clone)) copy = clone;
                else copy = value;
                return true;
            }
            if (declared.IsPrimitive || declared.IsEnum || declared == typeof(string) || declared == typeof(decimal))
            {
                copy = value;
                return true;
            }
            if (declared.IsValueType) { copy = value; return true; }
            var elem = SerializedFields.ElementType(declared);
            if (elem != null)
            {
                if (!CanHold(elem)) return false;
                // A null list or array stays null on the clone in this stub. Unity's serializer
                // gives the clone an empty one instead.
                if (value == null) return true;
                if (depth >= MaxDepth) return false;
                var src = (IList)value;
                IList list = declared.IsArray ? Array.CreateInstance(elem, src.Count) : (IList)Activator.CreateInstance(declared);
                for (int i = 0; i < src.Count; i++)
                {
                    TryCopy(src[i], elem, map, depth + 1, out var item);
                    if (declared.IsArray) list[i] = item; else list.Add(item);
                }
                copy = list;
                return true;
            }
            if (SerializedFields.IsSerializableClass(declared))
            {
                // A null [Serializable] class field stays null on the clone in this stub. Unity's
                // serializer makes a new instance with its field defaults.
                if (value == null) return true;
                if (depth >= MaxDepth) return false;
                var type = value.GetType();
                object inst;
                try { inst = Activator.CreateInstance(type, true); }
                catch { inst = RuntimeHelpers.GetUninitializedObject(type); }
                CopyFields(value, inst, type, map, depth + 1);
                copy = inst;
                return true;
            }
            return false;
        }

        static bool CanHold(Type elem)
        {
            return SerializedFields.IsObjectRef(elem) || elem.IsPrimitive || elem.IsEnum || elem == typeof(string)
                || elem.IsValueType || SerializedFields.IsSerializableClass(elem);
        }
    }
}
