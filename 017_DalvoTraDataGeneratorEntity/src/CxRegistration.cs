/*
 * Handles registration for the data generator. It chooses product types, registration options and
 * plugin lists from the application's mode flags and registration status, and it decides which
 * repository properties, actions and objects are visible or enabled. Visibility comes from an
 * embedded XML schema that is loaded once into a static field and searched by a path of class
 * codes under the current product type code. Each object's parsed settings are cached by that
 * path, including lookups that found nothing, until ClearRegistrationCache empties the cache. When
 * a repository allows editing predefined items, every check passes.
 */
using System;
using System.Collections;
using System.Xml;
using System.Reflection;

using DalvoTra.Utils;
using DalvoTra.Data;
using DalvoTra.Repository;

using DalvoTra.BaseEntityClasses.Entity;
using BrireTor;

namespace DalvoTra.DataGenerator.Entity
{
	public class CxRegistration : PrileRexAppRegistration
	{
		public CxRegistration(CxRepositoryApplication app) : base(app)
		{
			// The schema is static, so the first instance loads it and later instances share it.
			if(m_XmlSchema == null)
				m_XmlSchema = LoadXmlSchema();
		}

		public override NxProductType[] GetProductTypes()
		{
			// Scrambler and client-server builds offer only ServerDeveloper.
			if(CxDataGeneratorApplication.IsScrambler || CxDataGeneratorApplication.IsClientServerVersion)
				return new NxProductType[] {NxProductType.ServerDeveloper};
			else
				return new NxProductType[] {NxProductType.Developer, NxProductType.ServerDeveloper};
		}
		public override NxProductSubType[] GetProductSubTypes()
		{
			return new NxProductSubType[] {NxProductSubType.Trial, NxProductSubType.Commercial};
		}
		public override NxRegistrationOptions GetRegistrationOptions(NxProductType productType, NxProductSubType subType)
		{
			// A server process allows only server registration.
			if(CxDataGeneratorApplication.IsServer)
				return NxRegistrationOptions.AllowServer;
			else
				return NxRegistrationOptions.AllowClient | NxRegistrationOptions.AllowServer | NxRegistrationOptions.AllowStandalone;
		}
		
		#region Customization
		protected const string REGISTRATION_SCHEMA_FILE = "RegistrationSchema.xml";
		protected const string VISIBLE_ACTIONS_NODE_NAME = "VisibleActions";
		protected const string ENABLED_ACTIONS_NODE_NAME = "EnabledActions";
		protected const string VISIBLE_PROPERTIES_NODE_NAME = "VisibleProperties";
		protected const string VISIBLE_OBJECTS_NODE_NAME = "VisibleObjects";
		
		/// <summary>
		/// Holds the parsed settings for one object. Each list stays null until its first entry is
		/// added, and a null list means no restriction, so every item of that kind counts as
		/// registered. Once a list exists, only the codes in it pass.
		/// </summary>
		protected class CxObjectRegistrationProperties
		{
			public CxObjectRegistrationProperties(CxRepositoryObject obj)
			{
				m_Object = obj;
			}
			public void RegisterProperty(string propertyCd)
			{
				if(m_VisibleProperties == null)
					m_VisibleProperties = new ArrayList(1);
				m_VisibleProperties.Add(propertyCd);
			}
			public void RegisterAction(string actionCd)
			{
				if(m_VisibleActions == null)
					m_VisibleActions = new ArrayList(1);
				m_VisibleActions.Add(actionCd);
			}
			public void EnableAction(string actionCd)
			{
				if(m_EnabledActions == null)
					m_EnabledActions = new ArrayList(1);
				m_EnabledActions.Add(actionCd);
			}
			public void RegisterObject(string objectName)
			{
				if(m_VisibleActions == null)
					m_VisibleActions = new ArrayList(1);
				m_VisibleActions.Add(objectName);
			}
			
			public bool GetIsPropertyRegistered(CxAbstractProperty property)
			{
				// For example, with the list {"Length"}, property Length returns true, property
				// Name returns false, and a null property returns false.
				return m_VisibleProperties == null || property != null && m_VisibleProperties.IndexOf(property.Name) >= 0;
			}
			public bool GetIsActionRegistered(CxRepositoryAction action)
			{
				return m_VisibleActions == null || action != null && m_VisibleActions.IndexOf(action.Code) >= 0;
			}
			public bool GetIsActionEnabled(CxRepositoryAction action)
			{
				return m_EnabledActions == null || action != null && m_EnabledActions.IndexOf(action.Code) >= 0;
			}
			public bool GetIsObjectRegistered(CxRepositoryObject obj)
			{
				return m_VisibleObjects == null || obj != null && m_VisibleObjects.IndexOf(obj.Name) >= 0;
			}
			
			protected CxRepositoryObject m_Object;
			protected IList m_VisibleActions;
			protected IList m_EnabledActions;
			protected IList m_VisibleProperties;
			protected IList m_VisibleObjects;
		}
		
