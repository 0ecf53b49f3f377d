using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using Sp.Agent.Configuration;

namespace Sp.Agent
{
	/// <summary>
	/// Help routine for determining the data storage location for a specific storage strategy (the cache)
	/// </summary>
	/// <remarks>Multi user strategy is stored in ..\ProgramData folder</remarks>
	internal static class MultiUserStorageStrategy
	{
		/// <summary>
		/// The absolute path of the common application data folder
		/// </summary>
		public static string ProgramDataFolderPath
		{
			// DoNotVerify returns the path without checking that the folder exists or creating it,
			// so callers must not assume it is present.
			get { return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData, Environment.SpecialFolderOption.DoNotVerify); }
		}

		/// <summary>
		/// Ensures the given folder exists and configures access to it for the local users group.
		/// </summary>
		public static void InitializeDirectory(DirectoryInfo directoryInfo)
		{
			// The SID identifies the built-in Users group independent of the system language,
			// unlike the group's display name.
			SecurityIdentifier usersLocalGroupSid = UsersLocalGroupSid;

			// The group SID is resolved first and handed over together with the folder, so the
			// folder is configured for that group rather than for the current account.
			LocalStoreInitialization.EnsureExistsAndConfigureAccessFor(usersLocalGroupSid, directoryInfo);
		}

		private static SecurityIdentifier UsersLocalGroupSid
		{
			// A built-in SID needs no domain, so null is passed for it.
			get { return new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null); }
		}
	}
}
