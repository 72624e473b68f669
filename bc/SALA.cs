using System.Collections.Generic;
using System.Linq;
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

        #endregion

        #region Listados

        /// <summary>Salas filtradas: nombre contenido; país, edificio, tipo de sala y tipo de recurso si se dan;
        /// con vídeo / audiovisual si se piden. Ordenadas por <paramref name="ordenadoPor"/>.</summary>
        public static IQueryable Listar(string nombre, int? idPais, int? idEdificio, char? tipoSala, int? idTipoRecurso,
            bool baja, bool? video, bool? audio, string ordenadoPor)
        {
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
            return BaseDatos.Ordenar(filas, ordenadoPor);
        }

        /// <summary>Salas (no de baja) de un edificio, por nombre.</summary>
        public static List<SALA> ListarSalasEdificio(int idEdificio)
        {
            return BaseDatos.Leer("SELECT id_sala, desc_sala FROM sala WHERE id_edificio = @p0 AND NOT baja ORDER BY desc_sala",
                r => new SALA { ID_SALA = (int)r["id_sala"], DESC_SALA = (string)r["desc_sala"] }, idEdificio);
        }

        /// <summary>Los países dados que tienen salas (no de baja, en edificios no de baja); null si no se dan.</summary>
        public static List<WsPais> ListarPaisesConSalas(WsPais[] paises)
        {
            if (paises == null)
            {
                return null;
            }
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
