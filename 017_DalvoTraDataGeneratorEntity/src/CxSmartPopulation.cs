/*
 * Manages the data population rules stored on a project and uses them to choose a population
 * expression for each field of a set of runs. Rules are saved as XML in a project property, and
 * built-in defaults come from an embedded XML resource. When no rules are saved, the defaults are
 * used. GetFieldsToPopulate resolves each active field to a CxFieldPopulationArgs object, which
 * PopulateFields then applies. The counting methods call that same resolution with forced
 * overwrite flags to preview what would change. Advanced and scrambling mode decide which rules
 * apply and how they match; a static cache of reference look-ups is shared by all instances.
 */
namespace DalvoTra.DataGenerator.Entity
{
	using System;
	using System.IO;
	using System.Xml;
	using System.Reflection;
	using System.Collections;

	using DalvoTra.Data;
	using DalvoTra.Utils;
	using DalvoTra.BaseEntityClasses.Entity;
	using DalvoTra.Repository;
	using DalvoTra.DataGenerator.Functions;
	using BrireTor;

	public class CxSmartPopulation
	{
		public const string PROJECT_POPULATION_RULES_PROPERTY = "DataPopulationRules";
		public const string DEFAULT_RULES_XML_FILE = "DefaultDataPopulationRules.xml";
		public const string ROOT_ELEMENT = "DataPopulationRules";
		public const string STD_RULES_ELEMENT = "Standard";
		public const string ADV_RULES_ELEMENT = "Advanced";
		public const string SCR_RULES_ELEMENT = "Scrambling";
		public const string PROJECT_RULES_ELEMENT = "Rules";
		public const string RULE_ELEMENT = "Rule";
		public const string OPTION_ADV_MODE_ATTR = "AdvancedMode";
		public const string OPTION_SCR_MODE_ATTR = "ScramblingMode";

		protected CxProject m_Project;
		protected NxSmartPopulationMode m_Mode;

		public CxSmartPopulation(CxProject project, NxSmartPopulationMode mode)
		{
			m_Project = project;
			m_Mode = mode;
		}

		public IList GetRules()
		{
			// A null document, when the project property is empty, yields false here and an empty
			// list below.
			XmlDocument doc = GetRulesXml();
			bool beenInAdvancedMode = GetAdvancedModeOption(doc);
			// if it was saved in advanced mode then come back with an
			// empty list.  In simple mode no need to worry
			if (beenInAdvancedMode && !IsInAdvancedMode) 
			{
				// Rules saved under advanced mode can't be interpreted by the simpler matching, so
				// they are hidden rather than misapplied.
				return new ArrayList();
			}
			return GetRules(doc, PROJECT_RULES_ELEMENT);
		}

		public void SetRules(IList rules)
		{
			// An empty or null list serializes to null, which SetRulesXml stores as an empty
			// string, clearing the saved rules.
			SetRulesXml(RulesToXml(rules));
		}

		public bool GetXmlRulesOption(XmlDocument doc, string optionName)
		{
			// Reads a Y/N-style attribute from the saved Rules element; a missing document, root
			// or Rules element reads as false.
			if (doc != null && doc.DocumentElement != null)
			{
				XmlElement rulesNode = doc.DocumentElement[PROJECT_RULES_ELEMENT];
				if (rulesNode != null)
				{
					return CxUtils.ParseBool(CxXmlUtils.GetAttr(rulesNode, optionName));
				}
			}
			return false;
		}

		public bool GetAdvancedModeOption(XmlDocument doc)
		{
			return GetXmlRulesOption(doc, OPTION_ADV_MODE_ATTR);
		}

		public bool GetAdvancedModeOption()
		{
			return GetAdvancedModeOption(GetRulesXml());
		}

		public bool GetScramblingModeOption(XmlDocument doc)
		{
			return GetXmlRulesOption(doc, OPTION_SCR_MODE_ATTR);
		}

