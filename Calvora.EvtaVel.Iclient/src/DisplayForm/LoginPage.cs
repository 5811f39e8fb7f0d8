/*
 * Runs the browser sign-in for the player. The constructor builds a separate off-screen Chromium
 * engine, and OpenPage creates a LoginWindow on the UI thread and shows it. WaitForTokenAsync
 * waits for that window's token, stores its refresh token, then disposes the window and the
 * engine. Because WaitForTokenAsync polls, it can be started before OpenPage.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Avalonia.Threading;
using DotNetBrowser.Engine;
using Calvora.EvtaVel.Iclient.Common.Configuration;
using Calvora.EvtaVel.Login.LoginProviders;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.Iclient.DisplayForm;

public class LoginPage
{
	private PlayerIdentityProvider _loginProvider;
	private ILogger _logger;
	private readonly IEngine engine;
	private LoginWindow loginWindow;

	public LoginPage(PlayerIdentityProvider loginProvider, ILogger? logger = null)
	{
		_logger = logger;
		_loginProvider = loginProvider;
		// Keeps its own user-data folder apart from the display engine's; remote debugging uses
		// port 9998 only in debug mode.
		var options = new EngineOptions.Builder()
		{
			ChromiumDirectory = Path.Combine(Directory.GetCurrentDirectory(), "Chromium/bin"),
			UserDataDirectory = Path.Combine(Directory.GetCurrentDirectory(), "Chromium/UserDataLogin"),
			RenderingMode = RenderingMode.OffScreen,
			TouchMenuDisabled = true,
			WebSecurityDisabled = true,
			ChromiumSwitches =
			{
				"--remote-allow-origins=http://localhost:9998",
				"--allow-file-access-from-files",
			},
			RemoteDebuggingPort = IclientGlobalConfiguration.Debug ? 9998U : 0U
		};

		if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux))
		{
			options.ChromiumSwitches.Add("-password-store=basic");
		}


		engine = EngineFactory.Create(options.Build());
		var proxyEnv = System.Environment.GetEnvironmentVariable("https_proxy");
		if (!string.IsNullOrEmpty(proxyEnv))
		{
			engine.Profiles.Default.Proxy.Settings = new DotNetBrowser.Net.Proxy.CustomProxySettings("https=" + proxyEnv.Replace("https://", "", StringComparison.OrdinalIgnoreCase), "");
		}
		else
		{
			engine.Profiles.Default.Proxy.Settings = new DotNetBrowser.Net.Proxy.SystemProxySettings();
		}
	}


	public async Task OpenPage()
	{
		var iplayerDirectoryPath = Path.Combine(Directory.GetCurrentDirectory(), "iplayer");


		Dispatcher.UIThread.Invoke(() =>
		{
			loginWindow = new LoginWindow(engine, iplayerDirectoryPath);
		});
		// Open Login page.
		await loginWindow.OpenAsync().ConfigureAwait(false);
		await loginWindow.FocusWindowAsync();
	}


	public async Task WaitForTokenAsync()
	{
		// Checks once a second until the window and its token source exist.
		while (loginWindow == null || loginWindow.tokenTcs == null)
		{
			await Task.Delay(1000); // Waiting for the login to finish
		}

		if (loginWindow.tokenTcs != null)
		{
			try
			{
				var token = await loginWindow.tokenTcs.Task;
				var refreshToken = token.Properties["RefreshToken"].ToString();
				// Persists only when the provider accepts the token. Any failure is logged, and
				// the finally disposes everything either way.
				if (await _loginProvider.SetRefreshToken(refreshToken))
				{
					_loginProvider.Persist();
				}
			}
			catch (Exception)
			{
				_logger?.LogError("Failed to write token for player to disk");
			}
			finally
			{
				await DisposeAsync();
			}
		}
	}

	public async Task DisposeAsync()
	{
		try
		{
			// Window errors are logged, and the engine below is still disposed.
			loginWindow._isAppExitRequested = false;
			Dispatcher.UIThread.Invoke(() =>
			{
				loginWindow.Close();
			});
			await loginWindow.DisposeAsync();
		}
		catch (Exception)
		{
			_logger?.LogError("Failed to dispose of {0}", this.loginWindow);
		}

		this.engine.Dispose();
	}
}
