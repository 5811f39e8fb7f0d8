/*
 * Copies a CSV stream record by record into an output CSV stream, passing every field through each
 * configured data processor. When a processed field is an absolute URI that at least one URI
 * matcher accepts, the resource is downloaded and re-uploaded to the container if its content
 * changed. The field is then replaced by the container URI plus the file name, or blanked if the
 * download failed. The output stream and the names of the downloaded files are returned together
 * in a DataHandlerReturn. The output stream is left open for the caller, while the input stream is
 * closed once reading ends.
 */
using CsvHelper;
using CsvHelper.Configuration;
using Calvora.Common.Extensions;
using Calvora.Common.Logging;
using Calvora.EvtaVel.Data;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Scheduler.ExternalDataHandler;

internal class CsvDataHandler : ExternalDataHandler
{
    private readonly IEnumerable<UriMatcher> uriMatchers;
    private readonly IEnumerable<DataProcessor> dataProcessors;

    public override bool ProcessFile
    {
        get
        {
            return false;
        }
    }

    public CsvDataHandler(IServiceProvider scope,
        IEnumerable<UriMatcher> uriMatchers,
        IEnumerable<DataProcessor> dataProcessors,
        ICalvoraLogger logger = null) : base(scope, logger)
    {
        this.uriMatchers = uriMatchers;
        this.dataProcessors = dataProcessors;
    }

    public bool ValidateUri(Uri uri)
    {
        // True as soon as one matcher accepts the URI; with no matchers Any returns false, so no
        // field is treated as a link.
        return uriMatchers.Any(m => m.ValidateUri(uri));
    }

    public override async Task<DataHandlerReturn> ProcessAsync(ExternalFileInfo externalFileInfo, Stream inputStream, Stream outputStream = null)
    {
        // A stream created here is returned through DataHandlerReturn, and its position is left
        // after the written data.
        if (outputStream == null) outputStream = new MemoryStream();
        DataHandlerReturn dataHandlerReturn = new()
        {
            OutputStream = outputStream
        };
        var container = await GetContainer().ConfigureAwait(false);
        // The StreamReader does not leave the stream open, so disposing it also closes
        // inputStream.
        using (var reader = new StreamReader(inputStream))
        {
            // Comment lines in the input are skipped and whitespace around each field is trimmed
            // before processing.
            using (var csv = new CsvReader(reader, new CsvConfiguration(CultureInfo.InvariantCulture) { AllowComments = true, TrimOptions = TrimOptions.Trim }, false))
            {
                // leaveOpen is true so the returned output stream is still usable after this
                // writer is disposed.
                using (var writer = new StreamWriter(dataHandlerReturn.OutputStream, System.Text.Encoding.UTF8, 4096, true))
                {
                    using (var outputCsv = new CsvWriter(writer, new CsvConfiguration(CultureInfo.InvariantCulture), true))
                    {
                        while (csv.Read())
                        {
                            // Parser.Count is the field count of the current record, so each row
                            // is copied with its own width.
                            for (int i = 0; i < csv.Context.Parser.Count; i++)
                            {
                                string field = csv.GetField(i);
                                // Processors run in enumeration order, each receiving the previous
                                // result: with A then B the field becomes B(A(field)).
                                if (dataProcessors.Any()) foreach (var dataProcessor in dataProcessors) field = dataProcessor.ProcessString(field);
                                // Plain text and relative paths fail TryCreate and are written
                                // unchanged.
                                if (uriMatchers.Any() && Uri.TryCreate(field, UriKind.Absolute, out var uri) && ValidateUri(uri))
                                {
                                    var relatedFileInfo = await DownloadFileAsync(uri, false, externalFileInfo.DataSourceStatus, subFolder: FOLDER_RELATED_FILES).ConfigureAwait(false);
                                    if (relatedFileInfo != null && relatedFileInfo.DataSourceStatus == DataSourceStatus.Available)
                                    {
                                        // Unchanged content is not uploaded again, but the field
                                        // is still rewritten to point at the container.
                                        if (relatedFileInfo.ContentChanged)
                                        {
                                            var relatedFile = await (await GetContainer().ConfigureAwait(false)).UploadStreamAsync(relatedFileInfo.Stream, relatedFileInfo.FileName).ConfigureAwait(false);
                                            if (relatedFileInfo.LastModificationDate.HasValue)
                                            {
                                                relatedFile.SetModificationDate(relatedFileInfo.LastModificationDate.Value);
                                                await relatedFile.PersistAsync().ConfigureAwait(false);
                                            }
                                        }
                                        // Backslashes become "//": "sub\a.png" turns into
                                        // container URI + "sub//a.png". With a null container Uri,
                                        // the null concatenates as empty and only the file name
                                        // remains.
                                        field = container.Uri?.ToString() + relatedFileInfo.FileName.Replace("\\", "//");
                                        dataHandlerReturn.RelatedFiles.Add(relatedFileInfo.FileName);
                                    }
                                    else
                                    {
                                        // A matched link that could not be fetched is written as
                                        // an empty field, not as the original URL.
                                        field = "";
                                    }
                                }
                                // The output uses the same delimiter as the input parser.
                                outputCsv.Context.Configuration.Delimiter = csv.Context.Parser.Delimiter;
                                outputCsv.WriteField(field);
                            }
                            outputCsv.NextRecord();
                        }
                        // Pushes all buffered rows into the output stream before the writers are
                        // disposed and the stream is returned.
                        outputCsv.Flush();
                    }
                }
            }
        }
        return dataHandlerReturn;
    }
}

/// <summary>
/// Result of a handler run, holding the written stream and the file names downloaded for it.
/// RelatedFiles starts empty so callers can add to it directly.
/// </summary>
public class DataHandlerReturn
{
    public Stream OutputStream { get; set; }
    public List<String> RelatedFiles { get; set; }

    public DataHandlerReturn()
    {
        RelatedFiles = new List<String>();
    }
}