		public bool GetScramblingModeOption()
		{
			return GetScramblingModeOption(GetRulesXml());
		}

		protected IList GetDefaultRules(bool isForScramblingMode)
		{
			// In standard mode the Standard section is always used, whatever the scrambling flag;
			// only advanced mode chooses between the Scrambling and Advanced sections.
			return GetRules(GetDefaultRulesXml(), 
				IsInAdvancedMode ? 
					(isForScramblingMode ? SCR_RULES_ELEMENT : ADV_RULES_ELEMENT) :
					STD_RULES_ELEMENT);
		}

		public IList GetDefaultRules()
		{
			return GetDefaultRules(IsInScramblingMode);
		}

		protected IList GetRules(XmlDocument doc, string rulesNodeName)
		{
			ArrayList rules = new ArrayList();
			if (doc != null && doc.DocumentElement != null)
			{
				XmlElement rulesNode = doc.DocumentElement[rulesNodeName];
				if (rulesNode != null)
				{
					// Only child elements named Rule become rules, in document order, and that
					// order decides which rule wins when several match a field.
					foreach (XmlNode ruleNode in rulesNode.ChildNodes)
					{
						if (ruleNode is XmlElement && ruleNode.Name == RULE_ELEMENT)
						{
							CxPopulationRule rule = new CxPopulationRule((XmlElement) ruleNode);
							rules.Add(rule);
						}
					}
				}
			}
			return rules;
		}

		protected XmlDocument RulesToXml(IList rules)
		{
			if (rules != null && rules.Count > 0)
			{
				XmlDocument doc = new XmlDocument();
				doc.AppendChild(doc.CreateXmlDeclaration("1.0", "", null));
				XmlElement root = doc.CreateElement(ROOT_ELEMENT);
				doc.AppendChild(root);

				XmlElement rulesNode = doc.CreateElement(PROJECT_RULES_ELEMENT);
				// Both mode flags are written from the current mode so that GetRules and
				// CheckForInitialRules can later detect a mode change.
				rulesNode.SetAttribute(OPTION_ADV_MODE_ATTR, IsInAdvancedMode ? "Y" : "N");
				rulesNode.SetAttribute(OPTION_SCR_MODE_ATTR, IsInScramblingMode ? "Y" : "N");
				root.AppendChild(rulesNode);
				foreach (CxPopulationRule rule in rules)
				{
					XmlElement ruleNode = CxXmlUtils.CreateElement(rulesNode, RULE_ELEMENT);
					rule.CopyToXmlElement(ruleNode);
				}
				return doc;
			}
			return null;
		}

		protected XmlDocument GetRulesXml()
		{
			string rules = GetProjectRules();
			if (rules.NotEmpty())
			{
				XmlDocument doc = new XmlDocument();
				// With no resolver, external DTDs and entities in the stored text are not fetched
				// while parsing.
				doc.XmlResolver = null;
				doc.LoadXml(rules);
				return doc;
			}
			return null;
		}

		protected void SetRulesXml(XmlDocument doc)
		{
			string rulesXml = "";
			if(doc != null)
			{
				rulesXml = doc.OuterXml;
			}
			SetProjectRules(rulesXml);
		}

		/// <summary>
		/// Static and loaded lazily, so the default rules document is parsed once and shared by
		/// every instance; a null load result is retried on the next call.
		/// </summary>
		protected static XmlDocument m_DefaultRulesXml = null;

		protected static XmlDocument GetDefaultRulesXml()
		{
			if (m_DefaultRulesXml == null)
			{
				m_DefaultRulesXml = LoadXmlFromResource(DEFAULT_RULES_XML_FILE);
			}
			return m_DefaultRulesXml;
		}

		protected static XmlDocument LoadXmlFromResource(string fileName)
		{
			// The file is looked up among the resources of the assembly that defines this class.
			return CxXmlUtils.LoadXmlFromResource(
				System.Reflection.Assembly.GetAssembly(typeof(CxSmartPopulation)),
				fileName);
		}