		protected static XmlDocument LoadXmlSchema()
		{
			return CxXmlUtils.LoadXmlFromResource(typeof(CxRegistration).Assembly, REGISTRATION_SCHEMA_FILE);
		}
		public string GetObjectPath(CxRepositoryObject obj)
		{
			// Builds a slash-separated path of ClassCd values from the root down, and ancestors
			// with an empty path add nothing. For example, a parent "Table" and a child "Column"
			// give "Table/Column". A null object or a missing schema returns null.
			string path = null;
			
			if (m_XmlSchema != null && obj != null)
				path = (obj.Parent != null && !CxUtils.IsEmpty(GetObjectPath(obj.Parent)) 
					? GetObjectPath(obj.Parent) + @"/" : "")
					+ (CxUtils.IsEmpty(obj.ClassCd) ? "" : obj.ClassCd);
			return path;
		}
		protected XmlNode GetObjectRegistrationProperties(CxRepositoryObject obj)
		{
			XmlNode res = null;
			
			if(obj != null && m_XmlSchema != null)
				res = m_XmlSchema.SelectSingleNode(m_XmlSchema.DocumentElement.Name + @"/" + ProductTypeCode + @"/" + GetObjectPath(obj));
			return res;
		}
		protected CxObjectRegistrationProperties GetRegisteredObjectFromCache(CxRepositoryObject obj)
		{
			// The Hashtable indexer returns null both for a missing key and for a cached null
			// entry. Contains tells these apart, so an object with no schema node is looked up
			// only once.
			CxObjectRegistrationProperties res = (CxObjectRegistrationProperties)m_RegisteredObjects[GetObjectPath(obj)];
			if(res == null && !m_RegisteredObjects.Contains(GetObjectPath(obj)))
			{
				XmlNode node = GetObjectRegistrationProperties(obj);
				if(node != null)
				{
					res = new CxObjectRegistrationProperties(obj);
					// Each child of this node adds its ActionCd attribute, and children without
					// the attribute are ignored.
					XmlNode actionsNode = node.SelectSingleNode(VISIBLE_ACTIONS_NODE_NAME);
					if(actionsNode != null)
						foreach(XmlNode actionNode in actionsNode.ChildNodes)
						{
							XmlNode actionCodeNode = actionNode.Attributes["ActionCd"];
							if(actionCodeNode != null)
								res.RegisterAction(actionCodeNode.Value);
						}
					// EnabledActions children are read the same way and fill the separate enabled
					// list.
					XmlNode enabledActionsNode = node.SelectSingleNode(ENABLED_ACTIONS_NODE_NAME);
					if(enabledActionsNode != null)
						foreach(XmlNode actionNode in enabledActionsNode.ChildNodes)
						{
							XmlNode actionCodeNode = actionNode.Attributes["ActionCd"];
							if(actionCodeNode != null)
								res.EnableAction(actionCodeNode.Value);
						}
					XmlNode propertiesNode = node.SelectSingleNode(VISIBLE_PROPERTIES_NODE_NAME);
					if(propertiesNode != null)
						foreach(XmlNode propertyNode in propertiesNode.ChildNodes)
						{
							XmlNode propertyCdNode = propertyNode.Attributes["PropertyCd"];
							if(propertyCdNode != null)
								res.RegisterProperty(propertyCdNode.Value);
						}
					// Children of VisibleObjects are read through their PropertyCd attribute and
					// added to the visible property list.
					XmlNode objectsNode = node.SelectSingleNode(VISIBLE_OBJECTS_NODE_NAME);
					if(objectsNode != null)
						foreach(XmlNode objectNode in objectsNode.ChildNodes)
						{
							XmlNode propertyCdNode = objectNode.Attributes["PropertyCd"];
							if(propertyCdNode != null)
								res.RegisterProperty(propertyCdNode.Value);
						}
				}
				// A null result is stored as well, so objects without a schema node stay hidden
				// until the cache is cleared.
				m_RegisteredObjects.Add(GetObjectPath(obj), res);
			}
			return res;
		}
		
