/*
 * Declares the session exception and the option bundles that describe a session run.
 * ExSessionMessage carries a session data object and a message type. It takes its Message text
 * from the session's status and writes both fields during serialization so that they survive a
 * round trip. CxSessionRunInfo extends the base options with steps, generator options, project,
 * batches, runs, connection string, temporary directory and a folder flag. Both run info classes
 * have copy constructors that assign each field from the source.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Collections;
using System.Data;
using DalvoTra.Utils;
using DalvoTra.DataGenerator.Functions;
using DalvoTra.DataGenerator.Entity;
using DalvoTra.LookUpLibrary;

using RAL = DalvoTra.DataGenerator.Engine.RAL;

namespace  DalvoTra.DataGenerator.Engine
{
	/// <summary>
	/// Exception class caused by session.
	/// </summary>
	[Serializable()]
	public class ExSessionMessage : Exception
	{
		#region fields
		private CxSessionData m_Session;
		private NxMessageType m_Type;
		#endregion

		#region properties
		public override string Message
		{
			get
			{
				// The text comes only from the session's status, so reading Message requires a
				// non-null session.
				string str = "Session status:" + Session.Status;
				return str;
			}
		}

		public CxSessionData Session {get {return m_Session;}}
		public NxMessageType Type {get {return m_Type;}}
		#endregion

		protected ExSessionMessage(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// These keys must match the names written in GetObjectData, or deserialization fails
			// to find the values.
			m_Session = (CxSessionData)info.GetValue("m_Session", typeof(CxSessionData));
			m_Type = (NxMessageType)info.GetValue("m_Type", typeof(NxMessageType));
		}

		public ExSessionMessage(CxSessionData session, NxMessageType type)
		{
			m_Session = session;
			m_Type = type;
		}
		
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);
			info.AddValue("m_Session", m_Session);
			info.AddValue("m_Type", m_Type);
		}
	}

	/// <summary>
	/// Describes additional run use options to format set the session options.
	/// </summary>
	[Serializable()]
	public class PrileRexSessionRunInfo
	{
		public NxSessionOption Options;
		/// <summary>
		/// Repository is not carried by runtime serialization, so it has to be supplied again after
		/// deserializing.
		/// </summary>
		[NonSerialized()]
		public RAL.CxRALRepository Repository;

		public PrileRexSessionRunInfo()
		{}

		public PrileRexSessionRunInfo(PrileRexSessionRunInfo runInfo)
		{
			Options = runInfo.Options;
			Repository = runInfo.Repository;
		}
	}

	/// <summary>
	/// Describes run use options to format set the session options.
	/// </summary>
	[Serializable()]
	public class CxSessionRunInfo : PrileRexSessionRunInfo
	{
		public NxSessionStep Steps;
		public NxDataGeneratorSessionOption DataGeneratorOptions;
		public string Project;
		public ICollection Batches;
		public ICollection Runs;
		public string RepositoryConnectionString;
		/// <summary>
		/// The temporary directory is likewise left out of runtime serialization.
		/// </summary>
		[NonSerialized()]
		public string TemporaryDirectory;
		public bool UseCurrentFolder;

		public CxSessionRunInfo() : base()
		{
			RepositoryConnectionString = null;
			UseCurrentFolder = false;
			// A new run info defaults to the Generate step and does not use the current folder.
			Steps = NxSessionStep.Generate;
		}
		public CxSessionRunInfo(CxSessionRunInfo runInfo) : base(runInfo)
		{
			Steps = runInfo.Steps;
			DataGeneratorOptions = runInfo.DataGeneratorOptions;
			Project = runInfo.Project;
			// Batches and Runs are interface references, so the copy shares the same collections
			// with the source.
			Batches = runInfo.Batches;
			Runs = runInfo.Runs;
			RepositoryConnectionString = runInfo.RepositoryConnectionString;
			UseCurrentFolder = runInfo.UseCurrentFolder;
			TemporaryDirectory = runInfo.TemporaryDirectory;
		}
	}
}
