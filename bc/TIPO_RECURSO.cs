using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Npgsql;
using RALVAVEX.GRSalas.BC.Util;

namespace RALVAVEX.GRSalas.BC
{
    /// <summary>Tipo de recurso de una sala (proyector, catering...) con su descripción en cada idioma.</summary>
    public class TIPO_RECURSO
    {
        #region Propiedades

        public int ID_TIPO_RECURSO { get; set; }
        public string DESC_TIPO_RECURSO { get; set; }
        public bool BAJA { get; set; }

        /// <summary>Descripciones por idioma (nunca null).</summary>
        public List<TIPO_RECURSO_IDIOMA> TIPO_RECURSO_IDIOMA { get; set; }

        #endregion

        #region Constructores

        /// <summary>Tipo de recurso nuevo.</summary>
        public TIPO_RECURSO()
        {
            TIPO_RECURSO_IDIOMA = new List<TIPO_RECURSO_IDIOMA>();
        }

        /// <summary>Carga el tipo de recurso y sus descripciones (por ID_IDIOMA, con su IDIOMA).</summary>
        public TIPO_RECURSO(int id) : this()
        {
            BaseDatos.Recorrer("SELECT * FROM tipo_recurso WHERE id_tipo_recurso = @p0", r =>
            {
                ID_TIPO_RECURSO = (int)r["id_tipo_recurso"];
                DESC_TIPO_RECURSO = (string)r["desc_tipo_recurso"];
                BAJA = (bool)r["baja"];
            }, id);
            // Ordered by language id. Each entry gets its IDIOMA from the cultura and desc_idioma
            // columns of the same row.
            TIPO_RECURSO_IDIOMA = BaseDatos.Leer("SELECT t.*, i.cultura, i.desc_idioma FROM tipo_recurso_idioma t " +
                "JOIN idioma i ON i.id_idioma = t.id_idioma WHERE t.id_tipo_recurso = @p0 ORDER BY t.id_idioma",
                r => new TIPO_RECURSO_IDIOMA
                {
                    ID_TIPO_RECURSO = (int)r["id_tipo_recurso"],
                    ID_IDIOMA = (int)r["id_idioma"],
                    DESC_TIPO_RECURSO = (string)r["desc_tipo_recurso"],
                    IDIOMA = IDIOMA.Llenar(r)
                }, id);
        }

        #endregion

        #region Guardar y borrar

        /// <summary>Inserta (ID 0) o actualiza el tipo y sustituye sus descripciones (las vacías no se guardan).</summary>
        public void Guardar()
        {
            List<string> errores = new List<string>();
            if (string.IsNullOrWhiteSpace(DESC_TIPO_RECURSO)) errores.Add("La descripción del tipo de recurso es obligatoria.");
            BaseDatos.Comprobar(errores);

            int idTipoRecurso = ID_TIPO_RECURSO;
            using (NpgsqlConnection conexion = BaseDatos.Abrir())
            using (NpgsqlTransaction transaccion = conexion.BeginTransaction())
            {
                if (ID_TIPO_RECURSO == 0)
                {
                    idTipoRecurso = (int)BaseDatos.Escalar(conexion, "INSERT INTO tipo_recurso (desc_tipo_recurso, baja) " +
                        "VALUES (@p0, @p1) RETURNING id_tipo_recurso", DESC_TIPO_RECURSO.Trim(), BAJA);
                }
                else
                {
                    BaseDatos.Ejecutar(conexion, "UPDATE tipo_recurso SET desc_tipo_recurso = @p0, baja = @p1 WHERE id_tipo_recurso = @p2",
                        DESC_TIPO_RECURSO.Trim(), BAJA, ID_TIPO_RECURSO);
                }
                // The descriptions are replaced as a whole inside the transaction: all rows for
                // the type are deleted, then the non-blank ones are inserted again.
                BaseDatos.Ejecutar(conexion, "DELETE FROM tipo_recurso_idioma WHERE id_tipo_recurso = @p0", idTipoRecurso);
                foreach (TIPO_RECURSO_IDIOMA descripcion in TIPO_RECURSO_IDIOMA)
                {
                    // Set on every entry, blank ones included, so after saving a new type all its
                    // entries carry the new id.
                    descripcion.ID_TIPO_RECURSO = idTipoRecurso;
                    // A blank description is not stored, so clearing a language's text removes it,
                    // and Consultar then shows the general description for that language.
                    if (!string.IsNullOrWhiteSpace(descripcion.DESC_TIPO_RECURSO))
                    {
                        BaseDatos.Ejecutar(conexion, "INSERT INTO tipo_recurso_idioma (id_tipo_recurso, id_idioma, desc_tipo_recurso) " +
                            "VALUES (@p0, @p1, @p2)", idTipoRecurso, descripcion.ID_IDIOMA, descripcion.DESC_TIPO_RECURSO.Trim());
                    }
                }
                transaccion.Commit();
                ID_TIPO_RECURSO = idTipoRecurso;
            }
        }

