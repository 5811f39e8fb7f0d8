/*
 * Reads and sets the Linux system volume by running the ALSA amixer command-line tool and parsing
 * its text output. ProcessAMixer runs amixer with no arguments and parses its output into
 * AlsaEntry records, keeping only controls that have a volume capability and a Playback channel
 * line. GetDefaultLinuxDevice ranks those so "Master", then "Speaker", come first and takes the
 * head. GetVolume reads that control's percentage, and SetVolume passes a percent string to
 * "amixer sset" for it. Nothing is cached: each call runs amixer again. RunProcess logs any launch
 * failure and rethrows it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.Iwatch.Plugins.HardwareMonitoring;

public class LinuxVolumeManager
{
    /// <summary>
    /// List order is the preference order: index 0 "Master" ranks above index 1 "Speaker", and
    /// unlisted names rank after both.
    /// </summary>
    private static readonly List<string> priorities = new List<string> { "Master", "Speaker" };
    private readonly ILogger logger;

    public LinuxVolumeManager(ILogger logger)
    {
        this.logger = logger;
    }

    /// <summary>
    /// Returns the main volume control (ie. Master)
    /// </summary>
    private async Task<AlsaEntry> GetDefaultLinuxDevice()
    {
        var entries = await ProcessAMixer();
        // Both listed compare by list position, one listed goes first, neither counts as equal;
        // [PCM, Speaker, Master] sorts to Master, Speaker, PCM. List.Sort is unstable, so unlisted
        // controls may change relative order.
        entries.Sort((a, b) =>
        {
            int ai = priorities.IndexOf(a.Name);
            int bi = priorities.IndexOf(b.Name);
            if (ai >= 0 && bi >= 0)
            {
                return ai - bi;
            }
            else if (ai >= 0)
            {
                return -1;
            }
            else if (bi >= 0)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        });
        // An empty list, from no volume controls or empty output, yields null, and callers then do
        // nothing.
        return entries.Count > 0 ? entries[0] : null;
    }

    /// <summary>
    ///  Gets the main system volume
    /// </summary>
    public async Task<int?> GetVolume()
    {
        var defaultDevice = await this.GetDefaultLinuxDevice();
        if (defaultDevice != null)
        {
            // Can still be null when the control's Playback line had no "[NN%]" word.
            return defaultDevice.Volume;
        }
        return null;
    }


    /// <summary>
    /// No range check is done; 50 is sent as "50%".
    /// </summary>
    public async Task SetVolume(int percent)
    {
        await this.LinuxSetVolume($"{percent}%");
    }


    private async System.Threading.Tasks.Task LinuxSetVolume(string value, string deviceName = null)
    {
        if (deviceName == null)
        {
            var mainControl = await GetDefaultLinuxDevice();
            // With no usable control, the call returns quietly without running amixer sset.
            if (mainControl == null)
            {
                return;
            }
            deviceName = mainControl.Name;
        }

        // Only the exact string "0%" adds "mute"; any other value adds "unmute", so raising the
        // volume after zero restores sound.
        await RunProcess("amixer", new[] { "sset", $"'{deviceName}'", value, value == "0%" ? "mute" : "unmute" });
    }

    /// <summary>
    /// Returns a list of all alsa mixer controls
    /// </summary>
    private async Task<List<AlsaEntry>> ProcessAMixer(bool includePCM = false)
    {
        // Regex for 'Simple mixer control '<name>',<index>'
        var nameRegex = new Regex(@"Simple mixer control '(.+)',(\d+)");
        var entries = new List<AlsaEntry>();
        // Tracks the control whose header was last seen; while null, value lines are ignored until
        // the next header.
        AlsaEntry currentEntry = null;

        var lines = await RunProcess("amixer");

        foreach (var line in lines)
        {
            // A header "Simple mixer control 'Master',0" yields Name "Master" and Index 0.
            var nameMatch = nameRegex.Match(line);
            if (nameMatch.Success)
            {
                currentEntry = new AlsaEntry
                {
                    Name = nameMatch.Groups[1].Value,
                    Index = int.Parse(nameMatch.Groups[2].Value),
                    IsPlayback = false,
                };
            }
            else if (currentEntry != null)
            {
                // Splitting on every ':' means a line with more than one colon gives more than two
                // parts and is skipped.
                var parts = line.Split(':');
                if (parts.Length == 2)
                {
                    switch (parts[0].Trim())
                    {
                        // Limits and channel-list lines carry nothing this parser keeps.
                        case "Limits":
                            break;
                        case "Playback channels":
                            break;
                        case "Capture channels":
                            break;
                        case "Capabilities":
                            var capabilities = parts[1].Trim().Split(' ');
                            // Controls listing neither "volume" nor "pvolume" are dropped, and the
                            // rest of their block is then ignored.
                            if ((Array.IndexOf(capabilities, "volume") == -1) && (Array.IndexOf(capabilities, "pvolume") == -1))
                            {
                                // not a volume control, discard result
                                currentEntry = null;
                            }
                            break;
                        default:
                            // Per-channel value lines land here; the text after the colon is
                            // checked for the word Playback.
                            var playback = parts[1].Contains("Playback");
                            // includePCM defaults to false and no caller here sets it, so in
                            // practice only Playback lines are taken.
                            if (playback || (includePCM && (currentEntry.Name == "PCM")))
                            {
                                currentEntry.IsPlayback = playback;
                                // Process each word of the values on the line
                                foreach (var word in parts[1].Split(' '))
                                {
                                    if (word == "[on]")
                                    {
                                        currentEntry.IsMute = false;
                                    }
                                    else if (word == "[off]")
                                    {
                                        currentEntry.IsMute = true;
                                    }
                                    else if (word.EndsWith("%]"))
                                    {
                                        // "[65%]" becomes "65" by dropping the leading '[' and the
                                        // trailing "%]".
                                        currentEntry.Volume = int.Parse(word.Substring(1, word.Length - 3));
                                    }
                                    else if (word.EndsWith("dB]"))
                                    {
                                        // "[-6.00dB]" becomes "-6.00"; the invariant culture makes
                                        // '.' parse as the decimal point under any locale.
                                        currentEntry.DB = decimal.Parse(word.Substring(1, word.Length - 4), System.Globalization.CultureInfo.InvariantCulture);
                                    }
                                    else if (int.TryParse(word, out int parsed))
                                    {
                                        currentEntry.RawVolume = parsed;
                                    }
                                }

                                // The entry is stored after its first matching channel line and
                                // then cleared, so for a stereo control only the first channel's
                                // values are kept.
                                entries.Add(currentEntry);
                                currentEntry = null;
                            }
                            break;
                    }
                }
            }
        }
        return entries;
    }

    /// <summary>
    /// Returns standard output split on '\n'; output ending in a newline gives an empty last
    /// element.
    /// </summary>
    private async Task<List<string>> RunProcess(string processName, string[] args = null)
    {
        try
        {
            ProcessStartInfo startInfo = new ProcessStartInfo
            {
                FileName = processName,
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true,
            };
            if (args != null)
            {
                foreach (var arg in args)
                {
                    // ArgumentList passes each item as its own argument with no shell involved, so
                    // no quoting or splitting by a shell takes place.
                    startInfo.ArgumentList.Add(arg);
                }
            }
            using Process process = new Process
            {
                StartInfo = startInfo
            };
            process.EnableRaisingEvents = true;
            process.Start();
            // Standard output is read to the end before waiting for exit, so a full pipe cannot
            // stall the child process; the exit code is not inspected.
            var output = await process.StandardOutput.ReadToEndAsync();
            await process.WaitForExitAsync();
            return output.Split('\n').ToList();
        }
        catch (Exception ex)
        {
            // Failures such as amixer not being installed are logged with the command line and
            // then rethrown to the caller.
            logger.LogError(ex, "Failed to run process {ProcessName} with arguments {Args}", processName, args != null ? string.Join(" ", args) : "none");
            // Propagate the exception if appropriatex
            throw;
        }
    }

    /// <summary>
    /// Value fields are nullable because a parsed line may lack a percentage, dB figure, raw number
    /// or on/off flag.
    /// </summary>
    public class AlsaEntry
    {
        public string Name { get; set; }
        public int Index { get; set; }
        public int? Volume { get; set; }
        public int? RawVolume { get; set; }
        public decimal? DB { get; set; }
        public bool? IsMute { get; set; }
        public bool IsPlayback { get; set; }
    }
}
