/*
 * Tests the utility helpers that the factory and static classes expose: the workload result
 * builder, the archive reader, file checksums, the timer, stored identifiers, license keys, Base29
 * data, version checks, error objects, XML and number conversion, battery status and monitoring
 * series keys. WriteArchive builds archive files byte by byte in the reader's format, so the
 * archive tests need no fixture files. The archive and checksum tests work on temp files and
 * folders that each test creates for itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Minotec.BenchmarkUtility;
using Minotec.BenchmarkUtility.Monitoring;
using Xunit;

namespace Tests
{
	public class UtilityTests
	{
		[Fact]
		public void WorkloadResultsAreBuiltWithTheirQuantitiesAndLog()
		{
			// The second primary result for "fps" adds no element, so only 60.25 remains, written
			// with five decimals like every double result.
			IWorkloadResultBuilder builder = BenchmarkUtilityFactory.CreateWorkloadResultBuilder();
			builder.AddPrimaryResult("fps", "fps", 60.25);
			builder.AddPrimaryResult("fps", 1L);
			builder.AddSecondaryResultValue("frame_time", "ms", 16.5);
			// An empty unit leaves the unit attribute off that secondary result.
			builder.AddSecondaryResultValue("frames", "", 100L);
			builder.AddQuantity("fps", "Frame rate");
			builder.AddChecksum("abc");
			builder.Log("fps", "fps", 10, 59.5);
			// Verbose entries are kept only after VerboseLog is set, so the log holds the 59.5
			// entry and "kept", the latter with its time 20 in the t attribute.
			builder.LogVerbose("dropped");
			builder.VerboseLog = true;
			builder.LogVerbose(20, "kept");

			XElement results = XElement.Parse(builder.GetXMLString());
			Assert.Equal("workload_result", results.Name.LocalName);
			Assert.Single(results.Elements("primary_result"));
			Assert.Equal("60.25000", (string)results.Element("primary_result"));
			Assert.Equal(new[] { "16.50000", "100" }, results.Element("secondary_results").Elements().Select(result => result.Value));
			Assert.Null(results.Element("secondary_results").Elements().Last().Attribute("unit"));
			Assert.Equal("fps", (string)results.Element("quantities").Element("quantity").Attribute("id"));
			Assert.Equal("abc", (string)results.Element("checksum"));
			Assert.Equal(new[] { "59.50000", "kept" }, results.Element("log").Elements("entry").Select(entry => entry.Value));
			Assert.Equal("20", (string)results.Element("log").Elements().Last().Attribute("t"));

			// After Clear, GetResults gives null and the XML is an empty root until SetResults
			// puts an element back.
			builder.Clear();
			Assert.Null(builder.GetResults());
			Assert.Empty(XElement.Parse(builder.GetXMLString()).Elements());
			builder.SetResults(new XElement("workload_result", new XElement("primary_result", "1")));
			Assert.Equal("1", (string)builder.GetResults().Element("primary_result"));
		}

		/// <summary>
		/// Writes an archive in the format ArchiveCore reads: a header, the entries' names and sizes, then their data,
		/// every byte masked and rotated.
		/// </summary>
		private static string WriteArchive(params KeyValuePair<string, byte[]>[] entries)
		{
			List<byte> bytes = new List<byte>();
			// Fixed-size numbers, the header words and each entry's byte count, are four bytes in
			// the machine's byte order as BitConverter gives them.
			Action<uint> writeUint = value => bytes.AddRange(BitConverter.GetBytes(value));
			// The entry count and name lengths are packed seven bits per byte, low bits first,
			// with the high bit set while more bytes follow: 300 gives 0xAC then 0x02, and 0 still
			// writes one 0x00 byte because the loop body runs once.
			Action<uint> writePacked = value =>
			{
				do
				{
					bytes.Add((byte)((value & 0x7f) | (value > 0x7f ? 0x80u : 0u)));
					value >>= 7;
				}
				while (value != 0);
			};
			// The header is a four-character tag packed into one uint followed by the number 42,
			// and text without this header is refused in the next test.
			writeUint('E' << 24 | 'A' << 16 | 'R' << 8 | 'C');
			writeUint(42);
			writePacked((uint)entries.Length);
			// The table of names and sizes comes first and the data follows in the same entry
			// order.
			foreach (KeyValuePair<string, byte[]> entry in entries)
			{
				byte[] name = Encoding.UTF8.GetBytes(entry.Key);
				writePacked((uint)name.Length);
				bytes.AddRange(name);
				writeUint((uint)entry.Value.Length);
			}
			foreach (KeyValuePair<string, byte[]> entry in entries)
			{
				bytes.AddRange(entry.Value);
			}

			string file = Path.GetTempFileName();
			// Each byte is XORed with 0xDA and then has its two nibbles swapped, so 0x12 becomes
			// 0xC8 and then 0x8C.
			File.WriteAllBytes(file, bytes.Select(x => (byte)(((x ^ 0xDA) >> 4 | (x ^ 0xDA) << 4) & 0xFF)).ToArray());
			return file;
		}

		private static KeyValuePair<string, byte[]> Entry(string name, string text)
		{
			return new KeyValuePair<string, byte[]>(name, Encoding.UTF8.GetBytes(text));
		}

		[Fact]
		public void ArchivesAreReadAndExtracted()
		{
			string bigText = new string('x', 300);
			IArchiveReader reader = BenchmarkUtilityFactory.CreateArchiveReader();
			reader.AddArchiveFile(WriteArchive(Entry("a.txt", "first"), Entry("b.txt", bigText)));

			// Lookup ignores case, so A.TXT finds the entry written as a.txt.
			Assert.Equal("first", Encoding.UTF8.GetString(reader.ReadFileBytes("A.TXT")));
			string folder = Path.Combine(Path.GetTempPath(), "archive_" + Guid.NewGuid().ToString("N"));
			// Extract returns the path of the file it wrote and creates the new destination folder
			// as needed.
			string extracted = reader.Extract("b.txt", folder);
			Assert.Equal(bigText, File.ReadAllText(extracted));
			reader.ExtractAll(folder);
			Assert.Equal("first", File.ReadAllText(Path.Combine(folder, "a.txt")));

			// DeleteExtractedFiles removes the destination folder itself, and asking for a name
			// that no added archive holds throws a plain Exception.
			reader.DeleteExtractedFiles();
			Assert.False(Directory.Exists(folder));
			Assert.Throws<Exception>(() => reader.ReadFileBytes("c.txt"));
		}

		[Fact]
		public void ArchivesThatAreNotOursOrPointOutsideAreRefused()
		{
			IArchiveReader reader = BenchmarkUtilityFactory.CreateArchiveReader();
			// An entry named ".." would resolve outside the destination, so ExtractAll throws
			// instead of writing it.
			string outsideArchive = WriteArchive(Entry("..", "outside"));
			reader.AddArchiveFile(outsideArchive);
			Exception outside = Assert.Throws<Exception>(() => reader.ExtractAll(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))));
			Assert.Contains("lies outside the destination folder", outside.Message);

			string notAnArchive = Path.GetTempFileName();
			// A file without the header is refused when it is added, not later when an entry is
			// read.
			File.WriteAllText(notAnArchive, "PK..");
			Assert.Equal("Invalid archive header", Assert.Throws<Exception>(() => reader.AddArchiveFile(notAnArchive)).Message);
			// Mono refuses to write a file that is still open, so each write shows the file was closed.
			File.WriteAllText(notAnArchive, "");

			// Dropping the last 3 bytes leaves the data shorter than its stored size, yet adding
			// the archive succeeds and the failure comes only at Extract.
			string truncated = WriteArchive(Entry("c.txt", "complete"));
			byte[] whole = File.ReadAllBytes(truncated);
			File.WriteAllBytes(truncated, whole.Take(whole.Length - 3).ToArray());
			reader.AddArchiveFile(truncated);
			File.WriteAllText(outsideArchive, "");
			string folder = Path.Combine(Path.GetTempPath(), "archive_" + Guid.NewGuid().ToString("N"));
			Assert.Throws<Exception>(() => reader.Extract("c.txt", folder));
			// Writing c.txt works only if the failed Extract had already created the folder and
			// left no open handle on that file.
			File.WriteAllText(Path.Combine(folder, "c.txt"), "");
		}

		[Fact]
		public void ChecksumsAreSha256InBase64()
		{
			string file = Path.GetTempFileName();
			File.WriteAllText(file, "data");
			IFileChecksumCalculator calculator = BenchmarkUtilityFactory.CreateFileChecksumCalculator();
			// A missing file does not stop the run: its checksum is an empty string, while the
			// real file gets the Base64 SHA-256 of its bytes.
			calculator.AddFiles(new[] { file, "/no/such/file" });
			calculator.CalculateChecksums();

			Dictionary<string, string> checksums = calculator.GetChecksums();
			Assert.Equal(Convert.ToBase64String(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("data"))), checksums[file]);
			Assert.Equal("", checksums["/no/such/file"]);
		}

		[Fact]
		public void TimerMeasuresMilliseconds()
		{
			ITimer timer = BenchmarkUtilityFactory.CreateTimer();
			timer.Start();
			Thread.Sleep(100);
			timer.Stop();

			// Elapsed is in milliseconds, so a 100 ms sleep must read between 90 and 1000.
			Assert.InRange(timer.Elapsed(), 90, 1000);
			Assert.InRange(timer.GetDeviation(), 9000, 11000);

			timer.Start();
			// A very short interval must still give a finite deviation.
			Thread.SpinWait(1000);
			timer.Stop();
			Assert.False(double.IsInfinity(timer.GetDeviation()));
		}

		[Fact]
		public void IdentifiersAreKeptInIsolatedStorage()
		{
			string installId = Identifier.InstallId;
			// InstallId is the same on every read and parses as a GUID, while RandomId changes on
			// each read.
			Assert.Equal(installId, Identifier.InstallId);
			Assert.True(Guid.TryParse(installId, out Guid parsed));
			Assert.NotEqual(Identifier.RandomId, Identifier.RandomId);

			Identifier.ActivationID = "activation";
			Assert.Equal("activation", Identifier.ActivationID);
			// KeyHash is the Base64 SHA-512 of the key's ASCII bytes, and clearing the key clears
			// the hash.
			Identifier.Key = "KEY-1";
			Assert.Equal(Convert.ToBase64String(SHA512.Create().ComputeHash(Encoding.ASCII.GetBytes("KEY-1"))), Identifier.KeyHash);
			Identifier.Key = "";
			Assert.Equal("", Identifier.KeyHash);
		}

		[Fact]
		public void LicenseKeysWithAWrongChecksumAreInvalid()
		{
			// Input is trimmed and upper-cased before parsing, so both spellings give the same key
			// string and hash, and a wrong checksum still yields a key that reports itself
			// invalid.
			LicenseKey key = LicenseKey.ValueOf(" pcm8-pro-22222-33333-44444-55555 ", "secret");
			Assert.Equal("PCM8", key.ProductCode);
			Assert.Equal("PRO", key.TypeCode);
			Assert.False(key.GetIsValid());
			Assert.Equal("PCM8-PRO-22222-33333-44444-55555", key.GetKeyString());
			Assert.Equal(key.GetSha512Base64Hash(), LicenseKey.ValueOf("PCM8-PRO-22222-33333-44444-55555", "secret").GetSha512Base64Hash());

			// Malformed input throws instead of giving an invalid key: too few groups, a changed
			// third group, or an empty secret.
			Assert.Throws<ArgumentException>(() => LicenseKey.ValueOf("PCM8-PRO-22222-33333-44444", "secret"));
			Assert.Throws<ArgumentException>(() => LicenseKey.ValueOf("PCM8-PRO-11111-33333-44444-55555", "secret"));
			Assert.Throws<ArgumentException>(() => LicenseKey.ValueOf("PCM8-PRO-22222-33333-44444-55555", ""));
		}

		[Fact]
		public void Base29EncodesAndDecodesBytes()
		{
			byte[] data = { 0, 1, 2, 250, 255, 7, 8, 9 };
			Base29EncodedData encoded = Base29EncodedData.valueOf(data);
			// Eight bytes encode to 14 characters, all taken from the alphabet, and decoding needs
			// the original byte count to restore them.
			Assert.Equal(14, encoded.EncodedByteCount);
			Assert.All(encoded.Encoded, c => Assert.Contains(c, Base29EncodedData.alphabet));
			Assert.Equal(data, Base29EncodedData.valueOfEncoded(encoded.Encoded, 8).Data);

			// Decoding throws when the text does not fit the byte count or when the count is zero.
			Assert.Throws<ArgumentException>(() => Base29EncodedData.valueOfEncoded("2345", 8));
			Assert.Throws<ArgumentException>(() => Base29EncodedData.valueOfEncoded("23451", 0));
		}

		[Fact]
		public void VersionsAreReadFromTheAssemblyAndSystemInfoVersionsChecked()
		{
			VersionNumbers versions = new VersionNumbers();
			versions.Initialize(typeof(UtilityTests).Assembly, true);
			Assert.Equal("1.2.3.4 s", versions.UiVersion);
			Assert.Equal("1.2.3.4 Steam", versions.UiVersionForGUI);
			Assert.Equal("Copyright the tests", versions.CopyRight);
			Assert.Equal("2.0.0", versions.GetVersion(BenchmarkTestType.Pcm85Work));
			// Once Initialize has set UiVersion, it cannot be assigned again.
			Assert.Throws<InvalidOperationException>(() => versions.UiVersion = "1.0.0.0");

			Func<string, bool> verify = version =>
			{
				VersionNumbers systemInfo = new VersionNumbers();
				systemInfo.SystemInfoVersion = version;
				return systemInfo.VerifySystemInfoVersion();
			};
			Assert.True(verify("4.22.0.0"));
			Assert.True(verify("4.23.0.0"));
			Assert.True(verify("5.0.0.0"));
			Assert.False(verify("4.21.9.9"));
			Assert.False(verify("3.99.0.0"));
			Assert.Throws<Exception>(() => verify("4.22"));
		}

		[Fact]
		public void ErrorsAreShownByTheirTopicAndCode()
		{
			// A general error built from an exception is fatal, shown in a modal dialog, keyed as
			// "error." plus its code, and carries the exception message in its long detail.
			GeneralError general = new GeneralError(this, MessageCodeEnum.result_load_failed, "Could not load", new IOException("disk"));
			Assert.True(general.IsFatal);
			Assert.Equal(ErrorVisualization.ModalDialogBox, general.Visualization);
			Assert.Equal("error.result_load_failed", general.LocalizationKey);
			Assert.Equal("General", general.TopicString);
			Assert.Contains("disk", general.LongDetailedError);
			Assert.Null(general.SupportUri);

			// The message code, not only the class, picks the visualization: a Steam
			// initialization error and a canceled workload are notifications, while invalid
			// arguments get a dialog.
			Assert.Equal(ErrorVisualization.Notification, new InitializationError(this, MessageCodeEnum.steam_initialization_error, "Steam", "detail").Visualization);
			Assert.Equal(ErrorVisualization.ModalDialogBox, new InitializationError(this, MessageCodeEnum.invalid_arguments, "Arguments", "detail").Visualization);
			Assert.Equal(ErrorVisualization.Notification, new GeneralError(this, MessageCodeEnum.workload_canceled, "Canceled", "detail").Visualization);
			Assert.False(new LogOnlyError(this, MessageCodeEnum.unknown_generic_error, "Logged", "detail").IsFatal);

			// An unhandled exception gets the generic unknown code and records the sender by its
			// type's full name.
			ErrorUnhandledException unhandled = new ErrorUnhandledException(this, new UnhandledExceptionEventArgs(new InvalidOperationException("boom"), true));
			Assert.Equal("unknown_generic_error", unhandled.MessageCodeString);
			Assert.Contains("boom", unhandled.LongDetailedError);
			Assert.Equal(GetType().FullName, unhandled.Sender);

			// These helpers work on error text: null is not a focus error, and GetSetting returns
			// an empty string when the text names no setting.
			Assert.True(ErrorMessageUtil.IsFocusLostError("error: window_focus_lost"));
			Assert.False(ErrorMessageUtil.IsFocusLostError(null));
			Assert.True(ErrorMessageUtil.IsCustomSettingInDefaultRunError("setting_not_supported_in_default_run"));
			Assert.Equal("msaa_sample_count", ErrorMessageUtil.GetSetting("Setting msaa_sample_count is not supported"));
			Assert.Equal("", ErrorMessageUtil.GetSetting("No such thing"));
		}

		[Fact]
		public void XmlAndResultValuesConvert()
		{
			XElement element = XElement.Parse("<a><b>1</b></a>");
			XmlDocument document = XmlConversion.ToXmlDocument(element);
			Assert.Equal("1", document.SelectSingleNode("/a/b").InnerText);
			Assert.True(XNode.DeepEquals(element, XmlConversion.ToXElement(document)));
			// Conversions between XElement, XmlDocument and string keep the tree unchanged, and
			// malformed text throws XmlException.
			Assert.True(XNode.DeepEquals(element, XmlConversion.ToXElement(XmlConversion.ToString(XmlConversion.ToXmlDocument(XmlConversion.ToString(element))))));
			Assert.Throws<XmlException>(() => XmlConversion.ToXmlDocument("<a>"));

			Assert.Equal(12, ResultValueConversion.ParseToLong("12"));
			// ParseToLong gives null for a fraction, and the overload with a default returns that
			// default for text it cannot parse.
			Assert.Null(ResultValueConversion.ParseToLong("1.5"));
			Assert.Equal(7, ResultValueConversion.ParseToLong("x", 7));
			// ParseToDouble accepts a comma as thousands separator and gives the default for a
			// null element.
			Assert.Equal(1234.5, ResultValueConversion.ParseToDouble("1,234.5"));
			Assert.Equal(-1, ResultValueConversion.ParseToDouble((XElement)null, -1));
			// Doubles get five decimals and longs stay plain integers, the form the result builder
			// writes.
			Assert.Equal("0.33333", ResultValueConversion.FormatStandardResult(1.0 / 3));
			Assert.Equal("42", ResultValueConversion.FormatStandardResult(42L));
		}

		[Fact]
		public void BatteriesReportTheirCharge()
		{
			// The first argument is the charge and the second the charge spent per minute, so with
			// nothing spent the battery is not discharging.
			SimulatedBatteryStatus simulated = new SimulatedBatteryStatus(80, 0);
			Assert.True(simulated.Readable);
			Assert.False(simulated.Discharging);
			// A zero charge with zero spending gives -1 minutes remaining.
			Assert.Equal(-1, new SimulatedBatteryStatus(0, 0).EstimatedMinutesRemaining);
			Assert.Equal(80, simulated.EstimatedIntChargeRemaining);
			Assert.Equal(80, simulated.EstimatedRealChargeRemaining, 3);
			simulated.SetChargeSpentPerMinute(1);
			Assert.True(simulated.Discharging);
			// Spending 1 per minute from a charge of 80 leaves 79 to 80 minutes.
			Assert.InRange(simulated.EstimatedMinutesRemaining, 79, 80);
			// A charge above 100 is capped at 100.
			simulated.SetCharge(150);
			Assert.Equal(100, simulated.EstimatedIntChargeRemaining);

			// What this machine reports: Mono can not read the power status here, and WMI has no battery.
			Assert.Throws<NotImplementedException>(() => new BatteryStatus());
			BatteryInfo info = new BatteryInfo();
			Assert.False(info.IsValid);
			Assert.False(info.Update());
			Assert.Equal(-1, info.EstimatedChargeRemaining);
		}

		[Fact]
		public void SeriesKeysSamplingAndEventsParseTheirNames()
		{
			// Names are a source and variable path, then a colon and the sampling; an unknown
			// source gives UnrecognizedKey but still parses its sampling, and I5 gives an interval
			// of 5.
			Assert.IsType<UnrecognizedKey>(SeriesKeyUtil.parseByName("Other/Thing:I5"));
			Assert.Equal(5, SeriesKeyUtil.parseByName("Other/Thing:I5").SamplingInfo.IntervalMs);
			// S3 is sleep sampling with interval 3, and a known root-collector name maps to its
			// typed key and unit.
			Assert.Equal(new CpuSeriesKey(new SamplingInfo(SamplingInfoTypeEnum.SLEEP, 3), DataSourceType.RootCollector, VariableType.CpuPowerConsumption),
				SeriesKeyUtil.parseByName("RootCollector/AllProcessorsPowerConsumption:S3"));
			Assert.Same(UnitType.Celsius, SeriesKeyUtil.parseByName("RootCollector/ProcessorCoreTemperature/0/0:S20").SeriesUnit);
			// A name with no sampling part or with two colons throws ArgumentException, and an
			// unknown sampling letter or an event sampling given an interval throws as well.
			Assert.Throws<ArgumentException>(() => SeriesKeyUtil.parseByName("RootCollector"));
			Assert.Throws<ArgumentException>(() => SeriesKeyUtil.parseByName("Other:a:b"));
			Assert.Throws<InvalidOperationException>(() => new SamplingInfo("X1"));
			Assert.Throws<ArgumentException>(() => new SamplingInfo(SamplingInfoTypeEnum.EVENT, 1));

			// Event text is five colon-separated fields that ToString writes back unchanged; fewer
			// fields throw, and the empty event has type Unknown.
			Event parsed = new Event("EndSet:Pcm8Writing:Pcm8Writing:2:1");
			Assert.Equal(BenchmarkRunEventArgs.Type.EndSet, parsed.Type);
			Assert.Same(WorkloadType.Pcm8Writing, parsed.Workload);
			Assert.Equal("EndSet:Pcm8Writing:Pcm8Writing:2:1", parsed.ToString());
			Assert.Equal(BenchmarkRunEventArgs.Type.Unknown, Event.EmptyEvent.Type);
			Assert.Throws<ArgumentException>(() => new Event("EndSet:Pcm8Writing"));
		}
	}
}
