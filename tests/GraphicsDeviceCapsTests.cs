/*
 * Checks how GraphicsDeviceCaps turns the adapter lines printed by the dxinfo tool into adapter
 * instances. The Initialize helper writes a header and the given adapter lines to a temp file,
 * points DXINFO_ADAPTERS at it, empties the private static instance list by reflection and
 * initializes again. Because of that reset, no test sees adapters left behind by another. One test
 * traces the parsed fields, the skipped adapter and the chosen best adapter; the other checks the
 * refusal messages when no usable adapter remains.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UiCore.Code;
using Xunit;

namespace Tests
{
	public class GraphicsDeviceCapsTests
	{
		static GraphicsDeviceCapsTests()
		{
			// dxinfo.exe is started from the PATH: the stand-in lies beside the tests.
			Environment.SetEnvironmentVariable("PATH", AppDomain.CurrentDomain.BaseDirectory + ":" + Environment.GetEnvironmentVariable("PATH"));
		}

		/// <summary>
		/// Adapter line that the tests below expect to be left out: given on its own,
		/// initialization fails for lack of adapters with output.
		/// </summary>
		private const string m_BasicRenderDriver = "Microsoft Basic Render Driver|5140|140|0|0|0|0|268435456|0,9|9.3|800,600";

		/// <summary>
		/// Initializes the adapters anew from what the dxinfo stand-in prints for the adapter lines, the last without a line break.
		/// </summary>
		private static void Initialize(params string[] adapters)
		{
			string file = Path.GetTempFileName();
			File.WriteAllText(file, string.Join("\n", new[] { "# description|vendor|device|subsys|revision|video|system|shared|luid|level|modes" }.Concat(adapters)));
			Environment.SetEnvironmentVariable("DXINFO_ADAPTERS", file);
			((List<GraphicsDeviceCaps>)typeof(GraphicsDeviceCaps).GetField("sm_instances", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
			// Runs after the static list has been emptied, so the only adapters found are those in
			// the file written above.
			GraphicsDeviceCaps.Initialize();
		}

		[Fact]
		public void AdaptersAreReadFromDxinfo()
		{
			// Three lines, and the middle one is dropped, so GPU Two keeps index 2, its position
			// among the lines, rather than 1.
			Initialize("GPU One|4318|4487|1|161|2147483648|0|4294967295|1,2|11.0|1920,1080 800,600 800,600",
				m_BasicRenderDriver,
				"GPU Two|4098|26640|2|0|1073741824|0|268435456|0,7|11.1|2560,1440");

			List<GraphicsDeviceCaps> instances = GraphicsDeviceCaps.Instances;
			Assert.Equal(new[] { "GPU One", "GPU Two" }, instances.Select(caps => caps.DxgiAdapterDescription));
			Assert.Equal(new[] { 0, 2 }, instances.Select(caps => caps.DxgiAdapterIndex));
			// GPU Two, at feature level 11.1, is chosen over GPU One at 11.0, though GPU One
			// reports twice the dedicated video memory.
			Assert.Equal("GPU Two", GraphicsDeviceCaps.BestInstance.DxgiAdapterDescription);

			GraphicsDeviceCaps first = instances[0];
			Assert.Equal(new uint[] { 4318, 4487, 1, 161, 2147483648, 0, 4294967295 },
				new[] { first.DxgiVendorId, first.DxgiDeviceId, first.DxgiSubSysId, first.DxgiRevision, first.DxgiDedicatedVideoMemory, first.DxgiDedicatedSystemMemory, first.DxgiSharedSystemMemory });
			// The luid field "1,2" gives 1 × 2^32 + 2 = 4294967298.
			Assert.Equal(4294967298, first.DxgiAdapterLuid);
			Assert.Equal("11.0", first.DxFeatureLevel.TextValue());
			// The repeated 800,600 mode appears once, and 1280 x 720 and 1024 x 600 are listed
			// although the line does not name them.
			Assert.Equal(new[] { "1920 x 1080 (16:9) (1080p)", "800 x 600 (4:3)", "1280 x 720 (16:9) (720p)", "1024 x 600" },
				first.Resolutions.Select(resolution => resolution.ToString()));
			Assert.Equal(4, instances[1].Resolutions.Count);
		}

		[Fact]
		public void DxinfoWithoutUsableAdaptersIsRefused()
		{
			Exception none = Assert.Throws<Exception>(() => Initialize());
			Assert.Equal("No DXGI adapters found.", none.Message);
			// A failed initialization leaves no instances, so reading them afterwards throws as
			// well.
			Assert.Throws<Exception>(() => GraphicsDeviceCaps.Instances);

			Exception basic = Assert.Throws<Exception>(() => Initialize(m_BasicRenderDriver));
			Assert.Equal("No DXGI adapters with output found.", basic.Message);
			Assert.Throws<Exception>(() => GraphicsDeviceCaps.BestInstance);
		}
	}
}
