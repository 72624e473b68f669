/*
 * Manages meeting rooms: it loads a room with the resource types it offers and saves the room and
 * that list together in one transaction. A room is deleted outright, or only marked de baja when
 * reservations or preferences refer to it. The static methods list rooms filtered in SQL and
 * ordered by a property name, list a building's active rooms, or reduce a given country list to
 * countries with active rooms.
 */
using System.Collections.Generic;
using System.Linq;
using Npgsql;
using RALVAVEX.GRSalas.BC.Util;
using RALVAVEX.GRSalas.BC.WSRalvavexBuscador;

namespace RALVAVEX.GRSalas.BC
{
    /// <summary>Sala de reuniones de un edificio.</summary>
    public class SALA
    {
        #region Propiedades

        public int ID_SALA { get; set; }
        public string DESC_SALA { get; set; }
        public int ID_EDIFICIO { get; set; }

        /// <summary>"N" normal, "F" formación, "E" especial.</summary>
        public string TIPO_SALA { get; set; }
        public bool VIDEO { get; set; }
        public bool AUDIOVISUAL { get; set; }

        /// <summary>Correo de quien aprueba las reservas de la sala.</summary>
        public string EMAIL_RESPONSABLE { get; set; }
        public bool BAJA { get; set; }

        /// <summary>Identificadores de los tipos de recurso que ofrece la sala (nunca null).</summary>
        public List<int> TIPOS_RECURSO { get; set; }

        #endregion

        #region Constructores

        /// <summary>Sala nueva.</summary>
        public SALA()
        {
            // New rooms start as type N with no resource types; the id constructor chains here, so
            // those defaults stand when no row is found.
            TIPO_SALA = "N";
            TIPOS_RECURSO = new List<int>();
        }

        /// <summary>Carga la sala con ese identificador y sus tipos de recurso.</summary>
        public SALA(int id) : this()
        {
            // If no row matches, the properties keep their defaults and ID_SALA stays 0, so
            // Guardar would insert instead of update.
            BaseDatos.Recorrer("SELECT * FROM sala WHERE id_sala = @p0", r =>
            {
                ID_SALA = (int)r["id_sala"];
                DESC_SALA = (string)r["desc_sala"];
                ID_EDIFICIO = (int)r["id_edificio"];
                TIPO_SALA = (string)r["tipo_sala"];
                VIDEO = (bool)r["video"];
                AUDIOVISUAL = (bool)r["audiovisual"];
                EMAIL_RESPONSABLE = BaseDatos.Valor<string>(r, "email_responsable");
                BAJA = (bool)r["baja"];
            }, id);
            // The resource types are read in a second query and replace the empty list set by the
            // default constructor.
            TIPOS_RECURSO = BaseDatos.Leer("SELECT id_tipo_recurso FROM sala_tipo_recurso WHERE id_sala = @p0", r => (int)r["id_tipo_recurso"], id);
        }

        #endregion

        #region Guardar y borrar

        /// <summary>Inserta (ID_SALA 0) o actualiza la sala y sustituye sus tipos de recurso.</summary>
        public void Guardar()
        {
            List<string> errores = new List<string>();
            if (string.IsNullOrWhiteSpace(DESC_SALA)) errores.Add("El nombre de la sala es obligatorio.");
            if (ID_EDIFICIO <= 0) errores.Add("Debe seleccionar un edificio.");
            BaseDatos.Comprobar(errores);

            // One value array serves both statements: the INSERT names only @p0 to @p6, and
            // ID_SALA at position 7 is used only by the UPDATE's WHERE. DESC_SALA is non-blank
            // here because Comprobar has already thrown otherwise.
            object[] valores = { DESC_SALA.Trim(), ID_EDIFICIO, TIPO_SALA, BAJA, VIDEO, AUDIOVISUAL, EMAIL_RESPONSABLE, ID_SALA };
            int idSala = ID_SALA;
            using (NpgsqlConnection conexion = BaseDatos.Abrir())
            using (NpgsqlTransaction transaccion = conexion.BeginTransaction())
            {
                if (ID_SALA == 0)
                {
                    idSala = (int)BaseDatos.Escalar(conexion, "INSERT INTO sala (desc_sala, id_edificio, tipo_sala, baja, video, audiovisual, " +
                        "email_responsable) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6) RETURNING id_sala", valores);
                }
                else
                {
                    BaseDatos.Ejecutar(conexion, "UPDATE sala SET desc_sala = @p0, id_edificio = @p1, tipo_sala = @p2, baja = @p3, video = @p4, " +
                        "audiovisual = @p5, email_responsable = @p6 WHERE id_sala = @p7", valores);
                }
                // The resource types are replaced rather than merged: all rows of the room are
                // deleted and one row is inserted per list entry, in the same transaction as the
                // room row. For a new room, the delete matches nothing.
                BaseDatos.Ejecutar(conexion, "DELETE FROM sala_tipo_recurso WHERE id_sala = @p0", idSala);
                foreach (int idTipoRecurso in TIPOS_RECURSO)
                {
                    BaseDatos.Ejecutar(conexion, "INSERT INTO sala_tipo_recurso (id_sala, id_tipo_recurso) VALUES (@p0, @p1)", idSala, idTipoRecurso);
                }
                transaccion.Commit();
                // Assigned only after Commit, so a failed insert leaves ID_SALA at 0.
                ID_SALA = idSala;
            }
        }