        /// <summary>Con relaciones, da de baja el tipo; sin ellas, lo borra con sus descripciones.</summary>
        public void Borrar()
        {
            // A type used by a room or by a reservation request is only flagged BAJA, so those
            // references stay valid.
            if (ExisteRelacion())
            {
                BaseDatos.Ejecutar("UPDATE tipo_recurso SET baja = true WHERE id_tipo_recurso = @p0", ID_TIPO_RECURSO);
                BAJA = true;
            }
            else
            {
                BaseDatos.Ejecutar("DELETE FROM tipo_recurso WHERE id_tipo_recurso = @p0", ID_TIPO_RECURSO);
            }
        }

        /// <summary>True si alguna sala o petición de recurso de una reserva usa este tipo.</summary>
        public bool ExisteRelacion()
        {
            return BaseDatos.Existe("SELECT 1 FROM sala_tipo_recurso WHERE id_tipo_recurso = @p0 UNION ALL " +
                "SELECT 1 FROM reserva_repeticion_tipo_recurso WHERE id_tipo_recurso = @p0", ID_TIPO_RECURSO);
        }

        #endregion

        #region Listados

        /// <summary>Tipos con BAJA = baja cuya descripción en el idioma dado (si no, la general) contiene el texto.</summary>
        public static IQueryable Listar(string descripcion, bool baja, int idIdioma, string ordenadoPor)
        {
            // Ordenar sorts again the rows already ordered by description.
            return BaseDatos.Ordenar(Consultar(descripcion, baja, idIdioma, r => new FilaTipoRecurso
            {
                Codigo = (int)r["id_tipo_recurso"],
                Descripcion = (string)r["descripcion"],
                Baja = (bool)r["baja"]
            }), ordenadoPor);
        }

        /// <summary>Tipos no de baja con su descripción en el idioma dado (si no, la general), por descripción.</summary>
        public static List<ElementoLista> Listar_LeftJoin(int idIdioma)
        {
            // Only active types (baja false).
            return Consultar(null, false, idIdioma, r => new ElementoLista
            {
                Codigo = (int)r["id_tipo_recurso"],
                Descripcion = (string)r["descripcion"]
            });
        }

        private static List<T> Consultar<T>(string descripcion, bool baja, int idIdioma, Func<IDataRecord, T> crear)
        {
            // The language is matched in the LEFT JOIN condition, not in WHERE, so a type with no
            // text in that language still appears, and coalesce gives it the general description.
            // The outer query lets baja and ILIKE test the chosen description.
            return BaseDatos.Leer("SELECT * FROM (SELECT t.id_tipo_recurso, t.baja, coalesce(i.desc_tipo_recurso, t.desc_tipo_recurso) " +
                "AS descripcion FROM tipo_recurso t LEFT JOIN tipo_recurso_idioma i ON i.id_tipo_recurso = t.id_tipo_recurso " +
                "AND i.id_idioma = @p0) x WHERE baja = @p1 AND descripcion ILIKE @p2 ORDER BY descripcion",
                crear, idIdioma, baja, BaseDatos.Contiene(descripcion));
        }

        #endregion
    }

    /// <summary>Descripción de un tipo de recurso en un idioma.</summary>
    public class TIPO_RECURSO_IDIOMA
    {
        public int ID_TIPO_RECURSO { get; set; }
        public int ID_IDIOMA { get; set; }
        public string DESC_TIPO_RECURSO { get; set; }
        public IDIOMA IDIOMA { get; set; }
    }

    /// <summary>Fila del listado de tipos de recurso.</summary>
    public class FilaTipoRecurso
    {
        public int Codigo { get; set; }
        public string Descripcion { get; set; }
        public bool Baja { get; set; }
    }
}
