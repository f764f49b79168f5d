/*
 * Collects the string keys that name settings and benchmark parts. Every member is a public static
 * string, read as Id.Edition and so on without needing an instance. Most values are the
 * lower-case, underscore-separated form of the field name, but several differ, so callers should
 * use the field rather than spell the key by hand.
 */
namespace UiCore.Code
{
	public sealed class Id
	{
		/// <summary>
		/// There is nothing to set up here, because all data lives in static fields.
		/// </summary>
		public Id()
		{
		}

		/// <summary>
		/// These fields are not readonly, so assigning one changes the key for every caller in the
		/// process.
		/// </summary>
		public static string Edition = "edition";
		public static string Preset = "preset";
		public static string DxgiAdapterLuid = "dxgi_adapter_luid";
		public static string ScreenWidth = "screen_width";
		public static string ScreenHeight = "screen_height";
		public static string ScalingMode = "scaling_mode";
		public static string MsaaSampleCount = "msaa_sample_count";
		public static string TextureFilteringMode = "texture_filtering_mode";
		public static string MaxAFAnisotropy = "max_af_anisotropy";
		public static string GlobalTessellationFactor = "global_tessellation_factor";
		public static string MaxTessellationFactor = "max_tessellation_factor";
		public static string MaxShadowMapSize = "max_shadow_map_size";
		public static string ShadowCascadeCount = "shadow_cascade_count";
		public static string SurfaceShadowSampleCount = "surface_shadow_sample_count";
		public static string VolumetricSampleCount = "volumetric_sample_count";
		public static string AmbientOcclusionDirectionCount = "ambient_occlusion_direction_count";
		public static string AmbientOcclusionStepCount = "ambient_occlusion_step_count";
		public static string DepthOfFieldQuality = "depth_of_field_quality";
		public static string EnableFrameOutput = "enable_frame_output";
		public static string FrameOutputFileName = "frame_output_file_name";
		public static string FrameOutputSequenceBegin = "frame_output_sequence_begin";
		public static string FrameOutputSequenceEnd = "frame_output_sequence_end";
		public static string FrameOutputFixedFps = "frame_output_fixed_fps";
		public static string UseRefrast = "use_refrast";
		public static string EnableWindowMode = "enable_window_mode";
		public static string DebugD3D = "debug_d3d";
		public static string UseOnlyImmediateContext = "use_only_immediate_context";
		public static string EnableDebugLog = "enable_debug_log";
		public static string GpuCount = "gpu_count";
		public static string DisableCPUPhysics = "disable_cpu_physics";
		/// <summary>
		/// These two values leave out the underscores that the other multi-word keys use.
		/// </summary>
		public static string IpcTimeout = "ipctimeout";
		public static string EnableOnlineMessaging = "enableonlinemessaging";
		public static string Console = "console";
		public static string EnableVerticalSync = "enable_vertical_sync";
		public static string EnableTripleBuffering = "enable_triple_buffering";
		public static string EnableWireframe = "enable_wireframe";
		public static string ColorSaturation = "color_saturation";
		/// <summary>
		/// GameTest1 to GameTest6 map to test names, not to their own field names: four numbered
		/// graphics tests, then a physics test and a combined test. Their values keep mixed case,
		/// unlike the setting keys above.
		/// </summary>
		public static string GameTest1 = "GraphicsTest1";
		public static string GameTest2 = "GraphicsTest2";
		public static string GameTest3 = "GraphicsTest3";
		public static string GameTest4 = "GraphicsTest4";
		public static string GameTest5 = "PhysicsTest";
		public static string GameTest6 = "CombinedTest";
		public static string Demo = "demo";
		public static string ConfigPath = "config_path";
		public static string EnableAudio = "enable_audio";
		public static string LoopCount = "loop_count";
		public static string ResultId = "result_id";
		public static string SystemInfoGuid = "system_info_guid";
		public static string SetName = "set_name";
		public static string WorkloadName = "workload_name";
		public static string WindowMessageId = "window_message_id";
	}
}
