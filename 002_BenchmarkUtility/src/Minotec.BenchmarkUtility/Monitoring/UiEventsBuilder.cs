/*
 * Reports benchmark events to a callback for the samples that UiDataSampleFilter keeps under the
 * given parameters. For each kept sample it reads the comment from the event series and parses it
 * into an Event. Data without an event series produces no callbacks. Any exception during the walk
 * is logged through SimpleErrorHandler instead of reaching the caller.
 */
using System;
using Minotec.BenchmarkUtility.Utilities.ErrorHandling;

namespace Minotec.BenchmarkUtility.Monitoring {
public class UiEventsBuilder {

    #region Public variables

    public readonly MonitoringData Data;

    public readonly UiDataParameters parameters;

    /// <summary>
    /// These getters read through parameters, so they follow any later change to its UiDataType.
    /// </summary>
    public VariableType VariableType {
        get { return parameters.UiDataType.VariableType; }
    }

    public UnitType UnitType {
        get { return parameters.UiDataType.UnitType; }
    }

    public UiDataType UiDataType {
        get { return parameters.UiDataType; }
    }

    #endregion // Public variables

    public UiEventsBuilder(UiDataParameters parameters, MonitoringData data) {
        this.parameters = parameters;
        this.Data = data;
    }

    public delegate bool OutputEventDelegate(UiEventsBuilder builder, int sampleIndex,
        double timeSeconds, Event monitoringEvent);

    public void GetEvents(OutputEventDelegate output) {
        try {

            Series eventSeries;
            if (!Data.Series.TryGetValue(EventSeriesKey.Instance, out eventSeries)) return;

            UiDataSampleFilter sampleFilter = new UiDataSampleFilter(parameters, Data);
            sampleFilter.Filter(
                (int sampleIndex, double timeSeconds) => {

                    // Samples with no comment still reach the callback, with Event.EmptyEvent.
                    Event ev = Event.EmptyEvent;
                    {               
                        string comment = eventSeries.GetValue(sampleIndex);
                        if (comment != null) ev = new Event(comment);
                    }

                    // The callback's result goes back to the filter, so returning false stops the
                    // walk.
                    return output(this, sampleIndex, timeSeconds, ev);
                });
        } catch (Exception ex) {
            SimpleErrorHandler.Instance.Handle(
                new LogOnlyError(
                    this,
                    MessageCodeEnum.unknown_generic_error,
                    "Error processing monitoring event data",
                    ex));
        }
    }
}

}
