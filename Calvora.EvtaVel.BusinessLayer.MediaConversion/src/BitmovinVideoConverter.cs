/*
 * Plans the encoded versions of an uploaded video and then submits them to Bitmovin as one
 * encoding job. PrepareVersions takes the source metadata and the account limits, or the defaults
 * when no account group is given. From them it works out the size, frame rate, pixel format,
 * audio, CRF and preset of each version, and appends those versions to the file group.
 * StartConversionAsync must run afterwards, because it reads the non-original versions back from
 * the file group by name. It builds one HTTPS input, a single shared AAC stream, and one video
 * stream plus MP4 muxing per version, adds thumbnails and a status webhook, and then starts the
 * encoding.
 */
using System.Drawing;
using Bitmovin.Api.Sdk;
using Bitmovin.Api.Sdk.Models;
using Calvora.Common;
using Calvora.EvtaVel.Files;
using Microsoft.Extensions.Options;
using Encoding = Bitmovin.Api.Sdk.Models.Encoding;
using Stream = Bitmovin.Api.Sdk.Models.Stream;

namespace Calvora.EvtaVel.BusinessLayer.MediaConversion;

public class BitmovinVideoConverter : IVideoConverter
{
	/// <summary>
	/// Always adds an HD and an HD-low version, and a UHD version only for large sources under a
	/// large enough account limit. The list is both returned and appended to fileGroup.Versions.
	/// </summary>
	public List<FileGroupVersion> PrepareVersions(
		FileGroup fileGroup,
		Size dimensions,
		decimal frameRate,
		byte bitDepth,
		TimeSpan duration,
		byte audioChannels,
		int audioSampleRate,
		AccountGroup? accountGroup = null)
	{
		List<FileGroupVersion> fileGroupVersions = new List<FileGroupVersion>();

		// A bit depth of 0 is treated as 8, so it ends up with the yuv420p pixel format.
		if (bitDepth == 0)
			bitDepth = 8;

		// Resolve settings for this account's encoding quality.
		int                                  audioSampleRateMax = accountGroup?.MaximumAudioSamplerate   ?? VideoConversionDefaultOptions.MAXIMUM_AUDIO_SAMPLERATE;
		byte                                 audioChannelsMax   = accountGroup?.MaximumAudioChannels     ?? VideoConversionDefaultOptions.MAXIMUM_AUDIO_CHANNEL;
		byte                                 frameRateMax       = accountGroup?.MaximumVideoFramerate    ?? VideoConversionDefaultOptions.MAXIMUM_VIDEO_FRAMERATE;
		byte                                 videoBitDepthMax   = accountGroup?.MaximumVideoBitDepth     ?? VideoConversionDefaultOptions.MAXIMUM_VIDEO_BITDEPTH;
		byte                                 h264Crf            = accountGroup?.H264VideoCrf             ?? VideoConversionDefaultOptions.H264_VIDEO_CRF;
		byte                                 h265Crf            = accountGroup?.H265VideoCrf             ?? VideoConversionDefaultOptions.H265_VIDEO_CRF;
		VideoPreset                          h264Preset         = accountGroup?.H264VideoPreset          ?? VideoConversionDefaultOptions.H264_VIDEO_PRESET;
		VideoPreset                          h265Preset         = accountGroup?.H265VideoPreset          ?? VideoConversionDefaultOptions.H265_VIDEO_PRESET;
		int                                  maxResolution      = accountGroup?.MaximumVideoResolution   ?? VideoConversionDefaultOptions.MAXIMUM_VIDEO_RESOLUTION;
		// The short edge is derived from the long-edge limit at 16:9 and forced even. For example,
		// 3840 gives 2160, and 2000 gives 1125, which becomes 1124.
		int                                  maxResolutionShort = (int)Math.Round(maxResolution / (16d / 9));
		if (maxResolutionShort % 2 != 0)
			maxResolutionShort--;

		// Integer halving keeps the rate at or below the limit: with a limit of 48000, 96000
		// becomes 48000 and 176400 becomes 44100.
		while (audioSampleRate > audioSampleRateMax)
			audioSampleRate /= 2;

		audioChannels = Math.Min(audioChannels, audioChannelsMax);
		// The bitrate is chosen after clamping the channel count: 0 channels gives null (no audio
		// stream later), 1 gives 96000, 2 gives 192000, and more than 2 gives 640000.
		int? audioBitrate = audioChannels == 0 ? null
			: audioChannels > 2 ? 640000
			: audioChannels == 2 ? 192000 : 96000;

		// Square sources count as landscape.
		bool  portrait           = dimensions.Height > dimensions.Width;

		// Sources at or below 35 fps get null, so no rate is set on the main versions. Rates above
		// 35 that are within the account limit are kept unchanged.
		double? framerateMain = frameRate > 35 ? (double)frameRate : null;
		if (frameRate > frameRateMax)
		{
			// If the current framerate is above the configured max, cut it in half until it's under the max (for example 60 -> 30).
			framerateMain = (double)frameRate;
			// The do-while halves at least once and keeps going, so 120 with a limit of 30 becomes
			// 60 and then 30.
			do
				framerateMain /= 2;
			while (framerateMain > frameRateMax);
		}

		if (maxResolution > 1920 + 4) // Without margin, Bitmovin might encode from 1921x2 to 1080x1080
		{
			// Since && binds tighter than ||, this tests the source's long edge in either
			// orientation.
			if (portrait && dimensions.Height > 1920 + 4 || !portrait && dimensions.Width > 1920 + 4)
			{
				// The bounding box follows the source orientation. A landscape source with a limit
				// of 3840 gets a 3840x2160 box, and a portrait source gets 2160x3840.
				int maxWidth = portrait ? maxResolutionShort : maxResolution, maxHeight = portrait ? maxResolution : maxResolutionShort;
				Size  newValues   = VideoResizeUtils.FitInSize(dimensions, maxWidth, maxHeight);

				// Only this version can carry more than 8 bits. yuv420p10 needs a deeper source
				// and an account max of at least 10, yuv420p12 needs 12 bits in both.
				fileGroupVersions.Add(new FileGroupVersion
				{
					FileType = FileType.Video,
					Framerate = (decimal?)framerateMain,
					FileGroup = fileGroup,
					Height = newValues.Height,
					MimeType = "video/mp4",
					Name = UHD_VERSION_NAME,
					PixelFormat = bitDepth <= 8 || videoBitDepthMax < 10 ? "yuv420p" :
						bitDepth < 12 || videoBitDepthMax < 12 ? "yuv420p10" : "yuv420p12",
					Width = newValues.Width,
					AudioChannels = audioChannels,
					AudioBitrate = audioBitrate,
					AudioSamplerate = audioSampleRate,
					VideoCrf = h265Crf,
					VideoPreset = h265Preset
				});
			}
		}

		// The HD box is capped at 1920x1080 (1080x1920 for portrait) and also by the account
		// limit. A limit of 1280 gives a box of 1280x720.
		int hdMaxWidth = portrait ? Math.Min(maxResolutionShort, 1080) : Math.Min(maxResolution, 1920),
			hdMaxHeight = portrait ? Math.Min(maxResolution, 1920) : Math.Min(maxResolutionShort, 1080);
		Size hdNewValues = VideoResizeUtils.FitInSize(dimensions, hdMaxWidth, hdMaxHeight);

		// For low quality, reduce framerate by half if above a certain threshold.
		double? framerateLow = null;
		// Uses >= 35, unlike the > 35 test for the main rate. At exactly 35 fps the main rate
		// stays null while the low rate becomes 17.5. For 50 the low rate is 25, and for 120 it is
		// 30.
		if (frameRate >= 35)
		{
			framerateLow = (double)frameRate;
			do
				framerateLow /= 2;
			while (framerateLow > 30);
		}

		// The HD version uses the main frame rate with the H.265 CRF and preset, always in 8-bit
		// yuv420p.
		fileGroupVersions.Add(new FileGroupVersion
		{
			FileType = FileType.Video,
			Framerate = (decimal?)framerateMain,
			FileGroup = fileGroup,
			Height = hdNewValues.Height,
			MimeType = "video/mp4",
			Name = HD_VERSION_NAME,
			PixelFormat = "yuv420p",
			Width =  hdNewValues.Width,
			AudioChannels = audioChannels,
			AudioBitrate = audioBitrate,
			AudioSamplerate = audioSampleRate,
			VideoCrf = h265Crf,
			VideoPreset = h265Preset
		});

		// HD-low has the same size as HD but uses the reduced frame rate with the H.264 CRF and
		// preset.
		fileGroupVersions.Add(new FileGroupVersion
		{
			FileType = FileType.Video,
			Framerate = (decimal?)framerateLow,
			FileGroup = fileGroup,
			Height = hdNewValues.Height,
			MimeType = "video/mp4",
			Name = HD_LOW_VERSION_NAME,
			PixelFormat = "yuv420p",
			Width =  hdNewValues.Width,
			AudioChannels = audioChannels,
			AudioBitrate = audioBitrate,
			AudioSamplerate = audioSampleRate,
			VideoCrf = h264Crf,
			VideoPreset = h264Preset
		});

		// StartConversionAsync finds these versions again through fileGroup.Versions.
		fileGroup.Versions.AddRange(fileGroupVersions);
		return fileGroupVersions;
	}

