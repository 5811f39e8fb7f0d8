/*
 * Route subtype that carries an extra OPTC string.
 */
namespace Calvora.EvtaVel.BusinessLayer.Extensions.TeltaTia;

public class TeltaTiaRoute : Calvora.EvtaVel.Data.Transport.Route
{
	public string OPTC { get; set; }

	public override string ToString()
	{
		// An OPTC of "A1" and base text "L5" give "A1 - L5"; a null OPTC concatenates as empty and
		// gives " - L5".
		return OPTC + " - " + base.ToString();
	}
}
