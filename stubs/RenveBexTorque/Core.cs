// Stand-in for the engine's object core (RenveBex.Torque.Core): objects, components, the object
// database and folders, written from what the game calls. Scenes are not loaded here; whoever plays
// the scene's part builds objects, adds components and registers them.
using System;
using System.Collections.Generic;
using System.Linq;
using RenveBex.Torque.Sim;
using RenveBex.Torque.T2D;

namespace RenveBex.Torque.Core
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class TorqueXmlSchemaTypeAttribute : Attribute
    {
        public string DefaultValue { get; set; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class TorqueXmlSchemaFieldAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class TorqueXmlSchemaDependencyAttribute : Attribute
    {
        public Type Type { get; set; }
    }

    public class TorqueInterface { }

    public class TorqueObject
    {
        public string Name { get; set; }
        public bool IsRegistered { get; internal set; }
        /// <summary>A template is found by name and cloned, but its components never register.</summary>
        public bool IsTemplate { get; set; }
        public bool MarkForDelete { get; set; }
        public TorqueFolder Folder
        {
            get { return _folder; }
            set
            {
                if (_folder != null) _folder.Children.Remove(this);
                _folder = value;
                if (_folder != null) _folder.Children.Add(this);
            }
        }
        public TorqueComponentContainer Components { get; private set; }

        public TorqueObject()
        {
            Components = new TorqueComponentContainer(this);
        }

        public T As<T>() where T : class
        {
            return this as T;
        }

        /// <summary>
        /// Same type and values, not registered and no template; each component is a new instance
        /// filled by its own CopyTo.
        /// </summary>
        public virtual TorqueObject Clone()
        {
            TorqueObject clone = (TorqueObject)MemberwiseClone();
            clone.Name = null;
            clone.IsRegistered = false;
            clone.IsTemplate = false;
            clone.MarkForDelete = false;
            clone._folder = null;
            clone.Components = new TorqueComponentContainer(clone);
            foreach (TorqueComponent component in Components.All)
            {
                TorqueComponent copy = (TorqueComponent)Activator.CreateInstance(component.GetType());
                component.CopyTo(copy);
                clone.Components.AddComponent(copy);
            }
            _CopyTo(clone);
            return clone;
        }

        /// <summary>Lets a subclass give the clone its own copies of reference fields.</summary>
        protected virtual void _CopyTo(TorqueObject clone) { }

        internal virtual void _OnUnregisterObject() { }

        private TorqueFolder _folder;
    }

    public class TorqueFolder : TorqueObject
    {
        internal List<TorqueObject> Children = new List<TorqueObject>();
    }

    public class TorqueComponentContainer
    {
        readonly TorqueObject _owner;
        readonly List<TorqueComponent> _components = new List<TorqueComponent>();

        internal TorqueComponentContainer(TorqueObject owner)
        {
            _owner = owner;
        }

        internal IEnumerable<TorqueComponent> All { get { return _components.ToArray(); } }

        public void AddComponent(TorqueComponent component)
        {
            _components.Add(component);
        }

        public T FindComponent<T>() where T : class
        {
            return _components.OfType<T>().FirstOrDefault();
        }

        internal void Register()
        {
            foreach (TorqueComponent component in _components.ToArray())
            {
                if (!component._Register(_owner))
                    _components.Remove(component);
            }
        }

        internal void Unregister()
        {
            foreach (TorqueComponent component in _components.ToArray())
                component._Unregister();
        }
    }

    public class TorqueComponent
    {
        public TorqueObject Owner { get; private set; }

        /// <summary>The component's name: its class name.</summary>
        public string Name { get { return GetType().Name; } }

        public virtual void CopyTo(TorqueComponent obj) { }

        protected virtual bool _OnRegister(TorqueObject owner)
        {
            Owner = owner;
            return true;
        }

        protected virtual void _OnUnregister() { }

        protected virtual void _RegisterInterfaces(TorqueObject owner) { }

        internal bool _Register(TorqueObject owner)
        {
            _RegisterInterfaces(owner);
            return _OnRegister(owner);
        }

        internal void _Unregister()
        {
            _OnUnregister();
        }
    }

    public class TorqueObjectDatabase
    {
        static TorqueObjectDatabase _instance;
        public static TorqueObjectDatabase Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new TorqueObjectDatabase();
                return _instance;
            }
        }

        readonly List<TorqueObject> _objects = new List<TorqueObject>();

        public T2DSceneGraph CurrentSceneGraph { get; set; }

        public void Register(TorqueObject obj)
        {
            if (_objects.Contains(obj))
                return;
            _objects.Add(obj);
            obj.IsRegistered = true;
            if (!obj.IsTemplate)
                obj.Components.Register();
        }

        public TorqueObject FindObject(string name)
        {
            return _objects.LastOrDefault(o => o.Name == name);
        }

        public IEnumerable<T> FindObjects<T>() where T : class
        {
            return _objects.OfType<T>().ToList();
        }

        /// <summary>Unregisters every object marked for delete: components first, then its ticks.</summary>
        internal void DeleteMarkedObjects()
        {
            foreach (TorqueObject obj in _objects.Where(o => o.MarkForDelete).ToList())
            {
                _objects.Remove(obj);
                if (!obj.IsTemplate)
                    obj.Components.Unregister();
                obj._OnUnregisterObject();
                obj.IsRegistered = false;
                ProcessList.Instance.RemoveObject(obj);
            }
        }
    }

    /// <summary>A loaded resource; Instance is the loaded object.</summary>
    public class Resource<T> where T : class
    {
        public Resource(T instance)
        {
            Instance = instance;
        }

        public T Instance { get; private set; }
    }
}

namespace PlatformExtensions
{
    public class TorqueCookie { }
    public class TorqueCookieType { }
}

namespace RenveBex.Torque.Materials
{
    public class RenderMaterial { }
    public class MaterialInstanceData { }

    public class SimpleMaterial : RenderMaterial
    {
        public string TextureFilename { get; set; }
    }
}

namespace RenveBex.Torque.RenderManager
{
    public class SceneRenderState { }
}

namespace RenveBex.Torque.SceneGraph
{
    public class RenderInstance { }
}