		protected string GetProjectRules()
		{
			if (m_Project != null)
			{
				CxAbstractProperty prop = m_Project.FindProperty(PROJECT_POPULATION_RULES_PROPERTY);
				if (prop != null)
				{
					return CxUtils.Nvl(prop.Value, "").ToString();
				}
			}
			return "";
		}

		protected void SetProjectRules(string rules)
		{
			if (m_Project != null)
			{
				CxAbstractProperty prop = m_Project.FindProperty(PROJECT_POPULATION_RULES_PROPERTY);
				// If the project has no rules property, saving silently does nothing.
				if (prop != null)
				{
					prop.Value = rules;
				}
			}
		}

		#region generator use methods
		
		/// <summary>
		/// returns a Hashtable of fields to populate along with the expressions to use
		/// to populate them
		/// </summary>
		public IDictionary GetFieldsToPopulate(IList runsToPopulate, NxSmartPopulationOptions options, IList rules)
		{
			// The progress indicator is taken from the first run's repository; later runs report
			// 100 * done / total, so with 4 runs it shows 0, 25, 50, 75.
			PrileRexProgressIndicator progress = null;
			int progressCount = 0;
			Hashtable fieldsArgs = new Hashtable();
			foreach (CxRun run in runsToPopulate)
			{
				// set up progress indication
				if (progress == null)
				{
					progress = run.Repository.ProgressIndicator;
					progress.SetProgressValue(0d);
				}
				else
				{
					progressCount++;
					progress.SetProgressValue(100d * progressCount / runsToPopulate.Count);
				}

				if (run.IsActive || run.IsActiveInEditMode)
				{
					// get the fields of the run
					CxRepositoryObject fieldsFolder = run.FieldsFolder;

					// this is ugly, shouldn't need to cast here, but the helper class only
					// hands back the basic CxRepositoryObject
					foreach (CxRunField field in (System.Collections.CollectionBase) fieldsFolder.Objects)
					{
						if (field.IsActive || field.IsActiveInEditMode)
						{
							// check if the field is already in the list
							// this allows us to add "overriding" populate rules
							if (!fieldsArgs.ContainsKey(field))
							{
								CxFieldPopulationArgs args = 
									GetFieldPopulationArgs(field, rules, options);

								if (args != null)
								{
									// if we are not to include equal expressions then 
									// we need to check if the rule expression result
									// in the same expression
									// whether or not we are including equal expressions
									// if the expression is empty there may be currently an
									// expression on the database for the field so
									// we want to include it in the list
									if (!args.GetIsEqualToField(field) || options.HasFlag(NxSmartPopulationOptions.IncludeEqualExpressions))
									{
										// if there already is an expression then check if we are 
										// to overwrite or not
										if (field.Expression.NotEmpty())
										{
											// Existing expressions are replaced only if the
											// matching overwrite flag is set for auto-populated or
											// manual expressions; otherwise the caller is asked,
											// if prompting is on and a handler is attached, and if
											// not the field is left out.
											if (field.IsAutoPopulated && options.HasFlag(NxSmartPopulationOptions.OverwriteAuto))
											{
												fieldsArgs[field] = args;
											}
											else if (!field.IsAutoPopulated && options.HasFlag(NxSmartPopulationOptions.OverwriteManual))
											{
												fieldsArgs[field] = args;
											}
											else if (options.HasFlag(NxSmartPopulationOptions.PromptToOverwrite) && OnPrompt != null)
											{
												CxPopulationPromptEventArgs promptArgs = new CxPopulationPromptEventArgs(field, args);
												OnPrompt(this, promptArgs);
												switch (promptArgs.Result)
												{
													case NxPopulationPromptEventResult.Overwrite:
														fieldsArgs[field] = args;
														break;
													case NxPopulationPromptEventResult.OverwriteAll:
														fieldsArgs[field] = args;
														// options is a local copy, so OverwriteAll and
														// SkipAll change behaviour only for the remaining
														// fields of this call.
														options |= NxSmartPopulationOptions.OverwriteAuto;
														options |= NxSmartPopulationOptions.OverwriteManual;
														options &= ~NxSmartPopulationOptions.PromptToOverwrite;
														break;
													case NxPopulationPromptEventResult.SkipAll:
														options &= ~NxSmartPopulationOptions.PromptToOverwrite;
														break;
													case NxPopulationPromptEventResult.Cancel:
														// Cancel discards everything gathered so far, not
														// just this field.
														return new Hashtable();
												}
											}
										}
										else
										{
											// A field without an expression always takes the
											// rule's result once it passes the equality check
											// above.
											fieldsArgs[field] = args;
										}
									}
								}
							}
						}
					}
				}
			}
			return fieldsArgs;
		}

