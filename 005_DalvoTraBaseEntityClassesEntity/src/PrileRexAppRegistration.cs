/*
 * Checks and stores license keys for the application and its plugins, and caches what it finds.
 * Each query builds a ZalveLin from a name made of the market name and version, the product type
 * code and a subtype suffix, plus a registry path; plugins add their code to both.
 * GetCurrentStatus tries every subtype and type pair, keeps the matching key's status, days left
 * and counts, and caches them. The properties all read that cache. Plugin status is checked only
 * after the main status is OK, is cached per code, and both caches are cleared by Register and
 * RegisterPlugin.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using BrireTor;
using DalvoTra.Repository;
using DalvoTra.Utils;

namespace DalvoTra.BaseEntityClasses.Entity
{
	/// <summary>
	/// The numeric values index m_ProductTypeNames, so the first eight members must keep the same
	/// order as that array.
	/// </summary>
	public enum NxProductType
	{
		None = 0,
		Demo,
		Standard,
		Professional,
		Enterprise,
		Server,
		Premium,
		Unlimited,
		// Product types of the data generator and of the products that share its code.
		Developer,
		ServerDeveloper,
		DG_SERVER,
		Advanced,
		Passive,
		DataDictionary,
		DataGeneratorBasic
	}
	
	public enum NxProductSubType
	{
		/// <summary>
		/// Unknown is an alias of None (both 0), and None adds no suffix to registration names.
		/// </summary>
		None = 0, Unknown = None,
		Demo,
		// Subtypes of the data generator's keys.
		Trial,
		Commercial
	}
	
	public class PrileRexAppRegistration
	{
		protected CxRepositoryApplication m_App;
		/// <summary>
		/// Display names indexed by the integer value of NxProductType. Types from Developer onward
		/// lie past its end and fall back to their code.
		/// </summary>
		protected readonly string[] m_ProductTypeNames = new string[]
		{"None", "Demo", "Standard", "Professional", "Enterprise", "Server", "Premium", "Unlimited"};
		/// <summary>
		/// Becomes true once GetCurrentStatus fills the cached fields below, and
		/// ClearRegistrationCache resets it. The plugin tables are consulted only while it is true.
		/// </summary>
		protected bool m_IsStatusCached = false;
		protected NxRegistrationStatus m_CachedStatus;
		protected NxProductType m_CachedProductType;
		protected NxProductSubType m_CachedProductSubType;
		protected int m_CachedDaysLeft;
		protected int m_CachedCPUCount;
		protected int m_CachedInstanceCount;
		protected int m_CachedDeskTopCount;
		protected Hashtable m_CachedPluginStatus = new Hashtable();
		protected Hashtable m_CachedPluginDaysLeft = new Hashtable();

		/// <summary>
		/// Leaves m_App null, so methods that read the market name, version or registry path need
		/// it assigned before they run.
		/// </summary>
		protected PrileRexAppRegistration() {}
		
		public PrileRexAppRegistration(CxRepositoryApplication app)
		{
			// Names and registry paths are built from the application, so a null app is rejected
			// at construction.
			if (app == null)
				throw new ExException(ExResourceMsg.CreateMessage("BASE_ENTITY_001", "APPLICATION_NAME", this.GetType().Name).Message);
			m_App = app;
		}
		
		protected virtual string GetAppNamePart()
		{
			return m_App.MarketNameAndVersion;
		}
		
		protected virtual string GetAppName(NxProductType productType, NxProductSubType subType)
		{
			// For example, a Professional key with the Trial subtype gets the name part, a space,
			// "Professional", then " Trial".
			return GetAppNamePart() + " " + GetProductTypeCode(productType) + GetSubTypeSuffix(subType);
		}
		
		protected string GetSubTypeSuffix(NxProductSubType subType)
		{
			// None adds nothing; any other subtype adds a space and its enum name.
			if (subType == NxProductSubType.None) return "";
			return " " + subType.ToString();
		}
		
		protected string GetPluginName(string pluginCode)
		{
			// Uses the current ProductSubType, which is None unless the main status is OK, so
			// plugin keys follow the subtype the main key was found under.
			return GetAppNamePart() + " " + pluginCode + GetSubTypeSuffix(this.ProductSubType);
		}
		
		protected string GetPluginDisplayName(string pluginCode)
		{
			string[] codes = GetPluginCodes();
			string[] names = GetPluginNames();
			// Codes and names are matched by position. A missing list, an unknown code or a names
			// array too short for the index gives an empty string.
			if (codes != null && names != null)
			{
				int index = Array.IndexOf(codes, pluginCode);
				if (index >= 0 && index < names.Length)
					return names[index];
			}
			return "";
		}
		
		public virtual string GetAppDisplayName()
		{
			return m_App.MarketName;
		}
		
		public virtual string GetProductTypeCode(NxProductType productType)
		{
			return productType.ToString();
		}
		
		public virtual string GetProductTypeName(NxProductType productType)
		{
			// Only the upper bound is checked. For example, Developer (8) is not below the array
			// length 8, so its code "Developer" is returned.
			if ((int)productType < m_ProductTypeNames.Length)
				return m_ProductTypeNames[(int)productType];
			return GetProductTypeCode(productType);
		}
		
		public virtual NxProductType GetProductTypeByName(string name)
		{
			// Searches only the types from GetProductTypes, so a name of any other type throws.
			foreach (NxProductType t in GetProductTypes())
				if (GetProductTypeName(t) == name) return t;
			throw new ExException(ExResourceMsg.CreateMessage("BASE_ENTITY_002", "PRODUCT_NAME", name).Message);
		}
		
		public virtual NxProductType GetProductTypeByCode(string code)
		{
			foreach (NxProductType t in GetProductTypes())
				if (GetProductTypeCode(t) == code) return t;
			throw new ExException(ExResourceMsg.CreateMessage("BASE_ENTITY_003", "PRODUCT_CODE", code).Message);
		}
		
		protected virtual string GetAppCopyName()
		{
			return null;
		}
		
		protected virtual string[] GetRegistryPath()
		{
			// Registry path segments for the application's key, one element per level.
			return new string[]{"Software","DalvoTra",m_App.MarketName,m_App.Version};
		}
		
		protected string[] GetPluginRegistryPath(string pluginCode)
		{
			string[] appPath = GetRegistryPath();
			// One element longer than the application path, with the plugin code as the last
			// segment, so a four-level path becomes five levels.
			string[] fullPath = new string[appPath.Length+1];
			Array.Copy(appPath, fullPath, appPath.Length);
			fullPath[fullPath.Length-1] = pluginCode;
			return fullPath;
		}
		
		public virtual ZalveLin GetRegObject(NxProductType productType, NxProductSubType subType)
		{
			return new ZalveLin(GetAppName(productType,subType), GetAppCopyName(), GetRegistryPath(), GetRegistrationOptions(productType,subType));
		}
		
		public virtual NxRegistrationOptions GetRegistrationOptions(NxProductType productType, NxProductSubType subType)
		{
			// Subclasses can return options per type and subtype; the base adds none.
			return NxRegistrationOptions.None;
		}
		
		public virtual ZalveLin GetPluginRegObject(string pluginCode)
		{
			return new ZalveLin(GetPluginName(pluginCode), null, GetPluginRegistryPath(pluginCode));
		}
		
		protected virtual NxRegistrationStatus GetStatus(int errorCode)
		{
			// Maps key check codes: 0 is OK, 1 Incorrect, 2 Invalid, and any other code Unknown.
			switch (errorCode)
			{
				case 2: return NxRegistrationStatus.Invalid;
				case 1: return NxRegistrationStatus.Incorrect;
				case 0: return NxRegistrationStatus.OK;
			}
			return NxRegistrationStatus.Unknown;
		}
		
		public virtual NxRegistrationStatus Validate(NxProductType productType, NxProductSubType subType, string key1, string key2)
		{
			ZalveLin reg = GetRegObject(productType, subType);
			int errorCode = reg.ValidateKey(key1, key2);
			return GetStatus(errorCode);
		}

		public virtual NxRegistrationStatus ValidatePlugin(string pluginCode, string key1, string key2)
		{
			ZalveLin reg = GetPluginRegObject(pluginCode);
			int errorCode = reg.ValidateKey(key1, key2);
			return GetStatus(errorCode);
		}
		
		public virtual void Register(NxProductType productType, NxProductSubType subType, string key1, string key2)
		{
			ZalveLin reg = GetRegObject(productType, subType);
			reg.Register(key1, key2);
			// The stored key has changed, so cached status, days left and plugin results are
			// discarded and read again on the next query.
			ClearRegistrationCache();
		}
		
		public virtual void RegisterPlugin(string pluginCode, string key1, string key2)
		{
			ZalveLin reg = GetPluginRegObject(pluginCode);
			reg.Register(key1, key2);
			ClearRegistrationCache();
		}
		
		public virtual string GetHardwareDependentKey(NxProductType productType, NxProductSubType subType)
		{
			ZalveLin reg = GetRegObject(productType, subType);
			return reg.GetHardwareDependentKey();
		}
		
		public virtual string GetPluginHardwareDependentKey(string pluginCode)
		{
			ZalveLin reg = GetPluginRegObject(pluginCode);
			return reg.GetHardwareDependentKey();
		}

		protected virtual void ClearRegistrationCache()
		{
			m_IsStatusCached = false;
			m_CachedPluginStatus.Clear();
			m_CachedPluginDaysLeft.Clear();
		}

		protected static int GetDaysLeft(DateTime expirationDate)
		{
			// Whole days until expiry, counting today. Expiry 2.5 days ahead gives Days 2 plus 1,
			// which is 3. A past date gives 0, as does any date at or after
			// ZalveLin.MAX_EXPIRATION_DATE.
			if (expirationDate < ZalveLin.MAX_EXPIRATION_DATE)
				return Math.Max(0, expirationDate.Subtract(DateTime.Now).Days+1);
			else
				return 0;
		}

		public virtual NxRegistrationStatus GetCurrentStatus(out NxProductType productType, out NxProductSubType subType, out int daysLeft, out int cpuCount, out int instanceCount, out int deskTopCount)
		{
			// Cached results are returned without touching any key until ClearRegistrationCache
			// runs.
			if (m_IsStatusCached)
			{
				productType = m_CachedProductType;
				subType = m_CachedProductSubType;
				daysLeft = m_CachedDaysLeft;
				cpuCount = m_CachedCPUCount;
				instanceCount = m_CachedInstanceCount;
				deskTopCount = m_CachedDeskTopCount;
				return m_CachedStatus;
			}
			// Defaults returned when no pair yields a non-negative code: status Invalid with type
			// Demo and all counts at 0.
			productType = NxProductType.Demo;
			subType = NxProductSubType.None;
			daysLeft = 0;
			cpuCount = 0;
			instanceCount = 0;
			deskTopCount = 0;
			NxRegistrationStatus result = NxRegistrationStatus.Invalid;
			// The break leaves only the inner loop, so the remaining subtypes are still tried, and
			// a match under a later subtype replaces an earlier one.
			foreach (NxProductSubType subT in GetProductSubTypes())
				foreach (NxProductType productT in GetProductTypes())
				{
					ZalveLin reg = GetRegObject(productT, subT);
					int errorCode = reg.ValidateKey();
					// Negative codes are skipped, and the next pair is tried.
					if (errorCode >= 0)
					{
						result = GetStatus(errorCode);
						productType = productT;
						subType = subT;
						// Key properties are read only for an OK key. An Incorrect or Invalid
						// match keeps days left and all counts at 0.
						if (errorCode == 0)
						{
							byte productCode;
							DateTime expirationDate;
							byte rCPUCount, rInstanceCount, rDeskTopCount;
							byte[] reserved;
							reg.GetKeyProperties(reg.GetCurrentKeyValue(0),reg.GetCurrentKeyValue(1), out productCode, out expirationDate, out rCPUCount, out rInstanceCount, out rDeskTopCount, out reserved);
							daysLeft = GetDaysLeft(expirationDate);
							cpuCount = rCPUCount;
							instanceCount = rInstanceCount;
							deskTopCount = rDeskTopCount;
						}
						break;
					}
				}
			// The result is cached even when nothing was found, so later reads skip the key
			// checks.
			m_CachedStatus = result;
			m_CachedProductType = productType;
			m_CachedProductSubType = subType;
			m_CachedDaysLeft = daysLeft;
			m_CachedCPUCount = cpuCount;
			m_CachedInstanceCount = instanceCount;
			m_CachedDeskTopCount = deskTopCount;
			m_IsStatusCached = true;
			return result;
		}
		
		public virtual NxRegistrationStatus GetPluginStatus(string pluginCode, out int daysLeft)
		{
			daysLeft = 0;
			// Reading Status fills the main cache, so m_IsStatusCached is true for the lookup
			// below. A main status other than OK is returned as the plugin status, with 0 days.
			if (this.Status != NxRegistrationStatus.OK) return this.Status;
			if (m_IsStatusCached && m_CachedPluginStatus[pluginCode] != null)
			{
				daysLeft = CxUtils.ParseInt(m_CachedPluginDaysLeft[pluginCode], 0);
				return (NxRegistrationStatus)m_CachedPluginStatus[pluginCode];
			}
			NxRegistrationStatus result = NxRegistrationStatus.Invalid;
			ZalveLin reg = GetPluginRegObject(pluginCode);
			int errorCode = reg.ValidateKey();
			// A negative code leaves the result Invalid with 0 days.
			if (errorCode >= 0)
			{
				result = GetStatus(errorCode);
				if (errorCode == 0)
				{
					byte productCode;
					DateTime expirationDate;
					byte iCPU, iInst, iDT;
					byte[] reserved;
					reg.GetKeyProperties(reg.GetCurrentKeyValue(0),reg.GetCurrentKeyValue(1), out productCode, out expirationDate, out iCPU, out iInst, out iDT, out reserved);
					daysLeft = GetDaysLeft(expirationDate);
				}
			}
			// Stored even when not OK, so a failed plugin is not checked again until the cache is
			// cleared.
			m_CachedPluginStatus[pluginCode] = result;
			m_CachedPluginDaysLeft[pluginCode] = daysLeft;
			return result;
		}
		
		public virtual NxProductType[] GetProductTypes()
		{
			// The types GetCurrentStatus tries, in order, and the only ones the ByName and ByCode
			// lookups accept.
			return new NxProductType[]{NxProductType.Demo, NxProductType.Standard, NxProductType.Professional};
		}
		
		public virtual NxProductSubType[] GetProductSubTypes()
		{
			NxProductSubType[] result = new NxProductSubType[]{NxProductSubType.None};
			return result;
		}

		public CxRepositoryApplication Application { get { return m_App; } }

		public NxRegistrationStatus Status
		{
			get
			{
				return GetCurrentStatus(out NxProductType productType, out NxProductSubType productSubType, out int daysLeft, out int cpuCount, out int instanceCount, out int deskTopCount);
			}
		}

		protected NxProductType GetProductType()
		{
			// Returns None when the main status is not OK, even though GetCurrentStatus reports
			// Demo then.
			return GetCurrentStatus(out NxProductType productType, out NxProductSubType productSubType, out int daysLeft, out int cpuCount, out int instanceCount, out int deskTopCount) != NxRegistrationStatus.OK
				? NxProductType.None : productType;
		}
		
		protected NxProductSubType GetProductSubType()
		{
			return GetCurrentStatus(out NxProductType productType, out NxProductSubType productSubType, out int daysLeft, out int cpuCount, out int instanceCount, out int deskTopCount) != NxRegistrationStatus.OK
				? NxProductSubType.None : productSubType;
		}
		
		protected int GetDaysLeft()
		{
			return GetCurrentStatus(out NxProductType productType, out NxProductSubType productSubType, out int daysLeft, out int cpuCount, out int instanceCount, out int deskTopCount) != NxRegistrationStatus.OK
				? 0 : daysLeft;
		}

		protected int GetCPUCount()
		{
			// -1 marks the unregistered case, so it is not confused with a count of 0 from a valid
			// key.
			return GetCurrentStatus(out NxProductType productType, out NxProductSubType productSubType, out int daysLeft, out int cpuCount, out int instanceCount, out int deskTopCount) != NxRegistrationStatus.OK
				? -1 : cpuCount;
		}
		
		protected int GetDeskTopCount()
		{
			return GetCurrentStatus(out NxProductType productType, out NxProductSubType productSubType, out int daysLeft, out int cpuCount, out int instanceCount, out int deskTopCount) != NxRegistrationStatus.OK
				? -1 : deskTopCount;
		}
		
		protected bool GetIsRemoteDeskTopAllowed()
		{
			// Allowed only for an OK key whose instance count is 0.
			return GetCurrentStatus(out NxProductType productType, out NxProductSubType productSubType, out int daysLeft, out int cpuCount, out int instanceCount, out int deskTopCount) == NxRegistrationStatus.OK
				&& instanceCount == 0;
		}
		
		protected virtual bool GetIsDemoVersion()
		{
			return GetCurrentStatus(out NxProductType productType, out NxProductSubType productSubType, out int daysLeft, out int cpuCount, out int instanceCount, out int deskTopCount) == NxRegistrationStatus.OK
				&& productSubType == NxProductSubType.Demo;
		}

		public bool GetIsPluginRegistered(string pluginCode)
		{
			return GetPluginStatus(pluginCode, out int daysLeft) == NxRegistrationStatus.OK;
		}
		
		public int GetPluginDaysLeft(string pluginCode)
		{
			return GetPluginStatus(pluginCode, out int daysLeft) != NxRegistrationStatus.OK ? 0 : daysLeft;
		}
		
		public virtual string[] GetPluginCodes()
		{
			return null;
		}
		
		public virtual string[] GetPluginNames()
		{
			return null;
		}
		
		protected int GetPluginCount()
		{
			// No plugins count while the main key is not OK; otherwise the count is the number of
			// known plugin codes.
			if (this.Status != NxRegistrationStatus.OK) return 0;
			string[] pluginCodes = this.GetPluginCodes();
			return pluginCodes == null ? 0 : pluginCodes.Length;
		}

		public IList GetRegisteredPluginCodes()
		{
			ArrayList result = new ArrayList();
			string[] pluginCodes = GetPluginCodes();
			// PluginCount is 0 when the main status is not OK, so the loop then returns an empty
			// list without checking any plugin.
			for (int i=0, cnt=this.PluginCount; i < cnt && pluginCodes != null && i < pluginCodes.Length; i++)
				if (GetIsPluginRegistered(pluginCodes[i])) result.Add(pluginCodes[i]);
			return result;
		}
		
		public IList GetRegisteredPluginNames()
		{
			ArrayList result = new ArrayList();
			IList pluginCodes = GetRegisteredPluginCodes();
			foreach (string code in pluginCodes)
				result.Add(GetPluginDisplayName(code));
			return result;
		}
		
		public string GetRegisteredPluginNamesText()
		{
			string result = "";
			IList pluginNames = GetRegisteredPluginNames();
			foreach (string name in pluginNames)
				result += (CxUtils.NotEmpty(result) ? ", " : "") + name;
			return result;
		}
		
		public string ProductTypeCode { get { return GetProductTypeCode(ProductType); } }
		public string ProductTypeName { get { return GetProductTypeName(ProductType); } }
		
		public int DaysLeft { get { return GetDaysLeft(); } }
		public int CPUCount { get { return GetCPUCount(); } }
		public int DeskTopCount { get { return GetDeskTopCount(); } }
		public bool IsRemoteDeskTopAllowed { get { return GetIsRemoteDeskTopAllowed(); } }
		public bool IsDemoVersion { get { return GetIsDemoVersion(); } }

		public NxProductType ProductType { get { return GetProductType(); } }
		public NxProductSubType ProductSubType { get { return GetProductSubType(); } }

		public int PluginCount { get { return GetPluginCount(); } }

		public bool IsRegistered { get { return this.Status == NxRegistrationStatus.OK; } }
	}
}