        /// <summary>Con relaciones, da de baja la sala; sin ellas, la borra con sus tipos de recurso.</summary>
        public void Borrar()
        {
            // A room referenced by a reservation or a preference is only flagged de baja, so those
            // rows keep their room; otherwise the room is removed.
            if (ExisteRelaciones())
            {
                BaseDatos.Ejecutar("UPDATE sala SET baja = true WHERE id_sala = @p0", ID_SALA);
                BAJA = true;
            }
            else
            {
                // Both statements run in one command and share @p0; the resource-type rows are
                // deleted before the room row.
                BaseDatos.Ejecutar("DELETE FROM sala_tipo_recurso WHERE id_sala = @p0; DELETE FROM sala WHERE id_sala = @p0", ID_SALA);
            }
        }

        /// <summary>True si hay reservas de la sala o preferencias que la nombran.</summary>
        public bool ExisteRelaciones()
        {
            // Existe wraps this in SELECT EXISTS, so the UNION ALL only has to yield one row from
            // either table.
            return BaseDatos.Existe("SELECT 1 FROM reserva WHERE id_sala = @p0 UNION ALL " +
                "SELECT 1 FROM preferencias WHERE id_sala = @p0", ID_SALA);
        }

        #endregion

        #region Listados

        /// <summary>Salas filtradas: nombre contenido; país, edificio, tipo de sala y tipo de recurso si se dan;
        /// con vídeo / audiovisual si se piden. Ordenadas por <paramref name="ordenadoPor"/>.</summary>
        public static IQueryable Listar(string nombre, int? idPais, int? idEdificio, char? tipoSala, int? idTipoRecurso,
            bool baja, bool? video, bool? audio, string ordenadoPor)
        {
            // Each optional filter is written as (@pN IS NULL OR ...), so a null argument disables
            // it; the casts give PostgreSQL a type for those parameters when they are null.
            // Contiene turns a null or empty name into a pattern that matches every room. baja is
            // an exact match. video and audio are sent as video == true and audio == true, so null
            // and false both leave that filter off, and a tipoSala of 'F' is sent as "F".
            List<FilaSala> filas = BaseDatos.Leer(
                "SELECT s.*, e.desc_edificio, e.id_pais FROM sala s JOIN edificio e ON e.id_edificio = s.id_edificio " +
                "WHERE s.baja = @p0 AND s.desc_sala ILIKE @p1 AND (@p2::int IS NULL OR e.id_pais = @p2::int) " +
                "AND (@p3::int IS NULL OR s.id_edificio = @p3::int) AND (@p4::text IS NULL OR s.tipo_sala = @p4::text) " +
                "AND (@p5::int IS NULL OR EXISTS (SELECT 1 FROM sala_tipo_recurso r WHERE r.id_sala = s.id_sala " +
                "AND r.id_tipo_recurso = @p5::int)) AND (NOT @p6 OR s.video) AND (NOT @p7 OR s.audiovisual) ORDER BY s.desc_sala",
                r => new FilaSala
                {
                    Codigo = (int)r["id_sala"],
                    Descripcion = (string)r["desc_sala"],
                    Edificio = (string)r["desc_edificio"],
                    IdPais = (int)r["id_pais"],
                    TipoSala = (string)r["tipo_sala"],
                    Video = (bool)r["video"],
                    Audiovisual = (bool)r["audiovisual"],
                    Baja = (bool)r["baja"]
                },
                baja, BaseDatos.Contiene(nombre), idPais, idEdificio, tipoSala.HasValue ? tipoSala.ToString() : null, idTipoRecurso,
                video == true, audio == true);
            // The SQL order by name is kept when ordenadoPor is blank; otherwise the rows are
            // reordered in memory by a FilaSala property name.
            return BaseDatos.Ordenar(filas, ordenadoPor);
        }

        /// <summary>Salas (no de baja) de un edificio, por nombre.</summary>
        public static List<SALA> ListarSalasEdificio(int idEdificio)
        {
            // Only ID_SALA and DESC_SALA are filled; the other properties keep the defaults of the
            // parameterless constructor, such as TIPO_SALA N and an empty TIPOS_RECURSO.
            return BaseDatos.Leer("SELECT id_sala, desc_sala FROM sala WHERE id_edificio = @p0 AND NOT baja ORDER BY desc_sala",
                r => new SALA { ID_SALA = (int)r["id_sala"], DESC_SALA = (string)r["desc_sala"] }, idEdificio);
        }

        /// <summary>Los países dados que tienen salas (no de baja, en edificios no de baja); null si no se dan.</summary>
        public static List<WsPais> ListarPaisesConSalas(WsPais[] paises)
        {
            // A null array gives null rather than an empty list.
            if (paises == null)
            {
                return null;
            }
            // One query collects the countries with at least one room not de baja in a building
            // not de baja; the given countries are then filtered in memory, keeping their order.
            List<int> conSalas = BaseDatos.Leer("SELECT DISTINCT e.id_pais FROM sala s JOIN edificio e ON e.id_edificio = s.id_edificio " +
                "WHERE NOT s.baja AND NOT e.baja", r => (int)r["id_pais"]);
            return paises.Where(p => conSalas.Contains(p.ID_PAIS)).ToList();
        }

        #endregion
    }

    /// <summary>Fila del listado de salas.</summary>
    public class FilaSala
    {
        public int Codigo { get; set; }
        public string Descripcion { get; set; }
        public string Edificio { get; set; }
        public int IdPais { get; set; }
        public string TipoSala { get; set; }
        public bool Video { get; set; }
        public bool Audiovisual { get; set; }
        public bool Baja { get; set; }
    }
}