		public IDictionary GetFieldsToPopulate(IList runsToPopulate, NxSmartPopulationOptions options)
		{
			return GetFieldsToPopulate(runsToPopulate, options, GetRules());
		}

		public IDictionary GetFieldCountForRules(IList runsToPopulate, IList rules, NxSmartPopulationOptions options)
		{
			Hashtable result = new Hashtable();
			// Forcing both overwrite flags and equal expressions means every field that a rule
			// matches is counted and no prompt is raised.
			IDictionary fieldsArgs = GetFieldsToPopulate(runsToPopulate, (options | NxSmartPopulationOptions.OverwriteAuto | NxSmartPopulationOptions.OverwriteManual | NxSmartPopulationOptions.IncludeEqualExpressions), rules);
			int i;
			foreach (CxFieldPopulationArgs args in fieldsArgs.Values)
			{
				// Results with no rule, such as reference, unsupported or server-handled fields,
				// are not counted. For example, three fields matched by rule A give result[A] = 3.
				if (args.Rule != null)
				{
					if (result[args.Rule] != null)
					{
						i = (int) result[args.Rule];
						result[args.Rule] = i + 1;
					}
					else
					{
						result[args.Rule] = 1;
					}
				}
			}
			return result;
		}

		protected CxFieldPopulationArgs GetFieldPopulationArgs(CxRunField field, IList rules, NxSmartPopulationOptions options)
		{
			// The checks run in a fixed order: unsupported type, server-handled, reference, and
			// then the rule lists. The first two return args without a rule so the caller can
			// still record the field.
			if (field != null && field.LogicalDataType == NxLogicalDataType.NotSupported)
			{
				CxFieldPopulationArgs result = new CxFieldPopulationArgs(field);
				result.IsNotSupported = true;
				return result;
			}

			if (field != null && field.IsServerHandled)
			{
				CxFieldPopulationArgs result = new CxFieldPopulationArgs(field);
				result.IsServerHandled = true;
				return result;
			}


			// check if the field is a reference first
			if (GetIsReference(field) && !options.HasFlag(NxSmartPopulationOptions.IgnoreReferences))
			{
				// if we're in advanced mode use the reference rule for those references
				if (IsInAdvancedMode)
				{
					// Find Reference rules
					foreach (CxPopulationRule rule in rules)
					{
						bool isIgnored = rule.GetIsIgnored(options);
						if (rule.IsActive && !rule.IsEmpty && !isIgnored && rule.Constraint == NxPopulationConstraintMatch.Reference && rule.GetIsMatch(field))
						{
							return new CxFieldPopulationArgs(field, rule);
						}
					}
				}
				return GetReferencePopulationArgs(field);
			}


			if (IsInAdvancedMode)
			{
				foreach (CxPopulationRule rule in rules)
				{
					bool isIgnored = rule.GetIsIgnored(options);
					// In scrambling mode the options can't suppress reference-kind rules.
					if (rule.RuleKind == NxPopulationRuleKind.Reference && IsInScramblingMode)
					{
						isIgnored = false;
					}
					// The first active, non-empty, matching rule in list order wins; advanced mode
					// never falls back to defaults, so no match returns null.
					if (rule.IsActive && !rule.IsEmpty && !isIgnored && rule.GetIsMatch(field))
					{
						return new CxFieldPopulationArgs(field, rule);
					}
				}
				// don't return default's for anything in advanced mode
			}
			else
			{
				// not an advanced mode rule
				CxPopulationRule rule = FindSimpleModeRule(field, rules, field.IsPartOfUnique, options);
				if (rule == null && field.IsPartOfUnique)
				{
					rule = FindSimpleModeRule(field, rules, false, options);
				}
				if (rule != null)
				{
					return new CxFieldPopulationArgs(field, rule);
				}
			}
			return null;
		}

