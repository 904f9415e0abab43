/*
 * Adds to an object the manager device that one of its parent connectors asks for. Once the UI is
 * up, two handlers are hooked to the object manager. Before a paste, the GUIDs of pasted objects
 * that carry a default-manager custom item are recorded. When an object is added outside undo and
 * redo, and it is neither recorded nor added while _addInProgress is set, the item's device type,
 * ID and version are read. A device is then built from them and added with a name unique in the
 * project.
 */
using System;
using System.Collections.Generic;
using Zallanex.Automation.OEM.ServicesInterface;

using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.SystemInstances;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using System.Xml;

namespace Zallanex.Automation.OEM.MxxxSerialLines
{
    [TypeGuid("{E098DBA8-E278-440b-8138-152E2FA6A9D8}")]
    partial class MxxxSeriaLinesService : IMXXXServices
    {
        /// <summary>
        /// GUIDs recorded by the latest paste interception; the list is emptied at the start of
        /// each paste, so only that paste's objects are skipped when they are added.
        /// </summary>
        List<Guid> _pastedObjectsWithDefMgr = new List<Guid>();
        /// <summary>
        /// While true, HandlerObjectAdded does nothing; AddRequiredObject sets it back to false
        /// only when adding fails.
        /// </summary>
        bool _addInProgress = false;

        #region IMXXXServices Members

        public void Init()
        {
        }

        public void InitAfterUI()
        {
            // The handlers are hooked only here, so no paste tracking or manager creation happens
            // before this call.
            RegisterEvents();
        }

        #endregion

        #region Private methods and events

        private void RegisterEvents()
        {
            ObjectMgr.ObjectAdded += new ObjectEventHandler(HandlerObjectAdded);
            ((ISVInterceptionProvider)ObjectMgr).SVNodesPastingInterception +=
                new SVNodesPastingInterceptionHandler(OnSVNodesPastingInterception);
        }


        private bool IsPastedObjectWithDefMgr(Guid objectGuid)
        {
            return _pastedObjectsWithDefMgr.Contains(objectGuid);
        }

        /// <summary>
        /// Returns true with the type, ID and version triple from the first matching connector;
        /// otherwise the triple stays three empty strings.
        /// </summary>
        private bool IsObjectRequireDefaultManager(IObject obj, out string[] deviceIdentification)
        {
            bool bRes = false;
            deviceIdentification = new string[3] {string.Empty, string.Empty, string.Empty};

            if (obj is IDeviceObject)
            {
                IDeviceObject dev = obj as IDeviceObject;

                foreach (IConnector con in dev.Connectors)
                {
                    // For a device only implicit parent connectors are checked; an explicit
                    // connector is checked when it is the object itself.
                    if (!con.IsExplicit && con.ConnectorRole == ConnectorRole.Parent)
                    {
                        bRes = HasConnectorDefaultManager(con, out deviceIdentification);
                        if (bRes) break;
                    }
                }
            }
            else if (obj is IExplicitConnector)
            {
                IExplicitConnector con = obj as IExplicitConnector;
                bRes = HasConnectorDefaultManager(con, out deviceIdentification);
            }

            return bRes;
        }

        private bool HasConnectorDefaultManager(IConnector connector, out string[] deviceIdentification)
        {
            bool bRes = false;
            deviceIdentification = new string[3] { string.Empty, string.Empty, string.Empty };

            // Only parent connectors are searched, and only the first custom item with the
            // default-manager name is read.
            if (connector.ConnectorRole == ConnectorRole.Parent)
            {
                foreach (ICustomItem item in connector.CustomItems)
                {
                    if (item.Name == Constants.OEMcDefaultManager)
                    {
                        XmlDocument doc = new XmlDocument();
                        // The item data is parsed as XML and its top-level element of the same
                        // name supplies the attributes; GetAttribute gives an empty string for a
                        // missing attribute.
                        doc.LoadXml(item.Data);
                        XmlElement element = doc[Constants.OEMcDefaultManager];
                        deviceIdentification = new string[3] {element.GetAttribute(Constants.DeviceTypeAttribute),
                                                              element.GetAttribute(Constants.DeviceIDAttribute),
                                                              element.GetAttribute(Constants.VersionAttribute) };
                        bRes = true;
                        break;
                    }
                }
            }
            return bRes;
        }

