/*
 * Turns monitoring data into the points a UI shows for one UiDataType. Build asks the type which
 * series to use, and a UiDataSampleFilter built from the same parameters and data chooses sample
 * indices and times. For each of these, Build asks the type for a single value and passes it to
 * the caller's delegate.
 */
using System;
using System.Collections.Generic;
using Minotec.BenchmarkUtility.Utilities.ErrorHandling;
 
 
namespace Minotec.BenchmarkUtility.Monitoring
{
	public class UiDataBuilder
	{
		/// <summary>
		/// sampleValue is null where the type produced no value for that index.
		/// </summary>
		public delegate bool OutputSampleDelegate(UiDataBuilder builder, int sampleIndex, double timeSeconds, double? sampleValue);

		public readonly MonitoringData Data;
		public readonly UiDataParameters parameters;

		public UiDataBuilder(UiDataParameters parameters, MonitoringData data)
		{
			this.parameters = parameters;
			this.Data = data;
		}

		/** 
		 * OutputSampleDelegate output is called for the all built data points. 
		 * If Output delegate returns false, building is terminated.
		 */
		public void Build(OutputSampleDelegate output)
		{
			try
			{
				List<Series> selectedSeries = parameters.UiDataType.SelectSuitableSourceSeries(Data.Series);
				// With no suitable series, the delegate is never called.
				if (selectedSeries.Count == 0)
					return;

				UiDataSampleFilter filter = new UiDataSampleFilter(parameters, Data);

				filter.Filter(delegate(int sampleIndex, double timeSeconds)
				{
					double? sampleValue = parameters.UiDataType.GetDoubleSample(sampleIndex, selectedSeries);
					// The delegate's return value is handed back to the filter.
					return output(this, sampleIndex, timeSeconds, sampleValue);
				}
				);
			}
			catch(Exception ex)
			{
				// Any exception is logged and swallowed, so Build returns normally and the caller
				// may have received only part of the points.
				SimpleErrorHandler.Instance.Handle(new LogOnlyError(this, MessageCodeEnum.unknown_generic_error, "Error processing monitoring data", ex));
			}
			
		}

		 
		public VariableType VariableType
		{
			get
			{
				return parameters.UiDataType.VariableType;
			}
		}

		public UnitType UnitType
		{
			get
			{
				return parameters.UiDataType.UnitType;
			}
		}

		public UiDataType UiDataType
		{
			get
			{
				return parameters.UiDataType;
			}
		}

	}
}
