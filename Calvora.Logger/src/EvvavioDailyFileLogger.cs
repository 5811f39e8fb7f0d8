/*
 * Writes each entity of the generic type as one JSON line to a daily rolling text file in a folder
 * named after that type, and lists the files there. The constructor sets up the Serilog file sink,
 * Log appends a line, GetFiles reads the folder, and Dispose flushes and closes the sink.
 */
using Newtonsoft.Json;
using Serilog;
using Serilog.Events;
using System;
using System.Collections.Generic;
using System.IO;

namespace Calvora.Logger
{
    public class EvvavioDailyFileLogger<EntityType> : IDisposable
    {
        readonly Serilog.Core.Logger logger;
        public string BasePath { get; set; }
        public EvvavioDailyFileLogger(string basePath, int maxFiles=10)
        {
            // For example, basePath "logs" with entity type Order gives the folder "logs/Order".
            BasePath = Path.Combine(basePath, typeof(EntityType).Name);
            logger = new LoggerConfiguration()
                .WriteTo.File(Path.Combine(BasePath, ".txt"), restrictedToMinimumLevel: LogEventLevel.Debug, outputTemplate: "{Message:lj}{NewLine}", retainedFileCountLimit: maxFiles, rollingInterval: RollingInterval.Day)
                .CreateLogger();
        }
        public void Log(EntityType entity)
        {
            logger.Information(JsonConvert.SerializeObject(entity));
        }
        public IEnumerable<string> GetFiles()
        {
            if (!Directory.Exists(BasePath))
            {
                // Returns an empty list so that EnumerateFiles is not called on a folder that does
                // not exist.
                return new List<string>();
            }
            return Directory.EnumerateFiles(BasePath, "*.txt");
        }

        public void Dispose()
        {
            logger.Dispose();
        }
    }
}
