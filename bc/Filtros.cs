namespace RALVAVEX.GRSalas.BC
{
    /// <summary>Filtro de búsqueda guardado en sesión: orden y página del listado.</summary>
    public class Filtro
    {
        /// <summary>Propiedad por la que se ordena.</summary>
        public string OrderColumn { get; set; }

        /// <summary>" asc" o " desc".</summary>
        public string OrderDirection { get; set; }

        /// <summary>Página del listado.</summary>
        public int PageIndex { get; set; }
    }

    /// <summary>Filtro de la búsqueda de edificios.</summary>
    public class FiltroEdificio : Filtro
    {
        /// <summary>
        /// BuscarEdificio always sets NOMBRE and BAJA when saving, and reads BAJA back with .Value,
        /// so a saved building filter carries both.
        /// </summary>
        public string NOMBRE { get; set; }
        public bool? BAJA { get; set; }
        /// <summary>
        /// Null means any country. The page stores null when the dropdown holds its empty value.
        /// </summary>
        public int? ID_PAIS { get; set; }
        public int? ID_ZONA_HORARIA { get; set; }
    }

    /// <summary>Filtro de la búsqueda de salas.</summary>
    public class FiltroSala : Filtro
    {
        public string NOMBRE_SALA { get; set; }
        public int? ID_PAIS { get; set; }
        public int? ID_EDIFICIO { get; set; }
        public int? ID_TIPO_RECURSO { get; set; }
        public string ID_TIPO_SALA { get; set; }
        public string ID_VIDEO_AUDIOVISUAL { get; set; }
        /// <summary>
        /// A plain bool, unlike the nullable BAJA of the other filters, so a saved room filter
        /// always holds a value.
        /// </summary>
        public bool BAJA { get; set; }
    }

    /// <summary>Filtro de la búsqueda de usuarios administradores.</summary>
    public class FiltroUsuario : Filtro
    {
        public string NOMBRE { get; set; }
        public string APELLIDOS { get; set; }
        public string EMAIL { get; set; }
        public bool? ACTIVO { get; set; }
    }

    /// <summary>Filtro de la búsqueda de tipos de recurso.</summary>
    public class FiltroTipoRecurso : Filtro
    {
        public string DESCRIPCION { get; set; }
        public bool? BAJA { get; set; }
    }
}
