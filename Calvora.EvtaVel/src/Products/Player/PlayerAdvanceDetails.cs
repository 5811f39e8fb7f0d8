/*
 * Stores hardware, operating system, browser, network and monitor details reported for one player,
 * keyed by the entity Id, which PlayerId only exposes. It also turns raw Windows version and
 * edition strings into readable labels. The instance methods forward to static overloads that take
 * the entity, and those forward to the string-based overloads, so every path shares one mapping. A
 * value that matches no rule is returned unchanged.
 */
using System.ComponentModel.DataAnnotations;

namespace Calvora.EvtaVel.Products.Player
{
	[CopyRestrictions(restrictions: CopyRestriction.Never)]
	public class PlayerAdvanceDetails : BaseEntity, IBaseEntityWithDates
	{
		/// <summary>
		/// Read-only alias of Id with no setter, so changing the player id means changing Id.
		/// </summary>
		public long PlayerId => Id;

		[Obsolete("Use NetworkCard1Ipv4Address")]
		public string LocalIp => NetworkCard1Ipv4Address;

		public string ExternalIp { get; set; }

		public string ProcessorBrand { get; set; }

		public decimal? TotalRam { get; set; }

		public string ComputerName { get; set; }

		[StringLength(60)]
		public string OperatingSystem { get; set; }

		[StringLength(120)]
		public string OperatingSystemVersion { get; set; }

		[StringLength(60)]
		public string StarterVersion { get; set; }

		[StringLength(30)]
		public string OperatingSystemReleaseChannel { get; set; }

		[StringLength(30)]
		public string OperatingSystemEdition { get; set; }

		[StringLength(60)]
		public string Browser { get; set; }

		[StringLength(30)]
		public string BrowserVersion { get; set; }

		[StringLength(60)]
		public string Manufacturer { get; set; }

		[StringLength(60)]
		public string ModelName { get; set; }

		public string NetworkCard1 { get; set; }

		public string NetworkCard2 { get; set; }

		public string NetworkCard3 { get; set; }

		/// <summary>
		/// Fifteen characters is exactly the longest dotted IPv4 address, such as 255.255.255.255.
		/// </summary>
		[StringLength(15)]
		public string NetworkCard1Ipv4Address { get; set; }

		[StringLength(15)]
		public string NetworkCard2Ipv4Address { get; set; }

		[StringLength(15)]
		public string NetworkCard3Ipv4Address { get; set; }

		/// <summary>
		/// Seventeen characters fits a MAC address written as six hex pairs with five separators,
		/// such as 00:1A:2B:3C:4D:5E.
		/// </summary>
		[StringLength(17)]
		public string NetworkCard1MacAddress { get; set; }

		[StringLength(17)]
		public string NetworkCard2MacAddress { get; set; }

		[StringLength(17)]
		public string NetworkCard3MacAddress { get; set; }

		public string VideoCardBrand { get; set; }

		public string NetFrameworkVersion { get; set; }

		public string CPlusPlusVersion { get; set; }

		public InstallationMode? InstallationMode { get; set; }

		/// <summary>
		/// Total size in MB
		/// </summary>
		public int? Hdd1Size { get; set; }

		/// <summary>
		/// Total size in MB
		/// </summary>
		public int? Hdd2Size { get; set; }

		/// <summary>
		/// Clockspeed in mhz
		/// </summary>
		public int? ProcessorClockSpeed { get; set; }

		public string SimCardNumber { get; set; }

		/// <summary>
		/// Browser user agent
		/// </summary>
		[StringLength(4000)]
		public string UserAgent { get; set; }

		[StringLength(100)]
		public string DisplayMonitor1 { get; set; }

		[StringLength(100)]
		public string DisplayMonitor2 { get; set; }

		[StringLength(100)]
		public string DisplayMonitor3 { get; set; }

		[StringLength(100)]
		public string DisplayMonitor4 { get; set; }

		[ModificationDate]
		public DateTimeOffset LastUpdate { get; set; }

		[CreationDate]
		public DateTimeOffset CreationDate { get; set; }

		public override object GetIdentifier()
		{
			return Id;
		}

		/// <summary>
		/// Instance shortcut that applies the static mapping to this entity's OperatingSystem and
		/// OperatingSystemVersion.
		/// </summary>
		public string GetFriendlyOperatingSystemVersion()
		{
			return GetFriendlyOperatingSystemVersion(this);
		}

		/// <summary>
		/// details must not be null, because its properties are read without a check.
		/// </summary>
		public static string GetFriendlyOperatingSystemVersion(PlayerAdvanceDetails details)
		{
			return GetFriendlyOperatingSystemVersion(details.OperatingSystem, details.OperatingSystemVersion);
		}

		public string GetFriendlyOperatingSystemEdition()
		{
			return GetFriendlyOperatingSystemEdition(this);
		}

		/// <summary>
		/// Passes the version along with the edition because the Core rule below depends on the
		/// major version.
		/// </summary>
		public static string GetFriendlyOperatingSystemEdition(PlayerAdvanceDetails details)
		{
			return GetFriendlyOperatingSystemEdition(details.OperatingSystem, details.OperatingSystemVersion, details.OperatingSystemEdition);
		}

