using System;
using System.Collections;
using System.Runtime.Serialization;

namespace DalvoTra.Utils
{
	/// <summary>
	/// Message identified by its mnemonic (e.g. "ENGINE_005") with named parameters.
	/// It is thrown as an exception and also passed to message subscribers, across the
	/// TCP communicator as well.
	/// </summary>
	[Serializable]
	public class ExResourceMsg : ExException
	{
		private const string PARAMETERS_KEY = "ExResourceMsg.Parameters";
		private const string MNE_KEY = "ExResourceMsg.MNE";

		protected string m_MNE;
		// Name/value pairs in the order they were set.
		protected ArrayList m_Parameters = new ArrayList();

		protected ExResourceMsg(string mne) : base(mne)
		{
			m_MNE = mne;
		}

		protected ExResourceMsg(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			m_MNE = info.GetString(MNE_KEY);
			m_Parameters = new ArrayList((string[])info.GetValue(PARAMETERS_KEY, typeof(string[])));
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue(MNE_KEY, m_MNE);
			info.AddValue(PARAMETERS_KEY, m_Parameters.ToArray(typeof(string)));
		}

		/// <summary>
		/// Creates the message. Parameters are name/value pairs: ("PROJECT_NAME", name, ...);
		/// an odd final item is ignored.
		/// </summary>
		public static ExResourceMsg CreateMessage(string mne, params string[] parameters)
		{
			ExResourceMsg msg = new ExResourceMsg(mne);
			if (parameters != null)
			{
				for (int i = 0; i + 1 < parameters.Length; i += 2)
				{
					msg.SetParameter(parameters[i], parameters[i + 1]);
				}
			}
			return msg;
		}

		/// <summary>
		/// Sets the value of the named parameter, replacing the value set before.
		/// </summary>
		public void SetParameter(string name, string value)
		{
			for (int i = 0; i < m_Parameters.Count; i += 2)
			{
				if ((string)m_Parameters[i] == name)
				{
					m_Parameters[i + 1] = value;
					return;
				}
			}
			m_Parameters.Add(name);
			m_Parameters.Add(value);
		}

		/// <summary>
		/// Message mnemonic.
		/// </summary>
		public string MNE
		{
			get { return m_MNE; }
		}

		/// <summary>
		/// "MNE=&lt;mnemonic&gt;; " and a line of "name=value;" pairs.
		/// </summary>
		public override string Message
		{
			get
			{
				string mess = "";
				for (int i = 0; i < m_Parameters.Count; i += 2)
				{
					mess += m_Parameters[i] + "=" + m_Parameters[i + 1] + ";";
				}
				return "MNE=" + m_MNE + "; \r\n" + mess;
			}
		}
	}
}
