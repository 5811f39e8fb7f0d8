/*
 * Switches font smoothing for this process on Linux by keeping a fontconfig folder in the current
 * directory. DisableFontSmoothingAsync writes a conf.d file that turns off antialiasing, LCD
 * filtering and subpixel order. EnableFontSmoothingAsync removes the whole folder.
 * SetFontConfigEnvironmentVariable points FONTCONFIG_PATH at the folder when it exists. The two
 * async methods return true only when they changed the folder.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.Extensions.Logging;
using System.IO;

namespace Calvora.EvtaVel.Iclient.Core;

public static class FontConfigManager
{
    public const string FONT_CONFIG_BASE_DIRECTORY = "fontconfig";
    public const string FONT_CONFIG_CONF_DIRECTORY = "conf.d";

    public static async Task<bool> DisableFontSmoothingAsync(ILogger logger)
    {
        // On any other platform it returns false and touches no files.
        if (!RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            return false;

        var baseDirectory = Path.Combine(Environment.CurrentDirectory, FONT_CONFIG_BASE_DIRECTORY);
        var confDirectory = Path.Combine(baseDirectory, FONT_CONFIG_CONF_DIRECTORY);

        if (!Directory.Exists(baseDirectory))
            Directory.CreateDirectory(baseDirectory);

        if (!Directory.Exists(confDirectory))
            Directory.CreateDirectory(confDirectory);


        var filePath = Path.Combine(confDirectory, "00-iclient.conf");

        // An existing file is left as it is and gives false, so true comes only from the call that
        // writes the file.
        if (!File.Exists(filePath))
        {
            await File.WriteAllTextAsync(filePath, "<?xml version=\"1.0\"?>\n<!DOCTYPE fontconfig SYSTEM \"fonts.dtd\">\n<fontconfig>\n<!-- Use the Antialiasing -->\n  <match target=\"pattern\">\n    <edit name=\"antialias\" mode=\"assign\"><bool>false</bool></edit>\n  </match>\n  <match target=\"pattern\">\n    <edit name=\"lcdfilter\" mode=\"assign\"><const>lcdnone</const></edit>\n  </match>\n  <match target=\"pattern\">\n    <edit name=\"rgba\" mode=\"assign\"><const>none</const></edit>\n  </match>\n</fontconfig>");
            logger.LogInformation("Created fontconfig file at {FilePath}, restarting process", filePath);
            return true;
        }

        return false;
    }

    public static Task<bool> EnableFontSmoothingAsync(ILogger logger)
    {
        var baseDirectory = Path.Combine(Environment.CurrentDirectory, FONT_CONFIG_BASE_DIRECTORY);

        if (!RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            return Task.FromResult(false);

        if (!Directory.Exists(baseDirectory))
            return Task.FromResult(false);

        // The recursive delete removes conf.d and the smoothing file together.
        Directory.Delete(baseDirectory, true);
        logger.LogInformation("Deleted fontconfig folder {0}", baseDirectory);

        return Task.FromResult(true);
    }

    public static void SetFontConfigEnvironmentVariable(ILogger logger)
    {
        // This is the same folder as FONT_CONFIG_BASE_DIRECTORY under the current directory, and
        // the variable is set for this process only.
        var libPath = Path.Combine(Directory.GetCurrentDirectory(), "fontconfig");

        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux) && Directory.Exists(libPath))
        {
            Environment.SetEnvironmentVariable("FONTCONFIG_PATH", libPath, EnvironmentVariableTarget.Process);
            logger.LogInformation("Set FONTCONFIG_PATH to {PATH}", libPath);
        }
    }
}