		protected CxPopulationRule FindRule(IList rules, string dataType, bool isLogicalType, bool isUnique, NxSmartPopulationOptions options)
		{
			if (rules != null)
			{
				foreach (CxPopulationRule rule in rules)
				{
					// Rules with an empty DataType never match, and the type comparison ignores
					// case through ToUpper, so "varchar" matches "VARCHAR".
					if (rule.IsActive && rule.IsLogicalType == isLogicalType && !rule.GetIsIgnored(options) && rule.IsUnique == isUnique && rule.DataType.NotEmpty() && dataType.Nvl().ToUpper() == rule.DataType.Nvl().ToUpper())
					{
						return rule;
					}
				}
			}
			return null;
		}

		protected CxPopulationRule FindSimpleModeRule(CxRunField field, IList rules, bool isUnique, NxSmartPopulationOptions options)
		{
			if (field != null && rules != null)
			{
				// First look for a rule based on unique objects
				CxPopulationRule result = FindRule(rules, field.DataType, false, isUnique, options);

				// if a unique rule was not found look for a rule based on the common SQL type name
				if (result == null)
				{
					result = FindRule(rules, CxDbTypeMap.GetDbTypeCommonName(field.DataType), false, isUnique, options);
				}

				// if a unique rule still was not found look for a rule based on the logical type
				if (result == null)
				{
					result = FindRule(rules, CxDbTypeMap.GetPopulationType(field), true, isUnique, options);
				}
				return result;
			}
			return null;
		}

		public void PopulateFields(IDictionary fieldsToPopulate)
		{
			PrileRexProgressIndicator progress = null;
			int progressCount = 0;
			// Progress is reported after each field, so with 4 fields it shows 25, 50, 75 and 100;
			// an empty dictionary reports nothing.
			foreach (CxRunField field in fieldsToPopulate.Keys)
			{
				// set up progress indication
				if (progress == null)
				{
					progress = field.Repository.ProgressIndicator;
					progress.ProcessName = "Populating to generator fields...";
					progress.SetProgressValue(0d);
				}
				CxFieldPopulationArgs fieldArgs = (CxFieldPopulationArgs) fieldsToPopulate[field];
				// Fields deactivated since the dictionary was built are skipped, but they still
				// count toward progress.
				if (field.IsActive || field.IsActiveInEditMode)
				{
					fieldArgs.Populate(field);
				}
				progressCount++;
				progress.SetProgressValue(100d * progressCount / fieldsToPopulate.Keys.Count);
			}
		}

		/// <summary>
		/// Determines if there are non-empty fields to populate in the list of runs
		/// provided
        /// 
        /// The list includes any fields that won't be overwritten and includes
        /// the fields that ought to be populated as the user would see in the
        /// prompt.
		/// </summary>
		public bool GetHasNonEmptyFieldsToPopulate(IList runsToPopulate, NxSmartPopulationOptions options)
		{
			// Forcing the overwrite flags keeps fields that already have expressions in the result
			// instead of dropping them or prompting, so they can be inspected here.
			IDictionary result = GetFieldsToPopulate(runsToPopulate, options | NxSmartPopulationOptions.OverwriteAuto | NxSmartPopulationOptions.OverwriteManual);
			foreach (CxRunField field in result.Keys)
			{
				if (field.IsActive || field.IsActiveInEditMode)
				{
					CxFieldPopulationArgs args = (CxFieldPopulationArgs) result[field];
					// True only for a field whose existing expression would actually change; empty
					// fields and unchanged expressions don't count.
					if (field.Expression.NotEmpty() && !args.GetIsEqualToField(field))
					{
						return true;
					}
				}
			}
			return false;
		}

