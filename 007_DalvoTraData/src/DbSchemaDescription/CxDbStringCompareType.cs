/*
 * Supplies six ready-made string match methods as shared delegates for comparing a template
 * against a name. Each method counts the pair as a match when CxUtils.IsEmpty reports either the
 * template or the string empty, so an unset filter accepts every name. The template forms build on
 * TemplateStringEqualMethod, where % stands for any run of characters. The list forms try several
 * such templates and succeed on the first that matches.
 */
namespace DalvoTra.Data.DbSchemaDescription
{
	using System;
	using System.Collections;
	using System.Text.RegularExpressions;

	using DalvoTra.Utils;

    
   
	/// <summary>
	/// Summary description for CxDbStringCompareType.
	/// </summary>
	public sealed class CxDbStringCompareType
	{
		// private ctor
		private CxDbStringCompareType()
		{
		}

      //------------------------------------------------------
      private static bool CaseSensitiveStringEqualMethod(string template, string str)
      {
         return (CxUtils.IsEmpty(template) || CxUtils.IsEmpty(str) || (template==str));
      }
      private static bool CaseUnsensitiveStringEqualMethod(string template, string str)
      {
         // Both sides are upper-cased with the current culture before comparing, so "cxColumn"
         // equals "CXCOLUMN".
         return (CxUtils.IsEmpty(template) || CxUtils.IsEmpty(str) || (template.ToUpper()==str.ToUpper()));
      }
      private static bool TemplateStringEqualMethod(string template, string str)
      {
         bool equals = true;
         if(!CxUtils.IsEmpty(template) && !CxUtils.IsEmpty(str))
         {
            // Regex.Escape leaves % unescaped, so only % becomes the wildcard .*; for example
            // "CX%" becomes ^CX.*$ and matches "CXCOLUMN" but not "DXCOLUMN".
            string t = Regex.Escape(template);
            t = t.Replace("%", ".*").ToUpper();
            Regex theRegex = new Regex("^"+t+"$");
            equals = theRegex.IsMatch(str.ToUpper());
         }
         return equals;
      }
      private static bool RegExpStringEqualMethod(string template, string str)
      {
         bool equals = true;
         if(!CxUtils.IsEmpty(template) && !CxUtils.IsEmpty(str))
         {
            // The template is used as a regular expression, matched case-sensitively against the
            // whole string.
            Regex theRegex = new Regex("^(?:"+template+")$");
            // Because the template sits inside a non-capturing group, an alternation such as "A|B"
            // stays anchored and matches "A" or "B" but not "AB".
            equals = theRegex.IsMatch(str);
         }
         return equals;
      }

      private static bool ComplexTemplateStringEqualMethod(string template, string str)
      {
         bool equals = true;
         if(!CxUtils.IsEmpty(template) && !CxUtils.IsEmpty(str))
         {
            // The template is cut at commas and the string matches if any piece matches as a %
            // template; for example "CX%,DX%" accepts "DXLINK".
            IList t = CxUtils.DecomposeWithSeparator(template, ",");
            // With both inputs non-empty the default becomes false, so a list in which no piece
            // matches rejects the string.
            equals = false; 
            foreach(String templ in t)
            {
               if(TemplateStringEqualMethod(templ, str))
               {
                  equals = true;
                  break;
               }
            }
         }
         return equals;
      }

      private static bool AnyOfTemplateStringEqualMethod(string template, string str)
      {
         bool equals = true;
         if(!CxUtils.IsEmpty(template) && !CxUtils.IsEmpty(str))
         {
            // When CxUtils.DecodeComposedName yields no pieces, the whole template is used as the
            // only piece.
            String[] subTemplates = CxUtils.DecodeComposedName(template);
            if(subTemplates.Length==0)
            {
               subTemplates = new String[]{template};
            }
            equals = false; 
            foreach(String templ in subTemplates)
            {
               if(TemplateStringEqualMethod(templ, str))
               {
                  equals = true;
                  break;
               }
            }
         }
         return equals;
      }


      /// <summary>
      /// Each delegate is created once with the class and its property returns that same instance
      /// on every call.
      /// </summary>
      private static DxDbSchemaStringCompareMethod m_SimpleCaseSensitive = new DxDbSchemaStringCompareMethod(CaseSensitiveStringEqualMethod);
      private static DxDbSchemaStringCompareMethod m_SimpleCaseUnsensitive = new DxDbSchemaStringCompareMethod(CaseUnsensitiveStringEqualMethod);
      private static DxDbSchemaStringCompareMethod m_Template = new DxDbSchemaStringCompareMethod(TemplateStringEqualMethod);
      private static DxDbSchemaStringCompareMethod m_RegExp = new DxDbSchemaStringCompareMethod(RegExpStringEqualMethod);
      private static DxDbSchemaStringCompareMethod m_ComplexTemplate = new DxDbSchemaStringCompareMethod(ComplexTemplateStringEqualMethod);
      private static DxDbSchemaStringCompareMethod m_AnyOfTemplate = new DxDbSchemaStringCompareMethod(AnyOfTemplateStringEqualMethod);

      //-------------------------------------------------
      public static DxDbSchemaStringCompareMethod SimpleCaseSensitive
      {
         get{ return m_SimpleCaseSensitive; }
      }
      //-------------------------------------------------
      public static DxDbSchemaStringCompareMethod SimpleCaseUnsensitive
      {
         get{ return m_SimpleCaseUnsensitive; }
      }
      //-------------------------------------------------
      public static DxDbSchemaStringCompareMethod Template
      {
         get{ return m_Template; }
      }
      //-------------------------------------------------
      public static DxDbSchemaStringCompareMethod RegExp
      {
         get{ return m_RegExp; }
      }
      //-------------------------------------------------
      public static DxDbSchemaStringCompareMethod ComplexTemplate
      {
         get{ return m_ComplexTemplate; }
      }
      //-------------------------------------------------
      public static DxDbSchemaStringCompareMethod AnyOfTemplate
      {
         get{ return m_AnyOfTemplate; }
      }


	}
}
