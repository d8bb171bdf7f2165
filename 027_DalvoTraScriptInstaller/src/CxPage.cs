/*
 * Describes one installer page read from an XML element, keeping its attributes and those of its
 * ControlMap, Condition, PreAction and PostAction children in name-value collections. A page is
 * visible when each Condition attribute equals the setup variable of the same name. Pre- and
 * post-actions create an object by assembly and class name and call a named method on it by
 * reflection.
 */
using System;
using System.Reflection;
using System.Xml;
using System.Collections.Specialized;
using DalvoTra.Utils;

namespace DalvoTra.ScriptInstaller
{
	public class CxPage
	{
		protected NameValueCollection m_Attributes = new NameValueCollection();
		protected NameValueCollection m_ControlMap = new NameValueCollection();
		
		protected NameValueCollection m_Condition = new NameValueCollection();
		protected NameValueCollection m_PreAction = new NameValueCollection();
		protected NameValueCollection m_PostAction = new NameValueCollection();
		
		public string Name = "";
		
		public CxPage()
		{
		}
		
		public CxPage(XmlElement e)
		{
			// The page name is the element's tag name, not one of its attributes.
			Name = e.Name;
			CxSetup.LoadXmlAttrList(m_Attributes, e);
			
			CxSetup.LoadXmlAttrList(m_ControlMap, e["ControlMap"]);
			CxSetup.LoadXmlAttrList(m_Condition, e["Condition"]);
			CxSetup.LoadXmlAttrList(m_PreAction, e["PreAction"]);
			CxSetup.LoadXmlAttrList(m_PostAction, e["PostAction"]);
		}

		protected bool GetIsVisible()
		{
			// With no Condition attributes the loop does nothing and the page counts as visible.
			foreach (String varName in m_Condition.AllKeys) {
				if (!CxUtils.Equals( CxSetup.Variables[varName], m_Condition[varName] ))
					return false;
			}
			return true;
		}
		
		protected void DoAction(String assemblyName, String className, String methodName)
		{
			// If any of the three names is empty, the action is skipped without error.
			if (CxUtils.NotEmpty( assemblyName ) &&
			    CxUtils.NotEmpty( className ) &&
			    CxUtils.NotEmpty( methodName )) {
				Object o = CxUtils.CreateInstance("", CxUtils.GetAssemblyAbsoluteName(assemblyName), className);
				// Non-public methods are found too; the call passes no arguments, so the method
				// must take none.
				MethodInfo m = o.GetType().GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (m != null)
				    m.Invoke(o, null);
                else
                    throw new ExException("Method \"" + className + "."+methodName+"\" could not be found.");
			}
		}

		protected void DoAction(NameValueCollection actionAttr)
		{
			DoAction(actionAttr["AssemblyName"], actionAttr["ClassName"], actionAttr["MethodName"]);
		}
		
		public void DoPreAction()
		{
			DoAction( m_PreAction );
		}
		
		public void DoPostAction()
		{
			DoAction( m_PostAction );
		}
		
		
		
		public NameValueCollection Attributes
		{
			get {
				return m_Attributes;
			}
		}
		
		public NameValueCollection ControlMap
		{
			get {
				return m_ControlMap;
			}
		}
		
		public string FrameClass
		{
			get {
				return m_Attributes["FrameClass"];
			}
		}
		
		public string FrameAssembly
		{
			get {
				return m_Attributes["FrameAssembly"];
			}
		}
		
		public string Title
		{
			get {
				return m_Attributes["Title"];
			}
		}
		
		public string Description
		{
			get {
				return m_Attributes["Description"];
			}
		}
		
		/// <summary>
		/// Evaluated on each read, so it follows later changes to the setup variables.
		/// </summary>
		public bool IsVisible
		{
			get {
				return GetIsVisible();
			}
		}
	}
}
