/*
 * Records conversion progress for a file group in a single guarded SQL UPDATE, so late or
 * concurrent reports cannot move progress backwards.
 */
using System;
using System.Threading.Tasks;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.Files;
using Microsoft.EntityFrameworkCore;

namespace Calvora.EvtaVel.BusinessLayer.MediaConversion;

public class FileGroupsServices(IxraNix context)
{
    public async Task UpdateConversionProgressStatus(Guid guid, decimal conversionProgress, FileStatus fileStatus)
    {
        var now = DateTimeOffset.Now;
        var status = (byte)fileStatus;
        // Available means complete, so progress is forced to 1.
        if (fileStatus == FileStatus.Available) conversionProgress = 1;
        var rollbackStatus = (byte)FileStatus.Available;
        // The row updates only if progress does not decrease (NULL counts as 0), and an Available
        // row can be rewritten only as Available; interpolated values are sent as SQL parameters.
        await context.Database.ExecuteSqlAsync($@"
UPDATE [FileGroups] SET [Status] = {status}, [ConversionProgress] = {conversionProgress}, [LastUpdate] = {now}
WHERE [Guid] = {guid} AND 
{conversionProgress} >= ISNULL([ConversionProgress], 0) AND
1 = CASE
        WHEN {status} = {rollbackStatus} THEN 1
        WHEN [Status] <> {rollbackStatus} THEN 1 -- Prevent rollbacking status after it's made available
        ELSE 0
    END");
    }
}
