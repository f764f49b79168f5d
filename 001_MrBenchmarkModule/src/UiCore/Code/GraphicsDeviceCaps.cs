/*
 * Discovers graphics adapters by running dxinfo.exe, parsing the XML it prints, and keeping one
 * GraphicsDeviceCaps per accepted adapter in a static list. Initialize fills that list and must
 * run before Instances or BestInstance, which treat an empty list as uninitialized and throw. Each
 * constructor reads its adapter's DXGI ids, memory sizes, LUID, feature level and display modes
 * from its Adapter node.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;

namespace UiCore.Code
{
	public class GraphicsDeviceCaps
	{
		/// <summary>
		/// Initializes list of GraphicsDeviceCaps instances by querying dxinfo.
		/// Must be called once before first access to any instance.
		/// </summary>
		public static void Initialize()
		{
			// Probe the system with dxinfo.
			System.Diagnostics.Process dxinfo = new System.Diagnostics.Process();
			dxinfo.StartInfo.FileName = "dxinfo.exe";
			dxinfo.StartInfo.Arguments = "";
			dxinfo.StartInfo.UseShellExecute = false;
			dxinfo.StartInfo.RedirectStandardOutput = true;
			dxinfo.StartInfo.CreateNoWindow = true;
			dxinfo.Start();

			// Read XML.
			string caps = dxinfo.StandardOutput.ReadToEnd();
			string tail = "</GraphicsDeviceCaps>";
			int tailPos = caps.IndexOf(tail);
			// Drops anything printed after the closing root tag so that LoadXml receives one
			// document.
			if (tailPos > 0)
			{
				caps = caps.Substring(0, tailPos + tail.Length);
			}
			// Output is read to the end before waiting, so the child is not left blocked on a full
			// pipe. The wait is capped at 10 seconds.
			dxinfo.WaitForExit(10000);
			dxinfo.Close();

			// Parse XML.
			XmlDocument xdoc = new XmlDocument();
			xdoc.LoadXml(caps);

			// To get a list of supported adapters:
			XmlNodeList adapterNodeList = xdoc.SelectNodes("//Adapter");
			if (adapterNodeList.Count == 0)
			{
				throw new Exception("No DXGI adapters found.");
			}
			// The index counts every Adapter node, including skipped ones. Example: nodes [A,
			// excluded, B] give instances with indices 0 and 2.
			int dxgiAdapterIndex = 0;
			foreach (XmlNode adapter in adapterNodeList)
			{
				String d3dDescription = adapter.SelectSingleNode("Description").InnerText;
				if (!d3dDescription.Equals("Microsoft Basic Render Driver", System.StringComparison.InvariantCultureIgnoreCase))
				{
					sm_instances.Add(new GraphicsDeviceCaps(dxgiAdapterIndex, adapter));
				}
				dxgiAdapterIndex++;
			}

			if (sm_instances.Count == 0)
			{
				// Reached when every adapter matched the excluded description.
				throw new Exception("No DXGI adapters with output found.");
			}

			// Sort by feature level descending.
			sm_instances.Sort(delegate(GraphicsDeviceCaps x, GraphicsDeviceCaps y)
			{
				if (x.DxFeatureLevel.MajorVersion == y.DxFeatureLevel.MajorVersion)
				{
					if (x.DxFeatureLevel.MinorVersion == y.DxFeatureLevel.MinorVersion)
					{
						return 0;
					}

					return y.DxFeatureLevel.MinorVersion - x.DxFeatureLevel.MinorVersion;
				}

				return y.DxFeatureLevel.MajorVersion - x.DxFeatureLevel.MajorVersion;
			});

			// Sort by DXGI adapter index ascending.
			sm_instances.Sort(delegate(GraphicsDeviceCaps x, GraphicsDeviceCaps y)
			{
				return x.DxgiAdapterIndex - y.DxgiAdapterIndex;
			});
		}

		public static List<GraphicsDeviceCaps> Instances
		{
			get
			{
				if (sm_instances.Count == 0)
				{
					throw new Exception("GraphicsDeviceCaps used before initialization.");
				}

				return sm_instances;
			}
		}

		public static GraphicsDeviceCaps BestInstance
		{
			get
			{
				if ( sm_instances.Count == 0 )
				{
					throw new Exception( "GraphicsDeviceCaps not initialized when BestInstance is requested." );
				}

				// OrderBy uses DxFeatureLevel.CompareTo, which ranks higher levels first, so
				// element 0 has the highest level. Ties keep index order because OrderBy is
				// stable.
				var bestInstances = (from o in sm_instances orderby o.DxFeatureLevel ascending select o).ToList();
				return bestInstances[0];
			}
		}

		public GraphicsDeviceCaps(int adapterIndex, XmlNode adapter)
		{
			this.DxgiAdapterIndex = adapterIndex;
			// A missing element fails on InnerXml with NullReferenceException. Non-numeric text
			// makes Convert throw FormatException.
			this.DxgiAdapterDescription = adapter.SelectSingleNode("Description").InnerXml;
			this.DxgiVendorId = Convert.ToUInt32(adapter.SelectSingleNode("VendorId").InnerXml);
			this.DxgiDeviceId = Convert.ToUInt32(adapter.SelectSingleNode("DeviceId").InnerXml);
			this.DxgiSubSysId = Convert.ToUInt32(adapter.SelectSingleNode("SubSysId").InnerXml);
			this.DxgiRevision = Convert.ToUInt32(adapter.SelectSingleNode("Revision").InnerXml);
			this.DxgiDedicatedVideoMemory = Convert.ToUInt32(adapter.SelectSingleNode("DedicatedVideoMemory").InnerXml);
			this.DxgiDedicatedSystemMemory = Convert.ToUInt32(adapter.SelectSingleNode("DedicatedSystemMemory").InnerXml);
			this.DxgiSharedSystemMemory = Convert.ToUInt32(adapter.SelectSingleNode("SharedSystemMemory").InnerXml);
			String[] dxgiAdapterLuid = adapter.SelectSingleNode("AdapterLuid").InnerXml.Split(',');
			// The LUID text is "high,low", and the high part is shifted into the upper 32 bits.
			// Example: "1,5" gives 0x0000000100000005.
			this.DxgiAdapterLuid = ((long)Convert.ToUInt32(dxgiAdapterLuid[0]) << 32) | Convert.ToUInt32(dxgiAdapterLuid[1]);
			this.DxFeatureLevel = SupportedDxFeatureLevel( adapter );
			m_resolutions = SupportedDxResolutions( adapter );
			// Merging through the set adds the three fixed resolutions only when the adapter did
			// not already list them. The list order then follows set enumeration.
			HashSet<Resolution> resolutions = new HashSet<Resolution>(m_resolutions, new ResolutionEqualityComparer() );
			resolutions.Add( new Resolution( 1920, 1080 ) );
			resolutions.Add( new Resolution( 1280, 720 ) );
			resolutions.Add( new Resolution( 1024, 600 ) );
			m_resolutions.Clear();
			m_resolutions.AddRange( resolutions );
		}

		public int DxgiAdapterIndex { get; private set; }

		public string DxgiAdapterDescription { get; private set; }

		public UInt32 DxgiVendorId { get; private set; }

		public UInt32 DxgiDeviceId { get; private set; }

		public UInt32 DxgiSubSysId { get; private set; }

		public UInt32 DxgiRevision { get; private set; }

		public UInt32 DxgiDedicatedVideoMemory { get; private set; }

		public UInt32 DxgiDedicatedSystemMemory { get; private set; }

		public UInt32 DxgiSharedSystemMemory { get; private set; }

		public long DxgiAdapterLuid { get; private set; }

		public DxFeatureLevel DxFeatureLevel { get; private set; }

		public List<Resolution> Resolutions
		{
			get
			{
				return m_resolutions;
			}
		}

		static DxFeatureLevel SupportedDxFeatureLevel( XmlNode adapter )
		{
			// Expects "major.minor" text, for example "11.0" gives 11 and 0. Text with no dot
			// throws IndexOutOfRangeException.
			String x = adapter.SelectSingleNode( "DxFeatureLevel" ).InnerXml;
			String[] parts = x.Split( '.' );
			return new DxFeatureLevel( Convert.ToInt32( parts[ 0 ] ), Convert.ToInt32( parts[ 1 ] ) );
		}

		static List<Resolution> SupportedDxResolutions( XmlNode adapter )
		{
			if ( adapter == null )
			{
				return new List<Resolution>();
			}

			try
			{
				// Only the first Output's modes are used. With no outputs the list starts empty,
				// and the constructor then adds the fixed resolutions.
				XmlNodeList outputs = adapter.SelectNodes( "Output" );
				if ( outputs.Count == 0 )
				{
					return new List<Resolution>();
				}
				XmlNodeList modeList = outputs[ 0 ].SelectNodes( "Mode" );
				HashSet<Resolution> resolutions = new HashSet<Resolution>( new ResolutionEqualityComparer() );
				foreach ( XmlNode mode in modeList )
				{
					string[] resolution = mode.InnerXml.Split( ',' );
					resolutions.Add( new Resolution( Convert.ToInt32( resolution[ 0 ] ), Convert.ToInt32( resolution[ 1 ] ) ) );
				}
				return new List<Resolution>( resolutions );
			}
			catch ( XmlException )
			{
				// Only XmlException is caught here. Malformed numbers still propagate to the
				// constructor.
				return new List<Resolution>();
			}
		}

		List<Resolution> m_resolutions;

		// List of discovered adapters, with info
		static List<GraphicsDeviceCaps> sm_instances = new List<GraphicsDeviceCaps>();
	}

}
