using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using Calvora.Common;
using Microsoft.EntityFrameworkCore;
using EntityState = Calvora.Common.EntityState;

namespace Calvora.DAL.Entities
{
	/// <summary>
	/// Clip de transporte
	/// </summary>
    public class TransportClip : NorleTroEntity
    {
		#region Propiedades

	    /// <summary>
	    /// Frecuencia de actualización en segundos
	    /// </summary>
	    public int RefreshRate { get; set; }

	    /// <summary>
	    /// Id del playlist element
	    /// </summary>
	    public long PlaylistElementId { get; set; }

	    /// <summary>
	    /// Id de la plantilla
	    /// </summary>
	    public long TemplateId { get; set; }

	    /// <summary>
	    /// Cantidad de trips próximos a mostrar
	    /// </summary>
	    public int NextTripsCount { get; set; }

        /// <summary>
        /// Cantidad de combinaciones (grupos) a a transmitir
        /// </summary>
        public short? NextGroupsCount { get; set; }

	    /// <summary>
	    /// Minutos anteriores al horario previsto para mostar el trip
	    /// </summary>
	    public int MinutesBeforeNextTrips { get; set; }

	    /// <summary>
	    /// Valor por el cual ordenar el resultado
	    /// </summary>
	    public int SortBy { get; set; }

	    /// <summary>
	    /// Valor por el cual agrupar los resultados
	    /// </summary>
	    public int GroupBy { get; set; }

	    /// <summary>
	    /// Mostrar o no los trips cancelados
	    /// </summary>
	    public bool ShowCancelledTrips { get; set; }

	    /// <summary>
	    /// Mostrar o no trips que no serán subidos al vehículo
	    /// </summary>
	    public bool ShowSkippedTrips { get; set; }

	    /// <summary>
	    /// Configuración sobre como tratar information realtime
	    /// </summary>
	    public byte RealtimeConfiguration { get; set; }

        /// <summary>
        /// indica si traer o no los trips del realtime 
        /// </summary>
        public bool RetrieveTrips { get; set; }

        /// <summary>
        /// indica si traer o no los mensajes del realtime 
        /// </summary>
        public bool RetrieveMessages { get; set; }


		#region Propiedades navegables

		/// <summary>
		/// Template que utiliza el clip
		/// </summary>
		[RelatedEntity(RelationType.Requirement, "TemplateId")]
		public Template Template { get; set; }

		/// <summary>
		/// PlaylistElement de este clip
		/// </summary>
		[RelatedEntity(RelationType.Requirement, "PlaylistElementId")]
		public PlaylistElement PlaylistElement { get; set; }

		/// <summary>
		/// Filtros de stops
		/// </summary>
		[RelatedEntityList(RelationType.Child, "Id")]
		public ICollection<TransportClipStopFilter> TransportClipStopFilters { get; set; }

		/// <summary>
		/// Filtros de rutas
		/// </summary>
		public ICollection<TransportClipRouteFilter> TransportClipRouteFilters { get; set; }

		#endregion

		#endregion

		#region Constructor

		/// <summary>
		/// Ctor
		/// </summary>
		public TransportClip()
		{
			// The filter collections start empty, so BeforeTrackAsync can enumerate them without
			// null checks.
			TransportClipStopFilters = new HashSet<TransportClipStopFilter>();
			TransportClipRouteFilters = new HashSet<TransportClipRouteFilter>();
		}
		#endregion

		#region Métodos sobreescritos

