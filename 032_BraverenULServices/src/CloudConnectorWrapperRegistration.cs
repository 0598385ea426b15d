/*
 * Creates the cloud connector once the system has started, takes its server from settings, starts
 * it and publishes it as IULSCloudConnector, then refreshes the provider lists on a background
 * thread. The refresh is skipped when the stored markers show the lists were already refreshed
 * today for the same app id, version and culture. Init only subscribes to SystemStarted, and the
 * handler fills the static connector and thread fields that ShutDown later uses. ShutDown
 * unsubscribes, waits for the refresh thread, and only then revokes, releases and disposes the
 * connector.
 */
using System;
using System.Threading;

using System.Globalization;

using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.ULServices;

public class CloudConnectorWrapperRegistration : ExtenderRegistration {

	/// <summary>
	/// Set by the startup handler. ShutDown joins it before releasing ccs, so the refresh never
	/// outlives the connector it reads.
	/// </summary>
	private static Thread providerListUpdater;

	/// <summary>
	/// Null until SystemStarted fires and again after ShutDown. It is read from the refresh thread
	/// as well as from the startup and shutdown paths.
	/// </summary>
	private static IULSCloudConnector ccs = null;

	private static ISystem _sISystem = null;

	public override ExtenderRegistration.Error GetDependencies(out string[] depending, out string[] publishing) {
		// ISystem provides the SystemStarted event, and ISettings holds the server choice and the
		// refresh markers.
		depending = new string[] { "ISystem", "ISettings" };

		publishing = new string[] { "IULSCloudConnector" };

		return ExtenderRegistration.Error.None;
	}

	public override ExtenderRegistration.Error Init()
	{
		ResDebug.wPrintfEx(201u, 0x13u, "CloudConnectorWrapperRegistration::Init()" + "\n");
		_sISystem = PublicInterface.Get<ISystem>();
		if (_sISystem == null)
		{
			return ExtenderRegistration.Error.Failed;
		}
		// The connector is built in the handler, not here. If SystemStarted never fires, ccs stays
		// null and ShutDown skips the release block.
		_sISystem.SystemStarted += StartupCloudConnectorWrapper;
		return ExtenderRegistration.Error.None;
	}


	public override ExtenderRegistration.Error ShutDown()
	{
		ResDebug.wPrintfEx(201u, 0x13u, "CloudConnectorWrapperRegistration::ShutDown()" + "\n");
		if (_sISystem != null)
		{
			_sISystem.SystemStarted -= StartupCloudConnectorWrapper;
			_sISystem = null;
		}
		// Join has no timeout, so shutdown blocks until the whole refresh, including its web
		// calls, returns.
		if (providerListUpdater != null && providerListUpdater.IsAlive)
		{
			ResDebug.wPrintfEx(201u, 0x13u, "CloudConnectorWrapperRegistration::ShutDown(): waiting for list updater" + "\n");
			providerListUpdater.Join();
			ResDebug.wPrintfEx(201u, 0x13u, "CloudConnectorWrapperRegistration::ShutDown(): list updater finished" + "\n");
		}
		if (ccs != null)
		{
			ResDebug.wPrintfEx(201u, 0x13u, "CloudConnectorWrapperRegistration::ShutDown(): releasing cloud manager" + "\n");
			// The interface is revoked, then the native manager released, then the singleton
			// disposed, which frees the native wrapper. Clearing ccs in between makes a second
			// ShutDown skip this block.
			PublicInterface.Revoke<IULSCloudConnector>(ccs);
			ccs.ReleaseCloudManager();
			ccs = null;
			ULCloudConnectorService.Shutdown();
		}
		return ExtenderRegistration.Error.None;
	}

