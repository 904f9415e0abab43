// Stand-in for the host IDE's SDK: the host's open project, an in-memory tree of named objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace _3S.CoDeSys.Core.Objects
{
    /// <summary>
    /// The open project. Its top level is Guid.Empty; factories are registered by their GUID.
    /// </summary>
    public class Project : IObjectManager, ISVInterceptionProvider, IObjectFactoryManager, IUndoManager
    {
        Dictionary<Guid, MetaObject> m_objects = new Dictionary<Guid, MetaObject>();
        Dictionary<Guid, IObjectFactory> m_factories = new Dictionary<Guid, IObjectFactory>();

        public Project()
        {
            m_objects[Guid.Empty] = new MetaObject(0, Guid.Empty, Guid.Empty, null, null);
        }

        public event ObjectEventHandler ObjectAdded;
        public event SVNodesPastingInterceptionHandler SVNodesPastingInterception;

        public IObjectFactoryManager ObjectFactoryManager => this;
        public bool InUndo { get; private set; }
        public bool InRedo => false;

        public void RegisterFactory(Guid factoryGuid, IObjectFactory factory) => m_factories[factoryGuid] = factory;
        public IObjectFactory GetFactory(Guid factoryGuid) => m_factories[factoryGuid];
        public IUndoManager GetUndoManager(int nProjectHandle) => this;
        public IMetaObjectStub GetMetaObjectStub(int nProjectHandle, Guid objectGuid) => m_objects[objectGuid];
        public IMetaObject GetObjectToRead(int nProjectHandle, Guid objectGuid) => m_objects[objectGuid];
        public void RenameObject(int nProjectHandle, Guid objectGuid, string stName) => m_objects[objectGuid].Name = stName;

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
            return meta.ObjectGuid;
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
