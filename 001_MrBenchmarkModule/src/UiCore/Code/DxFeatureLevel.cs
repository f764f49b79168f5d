/*
 * Represents a Direct3D feature level as a major/minor pair and exposes it as a setting named
 * "DxFeatureLevel". Its text is "major.minor", formatted with the invariant culture so it does not
 * change with locale. The ordering is inverted so that higher levels sort first.
 */
using System;
using System.Globalization;

namespace UiCore.Code
{
	public sealed class DxFeatureLevel : ISetting, IComparable<DxFeatureLevel>
	{
		public DxFeatureLevel()
		{
			MajorVersion = 0;
			MinorVersion = 0;
		}

		public DxFeatureLevel( int majorVersion, int minorVersion )
		{
			MajorVersion = majorVersion;
			MinorVersion = minorVersion;
		}

		public int MajorVersion { get; set; }

		public int MinorVersion { get; set; }

		public override string ToString()
		{
			return TextValue();
		}

		public string Name()
		{
			return "DxFeatureLevel";
		}

		public string TextValue()
		{
			var format = CultureInfo.InvariantCulture.NumberFormat;
			return MajorVersion.ToString( format ) + "." + MinorVersion.ToString( format );
		}

		/// <summary>
		/// A lower level compares greater. Example: this=11.0, that=10.1: the majors differ and
		/// 11&lt;10 is false, so the result is -1 and 11.0 sorts before 10.1.
		/// </summary>
		public int CompareTo( DxFeatureLevel that )
		{
			if( this.MajorVersion == that.MajorVersion )
			{
				if( this.MinorVersion == that.MinorVersion )
				{
					return 0;
				}

				if( this.MinorVersion < that.MinorVersion )
				{
					return 1;
				}
				else
				{
					return -1;
				}
			}
			else
			{
				if( this.MajorVersion < that.MajorVersion )
				{
					return 1;
				}
				else
				{
					return -1;
				}
			}
		}
	}
}
