/*
 * Checks the static catalogs of benchmark tests, scores, workloads and workload sets: how each is
 * found by name, UI name, product, base type or version, and what the lookups do with names they
 * do not know. Some lookups give null or Unknown on a miss, others throw KeyNotFoundException or
 * ArgumentException, and the tests pin which does which. OpenCL set names carry a device id and
 * are turned into set objects on request, tied to their device-off root set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Minotec.BenchmarkUtility;
using Xunit;

namespace Tests
{
	public class CatalogTests
	{
		[Fact]
		public void BenchmarkTestsAreFoundByProductBaseTypeAndVersion()
		{
			// Pcm8Custom is in the full list but not in the proper one.
			Assert.DoesNotContain(BenchmarkTestType.Pcm8Custom, BenchmarkTestType.GetAllProper());
			Assert.Contains(BenchmarkTestType.Pcm8Custom, BenchmarkTestType.GetAll());
			// A product lists its tests in a fixed order; Pcm85Work belongs to PCMark8x and not to
			// PCMark8.
			Assert.Equal(new[] { "IceStorm", "CloudGate", "FireStrike" }, BenchmarkTestType.GetTestsByProduct(Product.DMark).Select(test => test.Name));
			Assert.Contains(BenchmarkTestType.Pcm85Work, BenchmarkTestType.GetTestsByProduct(Product.PCMark8x));
			Assert.DoesNotContain(BenchmarkTestType.Pcm85Work, BenchmarkTestType.GetTestsByProduct(Product.PCMark8));
			// A base type and a version find one test, or null when no test has that pair.
			Assert.Same(BenchmarkTestType.Pcm8Work, BenchmarkTestType.GetTestByBaseTypeAndVersion(BenchmarkTestType.BaseType.Work, "1.2.0"));
			Assert.Null(BenchmarkTestType.GetTestByBaseTypeAndVersion(BenchmarkTestType.BaseType.Storage, "2.0.0"));
			// Without a version, Home gives Pcm85Home.
			Assert.Same(BenchmarkTestType.Pcm85Home, BenchmarkTestType.GetTestByBaseType(BenchmarkTestType.BaseType.Home));
			// Creative has the versions 1.2.0 and 2.0.0; BaseType.None has none.
			Assert.Equal(new[] { "1.2.0", "2.0.0" }, BenchmarkTestType.GetTestVersionsByBaseType(BenchmarkTestType.BaseType.Creative));
			Assert.Empty(BenchmarkTestType.GetTestVersionsByBaseType(BenchmarkTestType.BaseType.None));
		}

		[Fact]
		public void ScoresAreFoundByNameAndUiName()
		{
			// GetByName throws KeyNotFoundException on a miss, while FindByUiName returns null;
			// the catalog holds 15 scores.
			Assert.Same(BenchmarkScore.Pcm85HomeScore, BenchmarkScore.GetByName("Pcm85HomeScore"));
			Assert.Same(BenchmarkScore.Pcm8StorageScore, BenchmarkScore.GetByUIName("Storage score"));
			Assert.Same(BenchmarkScore.Pcm8WorkScore, BenchmarkScore.FindByUiName("Work score"));
			Assert.Null(BenchmarkScore.FindByUiName("No score"));
			Assert.Throws<KeyNotFoundException>(() => BenchmarkScore.GetByName("NoScore"));
			Assert.Equal(15, BenchmarkScore.GetAll().Count);
		}

		[Fact]
		public void WorkloadsBelongToTheirSets()
		{
			Assert.Same(WorkloadType.Pcm8VideoChatVideoEncoding, WorkloadTypeUtil.GetByName("Pcm8VideoChatVideoEncoding"));
			Assert.Same(WorkloadSetTypeEnum.Pcm8VideoChat, WorkloadTypeUtil.GetWorkloadSet(WorkloadType.Pcm8VideoChatVideoPlayback1));
			Assert.Equal(new[] { WorkloadType.Pcm8VideoChatVideoPlayback1, WorkloadType.Pcm8VideoChatVideoEncoding }, WorkloadTypeUtil.GetWorkloads(WorkloadSetTypeEnum.Pcm8VideoChat));
			// A workload alone in its set shows as the set's UI name; one of several shows as the
			// set's UI name, a slash and its own UI name, and that pair finds it back.
			Assert.Equal("Writing", WorkloadTypeUtil.GetWorkloadDisplayName(WorkloadType.Pcm8Writing));
			Assert.Equal("Video Chat encoding / " + WorkloadType.Pcm8VideoChatVideoEncoding.UiName, WorkloadTypeUtil.GetWorkloadDisplayName(WorkloadType.Pcm8VideoChatVideoEncoding));
			Assert.Same(WorkloadType.Pcm8VideoChatVideoEncoding, WorkloadTypeUtil.GetWorkloadBySetAndWorkloadUiNames("Video Chat encoding", WorkloadType.Pcm8VideoChatVideoEncoding.UiName));
			// Both lookups throw KeyNotFoundException for a pair or name they do not know, and
			// GetWorkloads throws ArgumentNullException on null.
			Assert.Throws<KeyNotFoundException>(() => WorkloadTypeUtil.GetWorkloadBySetAndWorkloadUiNames("Writing", WorkloadType.Pcm8VideoChatVideoEncoding.UiName));
			Assert.Throws<KeyNotFoundException>(() => WorkloadTypeUtil.GetByName("NoWorkload"));
			Assert.Throws<ArgumentNullException>(() => WorkloadTypeUtil.GetWorkloads(null));
			// All workloads but one are non-variable.
			Assert.Equal(WorkloadType.GetAll().Count - 1, WorkloadTypeUtil.GetNonVariableWorkloadKeys().Count);

			Assert.Same(WorkloadSetTypeEnum.Pcm8Writing, WorkloadSetTypeUtil.GetByUiName("Writing"));
			// An empty set name gives Unknown rather than throwing.
			Assert.Same(WorkloadSetTypeEnum.Unknown, WorkloadSetTypeUtil.GetByName(""));
			Assert.Equal("1 - 2", WorkloadSetTypeEnum.Pcm8VideoChat.UiRunTimeEstimate);
		}

		[Fact]
		public void OpenClSetsAreMadeForTheirDevices()
		{
			WorkloadSetTypeOpenClOff off = WorkloadSetTypeOpenClOff.Pcm8OpenCLVideoChatDeviceOff;
			Assert.Same(off, WorkloadSetTypeUtil.GetByName("Pcm8OpenCLVideoChat_off"));

			// The name's two trailing numbers become the device id, so Pcm8OpenCLVideoChat_1_2
			// gives 1.2; UI name and workloads match the device-off root.
			WorkloadSetTypeOpenCl device = (WorkloadSetTypeOpenCl)WorkloadSetTypeUtil.GetByName("Pcm8OpenCLVideoChat_1_2");
			Assert.Equal("1.2", device.OpenClDeviceId);
			Assert.Equal("Pcm8OpenCLVideoChat_1_2", device.Name);
			Assert.Same(off, device.RootType);
			Assert.Equal("1.1", device.OpenClRequiredVersion);
			Assert.Equal(off.UiName, device.UiName);
			// A second lookup of the same name returns the same object.
			Assert.Same(device, WorkloadSetTypeUtil.GetByName("Pcm8OpenCLVideoChat_1_2"));
			Assert.Equal(WorkloadTypeUtil.GetWorkloads(off), WorkloadTypeUtil.GetWorkloads(device));
			Assert.True(WorkloadTypeUtil.CanContain(device, WorkloadType.Pcm8OpenCLVideoChatVideoEncoding));
			// The OpenCL encoding workload can sit in several sets, so its set is not unique.
			Assert.False(WorkloadTypeUtil.IsWorkloadSetUnique(WorkloadType.Pcm8OpenCLVideoChatVideoEncoding));

			// A suffix that is not two numbers, or an unknown root name, throws ArgumentException.
			Assert.Throws<ArgumentException>(() => WorkloadSetTypeUtil.GetByName("Pcm8OpenCLVideoChat_gpu"));
			Assert.Throws<ArgumentException>(() => WorkloadSetTypeUtil.GetByName("NoSet_1_2"));

			// UI names find the device-off root, not a device set.
			Assert.Same(off, WorkloadSetTypeUtil.GetByUiName("OpenCL test - Video Chat encoding"));
			Assert.Same(WorkloadSetTypeOpenClOff.Pcm85OpenCLVideoGroupChatDeviceOff, WorkloadSetTypeUtil.GetByUiName("OpenCL test - Video Group Chat v2"));
		}

		[Fact]
		public void WorkloadKeysNeedASetThatCanHoldTheWorkload()
		{
			// A workload whose set is unique gets it filled in; an OpenCL workload needs its set
			// given, and a set that cannot hold the workload is refused with ArgumentException.
			WorkloadKey key = new WorkloadKey(WorkloadType.Pcm8Writing);
			Assert.Same(WorkloadSetTypeEnum.Pcm8Writing, key.WorkloadSetType);

			WorkloadSetType device = WorkloadSetTypeUtil.GetByName("Pcm85OpenCLVideoChat_0_1");
			Assert.Same(device, new WorkloadKey(device, WorkloadType.Pcm85OpenCLVideoChatVideoPlayback1).WorkloadSetType);
			Assert.Throws<ArgumentException>(() => new WorkloadKey(WorkloadType.Pcm85OpenCLVideoChatVideoPlayback1));
			Assert.Throws<ArgumentException>(() => new WorkloadKey(WorkloadSetTypeEnum.Pcm8Writing, WorkloadType.Pcm8MusicToGo));
		}
	}
}
