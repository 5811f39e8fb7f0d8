namespace Calvora.DAL.Entities
{
    using System;
    using Calvora.Common;

    /// <summary>
    ///     Representa los datos que se registran constantemente de las condiciones del entorno de cada Digital Signage PTVC
    /// </summary>
    public class DisplayConfigCzledcurrentValues : NorleTroEntity
    {
        #region  Properties

        /// <summary>
        ///     Display's Id
        /// </summary>
        public long DisplayId { get; set; }

        /// <summary>
        ///     Internal temperature for display
        /// </summary>
        public int? InternalTemperature { get; set; }

        /// <summary>
        ///     External temperature for display
        /// </summary>
        public int? ExternalTemperature { get; set; }

        /// <summary>
        ///     Humidity
        /// </summary>
        public int? Humidity { get; set; }

        /// <summary>
        ///     Brightness
        /// </summary>
        public int? Brightness { get; set; }

        /// <summary>
        ///     Date of creation.
        /// </summary>
        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }

        /// <summary>
        ///     Date of last modification.
        /// </summary>
        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }

        /// <summary>
        ///     Checking for communication
        /// </summary>
        public byte? StatusChecked { get; set; }

        /// <summary>
        ///     Operation status
        /// </summary>
        public byte? OperationStatus { get; set; }

        /// <summary>
        ///     Player display
        /// </summary>
        [RelatedEntity(RelationType.Parent, nameof(DisplayId), false, false)]
        public PlayerDisplay Display { get; set; }

        #endregion
    }
}