	/// <summary>
	/// Starts the cloud manager on the stored server, publishes the connector, and refreshes the
	/// provider lists on a background thread.
	/// </summary>
	private static void StartupCloudConnectorWrapper(object sender, EventArgs e)
	{
		ccs = ULCloudConnectorService.Instance();
		ISettings settings = PublicInterface.Get<ISettings>();
		if (settings != null)
		{
			// The server is stored as an int. Passing the current server as the default leaves it
			// unchanged when no setting exists, and it must be set before InitCloudManager.
			ccs.ConnectionServer = (BraverenWebServiceServer)settings.ReadSettingInt("CloudManager", "Server", (int)ccs.ConnectionServer);
		}
		ccs.InitCloudManager();
		PublicInterface.Publish<IULSCloudConnector>(ccs);
		providerListUpdater = new Thread(UpdateProviderLists);
		// A background thread does not keep the process alive if the app exits without ShutDown.
		providerListUpdater.IsBackground = true;
		providerListUpdater.Start();
	}

	private static void UpdateProviderLists()
	{
		ResDebug.wPrintfEx(201u, 0x13u, "CloudConnectorWrapperRegistration::UpdateProviderLists " + "\n");
		if (ccs != null)
		{
			ISettings settings = PublicInterface.Get<ISettings>();
			if (settings != null)
			{
				string lastTimeUpdated = settings.ReadSettingString("CloudManager", "LastTimeUpdated", "");
				if (!string.IsNullOrEmpty(lastTimeUpdated))
				{
					DateTime dateTime = DateTime.Parse(lastTimeUpdated, CultureInfo.InvariantCulture);
					// The lists count as current when the stored day is today or later, compared
					// by year first and then by day of year. For example, stored day 150 with
					// today 150 in the same year passes, while stored day 149 triggers a refresh.
					// The stored product id must also equal AppId, with 0 as the default.
					if ((dateTime.Year > DateTime.Now.Year || (dateTime.Year == DateTime.Now.Year && dateTime.DayOfYear >= DateTime.Now.DayOfYear)) && settings.ReadSettingInt("CloudManager", "LastProductIDUpdated", 0) == ccs.AppId)
					{
						string storedValue = settings.ReadSettingString("CloudManager", "LastVersionUpdated", "");
						if (!string.IsNullOrEmpty(storedValue) && ccs.AppVersion == storedValue)
						{
							storedValue = settings.ReadSettingString("CloudManager", "LastCultureUpdated", "");
							if (!string.IsNullOrEmpty(storedValue) && ccs.Culture == storedValue)
							{
								ResDebug.wPrintfEx(201u, 0x13u, "CloudConnectorWrapperRegistration::UpdateProviderLists: lists uptodate -> nothing to do" + "\n");
								return;
							}
						}
					}
				}
			}
			// Each type in the settings map is refreshed in turn. An exception stops the remaining
			// types but is only logged, so the markers below are still written.
			try
			{
				foreach (ProviderListTypes key in ULCloudConnectorService.ProviderListSettingsMap.Keys)
				{
					IULSProviderList iULSProviderList = ccs.CreateProviderList(key);
					if (iULSProviderList != null)
					{
						uint categories = iULSProviderList.Categories;
						ResDebug.wPrintfEx(201u, 0x13u, "CloudConnectorWrapperRegistration::UpdateProviderLists updating " + categories + "\n");
						iULSProviderList.UpdateProviders();
						uint updatedCategories = iULSProviderList.Categories;
						ResDebug.wPrintfEx(201u, 0x13u, "CloudConnectorWrapperRegistration::UpdateProviderLists updated  " + updatedCategories + "\n");
					}
				}
			}
			catch (Exception ex)
			{
				ResDebug.wPrintfEx(201u, 0x13u, "*** CloudConnectorWrapperRegistration::UpdateProviderLists exception " + ex.Message + "\n");
			}
			// The markers are written after any refresh attempt, so the next start within the same
			// day skips the work.
			if (settings != null)
			{
				settings.WriteSettingString("CloudManager", "LastTimeUpdated", DateTime.Now.ToString(CultureInfo.InvariantCulture));
				settings.WriteSettingInt("CloudManager", "LastProductIDUpdated", ccs.AppId);
				settings.WriteSettingString("CloudManager", "LastVersionUpdated", ccs.AppVersion);
				settings.WriteSettingString("CloudManager", "LastCultureUpdated", ccs.Culture);
			}
			ResDebug.wPrintfEx(201u, 0x13u, "CloudConnectorWrapperRegistration::UpdateProviderLists finished" + "\n");
		}
	}
}
