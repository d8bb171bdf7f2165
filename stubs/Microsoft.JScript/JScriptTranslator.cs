// Stand-in for Microsoft.JScript: translates the engine's JScript.NET to C#, token by token.
using System;
using System.Collections.Generic;
using System.Text;

namespace Microsoft.JScript
{
	/// <summary>
	/// Rewrites the JScript.NET text of the engine's code generator, and the expressions users put
	/// in it, into C#. Every token keeps its place, so each C# line is the JScript line of the same
	/// number and a compiler error still points at the object whose /*BEGIN:...*/ hint is above it.
	/// Untyped values become dynamic, and calls returning object are read as dynamic, so that
	/// arithmetic, comparisons and concatenation on them bind when the row is generated.
	/// </summary>
	internal class JScriptTranslator
	{
		/// <summary>
		/// One lexical token. Kind is 'w' (white space, comment or removed text), 'i' identifier,
		/// 's' string, 'n' number or 'p' punctuation; Src is the JScript text, Text the C# one.
		/// </summary>
		private class Token
		{
			public char Kind;
			public string Src;
			public string Text;
		}

		/// <summary>
		/// A brace block: Class is the name of a class's block (null for a package, body or inner
		/// block); Close is the text of its closing brace when it differs.
		/// </summary>
		private class Frame
		{
			public string Class;
			public bool Derived;
			public string Close;
		}

		private static readonly string[] Operators = { ">>>=", "===", "!==", ">>>", "<<=", ">>=", "==", "!=", "<=", ">=", "&&", "||",
			"++", "--", "+=", "-=", "*=", "/=", "%=", "&=", "|=", "^=", "<<", ">>" };
		private static readonly Dictionary<string, string> Replaced = new Dictionary<string, string> {
			{ "Boolean", "bool" }, { "boolean", "bool" }, { "Object", "object" }, { "String", "string" }, { "Number", "double" },
			{ "Decimal", "decimal" }, { "import", "using" }, { "super", "base" }, { "undefined", "null" }, { "instanceof", "is" },
			{ "===", "==" }, { "!==", "!=" }, { ">>>", ">>" }, { ">>>=", ">>=" } };
		/// <summary>Words reserved in C# but free names in JScript; they are written as @name.</summary>
		private static readonly HashSet<string> CSharpWords = new HashSet<string>(("as base bool checked delegate event explicit extern fixed foreach goto " +
			"implicit is lock namespace object operator out params readonly ref sealed sizeof stackalloc string struct unchecked unsafe using virtual volatile").Split(' '));
		private static readonly HashSet<string> Access = new HashSet<string> { "public", "private", "protected", "internal" };
		private static readonly HashSet<string> Modifiers = new HashSet<string> { "public", "private", "protected", "internal", "static", "abstract", "override" };
		/// <summary>Members of the runnable's functions that return object, read as dynamic.</summary>
		private static readonly HashSet<string> ObjectMembers = new HashSet<string> { "FIELDS", "LKP", "LKP_CURRENT_RECORD", "GETVAR",
			"SOURCE_FIELD", "IIF", "NVL", "DECODE", "DISTRIBUTION", "RECORD" };
		private static readonly HashSet<string> Assignments = new HashSet<string>("= += -= *= /= %= &= |= ^= <<= >>= >>>= ++ --".Split(' '));
		/// <summary>Methods of CxAbstractRunnable that a run class overrides.</summary>
		private static readonly HashSet<string> Overrides = new HashSet<string> { "IsQuit", "IsSkip", "Generate" };

		private List<Token> T = new List<Token>();
		private Stack<Frame> m_Frames = new Stack<Frame>();
		private Frame m_Pending;
		private int m_Catches;

		public JScriptTranslator(string source)
		{
			Lex(source);
		}

