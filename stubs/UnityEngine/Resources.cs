// Stand-in for the engine's Resources: loads the views kept as data files in the project's
// Resources/ folder. A view (prefab) is an XML tree of GameObject elements; each other element
// is a component named by its type, holding its serialized fields by name:
//   <GameObject name="Darken" layer="5" active="true">
//     <Transform position="0 0 0" rotation="0 0 0" scale="1 1 1" />
//     <UISprite enabled="true"><depth>3</depth><target ref="Child/Path" /></UISprite>
//     <GameObject name="Child" />
//   </GameObject>
// A field holds text, ref="path" to an object inside the view ("." for its root, ":Type" after
// the path for a component), asset="path" to another view or asset, <item> elements for a
// list, or elements for the fields of a class or struct. An asset that is not a view (a sprite,
// texture, sound...) is a blank placeholder, there when a file of its path with any extension is
// in the folder (a text asset holds the file's text); or a view gives one inline, named, with its
// fields:
//   <m_Clip name="Pop"><m_Length>0.4</m_Length></m_Clip>
// <GameObject view="path" /> places a copy of another view, which the element may rename.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
        private static string s_Folder;

        // The project's Resources/ folder, found upwards from the program's folder.
        internal static string Folder
        {
            get
            {
                if (s_Folder != null)
                    return s_Folder;
                for (DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "Resources")) && Directory.Exists(Path.Combine(d.FullName, "src")))
                        return s_Folder = Path.Combine(d.FullName, "Resources");
                return s_Folder = "Resources";
            }
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (IsPlaceholder(systemTypeInstance))
                return LoadPlaceholder(path, systemTypeInstance);
            Object asset;
            if (!s_Loaded.TryGetValue(path, out asset))
            {
                string file = Path.Combine(Folder, path + ".prefab");
                if (File.Exists(file))
                    asset = s_Loaded[path] = ReadView(file);
            }
            return asset != null && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }

        private static bool IsPlaceholder(Type type)
        {
            return typeof(Object).IsAssignableFrom(type) && type != typeof(Object) && type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type);
        }

        private static Object LoadPlaceholder(string path, Type type)
        {
            string key = path + ":" + type.Name;
            Object asset;
            if (s_Loaded.TryGetValue(key, out asset))
                return asset;
            string folder = Path.GetDirectoryName(Path.Combine(Folder, path));
            string name = Path.GetFileName(path);
            string[] files = Directory.Exists(folder) ? Array.FindAll(Directory.GetFiles(folder, name + ".*"), f => !f.EndsWith(".prefab")) : new string[0];
            if (files.Length == 0)
                return null;
            asset = s_Loaded[key] = Placeholder(type, name);
            if (asset is TextAsset)
                ((TextAsset)asset).m_Text = File.ReadAllText(files[0]);
            return asset;
        }

        // A blank asset of the type (a texture asked for is a 2D one).
        private static Object Placeholder(Type type, string name)
        {
            if (type == typeof(Texture))
                type = typeof(Texture2D);
            Object asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        // The asset is dropped; a later load gives a fresh one.
        public static void UnloadAsset(Object assetToUnload)
        {
            if (assetToUnload is GameObject || assetToUnload is Component)
            {
                Debug.LogError("UnloadAsset may only be used on individual assets and can not be used on GameObject's / Components or AssetBundles");
                return;
            }
            foreach (KeyValuePair<string, Object> pair in new List<KeyValuePair<string, Object>>(s_Loaded))
                if (ReferenceEquals(pair.Value, assetToUnload))
                    s_Loaded.Remove(pair.Key);
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        private static GameObject ReadView(string file)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            List<Action<GameObject>> links = new List<Action<GameObject>>();
            GameObject root = ReadObject(doc.DocumentElement, null, links);
            foreach (Action<GameObject> link in links)
                link(root);
            return root;
        }

        private static GameObject ReadObject(XmlElement e, Transform parent, List<Action<GameObject>> links)
        {
            GameObject go;
            if (e.HasAttribute("view"))
            {
                // A copy of another view placed in this one, as the editor leaves it: its references
                // stay inside the copy; this element may rename it and add to it.
                XmlDocument doc = new XmlDocument();
                doc.Load(Path.Combine(Folder, e.GetAttribute("view") + ".prefab"));
                List<Action<GameObject>> own = new List<Action<GameObject>>();
                go = ReadObject(doc.DocumentElement, parent, own);
                links.Add(root => own.ForEach(link => link(go)));
                if (e.HasAttribute("name"))
                    go.name = e.GetAttribute("name");
            }
            else
            {
                go = new GameObject(e.GetAttribute("name"), true);
                go.transform.m_Parent = parent;
                if (parent != null)
                    parent.m_Children.Add(go.transform);
            }
            if (e.HasAttribute("tag"))
                go.tag = e.GetAttribute("tag");
            if (e.HasAttribute("layer"))
                go.layer = int.Parse(e.GetAttribute("layer"), CultureInfo.InvariantCulture);
            if (e.HasAttribute("active"))
                go.m_ActiveSelf = bool.Parse(e.GetAttribute("active"));
            foreach (XmlNode node in e.ChildNodes)
            {
                XmlElement child = node as XmlElement;
                if (child == null)
                    continue;
                if (child.Name == "GameObject")
                    ReadObject(child, go.transform, links);
                else if (child.Name == "Transform")
                    ReadTransform(child, go.transform);
                else
                    ReadComponent(child, go, links);
            }
            return go;
        }

        private static void ReadTransform(XmlElement e, Transform t)
        {
            if (e.HasAttribute("position"))
                t.localPosition = (Vector3)Parse(e.GetAttribute("position"), typeof(Vector3));
            if (e.HasAttribute("rotation"))
            {
                Vector3 euler = (Vector3)Parse(e.GetAttribute("rotation"), typeof(Vector3));
                t.localRotation = Quaternion.Euler(euler.x, euler.y, euler.z);
            }
            if (e.HasAttribute("scale"))
                t.localScale = (Vector3)Parse(e.GetAttribute("scale"), typeof(Vector3));
        }

        private static void ReadComponent(XmlElement e, GameObject go, List<Action<GameObject>> links)
        {
            Type type = FindType(e.Name);
            if (type == null)
            {
                Debug.LogWarning("The referenced script (" + e.Name + ") on this Behaviour is missing!");
                return;
            }
            Component c = go.AddComponent(type);
            if (e.HasAttribute("enabled"))
                ((Behaviour)c).m_Enabled = bool.Parse(e.GetAttribute("enabled"));
            ReadFields(e, c, links);
        }

        private static void ReadFields(XmlElement e, object target, List<Action<GameObject>> links)
        {
            foreach (XmlNode node in e.ChildNodes)
            {
                XmlElement child = node as XmlElement;
                if (child == null)
                    continue;
                FieldInfo field = null;
                foreach (FieldInfo f in Serialization.Fields(target.GetType()))
                    if (f.Name == child.Name)
                        field = f;
                if (field == null)
                {
                    Debug.LogWarning("No serialized field " + child.Name + " on " + target.GetType().Name);
                    continue;
                }
                ReadValue(child, field.FieldType, links, v => field.SetValue(target, v));
            }
        }

        private static void ReadValue(XmlElement e, Type type, List<Action<GameObject>> links, Action<object> set)
        {
            if (e.HasAttribute("ref"))
            {
                string path = e.GetAttribute("ref");
                links.Add(root => set(Find(root, path, type)));
            }
            else if (e.HasAttribute("asset"))
            {
                string path = e.GetAttribute("asset");
                links.Add(root => set(Load(path, type)));
            }
            else if (IsPlaceholder(type))
            {
                Object asset = Placeholder(type, e.GetAttribute("name"));
                ReadFields(e, asset, links);
                set(asset);
            }
            else if (type.IsArray || typeof(IList).IsAssignableFrom(type))
            {
                Type itemType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                List<XmlElement> items = new List<XmlElement>();
                foreach (XmlNode node in e.ChildNodes)
                    if (node is XmlElement)
                        items.Add((XmlElement)node);
                IList list = type.IsArray ? (IList)Array.CreateInstance(itemType, items.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Count; i++)
                {
                    int index = i;
                    if (!type.IsArray)
                        list.Add(itemType.IsValueType ? Activator.CreateInstance(itemType) : null);
                    ReadValue(items[i], itemType, links, v => list[index] = v);
                }
                set(list);
            }
            else if (!type.IsValueType && type != typeof(string) && !typeof(Object).IsAssignableFrom(type))
            {
                object instance = Activator.CreateInstance(type, true);
                ReadFields(e, instance, links);
                set(instance);
            }
            else if (type.IsValueType && !type.IsPrimitive && !type.IsEnum && e.SelectSingleNode("*") != null)
            {
                // A struct given by its fields is copied in once its references are in.
                object instance = Activator.CreateInstance(type);
                ReadFields(e, instance, links);
                links.Add(root => set(instance));
            }
            else
                set(Parse(e.InnerText, type));
        }

        // A path inside the view, with ":Type" for one of that object's components.
        private static object Find(GameObject root, string path, Type type)
        {
            string[] parts = path.Split(':');
            Transform t = parts[0] == "." || parts[0] == "" ? root.transform : root.transform.Find(parts[0]);
            if (t == null)
                return null;
            if (parts.Length > 1)
                return t.gameObject.GetComponent(parts[1]);
            if (type == typeof(GameObject) || type == typeof(Object))
                return t.gameObject;
            return t.gameObject.GetComponent(type);
        }

        internal static object Parse(string text, Type type)
        {
            text = text.Trim();
            if (type == typeof(string))
                return text;
            if (type.IsEnum)
                return Enum.Parse(type, text);
            if (type.IsPrimitive)
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            // Vectors, colours and the like: their float fields in order.
            object value = Activator.CreateInstance(type);
            string[] numbers = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
            for (int i = 0; i < numbers.Length && i < fields.Length; i++)
                fields[i].SetValue(value, float.Parse(numbers[i], CultureInfo.InvariantCulture));
            return value;
        }

        internal static Type FindType(string name)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                foreach (Type t in SafeTypes(a))
                    if ((t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t))
                        return t;
            return null;
        }

        private static Type[] SafeTypes(Assembly a)
        {
            try
            {
                return a.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return Array.FindAll(e.Types, t => t != null);
            }
        }
    }
}
