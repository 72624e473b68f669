/*
 * Test helpers that create rows for each test and read query results. Names and country ids come
 * from fresh GUIDs. Buildings and resource types are saved through their own Guardar, while rooms
 * are inserted with raw SQL. Filas turns a non-generic query into a typed list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RALVAVEX.GRSalas.BC;
using RALVAVEX.GRSalas.BC.Util;

namespace GRSalas.Tests.BC
{
    /// <summary>Filas propias de cada prueba (nombres y países únicos, para que las pruebas no choquen).</summary>
    internal static class Datos
    {
        public static string Unico(string prefijo)
        {
            // The "N" format gives 32 hex digits with no dashes, so the result is the prefix, a
            // dash and 32 characters.
            return prefijo + "-" + Guid.NewGuid().ToString("N");
        }

        /// <summary>Un país que nadie más usa.</summary>
        public static int Pais()
        {
            // Masking with 0x3FFFFFFF clears the sign bit and keeps at most 1073741823, so ids run
            // from 1000 to 1073742823. For example, a hash of -1 masks to 1073741823 and gives
            // 1073742823.
            return 1000 + (Guid.NewGuid().GetHashCode() & 0x3FFFFFFF);
        }

        public static EDIFICIO Edificio(int idPais, string nombre = null, int zona = 1)
        {
            EDIFICIO e = new EDIFICIO { DESC_EDIFICIO = nombre ?? Unico("Edificio"), ID_PAIS = idPais, ID_TIME_ZONE = zona };
            e.Guardar();
            return e;
        }

        public static int Sala(int idEdificio, string nombre, string tipo = "N", bool video = false, bool audiovisual = false,
            string responsable = null, bool baja = false)
        {
            // Inserts the room without going through SALA, so a test can set baja directly.
            // @p0..@p6 take the following arguments in order, and RETURNING yields the new
            // id_sala, which is cast to int.
            return (int)BaseDatos.Escalar("INSERT INTO sala (desc_sala, id_edificio, tipo_sala, video, audiovisual, email_responsable, baja) " +
                "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6) RETURNING id_sala", nombre, idEdificio, tipo, video, audiovisual, responsable, baja);
        }

        public static TIPO_RECURSO TipoRecurso(string descripcion)
        {
            TIPO_RECURSO t = new TIPO_RECURSO { DESC_TIPO_RECURSO = descripcion };
            t.Guardar();
            return t;
        }

        public static List<T> Filas<T>(IQueryable consulta)
        {
            // T must match the row type the query produces.
            return consulta.Cast<T>().ToList();
        }
    }
}
