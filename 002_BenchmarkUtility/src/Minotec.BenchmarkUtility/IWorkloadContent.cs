using System;

namespace Minotec.BenchmarkUtility
{	/// <summary>
	/// The results of a workload content executing
	/// </summary>
	public enum WorkloadContentResult
	{ 
		/// <summary>
		/// Values are implicit, 0 to 3, with OK first, so a default-initialized result reads as OK.
		/// Inserting a member renumbers every member after it.
		/// </summary>
		OK, 
		Cancel, 
		BatteryDepleted,
		Error
	}
	
	/// <summary>
	/// The interface that the content of a workload has to comply with
	/// </summary>
	public interface IWorkloadContent {
		/// <summary>
		/// This method will be called with the settings for the current workload quality setting
		/// </summary>
		/// <param name="settings">A class that will parse a Settings block out of the benchmarkingfile DEF file</param>
		void Settings(ISettingsParser settings);
		
		/// <summary>
		/// This method will be called to initialize the workload content for this 
		/// benchmark single time. 
		/// </summary>	
		/// <returns>The result</returns>
		WorkloadContentResult SingleInit();
		
		/// <summary>
		/// This method will be called to initialize workload content. Init will be
		/// called for each repeat of the workload runs
		/// </summary>	
		/// <returns>The result</returns>
		WorkloadContentResult Init();
		
		/// <summary>
		/// This method will be called to run the workload.
		/// </summary>	
		/// <returns>The result</returns>
		WorkloadContentResult Work();
		
		/// <summary>
		/// This event will be called when the process should go to work extra mode
		/// </summary>
		event EventHandler EnterWorkExtra;

		/// <summary>
		/// This method will be called to finish running the workload.
		/// </summary>	
		void Finish();

		/// <summary>
		/// This method will be called before the workload content is unloaded. Deinit will be
		/// called for each repeat of the workload runs
		/// </summary>	
		bool Deinit();

		/// <summary>
		/// This method will be called when the executor wants to cancel the workload content execution
		/// </summary>
		void Cancel();

		/// <summary>
		/// This method will be called to qeury the results for the last execution
		/// </summary>
		/// <returns>XML results</returns>
		string Results();

		/// <summary>
		/// This method will be called to cleanup all used resources
		/// </summary>
		void Cleanup();
	}
}
