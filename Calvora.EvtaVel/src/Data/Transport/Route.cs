/*
 * Route entity whose ToString joins its non-empty parts with ' - ' into a label.
 */
using Calvora.Common;
using System.Text;

namespace Calvora.EvtaVel.Data.Transport;

[CopyRestrictions(CopyRestriction.Always)]
public class Route : BaseEntity, IRoute
{
    #region Properties
    public string Key { get; set; }
    public string RouteNumber { get; set; }
    public string RouteName { get; set; }
    public string Direction { get; set; }
    /// <summary>
    /// Starts empty, so ToString can read Count without a null check.
    /// </summary>
    public List<string> Directions { get; set; } = new List<string>();

    #endregion

    #region Methods
    public override string ToString()
    {
        StringBuilder builder = new StringBuilder();
        bool first = true;
        if (!string.IsNullOrEmpty(RouteNumber))
        {
            builder.Append((first ? "" : " - ") + RouteNumber);
            first = false;
        }
        if (!string.IsNullOrEmpty(Direction))
        {
            builder.Append((first ? "" : " - ") + Direction);
            first = false;
        }
        // Name is skipped when it repeats the number, so RouteNumber '12', Direction 'North',
        // RouteName '12' gives '12 - North'.
        if (!string.IsNullOrEmpty(RouteName) && RouteName != RouteNumber)
        {
            builder.Append((first ? "" : " - ") + RouteName);
            first = false;
        }
        // Directions are joined with commas as one last part; with nothing set at all the result
        // is empty text.
        if (Directions.Count > 0)
        {
            builder.Append((first ? "" : " - ") + string.Join(", ", this.Directions));
        }
        return builder.ToString();
    }
    #endregion
}