	/// <summary>
	/// These names serve both as lookup keys in StartConversionAsync and as the MP4 filenames in
	/// the output folder.
	/// </summary>
	public const string UHD_VERSION_NAME = "bm_uhd.mp4";
	public const string HD_VERSION_NAME = "bm_hd.mp4";
	public const string HD_LOW_VERSION_NAME = "bm_hd_low.mp4";

	private readonly BitmovinSettings config;
	private readonly BitmovinApi bitmovinApi;

	/// <summary>
	/// HighQuality maps to the slowest-named preset of the three. Standard, and any other value,
	/// both map to VOD_EXTRAHIGH_SPEED.
	/// </summary>
	private static PresetConfiguration EvvavioVideoPresetToBitmovinPreset(VideoPreset videoPreset)
	{
		return videoPreset switch
		{
			VideoPreset.HighQuality => PresetConfiguration.VOD_HIGH_SPEED,
			VideoPreset.Quality => PresetConfiguration.VOD_VERYHIGH_SPEED,
			VideoPreset.Standard => PresetConfiguration.VOD_EXTRAHIGH_SPEED,
			_ => PresetConfiguration.VOD_EXTRAHIGH_SPEED
		};
	}

	/// <summary>
	/// Throws when fileGroup is null. It also expects the versions prepared by PrepareVersions: at
	/// least one non-original version (for the audio settings) and an HD-low version.
	/// </summary>
	public async Task<MediaConversionStatus> StartConversionAsync(string fileSourceUrl, FileGroup? fileGroup = null, double? duration = null)
	{
		int maximumFps =
			30; // Framerates above this in the low quality version will be cut down by half (example: 60->30).
		int fpsReductionFactor = 2;

		if (fileGroup == null)
			throw new InvalidOperationException("FileGroup is required");

		List<FileGroupVersion> versions = fileGroup.Versions.Where(v => v.IsOriginal == false).ToList();
		Guid fileVersionsGuid = fileGroup.Guid;

		// The input host gets only the scheme and authority (host plus any explicit port). The URL
		// path is passed separately as the input path of each stream.
		Uri uri = new Uri(fileSourceUrl);
		string host = uri.Scheme + "://" + uri.Authority;

		// The input is named after the file group GUID, the same GUID that names the output folder
		// and fills the webhook URL.
		HttpsInput input = await bitmovinApi.Encoding.Inputs.Https.CreateAsync(new HttpsInput
		{
			Name = fileVersionsGuid.ToString(),
			Host = host,
		}).ConfigureAwait(false);

		Encoding encoding = await bitmovinApi.Encoding.Encodings.CreateAsync(new Encoding
		{
			Name = fileSourceUrl,
			CloudRegion = config.Region,
			EncoderVersion = "2.281.0"
		}).ConfigureAwait(false);

		// All version have the same audio settings.
		int? versionAudioChannels = versions.First().AudioChannels;
		// One audio stream is created and attached to every muxing. First() throws on an empty
		// list, and the .Value reads throw if the samplerate or bitrate is null.
		Stream? aacAudioStream = null;
		// A null channel count compares as false, so no audio stream is made in that case.
		if (versionAudioChannels > 0)
		{
			AacAudioConfiguration aacAudioConfiguration = await CreateAacAudioConfiguration(versions.First().AudioChannels.Value,
				versions.First().AudioSamplerate.Value, versions.First().AudioBitrate.Value).ConfigureAwait(false);
			aacAudioStream = await CreateStream(encoding, input, uri.AbsolutePath, aacAudioConfiguration, StreamMode.STANDARD)
				.ConfigureAwait(false);
		}

		// When a UHD version exists, the thumbnails come from its H.265 stream.
		FileGroupVersion? uhdVersion = versions.FirstOrDefault(v => v.Name == UHD_VERSION_NAME);
		if (uhdVersion is not null)
		{
			H265VideoConfiguration h265VideoConfiguration = await CreateH265VideoConfiguration(EvvavioVideoPresetToBitmovinPreset(uhdVersion.VideoPreset.GetValueOrDefault(VideoPreset.Standard)), uhdVersion.Width,
				uhdVersion.Height, (double?)uhdVersion.Framerate, uhdVersion.PixelFormat!, uhdVersion.VideoCrf).ConfigureAwait(false);
			Stream h265VideoStream = await CreateStream(encoding, input, uri.AbsolutePath, h265VideoConfiguration, StreamMode.STANDARD).ConfigureAwait(false);

			List<Stream> videoStreams = [ h265VideoStream ];
			if (aacAudioStream is not null)
				videoStreams.Add(aacAudioStream);

			await CreateProgressiveMp4Muxing(encoding, config.OutputId, $"{fileVersionsGuid}/", uhdVersion.Name!, videoStreams).ConfigureAwait(false);
			await CreateThumbnail(encoding, config.OutputId, fileVersionsGuid.ToString(), uhdVersion.Width, uhdVersion.Height, h265VideoStream).ConfigureAwait(false);
		}

		FileGroupVersion? hdVersion = versions.FirstOrDefault(v => v.Name == HD_VERSION_NAME);
		if (hdVersion is not null)
		{
			H265VideoConfiguration h265VideoConfiguration = await CreateH265VideoConfiguration(EvvavioVideoPresetToBitmovinPreset(hdVersion.VideoPreset.GetValueOrDefault(VideoPreset.Standard)), hdVersion.Width, hdVersion.Height, (double?)hdVersion.Framerate, hdVersion.PixelFormat!, hdVersion.VideoCrf).ConfigureAwait(false);
			Stream h265VideoStream = await CreateStream(encoding, input, uri.AbsolutePath, h265VideoConfiguration, StreamMode.STANDARD).ConfigureAwait(false);

			List<Stream> videoStreams = [ h265VideoStream ];
			if (aacAudioStream is not null)
				videoStreams.Add(aacAudioStream);

			await CreateProgressiveMp4Muxing(encoding, config.OutputId, $"{fileVersionsGuid}/", hdVersion.Name!, videoStreams).ConfigureAwait(false);

			// Without a UHD version, the HD stream supplies the thumbnails instead.
			if (uhdVersion is null)
				await CreateThumbnail(encoding, config.OutputId, fileVersionsGuid.ToString(), hdVersion.Width, hdVersion.Height, h265VideoStream).ConfigureAwait(false);
		}

		// The null-forgiving operator means a file group without an HD-low version fails with a
		// NullReferenceException on the next line.
		FileGroupVersion hdLowVersion = versions.FirstOrDefault(v => v.Name == HD_LOW_VERSION_NAME)!;
		H264VideoConfiguration h264VideoConfiguration = await CreateH264VideoConfiguration(EvvavioVideoPresetToBitmovinPreset(hdLowVersion.VideoPreset.GetValueOrDefault(VideoPreset.Standard)), hdLowVersion.Width, hdLowVersion.Height, hdLowVersion.Framerate > maximumFps ? (double?)(hdLowVersion.Framerate / fpsReductionFactor) : (double?)hdLowVersion.Framerate, hdLowVersion.VideoCrf).ConfigureAwait(false);
		Stream h264VideoStream = await CreateStream(encoding, input, uri.AbsolutePath, h264VideoConfiguration, StreamMode.STANDARD).ConfigureAwait(false);

		List<Stream> hdLowVersionVideoStreams = [ h264VideoStream ];
		if (aacAudioStream is not null)
			hdLowVersionVideoStreams.Add(aacAudioStream);

		await CreateProgressiveMp4Muxing(encoding, config.OutputId, $"{fileVersionsGuid}/", hdLowVersion.Name!, hdLowVersionVideoStreams).ConfigureAwait(false);

		StartEncodingRequest startEncodingRequest = new StartEncodingRequest()
		{
			ManifestGenerator = ManifestGenerator.V2,
		};

		// The webhook is registered on this encoding before StartAsync. Its URL has "{guid}"
		// replaced with the file group GUID so the callback can be matched back to the group.
		await bitmovinApi.Notifications.Webhooks.Encoding.Encodings.EncodingStatusChanged.CreateByEncodingIdAsync(encoding.Id, new WebhookNotificationWithStreamConditionsRequest
		{
			Url = config.CallbackUrl.Replace("{guid}", fileVersionsGuid.ToString()),
		}).ConfigureAwait(false);
		// This starts the encoding only after every stream, muxing and thumbnail has been created
		// on it.
		await bitmovinApi.Encoding.Encodings.StartAsync(encoding.Id, startEncodingRequest).ConfigureAwait(false);

		// The status is fixed at five minutes and 0; nothing from the created encoding feeds into
		// it.
		return new MediaConversionStatus(TimeSpan.FromMinutes(5), 0);
	}

