// Stand-in for the host IDE's SDK: project objects, their factories, events and paste interception.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace _3S.CoDeSys.Core.Objects
{
    public interface IObject
    {
    }

    public interface IMetaObjectStub
    {
        Type ObjectType { get; }
    }

    public interface IMetaObject
    {
        IObject Object { get; }
        int ProjectHandle { get; }
        Guid ObjectGuid { get; }
        string Name { get; }
    }

    public interface IUndoManager
    {
        bool InUndo { get; }
        bool InRedo { get; }
    }

    public interface IObjectManager
    {
        event ObjectEventHandler ObjectAdded;
        IObjectFactoryManager ObjectFactoryManager { get; }
        Guid[] GetAllObjects(int nProjectHandle, string stName);
        IMetaObjectStub GetMetaObjectStub(int nProjectHandle, Guid objectGuid);
        IMetaObject GetObjectToRead(int nProjectHandle, Guid objectGuid);
        void RenameObject(int nProjectHandle, Guid objectGuid, string stName);
        IUndoManager GetUndoManager(int nProjectHandle);
        /// <summary>Adds obj under parentGuid at nIndex, -1 appending, and returns its guid.</summary>
        Guid AddObject(int nProjectHandle, Guid parentGuid, Guid objectGuid, IObject obj, string stName, int nIndex);
    }

    public delegate void ObjectEventHandler(object sender, ObjectEventArgs e);

    public class ObjectEventArgs : EventArgs
    {
        public ObjectEventArgs(int nProjectHandle, Guid objectGuid)
        {
            ProjectHandle = nProjectHandle;
            ObjectGuid = objectGuid;
        }

        public int ProjectHandle { get; }
        public Guid ObjectGuid { get; }
    }

    public interface IPastedObject
    {
        IObject Object { get; }
        Guid ObjectGuid { get; }
    }

    public delegate void SVNodesPastingInterceptionHandler(object sender, SVNodesPastingEventArgs e);

    public class SVNodesPastingEventArgs : EventArgs
    {
        public SVNodesPastingEventArgs(IPastedObject[] objectsToPaste)
        {
            ObjectsToPaste = objectsToPaste;
        }

        public IPastedObject[] ObjectsToPaste { get; }
    }

    public interface ISVInterceptionProvider
    {
        event SVNodesPastingInterceptionHandler SVNodesPastingInterception;
    }

    public interface IObjectFactoryManager
    {
        IObjectFactory GetFactory(Guid factoryGuid);
    }

    public interface IObjectFactory
    {
        bool AcceptsParentObject(IObject parentObject);
        IObject Create(string[] stBatchArguments);
        IObject Create();
        string Description { get; }
        Type[] EmbeddedObjectTypes { get; }
        Icon LargeIcon { get; }
        string Name { get; }
        Guid Namespace { get; }
        string ObjectBaseName { get; }
        void ObjectCreated(int nProjectHandle, Guid guidObject);
        Control ObjectNameControl { get; }
        Type ObjectType { get; }
        Icon SmallIcon { get; }
        Control WizardPage { get; }
    }
}
