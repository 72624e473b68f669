/*
 * Reads the time_zone table ordered by id, either as TIME_ZONE objects or converted into drop-down
 * items with a code and a description.
 */
using System.Collections.Generic;
using System.Linq;
using RALVAVEX.GRSalas.BC.Util;

namespace RALVAVEX.GRSalas.BC
{
    /// <summary>Zona horaria de un edificio.</summary>
    public class TIME_ZONE
    {
        #region Propiedades

        public int ID_TIME_ZONE { get; set; }
        public string DESC_TIME_ZONE { get; set; }

        #endregion

        #region Listados

        /// <summary>Zonas horarias como elementos de desplegable.</summary>
        public static List<ElementoLista> Listar()
        {
            // Built from Lista, so the items keep the id order.
            return Lista().Select(t => new ElementoLista { Codigo = t.ID_TIME_ZONE, Descripcion = t.DESC_TIME_ZONE }).ToList();
        }

        /// <summary>Zonas horarias por identificador.</summary>
        public static List<TIME_ZONE> Lista()
        {
            // Both columns are cast directly, so a NULL description throws.
            return BaseDatos.Leer("SELECT * FROM time_zone ORDER BY id_time_zone",
                r => new TIME_ZONE { ID_TIME_ZONE = (int)r["id_time_zone"], DESC_TIME_ZONE = (string)r["desc_time_zone"] });
        }

        #endregion
    }
}
