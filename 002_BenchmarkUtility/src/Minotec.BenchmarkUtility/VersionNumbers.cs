using System;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Collections.Generic;

namespace Minotec.BenchmarkUtility
{
	public class VersionNumbers
	{
		// this is the lowers version that the UI supports, debug extension won't allow anything
		// less than this, UI checks this so it could throw and error if it's outside of the release
		static readonly string[] MINIMUM_SYSTEM_INFO_VERSION = "4.22.0.0".Split('.');

		private string uiVersion = null;
		private string uiVersionForGUI = null;
		private string systemInfoVersion = null;
		private string binaryPath;
		private string copyRight;
		private string uiBitnessUi;
		private string uiBitnessShort;
		private bool isSteamVersion;

		#region Test versions

		private Dictionary<BenchmarkTestType, string> testVersions;

		/// <summary>
		/// Must run before the version strings are read. It sets isSteamVersion and the bitness
		/// fields that the UiVersion setter appends, and only then assigns UiVersion. Because
		/// UiVersion is write-once, a second call rebuilds the test table and then throws
		/// InvalidOperationException.
		/// </summary>
		public void Initialize(System.Reflection.Assembly executingAssembly, bool isSteamVersion)
		{
			this.isSteamVersion = isSteamVersion;

			testVersions = new Dictionary<BenchmarkTestType, string>();

			// Records each test's Version as it is at this moment, and GetVersion later returns
			// the recorded value. Dictionary.Add throws ArgumentException if GetAllProper yields
			// the same test twice.
			foreach (BenchmarkTestType test in BenchmarkTestType.GetAllProper())
			{
				testVersions.Add(test, test.Version);
			}

			AssemblyFileVersionAttribute assemblyFileVersion = Attribute.GetCustomAttribute(executingAssembly, typeof(AssemblyFileVersionAttribute)) as AssemblyFileVersionAttribute;

			PortableExecutableKinds peKind;
			ImageFileMachine machine;
			executingAssembly.ManifestModule.GetPEKind(out peKind, out machine);

			// PortableExecutableKinds is a flag set, so only a pure-IL image with no bitness flag
			// combined matches here and gets empty bitness text. Any other kind reports the
			// running process's pointer size, e.g. an IntPtr.Size of 8 gives "(64-bit)" and "64".
			if (peKind == PortableExecutableKinds.ILOnly)
			{
				uiBitnessUi = String.Empty;
				uiBitnessShort = String.Empty;
			}
			else
			{
				uiBitnessUi = IntPtr.Size == 4 ? "(32-bit)" : "(64-bit)";
				uiBitnessShort = IntPtr.Size == 4 ? "32" : "64";
			}

			UiVersion = assemblyFileVersion.Version;

			binaryPath = Path.GetDirectoryName(Path.GetFullPath(executingAssembly.Location));

			AssemblyCopyrightAttribute assemblyCopyright = 
				Attribute.GetCustomAttribute(executingAssembly, typeof(AssemblyCopyrightAttribute)) as AssemblyCopyrightAttribute;
			copyRight = assemblyCopyright.Copyright;
		}

		#endregion

		#region System Info version check


		public bool VerifySystemInfoVersion()
		{
			// we can live with anything, just check if it's not older than required
			string[] numbers = systemInfoVersion.Split('.');
			if (MINIMUM_SYSTEM_INFO_VERSION.Length != numbers.Length)
			{
				throw new Exception("Invalid System Info version number format: " + systemInfoVersion);
			}

			int[] min = new int[MINIMUM_SYSTEM_INFO_VERSION.Length];
			int[] act = new int[MINIMUM_SYSTEM_INFO_VERSION.Length];

			for (int i = 0; i < MINIMUM_SYSTEM_INFO_VERSION.Length; ++i)
			{
				min[i] = int.Parse(MINIMUM_SYSTEM_INFO_VERSION[i]);
				act[i] = int.Parse(numbers[i]);
			}

			if (act[0] > min[0])
			{
				return true;
			}
			
			if (act[0] == min[0])
			{
				if (act[1] > min[1])
				{
					// not an error, problems perhaps maybe
					return true;
				}
				if (act[1] == min[1])
				{
					if (act[2] > min[2])
					{
						// not an error, problems perhaps maybe
						return true;
					}
					if (act[2] == min[2] && act[3] >= min[3])
					{
						return true;
					}
				}
			}

			return false;
		}