		public void GetNonEmptyRunsAndFieldsCount(IList runsToPopulate, NxSmartPopulationOptions options, out int runCount, out int fieldCount)
		{
			runCount = 0;
			fieldCount = 0;
			IDictionary result = GetFieldsToPopulate(runsToPopulate, options | NxSmartPopulationOptions.OverwriteAuto | NxSmartPopulationOptions.OverwriteManual);
			Hashtable parentRunsMap = new Hashtable();
			foreach (CxRunField field in result.Keys)
			{
				if (field.IsActive || field.IsActiveInEditMode)
				{
					CxFieldPopulationArgs args = (CxFieldPopulationArgs) result[field];
					if (field.Expression.NotEmpty() && !args.GetIsEqualToField(field))
					{
						fieldCount++;
						CxRun parentRun = (CxRun) field.FindParentByType(typeof(CxRun));
						// Runs are keyed by themselves in the map, so several fields of one run
						// count that run once.
						parentRunsMap[parentRun] = parentRun;
					}
				}
			}
			runCount = parentRunsMap.Count;
		}

		/// <summary>
		/// In the database engine fields aren't always populated to empty if their
		/// rule expression returns the same results as what is currently in the database.
		/// 
		/// We need something that will indicate how many runs and how many fields are
		/// going to be updated when all is said and done.
		/// </summary>
		public void GetActualRunsAndFieldsCount(IList runsToPopulate, IList rules, NxSmartPopulationOptions options, out int runCount, out int fieldCount)
		{
			runCount = 0;
			fieldCount = 0;
			IDictionary result = GetFieldsToPopulate(runsToPopulate, options | NxSmartPopulationOptions.OverwriteAuto | NxSmartPopulationOptions.OverwriteManual, rules);
			Hashtable parentRunsMap = new Hashtable();
			foreach (CxRunField field in result.Keys)
			{
				if (field.IsActive || field.IsActiveInEditMode)
				{
					CxFieldPopulationArgs args = (CxFieldPopulationArgs) result[field];
					// Unlike the non-empty count, this also counts fields with no expression and,
					// when the option is set, fields whose expression would stay the same.
					if (!args.GetIsEqualToField(field) || options.HasFlag(NxSmartPopulationOptions.IncludeEqualExpressions))
					{
						fieldCount++;
						CxRun parentRun = (CxRun) field.FindParentByType(typeof(CxRun));
						parentRunsMap[parentRun] = parentRun;
					}
				}
			}
			runCount = parentRunsMap.Count;
		}

		public void GetActualRunsAndFieldsCount(IList runsToPopulate, NxSmartPopulationOptions options, out int runCount, out int fieldCount)
		{
			GetActualRunsAndFieldsCount(runsToPopulate, GetRules(), options, out runCount, out fieldCount);
		}

		#endregion

		
		#region convenience methods
		public static bool GetIsReference(CxRunField field)
		{
			// Both the referenced table name and the column name must be present.
			return (field != null && field.ReferencesTableName.NotEmpty() && field.ReferencesColumnName.NotEmpty());
		}

		protected bool GetIsSelfReferenced(CxRunField field)
		{
			// Compares the referenced table object with the run's own target record set; a match
			// is populated with a null template instead of a look-up.
			return (field != null && field.Run != null && field.ReferencesTable != null && field.Run.TargetRecordSet == field.ReferencesTable);
		}
		
