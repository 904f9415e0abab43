// Stand-in for the host IDE's SDK: the host's open project, an in-memory tree of named objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace _3S.CoDeSys.Core.Objects
{
    /// <summary>
    /// The open project. Its top level is Guid.Empty; factories are registered by their GUID.
    /// </summary>
    public class Project : IObjectManager, ISVInterceptionProvider, IObjectFactoryManager, IUndoManager
    {
        Dictionary<Guid, MetaObject> m_objects = new Dictionary<Guid, MetaObject>();
        Dictionary<Guid, IObjectFactory> m_factories = new Dictionary<Guid, IObjectFactory>();
        /// <summary>
        /// Only deletions are recorded, so Undo restores the last deleted subtree alone. The host's
        /// undo also reverts adds and pastes.
        /// </summary>
        Stack<(int nIndex, List<MetaObject> subtree)> m_deleted = new Stack<(int, List<MetaObject>)>();

        public Project()
        {
            m_objects[Guid.Empty] = new MetaObject(0, Guid.Empty, Guid.Empty, null, null);
        }

        public event ObjectEventHandler ObjectAdded;
        public event SVNodesPastingInterceptionHandler SVNodesPastingInterception;

        public IObjectFactoryManager ObjectFactoryManager => this;
        public bool InUndo { get; private set; }
        /// <summary>
        /// Always false here, as this stub has no redo. The host's undo manager reports true while
        /// a redo runs.
        /// </summary>
        public bool InRedo => false;

        public void RegisterFactory(Guid factoryGuid, IObjectFactory factory) => m_factories[factoryGuid] = factory;
        public IObjectFactory GetFactory(Guid factoryGuid) => m_factories[factoryGuid];
        public IUndoManager GetUndoManager(int nProjectHandle) => this;
        /// <summary>
        /// Every method here ignores the project handle, since the stub holds one project. The host
        /// chooses the project by its handle.
        /// </summary>
        public IMetaObjectStub GetMetaObjectStub(int nProjectHandle, Guid objectGuid) => m_objects[objectGuid];
        public IMetaObject GetObjectToRead(int nProjectHandle, Guid objectGuid) => m_objects[objectGuid];
        public void RenameObject(int nProjectHandle, Guid objectGuid, string stName) => m_objects[objectGuid].Name = stName;

        public IMetaObject[] GetChildren(Guid parentGuid) => m_objects[parentGuid].Children.ToArray();

        public Guid[] GetAllObjects(int nProjectHandle, string stName) =>
            m_objects.Values.Where(meta => meta.Name == stName).Select(meta => meta.ObjectGuid).ToArray();

        public Guid AddObject(int nProjectHandle, Guid parentGuid, Guid objectGuid, IObject obj, string stName, int nIndex) =>
            Add(new MetaObject(nProjectHandle, parentGuid, objectGuid, obj, stName), nIndex);

        Guid Add(MetaObject meta, int nIndex)
        {
            List<MetaObject> siblings = m_objects[meta.ParentGuid].Children;
            m_objects.Add(meta.ObjectGuid, meta);
            siblings.Insert(nIndex < 0 ? siblings.Count : nIndex, meta);
            if (meta.Object is DeviceObject.DeviceObject device)
                device.MetaObject = meta;
            ObjectAdded?.Invoke(this, new ObjectEventArgs(meta.ProjectHandle, meta.ObjectGuid));
            return meta.ObjectGuid;
        }

        /// <summary>
        /// Copies the object with its subtree under parentGuid, with new guids and names unused in
        /// the project. The paste is announced with every copy before they are added, parents first.
        /// </summary>
        public void Paste(Guid objectGuid, Guid parentGuid)
        {
            List<MetaObject> copies = new List<MetaObject>();
            Copy(m_objects[objectGuid], parentGuid, copies);
            SVNodesPastingInterception?.Invoke(this, new SVNodesPastingEventArgs(copies.ToArray()));
            foreach (MetaObject copy in copies)
                Add(copy, -1);
        }

        void Copy(MetaObject meta, Guid parentGuid, List<MetaObject> copies)
        {
            string stName = meta.Name;
            for (int n = 1; m_objects.Values.Concat(copies).Any(other => other.Name == stName); n++)
                stName = meta.Name + n;
            MetaObject copy = new MetaObject(meta.ProjectHandle, parentGuid, Guid.NewGuid(),
                (IObject)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(meta.Object, null), stName);
            copies.Add(copy);
            foreach (MetaObject child in meta.Children)
                Copy(child, copy.ObjectGuid, copies);
        }

        /// <summary>
        /// Deletes the object with its subtree. Undo puts the last deleted subtree back.
        /// </summary>
        public void Delete(Guid objectGuid)
        {
            MetaObject meta = m_objects[objectGuid];
            List<MetaObject> subtree = Subtree(meta).ToList();
            List<MetaObject> siblings = m_objects[meta.ParentGuid].Children;
            m_deleted.Push((siblings.IndexOf(meta), subtree));
            siblings.Remove(meta);
            foreach (MetaObject deleted in subtree)
            {
                m_objects.Remove(deleted.ObjectGuid);
                deleted.Children.Clear();
            }
        }

        static IEnumerable<MetaObject> Subtree(MetaObject meta) => new[] { meta }.Concat(meta.Children.SelectMany(Subtree));

        public void Undo()
        {
            (int nIndex, List<MetaObject> subtree) = m_deleted.Pop();
            InUndo = true;
            for (int i = 0; i < subtree.Count; i++)
                Add(subtree[i], i == 0 ? nIndex : -1);
            InUndo = false;
        }
    }

    internal class MetaObject : IMetaObject, IMetaObjectStub, IPastedObject
    {
        internal MetaObject(int nProjectHandle, Guid parentGuid, Guid objectGuid, IObject obj, string stName)
        {
            ProjectHandle = nProjectHandle;
            ParentGuid = parentGuid;
            ObjectGuid = objectGuid;
            Object = obj;
            Name = stName;
        }

        public int ProjectHandle { get; }
        public Guid ObjectGuid { get; }
        public IObject Object { get; }
        public string Name { get; set; }
        public Type ObjectType => Object.GetType();
        internal Guid ParentGuid { get; }
        internal List<MetaObject> Children { get; } = new List<MetaObject>();
    }
}