		#endregion


		#region Version properties


		private static readonly VersionNumbers versionNumbers = new VersionNumbers();

		public static VersionNumbers Instance
		{
			get { return versionNumbers; }
		}

		#endregion

		#region Properties


		public string BinaryPath
		{
			get
			{
				return binaryPath;
			}
		}

		public string CopyRight
		{
			get
			{
				return copyRight;
			}
		}

		/// <summary>
		/// The version string for the UI tools (internal use)
		/// </summary>
		public string UiVersion
		{
			get
			{
				return uiVersion;
			}

			// Builds both strings from the same raw value. The internal string gets short
			// suffixes, while the GUI string is first checked for exactly four dot-separated parts
			// and then gets longer, bracketed suffixes.
			set
			{
				if (uiVersion != null)
				{
					throw new InvalidOperationException("UiVersion already set");
				}

				// Version with flavor info
				string vers = value;
				vers = AddVersionFlavor(vers);
				uiVersion = vers;

				// Version for ui defines
				vers = value;
				formatVersionForUi(ref vers);
				vers = AddForUiVersionFlavors(vers);
				uiVersionForGUI = vers;
			}
		}

		/// <summary>
		/// Appends " s" when isSteamVersion is set and then the short bitness such as " 64". An
		/// IL-only build gets no bitness suffix because uiBitnessShort is empty.
		/// </summary>
		private string AddVersionFlavor(string version)
		{
			if (isSteamVersion)
			{
				version += " s";
			}
			if (uiBitnessShort.Length > 0)
			{
				version += " " + uiBitnessShort;
			}
			
			return version;
		}

		/// <summary>
		/// Throws unless there are exactly four dot-separated parts, then rebuilds them in the same
		/// dotted order, so a valid input comes back unchanged.
		/// </summary>
		private void formatVersionForUi(ref string version)
		{

			string[] version_numbers = version.Split('.');
			if (4 != version_numbers.Length)
			{
				throw new Exception("Invalid version number format");
			}
			version = String.Format("{0}.{1}.{2}.{3}",
							   version_numbers[0],
							   version_numbers[1],
							   version_numbers[2],
							   version_numbers[3]
							   );
		}

		/// <summary>
		/// GUI counterpart of AddVersionFlavor: it appends a spelled-out word when isSteamVersion
		/// is set, and then the bracketed bitness such as "(32-bit)" when one was detected.
		/// </summary>
		private string AddForUiVersionFlavors(string version)
		{
			if (isSteamVersion)
			{
				version += " Steam";
			}
			if (uiBitnessUi.Length > 0)
			{
				version = version + " " + uiBitnessUi;
			}

			return version;
		}

		/// <summary>
		/// The version string for the UI tools, formatted for UI
		/// </summary>
		public string UiVersionForGUI
		{
			get
			{
				return uiVersionForGUI;
			}
		}


		/// <summary>
		/// Version number for the System Info file
		/// </summary>
		public string SystemInfoVersion
		{
			get
			{
				return systemInfoVersion;
			}
			set
			{
				if (systemInfoVersion != null)
				{
					throw new InvalidOperationException("SystemInfoVersion already set");
				}

				systemInfoVersion = value;
			}
		}

		#endregion

		#region Test version properties

		/// <summary>
		/// Returns the version recorded by Initialize. It throws NullReferenceException before
		/// Initialize has run, and KeyNotFoundException for a test that is not in the table.
		/// </summary>
		public string GetVersion(BenchmarkTestType test)
		{
			return testVersions[test];
		}

		#endregion
	}

	/// <summary>
	/// Event data for a workload log message: the message text plus a flag that marks it as verbose
	/// output.
	/// </summary>
	public class WorkloadLogEventArgs: EventArgs
	{
		public WorkloadLogEventArgs(bool verbose, string message)
        {
            this.Verbose = verbose;
            this.Message = message;
		}

        public bool Verbose;
        public string Message;
	}
}