		/// <summary>
		/// A value is mapped only when operatingSystem is exactly "Windows" (case-sensitive) and
		/// version parses as a System.Version. A null or unparsable version is returned as given.
		/// For example, "10.0.19045.3803" parses to Major 10, Minor 0, Build 19045 and yields
		/// "Windows 10 22H2", while "10.0.19999" matches no rule and is returned as "10.0.19999".
		/// </summary>
		public static string GetFriendlyOperatingSystemVersion(string operatingSystem, string version)
		{
			// The checks are independent ifs rather than else-ifs, but their conditions never
			// overlap, so at most one assignment happens. Each check tests result, not the
			// reassigned string.
			if (operatingSystem == "Windows" && Version.TryParse(version, out Version result))
			{
				// The Windows 10 and Windows 11 labels both key on 10.0, so only Build tells them
				// apart. A two-part input such as "10.0" gets Build -1, matches no build here and
				// comes back unchanged.
				if (result.Major == 10 && result.Minor == 0 && result.Build == 10240)
				{
					version = "Windows 10 1507";
				}

				if (result.Major == 10 && result.Minor == 0 && result.Build == 10586)
				{
					version = "Windows 10 1511";
				}

				if (result.Major == 10 && result.Minor == 0 && result.Build == 14393)
				{
					version = "Windows 10 1607";
				}

				if (result.Major == 10 && result.Minor == 0 && result.Build == 15063)
				{
					version = "Windows 10 1703";
				}

				if (result.Major == 10 && result.Minor == 0 && result.Build == 16299)
				{
					version = "Windows 10 1709";
				}

				if (result.Major == 10 && result.Minor == 0 && result.Build == 17134)
				{
					version = "Windows 10 1803";
				}

				if (result.Major == 10 && result.Minor == 0 && result.Build == 17763)
				{
					version = "Windows 10 1809";
				}

				if (result.Major == 10 && result.Minor == 0 && result.Build == 18362)
				{
					version = "Windows 10 1903";
				}

				if (result.Major == 10 && result.Minor == 0 && result.Build == 18363)
				{
					version = "Windows 10 1909";
				}

				if (result.Major == 10 && result.Minor == 0 && result.Build == 19041)
				{
					version = "Windows 10 2004";
				}

				if (result.Major == 10 && result.Minor == 0 && result.Build == 19042)
				{
					version = "Windows 10 20H2";
				}

				if (result.Major == 10 && result.Minor == 0 && result.Build == 19043)
				{
					version = "Windows 10 21H1";
				}

				if (result.Major == 10 && result.Minor == 0 && result.Build == 19044)
				{
					version = "Windows 10 21H2";
				}

				if (result.Major == 10 && result.Minor == 0 && result.Build == 19045)
				{
					version = "Windows 10 22H2";
				}

				if (result.Major == 10 && result.Minor == 0 && result.Build == 22000)
				{
					version = "Windows 11 21H2";
				}

				if (result.Major == 10 && result.Minor == 0 && result.Build == 22621)
				{
					version = "Windows 11 22H2";
				}

				if (result.Major == 10 && result.Minor == 0 && result.Build == 22631)
				{
					version = "Windows 11 23H2";
				}

				if (result.Major == 10 && result.Minor == 0 && result.Build == 26100)
				{
					version = "Windows 11 24H2";
				}

				if (result.Major == 10 && result.Minor == 0 && result.Build == 26200)
				{
					version = "Windows 11 25H2";
				}

				if (result.Major == 10 && result.Minor == 0 && result.Build == 28000)
				{
					version = "Windows 11 26H1";
				}

				// For 6.x only Major and Minor are compared, so any build matches. The result is a
				// bare number rather than a full name; for example, "6.1.7601" becomes "7".
				if (result.Major == 6 && result.Minor == 3)
				{
					version = "8.1";
				}

				if (result.Major == 6 && result.Minor == 2)
				{
					version = "8";
				}

				if (result.Major == 6 && result.Minor == 1)
				{
					version = "7";
				}
			}

			return version;
		}

		/// <summary>
		/// An edition is mapped only when operatingSystem is exactly "Windows", and the version
		/// matters only for the Core rule. For example, "Core" with "10.0.22631" becomes "Home",
		/// while "Core" with "6.3.9600" stays "Core".
		/// </summary>
		public static string GetFriendlyOperatingSystemEdition(string operatingSystem, string version, string edition)
		{
			// The TryParse result is ignored. A failed parse leaves v null, so v?.Major is null
			// and the Core comparison below is simply false.
			Version.TryParse(version, out Version v);
			if (operatingSystem == "Windows")
			{
				// Rules such as this one map a value to itself and so change nothing. Any edition
				// not listed, including null, also passes through as given.
				if (edition == "Embedded")
				{
					edition = "Embedded";
				}

				if (edition == "EmbeddedIndustry")
				{
					edition = "Embedded Industry";
				}

				if (edition == "HomeBasic")
				{
					edition = "Home Basic";
				}

				if (edition == "HomePremium")
				{
					edition = "Home Premium";
				}

				// Core becomes Home only for major version 10, which covers both the Windows 10
				// and Windows 11 version strings since both report 10.0.
				if (edition == "Core" && v?.Major == 10)
				{
					edition = "Home";
				}

				if (edition == "Professional")
				{
					edition = "Professional";
				}

				if (edition == "Education")
				{
					edition = "Education";
				}

				if (edition == "ProfessionalEducation")
				{
					edition = "Professional Education";
				}

				if (edition == "ProfessionalWorkstation")
				{
					edition = "Professional Workstation";
				}

				if (edition == "Enterprise")
				{
					edition = "Enterprise";
				}

				// A trailing S is rendered as LTSC, both here and for IoTEnterpriseS.
				if (edition == "EnterpriseS")
				{
					edition = "Enterprise LTSC";
				}

				if (edition == "IoTEnterprise")
				{
					edition = "IoT Enterprise";
				}

				if (edition == "IoTEnterpriseS")
				{
					edition = "IoT Enterprise LTSC";
				}
			}

			return edition;
		}
	}
}