		/// <summary>
		/// Método que se ejecuta antes del TrackAsync del contexto
		/// </summary>
		/// <param name="context">Contexto que invoca al trackeo</param>
		/// <param name="changes">Lista de cambios realizados</param>
		public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
		{
			//Buscamos el elemento de la base
			var dbTransportClip = await context.TransportClips
				.Include(t => t.TransportClipStopFilters)
				.Include(t => t.TransportClipRouteFilters)
				.FirstOrDefaultAsync(m => m.PlaylistElementId == PlaylistElementId).ConfigureAwait(false);

			// The stored clip is looked up by PlaylistElementId, not by Id, so an incoming clip
			// always replaces the one for its playlist element. With none found, the clip and all
			// its filters are inserted.
			if (dbTransportClip != null)
			{
				var newStopsFilters = new List<TransportClipStopFilter>();
				// A stored stop filter whose StopKey no incoming filter has is marked for
				// deletion. An empty incoming set therefore deletes every stored stop filter.
				foreach (var stopFilter in dbTransportClip.TransportClipStopFilters.Where(db => !TransportClipStopFilters.Any(i => i.StopKey == db.StopKey)))
				{
					stopFilter.EntityState = EntityState.Deleted;
					changes.Add(stopFilter);
					newStopsFilters.Add(stopFilter);
				}

				var newRouteFilters = new List<TransportClipRouteFilter>();
				// Route filters match only when RouteId, DirectionId and FilterType all agree, and
				// a null DirectionId matches another null. Changing only FilterType counts as one
				// removed filter and one new one.
				foreach (var filter in dbTransportClip.TransportClipRouteFilters.Where(db => !TransportClipRouteFilters.Any(l => l.RouteId == db.RouteId && l.DirectionId == db.DirectionId && l.FilterType == db.FilterType)))
				{
					filter.EntityState = EntityState.Deleted;
					changes.Add(filter);
					newRouteFilters.Add(filter);
				}

				// The clip takes the stored Id so it is saved as an update of the existing row
				// rather than as a new one.
				context.Detach(this);
				Id = dbTransportClip.Id;
				EntityState = EntityState.Modified;
				changes.Add(this);
				//Recorremos los que llegaron, y nos fijamos que cambios hacer
				foreach (var stopFilter in TransportClipStopFilters.ToList())
				{
					// An incoming stop filter with no stored StopKey match is inserted. Two
					// incoming filters with the same new StopKey are both inserted.
					if (!dbTransportClip.TransportClipStopFilters.Any(db => db.StopKey == stopFilter.StopKey))
					{
						stopFilter.EntityState = EntityState.Added;
						changes.Add(stopFilter);
					}
					else if (!newStopsFilters.Contains(stopFilter) && stopFilter.EntityState != EntityState.Deleted)
					{
						// A filter that matches a stored one already exists, so it is detached and
						// not written again.
						context.Entry(stopFilter).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
					}
				}

				// ToList walks a fixed copy of the collection while the state of its entries
				// changes.
				foreach (var filter in TransportClipRouteFilters.ToList())
				{
					if (!dbTransportClip.TransportClipRouteFilters.Any(db => db.RouteId == filter.RouteId && db.DirectionId == filter.DirectionId && db.FilterType == filter.FilterType))
					{
						filter.EntityState = EntityState.Added;
						changes.Add(filter);
					}
					else if (!newRouteFilters.Any(r => r.RouteId == filter.RouteId && r.DirectionId == filter.DirectionId && r.FilterType == filter.FilterType) && filter.EntityState != EntityState.Deleted)
					{
						// A route filter equal to a stored one on all three fields is detached and
						// left as it is.
						context.Entry(filter).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
					}
				}
			}
			else
			{
				//No traemos nada de la base con esos ids
				EntityState = EntityState.Added;
				// No clip is stored for this PlaylistElementId, so the clip and every incoming
				// filter are queued as inserts.
				changes.Add(this);
				foreach (var stopFilter in TransportClipStopFilters)
				{
					stopFilter.EntityState = EntityState.Added;
					changes.Add(stopFilter);
				}

				foreach (var filter in TransportClipRouteFilters)
				{
					filter.EntityState = EntityState.Added;
					changes.Add(filter);
				}
			}
		} 
		#endregion
	}

	/// <summary>
	/// Clase que contiene los filtros de ruta
	/// </summary>
	public class TransportClipRouteFilter : NorleTroEntity
	{
		/// <summary>
		/// Id del clip
		/// </summary>
		public long TransportClipId { get; set; }

		/// <summary>
		/// Id de la ruta
		/// </summary>
		[Required]
		[StringLength(255)]
		public string RouteId { get; set; }

		/// <summary>
		/// Id de la dirección del filtro
		/// </summary>
		public byte? DirectionId { get; set; }

		/// <summary>
		/// nombre de la dirección, esta propiedad es calculada para agregar la descripción al single y asi poder filtrar
		/// </summary>
		public string DirectionName { get; set; }

		/// <summary>
		/// Define si este filtro es para mostrar o para ocultar
		/// </summary>
		public byte FilterType { get; set; }

		/// <summary>
		/// Clip de transporte
		/// </summary>
		[RelatedEntity(RelationType.Requirement, "TransportClipId")]
		public TransportClip TransportClip { get; set; }
	}

	/// <summary>
	/// Clase que contiene los filtros de stop
	/// </summary>
    public class TransportClipStopFilter : NorleTroEntity
    {
		/// <summary>
		/// Id del clip
		/// </summary>
		public long TransportClipId { get; set; }

		/// <summary>
		/// Clave del stop
		/// </summary>
		public string StopKey { get; set; }

		/// <summary>
		/// Clip de transporte
		/// </summary>
		[RelatedEntity(RelationType.Requirement, "TransportClipId")]
		public TransportClip TransportClip { get; set; }
    }
}
