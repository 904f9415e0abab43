/*
 * Acts as an object factory by handing each IObjectFactory member to the host's device object
 * factory. The wrapped factory is looked up by a fixed GUID through the object manager's factory
 * manager on first use and then cached. Two members do not simply forward: WizardPage returns
 * null, and ObjectCreated skips Guid.Empty. Create with arguments passes the batch arguments
 * unchanged, which is how the service builds a manager from its type, ID and version triple.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Core.SystemInstances;


namespace Zallanex.Automation.OEM.MxxxSerialLines
{
	[TypeGuid("{5E48C375-0AF3-447a-A5C2-8A485548731B}")]
	public class MxxxSerialLinesFactory : IObjectFactory
	{
		/// <summary>
		/// Cached wrapped factory; it stays null until a lookup succeeds.
		/// </summary>
		IObjectFactory m_deviceObjectFactory;

		
		#region IObjectFactory Implementation

		public bool AcceptsParentObject(_3S.CoDeSys.Core.Objects.IObject parentObject)
		{
			return DeviceObjectFactory.AcceptsParentObject(parentObject);
		}


		public _3S.CoDeSys.Core.Objects.IObject Create(string[] stBatchArguments)
		{
			return this.DeviceObjectFactory.Create(stBatchArguments);
		}


		public _3S.CoDeSys.Core.Objects.IObject Create()
		{
			return this.DeviceObjectFactory.Create();
		}


		public string Description
		{
			get { return DeviceObjectFactory.Description; }
		}


		public Type[] EmbeddedObjectTypes
		{
			get { return DeviceObjectFactory.EmbeddedObjectTypes; }
		}


		public Icon LargeIcon
		{
			get { return DeviceObjectFactory.LargeIcon; }
		}


		public string Name
		{
			get { return DeviceObjectFactory.Name; }
		}


		public Guid Namespace
		{
			get { return DeviceObjectFactory.Namespace; }
		}


		public string ObjectBaseName
		{
			get { return DeviceObjectFactory.ObjectBaseName; }
		}



		public void ObjectCreated(int nProjectHandle, Guid guidObject)
		{
            // Guid.Empty is not passed on to the wrapped factory.
            if ( guidObject == Guid.Empty )
                return;

            DeviceObjectFactory.ObjectCreated(nProjectHandle, guidObject);
		}


		public System.Windows.Forms.Control ObjectNameControl
		{
			get { return DeviceObjectFactory.ObjectNameControl; }
		}


		public Type ObjectType
		{
			get { return DeviceObjectFactory.ObjectType; }
		}


		public Icon SmallIcon
		{
			get { return DeviceObjectFactory.SmallIcon; }
		}


        /// <summary>
        /// No wizard page is offered, whatever the wrapped factory has.
        /// </summary>
        public Control WizardPage
        {
            get { return null; }
        }
        
        #endregion IObjectFactory Implementation
        
        
        #region Protected Properties
        
        /// <summary>
        /// If the lookup throws, the error is reported and null is returned, and the lookup is
        /// tried again on the next access because the field is still null.
        /// </summary>
        protected IObjectFactory DeviceObjectFactory 
        {
        	get
        	{
        		try
		        {
		        	if ( m_deviceObjectFactory == null )
			        {
			        	IObjectFactoryManager factoryMgr = 
			        		((IObjectManager)ComponentManager.Singleton.InstanceFactory.GetSystemInstance(
			        		typeof(IObjectManager).FullName)).ObjectFactoryManager;
			        	
			        	m_deviceObjectFactory = factoryMgr.GetFactory(
			        		DeviceObjectFactoryGUID);
			        }
		        }
		        catch(Exception e)
		        {
		        	Engine.MessageService.Error(e.ToString());
		        }
		        return m_deviceObjectFactory;
        	}
        }
		
		#endregion Protected Properties

        static Guid DeviceObjectPluginGUID = new Guid("{2A785A6D-F546-47d1-9107-6BCAA0F232CF}");
        /// <summary>
        /// Type GUID under which the factory manager returns the device object factory.
        /// </summary>
        static Guid DeviceObjectFactoryGUID = new Guid("{84d12aa5-3225-473b-9df6-18af40889bdf}");

	}
}
