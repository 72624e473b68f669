using System.Globalization;
using System.Resources;

namespace Resources
{
    /// <summary>
    /// Textos globales del sitio (Resources/Resource.resx, incrustado como Resources.Resource.resources).
    /// </summary>
    public class Resource
    {
        #region "Gestor"

        private static ResourceManager gestor;

        /// <summary>Gestor de los recursos incrustados.</summary>
        public static ResourceManager ResourceManager
        {
            get
            {
                if (gestor == null)
                {
                    gestor = new ResourceManager("Resources.Resource", typeof(Resource).Assembly);
                }

                return gestor;
            }
        }

        /// <summary>Cultura de los textos (null: la de la petición).</summary>
        public static CultureInfo Culture { get; set; }

        private static string Texto(string clave)
        {
            return ResourceManager.GetString(clave, Culture);
        }

        #endregion

        #region "Textos"

        /// <summary>Nueva reserva</summary>
        public static string NuevaReserva { get { return Texto("NuevaReserva"); } }

        /// <summary>Las reservas seleccionadas se han aprobado.</summary>
        public static string ReservasAprobadas { get { return Texto("ReservasAprobadas"); } }

        /// <summary>Las reservas seleccionadas se han rechazado.</summary>
        public static string ReservasCanceladas { get { return Texto("ReservasCanceladas"); } }

        /// <summary>Debe seleccionar algún registro.</summary>
        public static string DebeSeleccionarAlgunRegistro { get { return Texto("DebeSeleccionarAlgunRegistro"); } }

        /// <summary>Pendiente</summary>
        public static string Pendiente { get { return Texto("Pendiente"); } }

        /// <summary>Aceptado</summary>
        public static string Aceptado { get { return Texto("Aceptado"); } }

        /// <summary>Cancelado</summary>
        public static string Cancelado { get { return Texto("Cancelado"); } }

        /// <summary>Mis reservas</summary>
        public static string MisReservas { get { return Texto("MisReservas"); } }

        /// <summary>Reservas pendientes de mis salas</summary>
        public static string MisReservasSalas { get { return Texto("MisReservasSalas"); } }

        /// <summary>Recursos que gestiono</summary>
        public static string MisReservasRecursos { get { return Texto("MisReservasRecursos"); } }

        /// <summary>Todas</summary>
        public static string Todas { get { return Texto("Todas"); } }

        /// <summary>Todos</summary>
        public static string Todos { get { return Texto("Todos"); } }

        /// <summary>Seleccione...</summary>
        public static string Seleccione { get { return Texto("Seleccione"); } }

        /// <summary>Resultado de la búsqueda</summary>
        public static string ResultadoBusqueda { get { return Texto("ResultadoBusqueda"); } }

        /// <summary>registros</summary>
        public static string Registros { get { return Texto("Registros"); } }

        /// <summary>Normal</summary>
        public static string Normal { get { return Texto("Normal"); } }

        /// <summary>Formación</summary>
        public static string Formacion { get { return Texto("Formacion"); } }

        /// <summary>Especial</summary>
        public static string Especial { get { return Texto("Especial"); } }

        /// <summary>¿Desea eliminar el tipo de recurso?</summary>
        public static string ConfirmarEliminacionRecurso { get { return Texto("ConfirmarEliminacionRecurso"); } }

        /// <summary>¿Desea eliminar el edificio?</summary>
        public static string ConfirmarEliminacionEdificio { get { return Texto("ConfirmarEliminacionEdificio"); } }

        /// <summary>El edificio tiene salas o preferencias relacionadas: se dará de baja. ¿Desea continuar?</summary>
        public static string ExistenRelacionesDeseaEliminarEdificio { get { return Texto("ExistenRelacionesDeseaEliminarEdificio"); } }

        #endregion
    }
}
