/*
 * Contracts for flow objects, which carry an id, name, activity and pseudo-random flags, globals
 * and a preceding script. Flows are themselves flow objects that hold child flow objects and may
 * run concurrently.
 */
using System.Collections;
using DalvoTra.Repository;

namespace DalvoTra.DataGenerator.Entity
{
	public interface IxFlowObject
	{
		string	Id 
		{
			get;
		}

		string Name
		{
			get;
			set;
		}

		bool IsActiveInFlow
		{
			get;
			set;
		}

		bool IsPseudoRandom
		{
			get;
			set;
		}

		IxFlow Flow
		{
			get;
		}
		

		string Globals
		{
			get;
		}

		string GlobalsText
		{
			get;
		}

		string PrecedingScript
		{
			get;
			set;
		}

		CxRepositoryObject GlobalVariablesFolder
		{
			get;
		}

		IList GlobalVariables
		{
			get;
		}

		ICollection ForerunnersFlowObjects
		{
			get;
		}

	}
	
	public interface IxFlow : IxFlowObject
	{
		ICollection FlowObjects
		{
			get;
		}

		bool IsConcurrent
		{
			get;
		}
				
	}
}