	/// <summary>
	/// When crf is null, the default H.264 CRF is used. The output is always SDR, single-pass.
	/// </summary>
	private Task<H264VideoConfiguration> CreateH264VideoConfiguration(
		PresetConfiguration preset,
		int? width,
		int? height,
		double? fps,
		double? crf = null
	)
	{
		crf ??= VideoConversionDefaultOptions.H264_VIDEO_CRF;

		return bitmovinApi.Encoding.Configurations.Video.H264.CreateAsync(new H264VideoConfiguration
		{
			Name = "Base H.264 video config",
			PresetConfiguration = preset,
			Width = width,
			Height = height,
			Crf = crf,
			Rate = fps,
			DynamicRangeFormat = H264DynamicRangeFormat.SDR,
			EncodingMode = EncodingMode.SINGLE_PASS,
		});
	}

	private Task<H265VideoConfiguration> CreateH265VideoConfiguration(
		PresetConfiguration preset,
		int? width,
		int? height,
		double? fps,
		string pixelFormat,
		double? crf = null
	)
	{
		// Falls back to the default H.265 CRF when the version carries none. The configuration is
		// named by its width.
		crf ??= VideoConversionDefaultOptions.H265_VIDEO_CRF;

		return bitmovinApi.Encoding.Configurations.Video.H265.CreateAsync(new H265VideoConfiguration
		{
			Name = width.ToString()!,
			PresetConfiguration = preset,
			Width = width,
			Height = height,
			Crf = crf,
			Rate = fps,
			DynamicRangeFormat = H265DynamicRangeFormat.SDR,
			PixelFormat = pixelFormat == "yuv420p10" ? PixelFormat.YUV420P10LE
				: pixelFormat == "yuv420p12" ? PixelFormat.YUV420P12LE
				: PixelFormat.YUV420P,
			EncodingMode = EncodingMode.SINGLE_PASS,
		});
	}

