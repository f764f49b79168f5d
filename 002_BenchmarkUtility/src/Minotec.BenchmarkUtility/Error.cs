/*
 * Defines the error vocabulary shared by the benchmark utility: message codes, the topic an error
 * belongs to, and whether it is shown as a modal dialog or a notification. An Error carries its
 * localization key, texts, support link, sender and fatality. An ErrorHandler takes errors through
 * Handle, clears them per topic, and reports both through events typed by ErrorEventHandler.
 */
namespace Minotec.BenchmarkUtility
{
    using System;

    public delegate void ErrorEventHandler(Error error);

    public enum MessageCodeEnum
    {
        unknown_generic_error,
        connection_to_pcmark_com_failed,
        online_validation_failed,
        network_problem_to_pcmark_com,
        window_focus_lost,
        directx_feature_query_failed,
        dx9_hardware_required,
        unknown_error_during_benchmark_run,
        result_xml_export_failed,
        result_load_failed,
        result_load_failed_no_license,
        saving_results_failed,
        parsing_monitoring_data_failed,
        workload_canceled,
        steam_initialization_error,
        system_info_initialization_error,
        internet_explorer_10_query_error,
        clearing_temp_files_failed,
        invalid_arguments
    }

    public enum ErrorTopic
    {
        Initialization,
        General,
        Workload,
        OnlineValidation
    }

    public enum ErrorVisualization
    {
        ModalDialogBox,
        Notification,
    }

    /// <summary>
    /// Describes one reported error; MessageCodeString and TopicString give text forms next to the
    /// typed Topic, and IsSupportUriAutoOpen pairs with SupportUri.
    /// </summary>
    public interface Error
    {
        string LocalizationKey { get; }
        ErrorTopic Topic { get; }
        ErrorVisualization Visualization { get; }
        string ShortHelpfulMessage { get; }
        string LongDetailedError { get; }
        Uri SupportUri { get; }
        string Sender { get; }
        bool IsFatal { get; }
        string MessageCodeString { get; }
        string TopicString { get; }
        bool IsSupportUriAutoOpen
        {
            get;
        }
    }

    public interface ErrorHandler
    {
        /// <summary>
        /// Clearing is scoped by ErrorTopic, so errors under one topic can be removed while errors
        /// under the others stay.
        /// </summary>
        void ClearErrors(ErrorTopic topic);
        void Handle(Error error);
        event ErrorEventHandler OnError;
        event ErrorEventHandler OnErrorCleared;
        void DeinitializeApp();
    }
}