        /// <summary>
        /// Builds the name from the device info, made an IEC identifier and suffixed until no
        /// device in the project has it, and renames only if that differs from the current name.
        /// </summary>
        private void RenameDefaultManager(IDeviceObject device)
        {
            string newName = MxxxDeviceObjectTool.CreateInstanceNameBase(device.DeviceInfo);
            string uniqueName =  MxxxDeviceObjectTool.CreateUniqueIdentifier(
                device.MetaObject.ProjectHandle, newName);

            if (device.MetaObject.Name != uniqueName)
                ObjectMgr.RenameObject(device.MetaObject.ProjectHandle,
                                       device.MetaObject.ObjectGuid, uniqueName);
        }


        private void OnSVNodesPastingInterception(object sender, SVNodesPastingEventArgs e)
        {
            _pastedObjectsWithDefMgr.Clear();
            foreach (IPastedObject poToPaste in e.ObjectsToPaste)
            {
                string[] deviceIdentification;
                bool bMustCrtDefaultManager = IsObjectRequireDefaultManager(poToPaste.Object,out deviceIdentification);
                if (bMustCrtDefaultManager)
                {
                    _pastedObjectsWithDefMgr.Add(poToPaste.ObjectGuid);
                }
            }
        }

        private void HandlerObjectAdded(object sender, ObjectEventArgs e)
        {
            // Objects brought back by undo or redo are left as they are.
            if ( ObjectMgr.GetUndoManager(e.ProjectHandle).InRedo || ObjectMgr.GetUndoManager(e.ProjectHandle).InUndo )
                return;

            // manage copy-paste
            // DefaultManager could be already added throught PastedObject list
            if (IsPastedObjectWithDefMgr(e.ObjectGuid) || _addInProgress)
                return;

            IMetaObject metaObject = ObjectMgr.GetObjectToRead(e.ProjectHandle, e.ObjectGuid);

            string[] deviceIdentification = null;

            bool bMustCrtDefaultManager = IsObjectRequireDefaultManager(metaObject.Object,out deviceIdentification);
            if (bMustCrtDefaultManager)
            {
                AddRequiredObject(e.ProjectHandle, e.ObjectGuid, deviceIdentification);
            }
        }

        /// <summary>
        /// Any exception is reported. The object is then left without a manager and only the
        /// in-progress flag is reset.
        /// </summary>
        private void AddRequiredObject(int projectHdle, Guid parentObjGuid, string[] defaultManagerId)
        {
            try
            {
                MxxxSerialLinesFactory factory = new MxxxSerialLinesFactory();
                IDeviceObject objectToAdd = 
                    (IDeviceObject)factory.Create(defaultManagerId);

                // Example: device info named Serial Manager gives Serial_Manager; if a device
                // already has that name, Serial_Manager1 is tried, then Serial_Manager2.
                string newName = MxxxDeviceObjectTool.CreateInstanceNameBase(objectToAdd.DeviceInfo);
                string uniqueName = MxxxDeviceObjectTool.CreateUniqueIdentifier(projectHdle, newName);

                // A fresh GUID is passed for the manager, and the GUID returned here is the one
                // the factory is told about.
                Guid objGuid = AddManager(projectHdle, parentObjGuid, Guid.NewGuid(), objectToAdd, uniqueName, -1);

                factory.ObjectCreated(projectHdle, objGuid);
            }
            catch (Exception e)
            {
                Engine.MessageService.Error(e.ToString());
                _addInProgress = false;
            }
        }
        #endregion
    }
}
