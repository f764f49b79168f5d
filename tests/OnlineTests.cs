/*
 * Exercises the online parts against OnlineServicesStandIn, an HTTP service started on a free
 * loopback port, or against a bare HttpListener. Result packages are saved, loaded and posted, the
 * messenger sends update, key and run status requests, and ResultManager and FeatureManager are
 * driven end to end. Posting is asynchronous, so the tests poll IsPosting until it drops before
 * they read the outcome. Failure cases use a prefix where nothing listens, answers that are not
 * XML, or content the service rejects, and then check the error text and the empty response URL.
 * Each started service is stopped in a finally block, so a failed assertion does not leave it
 * listening.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Minotec.BenchmarkUtility;
using Minotec.BenchmarkUtility.Stubs;
using UiCore.Code;
using Xunit;

namespace Tests
{
	public class OnlineTests
	{
		private const string m_Result = "<benchmark><results><result><name>3DMarkScore</name><value>4321</value></result></results></benchmark>";

		private static string FreePrefix()
		{
			// Port 0 lets the system pick a free port; the listener is stopped at once, so nothing
			// listens there until a service is started on the returned prefix.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return "http://127.0.0.1:" + port + "/";
		}

		private static OnlineServicesStandIn StartStandIn(string prefix)
		{
			// The two versions are what the service reports as the latest benchmark and system
			// info versions, as the messenger test checks.
			OnlineServicesStandIn standIn = new OnlineServicesStandIn(prefix, "1.2.0.0", "4.22.0.0");
			standIn.Start();
			return standIn;
		}

		private static IResultPackage Package()
		{
			IResultPackage package = BenchmarkUtilityFactory.CreateResultPackage();
			package.Result = m_Result;
			package.ProductId = "3DMark 11";
			package.ProductVersion = "1.0.5.0";
			package.ResultVersion = "2";
			package.SystemInfoVersion = "1.0.0.0";
			// Collects the system info of the machine running the tests before the package reads
			// it.
			LinuxSystemInfo systemInfo = new LinuxSystemInfo();
			systemInfo.Collect();
			package.ReadSystemInfo(systemInfo);
			return package;
		}

		private static void WaitForPost(IResultPackage package)
		{
			// Polls every 10 ms with no time limit, so a post that never finishes hangs the test.
			while (package.IsPosting)
			{
				Thread.Sleep(10);
			}
		}

		[Fact]
		public void PackageIsSavedLoadedAndPosted()
		{
			string prefix = FreePrefix();
			OnlineServicesStandIn standIn = StartStandIn(prefix);
			try
			{
				string file = Path.GetTempFileName();
				Package().Save(file);

				IResultPackage loaded = BenchmarkUtilityFactory.CreateResultPackage();
				loaded.Load(file);
				// Load records the path it read from.
				Assert.Equal(file, loaded.FileName);
				Assert.Equal(m_Result, loaded.Result);
				// ProductName was never set before saving, and it loads as an empty string.
				Assert.Equal(new[] { "3DMark 11", "1.0.5.0", "2", "1.0.0.0", "" }, new[] { loaded.ProductId, loaded.ProductVersion, loaded.ResultVersion, loaded.SystemInfoVersion, loaded.ProductName });
				Assert.Equal(new LinuxSystemInfo().GetCPUName(), (string)loaded.SystemInfoXml.Element("CPU").Element("Name"));

				// SetUrl binds a URL to a server choice; Server then picks which choice Post uses.
				loaded.SetUrl(ServerChoice.Localhost, prefix + "receiver/3dm11");
				loaded.Server = ServerChoice.Localhost;
				loaded.Post();
				// Post returns while the post is still running.
				Assert.True(loaded.IsPosting);
				WaitForPost(loaded);
				Assert.True(loaded.GetPostSuccess(), loaded.GetPostError());
				// The response URL serves back the result that was posted.
				Assert.Equal(m_Result, new WebClient().DownloadString(loaded.GetPostResponseUrl()));

				IResultPackage other = BenchmarkUtilityFactory.CreateResultPackage();
				other.SetUrl(ServerChoice.Localhost, prefix + "receiver/3dm11");
				other.Server = ServerChoice.Localhost;
				// Posting a file sends it without loading it, so this package's Result stays null.
				other.Post(file);
				WaitForPost(other);
				Assert.True(other.GetPostSuccess(), other.GetPostError());
				// Each post gets its own response URL.
				Assert.NotEqual(loaded.GetPostResponseUrl(), other.GetPostResponseUrl());
				Assert.Null(other.Result);

				// Clear resets the loaded state to null, FileName included.
				loaded.Clear();
				Assert.Null(loaded.Result);
				Assert.Null(loaded.SystemInfoXml);
				Assert.Null(loaded.FileName);
			}
			finally
			{
				standIn.Stop();
			}
		}

		[Fact]
		public void PostingFailsWithTheErrorOfTheServerOrTheNetwork()
		{
			// Development is bound to a prefix where nothing listens, so the post fails at the
			// network.
			IResultPackage package = Package();
			package.SetUrl(ServerChoice.Development, FreePrefix());
			package.Server = ServerChoice.Development;
			package.Post();
			WaitForPost(package);
			Assert.False(package.GetPostSuccess());
			Assert.NotEqual("", package.GetPostError());
			// A failed post leaves the response URL empty, not null.
			Assert.Equal("", package.GetPostResponseUrl());

			string prefix = FreePrefix();
			OnlineServicesStandIn standIn = StartStandIn(prefix);
			// The same package is reused: Result is replaced and Development is rebound to the
			// running service, which answers with its own error text.
			try
			{
				package.Result = "not a result";
				package.SetUrl(ServerChoice.Development, prefix + "receiver/3dm11");
				package.Post();
				WaitForPost(package);
				Assert.False(package.GetPostSuccess());
				Assert.Equal("The result file is not a result package with a result.", package.GetPostError());
			}
			finally
			{
				standIn.Stop();
			}
		}

		[Fact]
		public void AFileThatIsNotAPackageIsNotLoaded()
		{
			string file = Path.GetTempFileName();
			// The file holds a bare result, not a saved package.
			File.WriteAllText(file, m_Result);
			IResultPackage package = BenchmarkUtilityFactory.CreateResultPackage();

			Assert.ThrowsAny<InvalidDataException>(() => package.Load(file));
			Assert.ThrowsAny<InvalidDataException>(() => package.Post(file));
			// Post(file) fails before any post starts.
			Assert.False(package.IsPosting);
			// Mono refuses to write a file that is still open.
			File.WriteAllText(file, "");
		}

		[Fact]
		public void MessengerRequestsAreAnsweredByTheServices()
		{
			string prefix = FreePrefix();
			OnlineServicesStandIn standIn = StartStandIn(prefix);
			try
			{
				IOnlineMessenger messenger = BenchmarkUtilityFactory.CreateOnlineMessenger();
				messenger.SetUrl(ServerChoice.Localhost, prefix + "messaging/3dm11");
				messenger.Server = ServerChoice.Localhost;

				bool updateAvailable;
				string uiMessage, url, latestBenchmark, latestSystemInfo;
				Assert.True(messenger.RequestApplicationUpdate("1.0.5.0", "4.22.0.0", "en-US", out updateAvailable, out uiMessage, out url, out latestBenchmark, out latestSystemInfo));
				Assert.True(updateAvailable);
				Assert.Equal(new[] { "1.2.0.0", "4.22.0.0" }, new[] { latestBenchmark, latestSystemInfo });
				Assert.NotEqual("", url);
				// At the service's own version, and with no culture given, the request still
				// succeeds but offers no update.
				Assert.True(messenger.RequestApplicationUpdate("1.2.0.0", "4.22.0.0", null, out updateAvailable, out uiMessage, out url, out latestBenchmark, out latestSystemInfo));
				Assert.False(updateAvailable);

				bool isValid;
				string activationId;
				int remaining;
				// The service answers, so the call returns true, while the key is reported invalid
				// with no activations remaining.
				Assert.True(messenger.RequestActivateKey("3D11-PRO-4JKLH-79Y5Q-NSRTW-VP3DF-UMA2E", "PRO", "1.0.5.0", "4.22.0.0", "en-US", out isValid, out activationId, out remaining, out uiMessage, out url));
				Assert.False(isValid);
				Assert.Equal(0, remaining);
				Assert.True(messenger.RequestVerifyKey("3D11-PRO-4JKLH-79Y5Q-NSRTW-VP3DF-UMA2E", "", "1.0.5.0", "4.22.0.0", "en-US", out isValid, out remaining, out uiMessage, out url));
				Assert.False(isValid);

				// The service stores each run's state, which the test reads back through
				// GetRunState.
				messenger.StatusBenchmarkBegin("run-1", "fire_strike");
				Assert.Equal("begun fire_strike", standIn.GetRunState("run-1"));
				Assert.True(messenger.RequestSetComplete("run-1", "GraphicsTests", out url));
				// The returned URL is the service's page for the run.
				Assert.Equal(prefix + "run/run-1", url);
				messenger.StatusBenchmarkComplete("run-1");
				Assert.Equal("complete", standIn.GetRunState("run-1"));

				// Rebinding the current server to a prefix where nothing listens makes the request
				// fail and empties the URL.
				messenger.SetUrl(ServerChoice.Localhost, FreePrefix());
				Assert.False(messenger.RequestSetComplete("run-1", "GraphicsTests", out url));
				Assert.Equal("", url);
			}
			finally
			{
				standIn.Stop();
			}
		}

		[Fact]
		public void AnswersThatAreNotXmlFailTheRequestAndFreeTheConnection()
		{
			string prefix = FreePrefix();
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(prefix);
			listener.Start();
			// Counts the answers given: answers 0 and 1 are HTML, and every later one carries a
			// url element.
			int answers = 0;
			new Thread(() =>
			{
				try
				{
					while (true)
					{
						// Answers every request whatever its path, until Close makes GetContext
						// throw.
						HttpListenerResponse response = listener.GetContext().Response;
						byte[] body = Encoding.UTF8.GetBytes(answers++ < 2 ? "<html><p>Service unavailable</html>" : "<response><url>done</url></response>");
						response.OutputStream.Write(body, 0, body.Length);
						response.Close();
					}
				}
				catch (Exception)
				{
					// The listener was closed.
				}
			}).Start();
			try
			{
				IOnlineMessenger messenger = BenchmarkUtilityFactory.CreateOnlineMessenger();
				messenger.SetUrl(ServerChoice.Localhost, prefix + "messaging/3dm11");
				messenger.Server = ServerChoice.Localhost;

				// Two connections to a server at most: a third request waits for one the answers left open.
				string url;
				Assert.False(messenger.RequestSetComplete("run-1", "GraphicsTests", out url));
				Assert.False(messenger.RequestSetComplete("run-1", "GraphicsTests", out url));
				// That this call returns rather than waiting shows the two failed answers did not
				// keep their connections.
				Assert.True(messenger.RequestSetComplete("run-1", "GraphicsTests", out url));
				Assert.Equal("done", url);
			}
			finally
			{
				// Closing the listener ends the answering thread through the exception it catches.
				listener.Close();
			}
		}

		[Fact]
		public void ResultManagerBuildsSavesLoadsAndPostsAResult()
		{
			// A finished run with one workload result, two scores and application infos, including
			// two adapter descriptions.
			XmlDocument result = new XmlDocument();
			result.LoadXml(@"<benchmark>
  <set><name>GraphicsTests</name><workload><name>GraphicsTest1</name>
    <results><result><repeat_index>0</repeat_index><primary_result>60.123</primary_result></result></results></workload></set>
  <results>
    <result><name>3DMarkScore</name><status>VALID</status><value>4321</value></result>
    <result><name>GraphicsScore</name><status>VALID</status><value>5000</value></result>
  </results>
  <application_info>
    <info><name>preset</name><value>performance</value></info>
    <info><name>system_cpu</name><value>Test CPU</value></info>
    <info><name>dxgi_adapter_description</name><value>GPU A</value></info>
    <info><name>dxgi_adapter_description</name><value>GPU B</value></info>
    <info><name>benchmark_finish_time</name><value>2026-12-10T12:30:15.0000000Z</value></info>
  </application_info>
</benchmark>");
			ResultManager manager = new ResultManager("1.0.5.0", "1.0.0.0");
			// Reads the scores and infos from the document into the OffLine properties.
			manager.BuildResult(result, new LinuxSystemInfo());

			Assert.True(manager.HasResult);
			Assert.Equal("4321", manager.OffLineResult);
			Assert.Equal("5000", manager.OffLineGraphicsScore);
			// A score that is missing from the document reads as an empty string, while a missing
			// test result reads as a dash.
			Assert.Equal("", manager.OffLinePhysicsScore);
			// The primary result is rounded to two decimals: 60.123 gives 60.12.
			Assert.Equal("60.12", manager.OffLineGT1Result);
			Assert.Equal("-", manager.OffLineGT2Result);
			Assert.Equal("performance", manager.OffLinePreset);
			Assert.Equal("Test CPU", manager.OffLineCpuInfo);
			// Each adapter description is followed by a line break.
			Assert.Equal("GPU A" + Environment.NewLine + "GPU B" + Environment.NewLine, manager.OffLineGpuInfo);
			// The UTC finish time is shown converted to local time.
			Assert.Equal(new DateTime(2026, 12, 10, 12, 30, 15, DateTimeKind.Utc).ToLocalTime().ToString(), manager.OffLineTime);

			string file = Path.GetTempFileName();
			manager.Save(file);
			manager.Clear();
			Assert.False(manager.HasResult);
			// Load restores the result that was saved before Clear.
			manager.Load(file);
			Assert.True(manager.HasResult);
			Assert.Equal("4321", manager.OffLineResult);
			// The stored result is the input document's XML, unchanged.
			Assert.Equal(result.OuterXml, manager.Result);

			// Nothing listens on the local receiver yet: the post fails with its error.
			Exception failed = Assert.Throws<Exception>(() => manager.PostLocalHost());
			Assert.StartsWith("Posting result to results.example failed: ", failed.Message);

			// PostLocalHost posts to port 81 on the loopback address, so the service is started
			// there rather than on a free port.
			OnlineServicesStandIn standIn = StartStandIn("http://127.0.0.1:81/");
			try
			{
				// The post succeeds; opening its url in the desktop's browser is what Mono can not do here.
				Assert.Throws<Win32Exception>(() => manager.PostLocalHost());
				// The package is private to ResultManager, so reflection reads it to get the
				// response URL.
				IResultPackage package = (IResultPackage)typeof(ResultManager).GetField("m_ResultPackage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
				Assert.StartsWith("http://127.0.0.1:81/result/", package.GetPostResponseUrl());
				Assert.Equal(result.OuterXml, new WebClient().DownloadString(package.GetPostResponseUrl()));
			}
			finally
			{
				standIn.Stop();
			}
		}

		[Fact]
		public void FeatureManagerValidatesWrongKeysAndStoresAKey()
		{
			FeatureManager features = new FeatureManager();

			features.ValidateKeyOffline("3D11-PRO-4JKLH-79Y5Q-NSRTW-VP3DF-UMA2E");
			// A wrong key leaves known features at an empty string, while a name that is not a
			// feature gives null.
			Assert.Equal("", features.GetFeatureValue("Edition"));
			Assert.Equal("", features.GetFeatureValue("Watermark"));
			Assert.Null(features.GetFeatureValue("Speed"));

			string uiMessage, infoUrl;
			features.ValidateKeyOnline("3D11-PRO-4JKLH-79Y5Q-NSRTW-VP3DF-UMA2E", "1.0.5.0", "4.22.0.0", "en-US", out uiMessage, out infoUrl);
			Assert.Equal("", features.GetFeatureValue("Edition"));
			// A well-formed key that cannot be verified online yields a message and no edition.
			Assert.StartsWith("Online verification failed.", uiMessage);

			features.ValidateKeyOnline("not a key", "1.0.5.0", "4.22.0.0", "en-US", out uiMessage, out infoUrl);
			Assert.Equal("", features.GetFeatureValue("Edition"));
			// A string that is not a key yields no message.
			Assert.Equal("", uiMessage);

			features.ValidateKeyOffline("");
			Assert.Equal("", features.GetFeatureValue("Edition"));

			features.SetInstallationId("install-1");
			// The key is saved together with the installation id set above.
			features.SaveKey("3D11-ADV-4JKL-H79Y-5QNS-RTWV-P3DF");
			Assert.Equal("3D11-ADV-4JKL-H79Y-5QNS-RTWV-P3DF", features.LoadKey());
			Assert.True(features.IsKeyFromThisInstallation());
			features.SetInstallationId("install-2");
			// Changing the installation id makes the saved key count as coming from another
			// installation.
			Assert.False(features.IsKeyFromThisInstallation());

			features.SaveKey("");
			// Saving an empty key replaces the stored one.
			Assert.Equal("", features.LoadKey());
		}
	}
}
