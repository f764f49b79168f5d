/*
 * Walks every sample of MonitoringData in index order and passes the index and time of each kept
 * sample to a callback, which can stop the walk by returning false. Times come from the run-time
 * series and event types from the optional event series. Start and end event types from
 * UiDataParameters turn an in-run flag on and off, optionally limited to certain workloads and
 * workload sets. The gaps between runs can be contracted so that output times stay continuous.
 */
using System;

namespace Minotec.BenchmarkUtility.Monitoring {

public class UiDataSampleFilter {

    #region Public variables

    public readonly MonitoringData Data;

    public readonly UiDataParameters parameters;


    #endregion // Public variables

    public UiDataSampleFilter(UiDataParameters parameters, MonitoringData data) {
        this.parameters = parameters;
        this.Data = data;
    }

    public delegate bool UiDataSampleDelegate(int sampleIndex, double timeSeconds);

    public void Filter(UiDataSampleDelegate output) {
        // This uses the indexer rather than TryGetValue, which makes the run-time series required,
        // while the event series may be absent.
        Series runTimeSeries = Data.Series[RunTimeSeriesKey.Instance];
        
        Series eventSeries = null;
        // In some circumstances the event series might be missing.
        Data.Series.TryGetValue(EventSeriesKey.Instance, out eventSeries);            

        // Without a start event type, every sample counts as in a run from the first one.
        bool isInRun = (parameters.EventTypeKeepStart == null);

        int sampleCount = Data.SampleCount;

        double skippedSeconds = 0;
        // Starts at time 0. For example, a first run start at 12 s with minContractTime 2 adds 10
        // s to skippedSeconds.
        double? lastEventTime = 0;            
          
        for (int sampleIndex = 0; sampleIndex < sampleCount; ++sampleIndex) {
            
            Event monitoringEvent = Event.EmptyEvent;
            double? sampleTime = runTimeSeries.GetDoubleValue(sampleIndex);
                        
            if (eventSeries != null) {
                string comment = eventSeries.GetValue(sampleIndex);
                if (comment != null) monitoringEvent = new Event(comment);
            }
           
            if (parameters.EventTypeKeepStart != null               
                && parameters.EventTypeKeepStart.Value == monitoringEvent.Type
                && matchWorkloadAndSet(ref monitoringEvent)) {
                if (parameters.contractSkippedTime) {
                    if (sampleTime != null && lastEventTime != null) {
                        // Contract the time skipped since the last event.

                        double skip = sampleTime.Value - lastEventTime.Value;
                        // Only the time beyond minContractTime is removed: a 5 s gap with a
                        // minimum of 2 contracts by 3 s, and a gap shorter than the minimum
                        // removes nothing.
                        if (skip > parameters.minContractTime) {
                            skip -= parameters.minContractTime;
                        } else if (skip < parameters.minContractTime) {
                            skip = 0;
                        }
                        skippedSeconds += skip;
                    }
                }
                isInRun = true;
            }
            
            // Samples whose event type is not in EventTypesKeep are never output and cannot end a
            // run, although the start-event check above has already run for them.
            if (parameters.EventTypesKeep == null
                || parameters.EventTypesKeep.Contains(monitoringEvent.Type)) {
                if (isInRun) {
                    if (sampleTime != null) {
                        double outputTime = sampleTime.Value - skippedSeconds;
                        bool cont = output(sampleIndex, outputTime);
                        if (!cont) return;
                    }
                }
    
                if (parameters.EventTypeKeepEnd != null
                    && parameters.EventTypeKeepEnd.Value == monitoringEvent.Type
                    && matchWorkloadAndSet(ref monitoringEvent)) {
                    isInRun = false;
                    // A null sample time here leaves lastEventTime null, which skips contraction
                    // at the next run start.
                    lastEventTime = sampleTime;
                }
            }
        }
    }

    private bool matchWorkloadAndSet(ref Event monitoringEvent) {
        // A null list accepts any value, and both the workload and the workload set must match.
        bool workloadOk = parameters.Workloads == null
            || parameters.Workloads.Contains(monitoringEvent.Workload);
        bool workloadSetOk = parameters.WorkloadSets == null
            || parameters.WorkloadSets.Contains(monitoringEvent.WorkloadSet);
        return workloadOk && workloadSetOk;
    }

}

}