	/// <summary>
	/// Any count of 2 or more gets the STEREO layout and any lower count gets MONO, while the
	/// bitrate comes from the caller unchanged.
	/// </summary>
	private Task<AacAudioConfiguration> CreateAacAudioConfiguration(int audioChannels, double sampleRate, long bitrate)
	{
		return bitmovinApi.Encoding.Configurations.Audio.Aac.CreateAsync(new AacAudioConfiguration
		{
			Bitrate = bitrate,
			ChannelLayout = audioChannels >= 2 ? AacChannelLayout.STEREO : AacChannelLayout.MONO,
			Name = "AAC 192 kbit/s",
			Rate = sampleRate
		});
	}

	private Task<Thumbnail> CreateThumbnail(Encoding encoding, string outputId, string outputPath, int? width, int? height, Stream stream)
	{
		// Takes PNG thumbnails at 0%, 10% and 100% of the stream at the version's size, numbered
		// by the pattern and written into the GUID folder.
		Thumbnail thumbnail = new Thumbnail
		{
			Width = width,
			Height = height,
			Pattern = "thumbnail-%number%.png",
			Positions = new List<double?>()
			{
				0,
				10,
				100
			},
			Unit = ThumbnailUnit.PERCENTS,
			Outputs = new List<EncodingOutput>()
			{
				BuildEncodingOutput(outputId, outputPath)
			}
		};
		return bitmovinApi.Encoding.Encodings.Streams.Thumbnails.CreateAsync(encoding.Id, stream.Id, thumbnail);
	}

