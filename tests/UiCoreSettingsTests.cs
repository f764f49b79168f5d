/*
 * Tests display settings: resolution labels and equality by size, the ordering of DirectX feature
 * levels, and the text and names that preset and basic settings give.
 */
using System.Collections.Generic;
using System.Linq;
using UiCore.Code;
using Xunit;

namespace Tests
{
	public class UiCoreSettingsTests
	{
		[Fact]
		public void ResolutionsAreLabelledAndComparedBySize()
		{
			// Known aspect ratios and 720p are added to the label, and 1366 x 768 matches none of
			// them, so its label is only its size.
			Assert.Equal("1920 x 1200 (16:10)", new Resolution(1920, 1200).ToString());
			Assert.Equal("1280 x 1024 (5:4)", new Resolution(1280, 1024).ToString());
			Assert.Equal("1280 x 720 (16:9) (720p)", new Resolution(1280, 720).ToString());
			Assert.Equal("1366 x 768", new Resolution(1366, 768).ToString());

			// The comparer treats resolutions with equal width and height as one, so the second
			// 800 x 600 is dropped but 600 x 800 stays.
			HashSet<Resolution> resolutions = new HashSet<Resolution>(new ResolutionEqualityComparer())
			{
				new Resolution(800, 600), new Resolution(800, 600), new Resolution(600, 800)
			};
			Assert.Equal(2, resolutions.Count);
			Assert.Equal(Id.ScreenWidth, resolutions.First().Width.Name());
		}

		[Fact]
		public void FeatureLevelsSortHighestFirst()
		{
			List<DxFeatureLevel> levels = new List<DxFeatureLevel> { new DxFeatureLevel(10, 1), new DxFeatureLevel(11, 0), new DxFeatureLevel(10, 0), new DxFeatureLevel(11, 1) };
			// Sort relies on CompareTo, which puts higher levels first, by major and then by minor
			// number.
			levels.Sort();
			Assert.Equal(new[] { "11.1", "11.0", "10.1", "10.0" }, levels.Select(level => level.ToString()));
			Assert.Equal(0, new DxFeatureLevel(9, 3).CompareTo(new DxFeatureLevel(9, 3)));
			Assert.Equal("DxFeatureLevel", ((ISetting)new DxFeatureLevel()).Name());
		}

		[Fact]
		public void SettingsGiveTheirText()
		{
			Assert.Equal(new[] { "custom", "entry", "performance", "extreme" },
				new[] { Preset.Enum.Custom, Preset.Enum.Entry, Preset.Enum.Performance, Preset.Enum.Extreme }.Select(preset => ((ISetting)new Preset(preset)).TextValue()));
			Assert.Equal("preset", new Preset(Preset.Enum.Entry).NameId());

			BasicSetting setting = new BasicSetting(Id.LoopCount);
			// A new basic setting has empty text until SetValue gives it an integer or a string.
			Assert.Equal("", setting.TextValue());
			setting.SetValue(3);
			Assert.Equal(3, setting.ValueAsInteger());
			setting.SetValue("on");
			Assert.Equal("on", ((ISetting)setting).TextValue());
		}
	}
}