		/// <summary>
		/// These three property names pass every visibility check.
		/// </summary>
		public static bool IsPropertyAlwaysVisible(CxAbstractProperty property)
		{
			return property != null
				&& (property.Name == "Name" || property.Name == "ModificationDate" || property.Name == "CreationDate");
		}
		/// <summary>
		/// Returns true for always-visible properties, a null property, or a repository that edits
		/// predefined items. Otherwise the owner must have a schema entry that lists the property,
		/// so an owner without a node hides all its other properties.
		/// </summary>
		public bool RegisterProperty(CxAbstractProperty property)
		{
			bool isRegistered = true;
			if(!IsPropertyAlwaysVisible(property) && property != null && !property.Repository.EditPredefinedItems)
			{
				CxObjectRegistrationProperties obj = GetRegisteredObjectFromCache(property.Owner);
				isRegistered = obj != null && obj.GetIsPropertyRegistered(property);
			}
			return isRegistered;
		}
		public bool RegisterAction(CxRepositoryAction action)
		{
			// Follows the same rule as RegisterProperty, applied to the action's object and its
			// visible action list.
			bool isRegistered = true;
			if(action != null && !action.Repository.EditPredefinedItems)
			{
				CxObjectRegistrationProperties obj = GetRegisteredObjectFromCache(action.Object);
				isRegistered = obj != null && obj.GetIsActionRegistered(action);
			}
			return isRegistered;
		}
		public bool EnableAction(CxRepositoryAction action)
		{
			// Uses the enabled list, which is separate from the visible list, so an action can be
			// visible but disabled.
			bool isEnabled = true;
			if(action != null && !action.Repository.EditPredefinedItems)
			{
				CxObjectRegistrationProperties obj = GetRegisteredObjectFromCache(action.Object);
				isEnabled = obj != null && obj.GetIsActionEnabled(action);
			}
			return isEnabled;
		}
		public bool RegisterObject(CxRepositoryObject obj)
		{
			// A null object also takes the else branch and counts as registered.
			bool isRegistered = false;
			if(obj != null && !obj.Repository.EditPredefinedItems)
			{
				CxObjectRegistrationProperties properties = GetRegisteredObjectFromCache(obj);
				isRegistered = properties != null && properties.GetIsObjectRegistered(obj);
			}
			else
				isRegistered = true;
			return isRegistered;
		}

		public override string[] GetPluginCodes()
		{
			// Returns null unless the registration is valid for ServerDeveloper. Scrambler builds
			// then get only Performance, and other builds get the static two-entry list.
			if(Status != NxRegistrationStatus.Valid || ProductType != NxProductType.ServerDeveloper)
				return null;
			if(CxDataGeneratorApplication.IsScrambler)
				return new string[] {PLUGIN_CODE_PERFORMANCE};
			return m_PluginCodes;
		}
		public override string[] GetPluginNames()
		{
			// Returns the same strings as the codes, because the name list repeats them.
			if(Status != NxRegistrationStatus.Valid || ProductType != NxProductType.ServerDeveloper)
				return null;
			if(CxDataGeneratorApplication.IsScrambler)
				return new string[] {PLUGIN_CODE_PERFORMANCE};
			return m_PluginNames;
		}
			
		#region Plugins
		public const string PLUGIN_CODE_SCRAMBLING = "Scrambling";
		public const string PLUGIN_CODE_BUSINESS_INTELLIGENCE = "BusinessIntelligence";
		public const string PLUGIN_CODE_PERFORMANCE = "Performance";
		protected static string[] m_PluginCodes = new string[] {PLUGIN_CODE_SCRAMBLING, 
															  PLUGIN_CODE_PERFORMANCE};
		protected static string[] m_PluginNames = new string[] {"Scrambling", 
															"Performance"};
		#endregion
			
		public bool IsDemo { get { return this.IsDemoVersion; }}
		/// <summary>
		/// Always true in scrambler builds, whatever the registration status. Otherwise it needs a
		/// valid ServerDeveloper registration with the Scrambling plugin.
		/// </summary>
		public bool IsScrambling { get { return CxDataGeneratorApplication.IsScrambler || Status == NxRegistrationStatus.Valid && ProductType == NxProductType.ServerDeveloper && GetIsPluginRegistered(PLUGIN_CODE_SCRAMBLING); }}
		public bool IsBusinessIntelligence { get { return Status == NxRegistrationStatus.Valid && ProductType == NxProductType.ServerDeveloper && GetIsPluginRegistered(PLUGIN_CODE_BUSINESS_INTELLIGENCE); }}
		public bool IsPerformance { get { return Status == NxRegistrationStatus.Valid && ProductType == NxProductType.ServerDeveloper && GetIsPluginRegistered(PLUGIN_CODE_PERFORMANCE); }}
		
		/// <summary>
		/// This method cleans cache with registered objects.
		/// </summary>
		protected override void ClearRegistrationCache()
		{
			base.ClearRegistrationCache();
			// Removing the cached entries, misses included, makes the next check re-read the
			// schema nodes, but the static schema itself is not reloaded.
			m_RegisteredObjects.Clear();
		}

		protected static XmlDocument m_XmlSchema = null;
		/// <summary>
		/// A per-instance cache keyed by object path, whose values may be null.
		/// </summary>
		protected IDictionary m_RegisteredObjects = new Hashtable();
		#endregion

		#region modified base class methods
		/// <summary>
		/// Returns the name of the product type.
		/// </summary>
		public override string GetProductTypeName(NxProductType productType)
		{
			// A client-server build that is not the scrambler shows ServerDeveloper as
			// "Enterprise", and every other case uses the base name.
			return CxDataGeneratorApplication.IsClientServerVersion && !CxDataGeneratorApplication.IsScrambler  
				&& productType == NxProductType.ServerDeveloper
					? "Enterprise" : base.GetProductTypeName (productType);
		}
		#endregion
	}
}