		/// <summary>Cuts the source into tokens; every character belongs to exactly one token.</summary>
		private void Lex(string s)
		{
			int i = 0;
			while (i < s.Length)
			{
				int start = i;
				char c = s[i], kind;
				char n = i + 1 < s.Length ? s[i + 1] : '\0';
				if (char.IsWhiteSpace(c))
				{
					while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
					kind = 'w';
				}
				else if (c == '/' && n == '/')
				{
					while (i < s.Length && s[i] != '\r' && s[i] != '\n') i++;
					kind = 'w';
				}
				else if (c == '/' && n == '*')
				{
					int end = s.IndexOf("*/", i + 2, StringComparison.Ordinal);
					i = end < 0 ? s.Length : end + 2;
					kind = 'w';
				}
				else if (c == '\'' || c == '"')
				{
					for (i++; i < s.Length && s[i] != c && s[i] != '\r' && s[i] != '\n'; i++)
						if (s[i] == '\\' && i + 1 < s.Length && s[i + 1] != '\r' && s[i + 1] != '\n') i++;
					if (i < s.Length && s[i] == c) i++;
					kind = 's';
				}
				else if (char.IsDigit(c) || c == '.' && char.IsDigit(n))
				{
					bool hex = c == '0' && (n == 'x' || n == 'X');
					for (i++; i < s.Length; i++)
						if (!(char.IsLetterOrDigit(s[i]) || s[i] == '.' || !hex && (s[i] == '+' || s[i] == '-') && (s[i - 1] == 'e' || s[i - 1] == 'E')))
							break;
					kind = 'n';
				}
				else if (char.IsLetter(c) || c == '_' || c == '$')
				{
					while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '$')) i++;
					kind = 'i';
				}
				else
				{
					string op = Array.Find(Operators, o => string.CompareOrdinal(s, i, o, 0, o.Length) == 0);
					i += op == null ? 1 : op.Length;
					kind = 'p';
				}
				string src = s.Substring(start, i - start);
				T.Add(new Token { Kind = kind, Src = src, Text = kind == 's' ? CSharpString(src) : src });
			}
			T.Add(new Token { Kind = 'p', Src = "", Text = "" });
		}

		/// <summary>Returns the C# text: the tokens rewritten in place, joined.</summary>
		public string Translate()
		{
			for (int i = 0; i < T.Count - 1; i++)
			{
				Token t = T[i];
				string r;
				if (t.Kind == 'w' || t.Kind == 'n' || t.Kind == 's')
					continue;
				if (t.Kind == 'p')
				{
					if (t.Src == "{")
					{
						m_Frames.Push(m_Pending ?? new Frame());
						m_Pending = null;
					}
					else if (t.Src == "}" && m_Frames.Count > 0)
						t.Text = m_Frames.Pop().Close ?? t.Text;
					else if (t.Src == "?")
						Conditional(i);
					else if (Replaced.TryGetValue(t.Src, out r))
						t.Text = r;
					continue;
				}
				if (T[Prev(i)].Src == ".")
				{
					t.Text = Name(t.Src);
					continue;
				}
				switch (t.Src)
				{
					case "package":
						t.Text = "namespace";
						break;
					case "class":
						if (!HasAccess(i))
							t.Text = "public class";
						m_Pending = new Frame { Class = T[Next(i)].Src };
						break;
					case "extends":
						t.Text = ":";
						if (m_Pending != null)
							m_Pending.Derived = true;
						break;
					case "var":
						i = Var(i);
						break;
					case "function":
						if (InClass)
							i = Function(i);
						break;
					case "catch":
						i = Catch(i);
						break;
					case "new":
						i = New(i);
						break;
					default:
						if (Replaced.TryGetValue(t.Src, out r))
							t.Text = r;
						else if (CSharpWords.Contains(t.Src))
							t.Text = "@" + t.Src;
						else if (ObjectMembers.Contains(t.Src))
							ReadAsDynamic(i);
						else if (t.Src == "DECIMAL_RANDOM")
							DoubleFirstArgument(i);
						else if (t.Src == "LPAD" || t.Src == "RPAD")
							CharLastArgument(i);
						break;
				}
			}
			StringBuilder sb = new StringBuilder();
			foreach (Token t in T)
				sb.Append(t.Text);
			return sb.ToString();
		}

		private int Next(int i)
		{
			for (i++; i < T.Count - 1 && T[i].Kind == 'w'; i++) ;
			return Math.Min(i, T.Count - 1);
		}

		private int Prev(int i)
		{
			for (i--; i > 0 && T[i].Kind == 'w'; i--) ;
			return Math.Max(i, 0);
		}

		private bool InClass
		{
			get { return m_Frames.Count > 0 && m_Frames.Peek().Class != null; }
		}

		private void Remove(int i)
		{
			T[i].Kind = 'w';
			T[i].Text = "";
		}

		private static string Name(string name)
		{
			return CSharpWords.Contains(name) ? "@" + name : name;
		}

		/// <summary>True when an access modifier stands among the modifiers before token i.</summary>
		private bool HasAccess(int i)
		{
			for (int k = Prev(i); k < i && Modifiers.Contains(T[k].Src); i = k, k = Prev(k))
				if (Access.Contains(T[k].Src))
					return true;
			return false;
		}

		/// <summary>Index of the bracket closing the one at i, or -1.</summary>
		private int Match(int i)
		{
			int depth = 0;
			for (int k = i; k < T.Count - 1; k = Next(k))
			{
				if (T[k].Src == "(" || T[k].Src == "[" || T[k].Src == "{")
					depth++;
				else if ((T[k].Src == ")" || T[k].Src == "]" || T[k].Src == "}") && --depth == 0)
					return k;
			}
			return -1;
		}

		/// <summary>
		/// Reads the type annotation whose ':' is at i (Name, dotted name, or either with []),
		/// removes it, moves i to its last token and returns the C# type; Object is dynamic.
		/// </summary>
		private string Annotation(ref int i)
		{
			StringBuilder type = new StringBuilder();
			Remove(i);
			for (i = Next(i); ; i = Next(i))
			{
				type.Append(T[i].Src);
				Remove(i);
				int o = Next(i), c = Next(o);
				if (T[o].Src == "[" && T[c].Src == "]")
				{
					type.Append("[]");
					Remove(o);
					Remove(c);
					i = c;
				}
				else if (T[o].Src == ".")
				{
					type.Append(".");
					Remove(o);
					continue;
				}
				break;
			}
			string r, s = type.ToString();
			return s == "Object" ? "dynamic" : Replaced.TryGetValue(s, out r) ? r : s;
		}

		/// <summary>
		/// var n [: Type] becomes Type n, or dynamic n; in a class it is a public field unless
		/// a modifier says otherwise.
		/// </summary>
		private int Var(int i)
		{
			int n = Next(i), k = Next(n);
			string type = "dynamic";
			if (T[k].Src == ":")
				type = Annotation(ref k);
			else
				k = n;
			T[i].Text = (InClass && !HasAccess(i) ? "public " : "") + type;
			T[n].Text = Name(T[n].Src);
			return k;
		}

		/// <summary>
		/// A class member function: the return annotation moves before the name, untyped
		/// parameters become dynamic (ICollection in a constructor, which hands them to base),
		/// function get N() becomes a property, and IsQuit/IsSkip/Generate of a derived class
		/// override the abstract ones; a body that can end without return gives the type's
		/// default, as JScript gives undefined. Returns the index before the body's brace.
		/// </summary>
		private int Function(int i)
		{
			Frame cls = m_Frames.Peek();
			int n = Next(i);
			bool getter = T[n].Src == "get" && T[Next(n)].Kind == 'i';
			if (getter)
			{
				Remove(n);
				n = Next(n);
			}
			string name = T[n].Src;
			bool ctor = name == cls.Class;
			T[n].Text = Name(name);
			int k = Next(n);
			if (getter)
				Remove(k);
			for (k = Next(k); T[k].Src != ")" && k < T.Count - 1; k = Next(k))
			{
				if (T[k].Kind != 'i')
					continue;
				int p = k, a = Next(k);
				string type = ctor ? "System.Collections.ICollection" : "dynamic";
				if (T[a].Src == ":")
				{
					type = Annotation(ref a);
					k = a;
				}
				T[p].Text = type + " " + Name(T[p].Src);
			}
			if (getter)
				Remove(k);
			string ret = "void";
			int b = Next(k);
			if (T[b].Src == ":")
			{
				ret = Annotation(ref b);
				b = Next(b);
			}
			T[i].Text = (HasAccess(i) ? "" : "public ") + (cls.Derived && Overrides.Contains(name) ? "override " : "") + (ctor ? "" : ret + " ");
			m_Pending = new Frame();
			if (getter)
			{
				T[b].Text = "{ get {";
				m_Pending.Close = "} }";
			}
			else if (!ctor && ret != "void")
				m_Pending.Close = "return default(" + ret + "); }";
			int s = Next(b), e = ctor && T[s].Src == "super" ? Match(Next(s)) : -1;
			if (e > 0 && T[Next(e)].Src == ";")
			{
				StringBuilder args = new StringBuilder(": base");
				for (int a = Next(s); a <= e; a = Next(a))
					args.Append(T[a].Src);
				T[b].Text = args.Append(" {").ToString();
				for (int a = s, last = Next(e); a <= last; a = Next(a))
					Remove(a);
			}
			return b - 1;
		}

		/// <summary>
		/// catch(e) gets the CLR exception and hands the body e as the ErrorObject JScript gives.
		/// </summary>
		private int Catch(int i)
		{
			int p = Next(i), v = Next(p), c = Next(v), b = Next(c);
			if (T[p].Src != "(" || T[v].Kind != 'i' || T[c].Src != ")" || T[b].Src != "{")
				return i;
			string ex = "__e" + (++m_Catches);
			T[v].Text = "System.Exception " + ex;
			T[b].Text = "{ Microsoft.JScript.ErrorObject " + Name(T[v].Src) + " = new Microsoft.JScript.ErrorObject(" + ex + ");";
			return c;
		}

		/// <summary>new String(x) is x as a string; new X.Parse(...) is the call X.Parse(...).</summary>
		private int New(int i)
		{
			int k = Next(i);
			if (T[k].Src == "String")
			{
				Remove(i);
				T[k].Text = "(string)";
				return k;
			}
			while (T[k].Kind == 'i' && T[Next(k)].Src == "." && T[Next(Next(k))].Kind == 'i')
				k = Next(Next(k));
			if (T[k].Src == "Parse" && k > Next(i))
				Remove(i);
			return i;
		}

		/// <summary>
		/// Wraps a call (or a read of RECORD[i]) that gives object as ((dynamic)...), so that
		/// operators on its value bind to the value's own type at run time.
		/// </summary>
		private void ReadAsDynamic(int i)
		{
			int o = Next(i);
			if (T[o].Src != (T[i].Src == "RECORD" ? "[" : "("))
				return;
			int e = Match(o);
			if (e < 0 || Assignments.Contains(T[Next(e)].Src))
				return;
			T[i].Text = "((dynamic)" + T[i].Text;
			T[e].Text += ")";
		}

		/// <summary>
		/// c ? a : b becomes c ? (dynamic)(a) : b, so that the two branches may have different types.
		/// </summary>
		private void Conditional(int i)
		{
			int k = Find(i, ":", "?");
			if (k < 0)
				return;
			T[i].Text = "? (dynamic)(";
			T[k].Text = ") :";
		}

		/// <summary>
		/// DECIMAL_RANDOM(a, ...) becomes DECIMAL_RANDOM((double)(a), ...): the decimal overload of
		/// the functions only converts its bounds to double and calls the double one, and with
		/// whole-number bounds, as the templates write them, C# finds the two ambiguous.
		/// </summary>
		private void DoubleFirstArgument(int i)
		{
			int o = Next(i), k = T[o].Src == "(" ? Find(o, ",", null) : -1;
			if (k < 0)
				return;
			T[o].Text += "(double)(";
			T[k].Text = ")" + T[k].Text;
		}

		/// <summary>
		/// LPAD/RPAD(text, length, 'c'): a one-character string as the last argument is written as
		/// the char the functions take, which JScript converts it to.
		/// </summary>
		private void CharLastArgument(int i)
		{
			int e = T[Next(i)].Src == "(" ? Match(Next(i)) : -1, a = Prev(e);
			if (e > 0 && T[a].Kind == 's' && T[a].Src.Length == 3 && T[a].Src[1] != '\\' && T[a].Src[1] != '\'' && T[Prev(a)].Src == ",")
				T[a].Text = "'" + T[a].Src[1] + "'";
		}

		/// <summary>
		/// Index of the first target token after i at the same bracket depth, passing over one for
		/// each nested token met before it; -1 when a bracket closes or a statement ends first.
		/// </summary>
		private int Find(int i, string target, string nested)
		{
			int depth = 0, skip = 0;
			for (int k = Next(i); k < T.Count - 1; k = Next(k))
			{
				string s = T[k].Src;
				if (s == "(" || s == "[" || s == "{")
					depth++;
				else if ((s == ")" || s == "]" || s == "}") && --depth < 0 || depth == 0 && s == ";")
					return -1;
				else if (depth == 0 && s == nested)
					skip++;
				else if (depth == 0 && s == target && skip-- == 0)
					return k;
			}
			return -1;
		}

		/// <summary>
		/// A JScript string literal as a C# one: double quotes, \xHH as \u00HH, \' and unknown
		/// escapes as the character itself. An unterminated literal stays unterminated.
		/// </summary>
		private static string CSharpString(string js)
		{
			char q = js[0];
			StringBuilder sb = new StringBuilder("\"");
			for (int i = 1; i < js.Length; i++)
			{
				char c = js[i];
				if (c == q)
					return sb.Append('"').ToString();
				if (c == '"')
					sb.Append("\\\"");
				else if (c != '\\' || i + 1 == js.Length)
					sb.Append(c);
				else
				{
					char n = js[++i];
					if (n == 'x' && i + 2 < js.Length && Uri.IsHexDigit(js[i + 1]) && Uri.IsHexDigit(js[i + 2]))
					{
						sb.Append("\\u00").Append(js, i + 1, 2);
						i += 2;
					}
					else if ("0abfnrtvu\\\"".IndexOf(n) >= 0)
						sb.Append('\\').Append(n);
					else
						sb.Append(n);
				}
			}
			return sb.ToString();
		}
	}
}
