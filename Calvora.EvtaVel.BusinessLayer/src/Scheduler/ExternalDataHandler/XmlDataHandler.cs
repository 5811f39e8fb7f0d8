/*
 * Loads the whole XML document, rewrites element text through the data processors, and replaces
 * text that forms an absolute URI accepted by a matcher with the store address of the downloaded
 * related file. The result is then saved into the output stream. With processors present, the
 * XPath selects every element whose first text node is not blank. Without processors, it selects
 * only elements whose first text node contains "http". ProcessFile is false, so related downloads
 * made on this instance keep their raw stream for upload.
 */
using Calvora.Common.Logging;
using Calvora.EvtaVel.Data;
using Calvora.ServerFileStore;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;

namespace Calvora.EvtaVel.BusinessLayer.Scheduler.ExternalDataHandler
{
    internal class XmlDataHandler : ExternalDataHandler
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
        public XmlDataHandler(IServiceProvider scope, IEnumerable<UriMatcher> uriMatchers, IEnumerable<DataProcessor> dataProcessors, ICalvoraLogger logger = null) : base(scope, logger)
        {
            this.uriMatchers = uriMatchers;
            this.dataProcessors = dataProcessors;
        }

        /// <summary>
        /// Returns false when there are no matchers.
        /// </summary>
        public bool ValidateUri(Uri uri)
        {
            return uriMatchers.Any(m => m.ValidateUri(uri));
        }

        public override async Task<DataHandlerReturn> ProcessAsync(ExternalFileInfo externalFileInfo, Stream inputStream, Stream outputStream = null)
        {
            if(outputStream == null)
            {
                outputStream = new MemoryStream();
            }

            DataHandlerReturn ret = new DataHandlerReturn();
            ret.OutputStream = outputStream;

            IFileStoreContainer container = await GetContainer().ConfigureAwait(false);

            XmlDocument document = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while loading.
            document.XmlResolver = null;
            document.Load(inputStream);
            XmlNodeList nodes;
            if (dataProcessors.Any())
            {
                nodes = document.SelectNodes("//*[normalize-space(text())]");
            }
            else
            {
                nodes = document.SelectNodes("//*[contains(text(), 'http')]");
            }
            foreach(var node in nodes)
            {
                var xmlNode = (XmlNode)node;

                // Processors chain, each receiving the text the previous one produced.
                foreach(var dataProcessor in dataProcessors)
                {
                    // Setting InnerText replaces all children of the element, including child
                    // elements, with a single text node, so elements with child elements have
                    // only their own text nodes rewritten.
                    if (xmlNode.SelectSingleNode("*") == null)
                    {
                        xmlNode.InnerText = dataProcessor.ProcessString(xmlNode.InnerText);
                    }
                    else
                    {
                        foreach (XmlNode textNode in xmlNode.SelectNodes("text()"))
                        {
                            textNode.Value = dataProcessor.ProcessString(textNode.Value);
                        }
                    }
                }

                // InnerText joins all descendant text after the processors ran, so an element with
                // child elements matches only if that combined text forms a single absolute URI.
                if (uriMatchers.Any() && Uri.TryCreate(xmlNode.InnerText, UriKind.Absolute, out Uri uri))
                {
                    if (ValidateUri(uri))
                    {
                        // The recheck flag is false, so the related file's own related files are
                        // not revisited.
                        ExternalFileInfo relatedFileInfo = await DownloadFileAsync(uri, false, externalFileInfo.DataSourceStatus, subFolder: FOLDER_RELATED_FILES).ConfigureAwait(false);

                        if (relatedFileInfo != null && relatedFileInfo.DataSourceStatus == DataSourceStatus.Available)
                        {
                            // The file is uploaded only when new content arrived. Storing the
                            // remote date lets the next run send it as lastUpdate.
                            if (relatedFileInfo.ContentChanged)
                            {
                                var file = await (await GetContainer().ConfigureAwait(false)).UploadStreamAsync(relatedFileInfo.Stream, relatedFileInfo.FileName).ConfigureAwait(false);

                                if (relatedFileInfo.LastModificationDate != null)
                                {
                                    file.SetModificationDate((DateTimeOffset)relatedFileInfo.LastModificationDate);
                                    await file.PersistAsync().ConfigureAwait(false);
                                }
                            }
                            // Setting InnerText drops any child elements, and each backslash in
                            // the name becomes two slashes.
                            xmlNode.InnerText = container.Uri?.ToString() + relatedFileInfo.FileName.Replace("\\", "//");
                            ret.RelatedFiles.Add(relatedFileInfo.FileName);
                        }
                        else
                        {
                            // An unavailable related file empties the element instead of keeping
                            // the remote URI.
                            xmlNode.InnerText = "";
                        }
                    }
                }
            }

            // Writes into outputStream and leaves its position at the end; the Iclient handler
            // rewinds it.
            document.Save(outputStream);

            return ret;
        }
    }
}
