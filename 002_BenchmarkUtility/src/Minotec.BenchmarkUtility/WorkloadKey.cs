using System;

namespace Minotec.BenchmarkUtility
{
	/// <summary>
	/// Immutable type containing all identification info about one workload. If workloadType alone is not sufficient to
	/// identify the workload then workloadSetType must be provided in the constructor as well.
	/// </summary>
	public struct WorkloadKey
	{
		/// <summary>
		/// As a struct it can still be created with default, which skips both constructors and
		/// leaves these fields unset.
		/// </summary>
		public readonly WorkloadSetType WorkloadSetType;
		public readonly WorkloadType WorkloadType;

		/// <summary>
		/// Constructs WorkloadKey with given WorkloadSetType and WorkloadType.
		/// Fails with exception if the workload set can't contain the workload.
		/// </summary>
		public WorkloadKey(WorkloadSetType workloadSetType, WorkloadType workloadType)
		{
			// Checked before assignment, so an invalid pair never yields a key.
			if (!WorkloadTypeUtil.CanContain(workloadSetType, workloadType))
			{
				throw new ArgumentException("workloadSet " + workloadSetType + " can't contain workload " + workloadType);
			}
			WorkloadSetType = workloadSetType;
			WorkloadType = workloadType;
		}

		/// <summary>
		/// Constructs WorkloadKey with given WorkloadType.
		/// 
		/// If given workloadType is not unique i.e. the workloadType name is used in more than one workloadSet
		/// then this constructor will fail with exception. In that case use the
		/// WorkloadKey(workloadSet, workload) constructor for composing the version of WorkloadKey where
		/// workload set is specified separately.
		/// </summary>
		/// <param name="workloadType">Identifies the Workload. must be unique.</param>
		public WorkloadKey(WorkloadType workloadType)
		{
			// Throws when the workload type alone cannot identify its workload set.
			if (!WorkloadTypeUtil.IsWorkloadSetUnique(workloadType))
			{
				throw new ArgumentException("workloadType " + workloadType + " requires workloadSetType to be specified to be able to identify exact workload");
			}
			WorkloadSetType = WorkloadTypeUtil.GetWorkloadSet(workloadType);
			WorkloadType = workloadType;
		}

		public override string ToString()
		{
			// For example "(SetName,WorkloadName)", using each part's ToString.
			return "(" + WorkloadSetType + "," + WorkloadType + ")";
		}
	}
}
