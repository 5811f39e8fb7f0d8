/*
 * Stop entity whose ToString builds a label from its code and its optional name and numbers.
 */
using Calvora.Common;
using System.Text;

namespace Calvora.EvtaVel.Data.Transport;

[CopyRestrictions(CopyRestriction.Always)]
public class Stop : BaseEntity, IStop
{
    #region Properties
    public string Key { get; set; }
    public string Code { get; set; }
    public string StopNumber { get; set; }
    public string RouteNumber { get; set; }
    public string RouteName { get; set; }
    public string HeadingName { get; set; }
    public string PidNumber { get; set; }
    public string StopName { get; set; }
    #endregion

    #region Methods
    public override string ToString()
    {
        // Code wins over Key only when Code is null, so an empty Code still hides Key. Each later
        // non-empty part adds ' - ' and itself, e.g. Code 'A1', StopName 'Main', PidNumber '77'
        // gives 'A1 - Main - 77'.
        var result = new StringBuilder(this.Code ?? this.Key);
        if (!string.IsNullOrEmpty(StopName))
        {
            result.Append(" - " + StopName);
        }
        if (!string.IsNullOrEmpty(StopNumber))
        {
            result.Append(" - " + StopNumber);
        }
        if (!string.IsNullOrEmpty(PidNumber))
        {
            result.Append(" - " + PidNumber);
        }
        return result.ToString();
    }
    #endregion
}