		protected CxFieldPopulationArgs GetReferencePopulationArgs(CxRunField field)
		{
			CxFieldPopulationArgs result = null;

			if (GetIsSelfReferenced(field))
			{
				result = new CxFieldPopulationArgs(field, GetNullTemplate());
			}
			else
			{
				// The reference template is null when no look-up can be built, but the args are
				// still created and marked as a reference.
				result = new CxFieldPopulationArgs(field, GetReferenceTemplate(field));
			}

			if (result != null)
			{
				result.IsReference = true;
			}
			return result;
		}

		protected CxLookUp GetReferenceLookUp(CxRunField field)
		{
			if (field != null)
			{
				string tableName = "";
				string columnName = field.ReferencesColumnName;
				string screenName = "";
				if (field.ReferencesTable != null)
				{
					tableName = field.ReferencesTable.EncodedName;
					screenName = field.ReferencesTable.ScreenName;
				}

				// A look-up is made only when table, column and screen names are all known and the
				// run has a target connection.
				if (tableName.NotEmpty() && columnName.NotEmpty() && screenName.NotEmpty())
				{
					CxRun run = field.Run;
					if (run != null)
					{
						CxAbstractNativeConnection testConn = run.TargetConnection;
						if (testConn != null)
						{
							// The key joins project id, connection id, table and column so that
							// look-ups are shared only for the same target column.
							string key = ((CxRepositoryObject) m_Project).Id + testConn.Id + tableName + columnName;

							CxLookUp cacheLookUp = (CxLookUp) m_LookUpsCache[key];
							// found a look up in the cache, check that it is OK to use
							if (cacheLookUp != null)
							{
								// A cached look-up is reused only while it is still active;
								// otherwise a new one is built and replaces the cache entry.
								if (cacheLookUp.IsActive || cacheLookUp.IsActiveInEditMode)
								{
									// the cacheLookUp is good to use with the conditions checked above
									// break out of the function and return the cached
									// information
									return cacheLookUp;
								}
							}
				
							// the look up has not been cached yet or something about it is no good
							// so make up a new one
							CxLookUp lookUp = CxLookUp.MakeLookup(m_Project, testConn, 
								tableName, screenName, 
								new string[] {field.ReferencesColumnName}); 
							if (lookUp != null)
							{
								// CreateLookUp may hand back an existing equivalent look-up from
								// the project; the newly made one is then cancelled so it isn't
								// left behind.
								CxLookUp resultLookUp = CxLookUp.CreateLookUp(lookUp, m_Project.LookUps);
								if (resultLookUp != lookUp) 
								{
									lookUp.Cancel();
								}
								
								
								// Look-ups that are not yet posted are posted with their children
								// before use.
								if (!resultLookUp.IsPosted)
								{
									CxLookUp.PostObjectWithChildren(resultLookUp);
								}
								m_LookUpsCache[key] = resultLookUp;
								return resultLookUp;
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Static and shared by all instances; entries stay until ClearLookUpsCache is called.
		/// </summary>
		protected static Hashtable m_LookUpsCache = new Hashtable();

		public static void ClearLookUpsCache()
		{
			m_LookUpsCache.Clear();
		}

		protected CxTemplateExpression GetReferenceTemplate(CxRunField field)
		{
			CxLookUp lookUp = GetReferenceLookUp(field);
			if (lookUp != null)
			{
				CxTemplateExpression result = 
					CxTemplateExpression.Create("Reference", "Reference", "Other", 
					"DB_OBJECT");
				if (result != null)
				{
					// These parameters tie the template to the look-up and to the referenced
					// column and table.
					result["LookUpName"] = lookUp.Name;
					result["FieldName"] = field.ReferencesColumnName;
					result["SourceName"] = field.ReferencesTableName;
				}
				return result;
			}
			return null;
		}

		protected CxTemplateExpression GetNullTemplate()
		{
			return CxTemplateExpression.Create("Null", "BusinessFunction", "Other", "");
		}

		protected string GetReferenceExpression(CxRunField field)
		{
			if (field == null) return "";
			return 
				"/* Reference */\r\n" +
				"return REFERENCE_ON_TABLE(RUN('SourceConnection').Name, '"+ field.ReferencesTableName +"', '"+ field.ReferencesColumnName +"', 3, 1, 1);";
		}

		protected bool GetIsInAdvancedMode()
		{
			return GetIsInAdvancedMode(((CxRepositoryObject) m_Project).Application);
		}

		public static bool GetIsInAdvancedMode(CxRepositoryApplication app)
		{

			// Any application that is not a data generator application is treated as advanced.
			if (app is CxDataGeneratorApplication)
			{
				return (((CxDataGeneratorApplication) app).Registration.ProductType == NxProductType.Advanced);
			}
			return true;
		}

		protected bool GetIsInScramblingMode()
		{
			if (m_Mode == NxSmartPopulationMode.AutomaticallyDetect)
			{
				// The automatic setting is resolved once and stored, so later calls keep the first
				// answer even if the application's registration changes.
				m_Mode = GetIsInScramblingMode(((CxRepositoryObject) m_Project).Application) ? NxSmartPopulationMode.DataScrambling : NxSmartPopulationMode.DataGeneration;
			}
			return (m_Mode == NxSmartPopulationMode.DataScrambling);
		}

		public static bool GetIsInScramblingMode(CxRepositoryApplication app)
		{
			// A missing registration counts as not scrambling.
			return (app is CxDataGeneratorApplication && 
				((CxDataGeneratorApplication) app).Registration != null && 
				((CxDataGeneratorApplication) app).Registration.IsScrambling);
		}

		public static IList GetLogicalTypeList()
		{
			return CxDbTypeMap.GetPopulationTypeList();
		}

		public int GetTotalFieldCount(IList runsToPopulate)
		{
			int result = 0;

			// Uses the same run and field activity filters as GetFieldsToPopulate.
			foreach (CxRun run in runsToPopulate)
			{
				if (run.IsActive || run.IsActiveInEditMode)
				{
					// get the fields of the run
					CxRepositoryObject fieldsFolder = run.FieldsFolder;

					// this is ugly, shouldn't need to cast here, but the helper class only
					// hands back the basic CxRepositoryObject
					foreach (CxRunField field in (System.Collections.CollectionBase) fieldsFolder.Objects)
					{
						if (field.IsActive || field.IsActiveInEditMode)
						{
							result++;
						}
					}
				}
			}
			return result;
		}


		public event DxPopulationPromptEventHandler OnPrompt;

		public bool IsInAdvancedMode
		{
			get 
			{
				return GetIsInAdvancedMode();
			}
		}

		public bool IsInScramblingMode
		{
			get 
			{
				return GetIsInScramblingMode();
			}
		}

		public void CheckForInitialRules()
		{
			IList rules = GetRules();
			// Saved rules that are absent or hidden by the mode check are replaced by the defaults
			// for the current mode.
			if (rules == null || rules.Count == 0)
			{
				SetRules(GetDefaultRules());
			}
			if (rules != null)
			{
				bool scr = GetScramblingModeOption();
				// If the saved scrambling flag differs from the current mode and the saved rules
				// still equal the old mode's defaults, they are swapped for the current defaults;
				// customised rules are kept.
				if (scr != IsInScramblingMode && CxPopulationRule.CompareRuleLists(GetDefaultRules(scr), rules))
				{
					SetRules(GetDefaultRules());
				}
			}
		}

		public int GetActiveRuleCount()
		{
			IList rules = GetRules();
			if (rules == null || rules.Count == 0)
			{
				// With no saved rules the defaults for the current mode are counted, matching what
				// CheckForInitialRules would store.
				rules = GetDefaultRules();
			}
			int result =  0;
			if (rules != null)
			{
				foreach (CxPopulationRule rule in rules)
				{
					if (rule.IsActive)
					{
						result++;
					}
				}
			}
			return result;
		}

		#endregion
	}
}
