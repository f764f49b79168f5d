using System;
using System.Collections.Generic;
using System.ComponentModel.Design;

namespace Minotec.BenchmarkUtility.Monitoring
{
	public struct UiDataParameters
	{
		public List<WorkloadSetType> WorkloadSets;
		public List<WorkloadType> Workloads;
		public BenchmarkRunEventArgs.Type? EventTypeKeepStart;
		public BenchmarkRunEventArgs.Type? EventTypeKeepEnd;
		public List<BenchmarkRunEventArgs.Type> EventTypesKeep;
		 
		public UiDataType UiDataType;

		/// <summary>
		/// Mutable struct: setting fields or calling SetUiDataType on a copy leaves the original
		/// unchanged.
		/// </summary>
		public bool contractSkippedTime;	// True if we contract out the parts where monitoring has not been run
		 
		public int minContractTime;			// [ms] If 0, then outputData time is not limited by minimum, else time can not be reduced below this.
		
 

		/// <summary>
		/// Throws ArgumentException if no UiDataType is registered for varType.
		/// </summary>
		public void SetUiDataType(VariableType varType)
		{
			this.UiDataType = UiDataTypes.GetBy(varType);
		}

	}
}
