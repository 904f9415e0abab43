using System;

using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;

namespace Zallanex.Automation.OEM.MxxxSerialLines
{
    partial class MxxxSeriaLinesService
    {
        #region Private properties and methods

        /// <summary>
        /// The host's object manager
        /// </summary>
        private IObjectManager ObjectMgr
        {
            get { return MxxxDeviceObjectTool.ObjectMgr; }
        }

        /// <summary>
        /// Adds the manager device under parentGuid. _addInProgress is set meanwhile, so that the
        /// manager's own ObjectAdded is not handled.
        /// </summary>
        /// <returns>guid of the added object</returns>
        private Guid AddManager(int nProjectHandle, Guid parentGuid, Guid objectGuid, IDeviceObject device, string stName, int nIndex)
        {
            _addInProgress = true;
            Guid addedGuid = ObjectMgr.AddObject(nProjectHandle, parentGuid, objectGuid, device, stName, nIndex);
            _addInProgress = false;
            return addedGuid;
        }

        #endregion
    }
}
