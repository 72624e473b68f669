/*
 * Loads, validates, saves and lists building rows in the edificio table through the shared
 * BaseDatos helpers. The id constructor and the listing query fill an instance through the same
 * Llenar mapping. Guardar inserts when ID_EDIFICIO is 0 and stores the generated key back;
 * otherwise it updates. Borrar first asks ExisteRelaciones, and when rooms or preferences point at
 * the building it only sets BAJA instead of deleting. Both listings share one filtered query and
 * differ only in how each row becomes an object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RALVAVEX.GRSalas.BC.Util;

namespace RALVAVEX.GRSalas.BC
{
    /// <summary>Edificio con salas.</summary>
    public class EDIFICIO
    {
        #region Propiedades

        /// <summary>
        /// Zero marks a building not yet stored; Guardar then inserts it and replaces the zero with
        /// the key returned by the database.
        /// </summary>
        public int ID_EDIFICIO { get; set; }
        public string DESC_EDIFICIO { get; set; }
        public string DIRECCION { get; set; }
        /// <summary>
        /// Soft-delete flag set by Borrar; both listings return only rows whose flag equals the
        /// value requested.
        /// </summary>
        public bool BAJA { get; set; }
        public int? REPETICION_DIAS { get; set; }
        public int? REPETICION_VECES { get; set; }
        public int ID_PAIS { get; set; }
        public int ID_TIME_ZONE { get; set; }

        #endregion

        #region Constructores

        /// <summary>Edificio nuevo.</summary>
        public EDIFICIO()
        {
        }

        /// <summary>Carga el edificio con ese identificador.</summary>
        public EDIFICIO(int id)
        {
            // With no matching row the callback never runs, so every property keeps its default
            // and ID_EDIFICIO stays 0, which a later Guardar would treat as a new building.
            BaseDatos.Recorrer("SELECT * FROM edificio WHERE id_edificio = @p0", Llenar, id);
        }

        private void Llenar(IDataRecord r)
        {
            // Columns read with direct casts are treated as required and throw on NULL; nullable
            // columns go through BaseDatos.Valor, which yields null instead.
            ID_EDIFICIO = (int)r["id_edificio"];
            DESC_EDIFICIO = (string)r["desc_edificio"];
            DIRECCION = BaseDatos.Valor<string>(r, "direccion");
            BAJA = (bool)r["baja"];
            REPETICION_DIAS = BaseDatos.Valor<int?>(r, "repeticion_dias");
            REPETICION_VECES = BaseDatos.Valor<int?>(r, "repeticion_veces");
            ID_PAIS = (int)r["id_pais"];
            ID_TIME_ZONE = (int)r["id_time_zone"];
        }

        #endregion

        #region Guardar y borrar

        /// <summary>Inserta (ID_EDIFICIO 0) o actualiza el edificio.</summary>
        public void Guardar()
        {
            List<string> errores = new List<string>();
            if (string.IsNullOrWhiteSpace(DESC_EDIFICIO)) errores.Add("El nombre del edificio es obligatorio.");
            if (ID_PAIS <= 0) errores.Add("Debe seleccionar un país.");
            if (ID_TIME_ZONE <= 0) errores.Add("Debe seleccionar una zona horaria.");
            // A null value compares as false here, so leaving a repetition empty passes; only a
            // negative such as -1 fails.
            if (REPETICION_DIAS < 0 || REPETICION_VECES < 0) errores.Add("Los valores de repetición no pueden ser negativos.");
            BaseDatos.Comprobar(errores);

            // Trim is reached only after validation has rejected blank names, so DESC_EDIFICIO is
            // not null here; the same array feeds both statements, and the insert simply never
            // references @p7.
            object[] valores = { DESC_EDIFICIO.Trim(), DIRECCION, BAJA, REPETICION_DIAS, REPETICION_VECES, ID_PAIS, ID_TIME_ZONE, ID_EDIFICIO };
            if (ID_EDIFICIO == 0)
            {
                ID_EDIFICIO = (int)BaseDatos.Escalar("INSERT INTO edificio (desc_edificio, direccion, baja, repeticion_dias, " +
                    "repeticion_veces, id_pais, id_time_zone) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6) RETURNING id_edificio", valores);
            }
            else
            {
                BaseDatos.Ejecutar("UPDATE edificio SET desc_edificio = @p0, direccion = @p1, baja = @p2, repeticion_dias = @p3, " +
                    "repeticion_veces = @p4, id_pais = @p5, id_time_zone = @p6 WHERE id_edificio = @p7", valores);
            }
        }

        /// <summary>Con relaciones, da de baja el edificio; sin ellas, lo borra.</summary>
        public void Borrar()
        {
            // Rooms or preferences that still reference the building would be left pointing at
            // nothing, so in that case the row is kept and marked inactive.
            if (ExisteRelaciones())
            {
                BaseDatos.Ejecutar("UPDATE edificio SET baja = true WHERE id_edificio = @p0", ID_EDIFICIO);
                BAJA = true;
            }
            else
            {
                BaseDatos.Ejecutar("DELETE FROM edificio WHERE id_edificio = @p0", ID_EDIFICIO);
            }
        }

        /// <summary>True si hay salas en el edificio o preferencias que lo nombran.</summary>
        public bool ExisteRelaciones()
        {
            // The same @p0 appears in both branches; one value is enough because BaseDatos binds
            // parameters by name, and Existe wraps this query in SELECT EXISTS.
            return BaseDatos.Existe("SELECT 1 FROM sala WHERE id_edificio = @p0 UNION ALL " +
                "SELECT 1 FROM preferencias WHERE id_edificio = @p0", ID_EDIFICIO);
        }

        #endregion

        #region Listados

        /// <summary>Edificios filtrados (nombre contenido; país y zona si se dan), ordenados por <paramref name="ordenadoPor"/>.</summary>
        public static IQueryable Listar(string nombre, bool baja, int? idPais, int? idZonaHoraria, string ordenadoPor)
        {
            // The query already sorts by name; Ordenar re-sorts only when ordenadoPor is not
            // blank.
            List<FilaEdificio> filas = Consultar(nombre, baja, idPais, idZonaHoraria, r => new FilaEdificio
            {
                Codigo = (int)r["id_edificio"],
                Descripcion = (string)r["desc_edificio"],
                Direccion = BaseDatos.Valor<string>(r, "direccion"),
                IdPais = (int)r["id_pais"],
                ZonaHoraria = (string)r["desc_time_zone"],
                Baja = (bool)r["baja"]
            });
            return BaseDatos.Ordenar(filas, ordenadoPor);
        }

        /// <summary>Edificios filtrados como en Listar, por nombre.</summary>
        public static List<EDIFICIO> ListarEdificios(string nombre, bool baja, int? idPais, int? idZona)
        {
            return Consultar(nombre, baja, idPais, idZona, r =>
            {
                EDIFICIO e = new EDIFICIO();
                // Llenar ignores the extra desc_time_zone column that the join adds to each row.
                e.Llenar(r);
                return e;
            });
        }

        private static List<T> Consultar<T>(string nombre, bool baja, int? idPais, int? idZona, Func<IDataRecord, T> crear)
        {
            // A null idPais or idZona is sent as NULL, making its IS NULL test true and dropping
            // that filter; the name goes through Contiene, so " Sur " becomes %Sur% and null
            // becomes %%, matching every name.
            return BaseDatos.Leer("SELECT e.*, t.desc_time_zone FROM edificio e JOIN time_zone t ON t.id_time_zone = e.id_time_zone " +
                "WHERE e.baja = @p0 AND e.desc_edificio ILIKE @p1 AND (@p2::int IS NULL OR e.id_pais = @p2::int) " +
                "AND (@p3::int IS NULL OR e.id_time_zone = @p3::int) ORDER BY e.desc_edificio",
                crear, baja, BaseDatos.Contiene(nombre), idPais, idZona);
        }

        #endregion
    }

    /// <summary>Fila del listado de edificios.</summary>
    public class FilaEdificio
    {
        public int Codigo { get; set; }
        public string Descripcion { get; set; }
        public string Direccion { get; set; }
        public int IdPais { get; set; }
        /// <summary>
        /// Holds the zone description from the joined time_zone row, not its identifier.
        /// </summary>
        public string ZonaHoraria { get; set; }
        public bool Baja { get; set; }
    }
}
