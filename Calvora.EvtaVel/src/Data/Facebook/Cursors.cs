/*
 * Holds a before and after string pair, both null until assigned.
 */
using Newtonsoft.Json;
namespace Calvora.EvtaVel.Data.Facebook
{
    public class Cursors
    {
        public Cursors()
        {
        }
        public string before { get; set; }
        public string after { get; set; }
    }
}