	/// <summary>
	/// Packs the given video stream and optional shared audio stream into one progressive MP4 named
	/// filename under outputPath.
	/// </summary>
	private Task<Mp4Muxing> CreateProgressiveMp4Muxing(Encoding encoding, string outputId, string outputPath, string filename, List<Stream> streams)
	{
		List<MuxingStream> muxingStreams = streams.Select(s => new MuxingStream { StreamId = s.Id }).ToList();
		Mp4Muxing progressiveMp4Muxing = new Mp4Muxing
		{
			Outputs = new List<EncodingOutput>
			{
				BuildEncodingOutput(outputId, outputPath)
			},
			Streams = muxingStreams,
			Filename = filename
		};

		return bitmovinApi.Encoding.Encodings.Muxings.Mp4.CreateAsync(encoding.Id, progressiveMp4Muxing);
	}

	private EncodingOutput BuildEncodingOutput(string outputId, string outputPath)
	{
		// Every output written through this helper, muxings and thumbnails alike, gets a
		// public-read ACL.
		AclEntry outputPathAcl = new AclEntry { Permission = AclPermission.PUBLIC_READ };

		return new EncodingOutput
		{
			OutputPath = outputPath,
			OutputId = outputId,
			Acl = new List<AclEntry> { outputPathAcl },
		};
	}

	private Task<Stream> CreateStream(Encoding encoding, Input input, string inputPath, CodecConfiguration configuration, StreamMode streamMode)
	{
		// AUTO selection leaves the choice of track in the input file to Bitmovin, which is why
		// the same input and path can feed both the audio and the video streams.
		StreamInput videoStreamInput = new StreamInput
		{
			InputId = input.Id,
			InputPath = inputPath,
			SelectionMode = StreamSelectionMode.AUTO
		};

		Stream stream = new Stream
		{
			InputStreams = new List<StreamInput>() { videoStreamInput },
			CodecConfigId = configuration.Id,
			Mode = streamMode
		};

		return bitmovinApi.Encoding.Encodings.Streams.CreateAsync(encoding.Id, stream);
	}

	public BitmovinVideoConverter(BitmovinSettings config, BitmovinApi bitmovinApi)
	{
		this.config = config;
		this.bitmovinApi = bitmovinApi;
	}

	/// <summary>
	/// Unwraps the options so both constructors end up holding the same settings object.
	/// </summary>
	public BitmovinVideoConverter(IOptions<BitmovinSettings> config, BitmovinApi bitmovinApi) : this(config.Value, bitmovinApi) { }
}
