/*
 * Holds one person's preferred building, room, time zone and language, read and saved as a single
 * preferencias row keyed by email. Each reference is kept both as an object and as a nullable id.
 * The object setters keep the id in step, but setting an id directly leaves the object untouched.
 * Loading joins the room, zone and language descriptions into the same row, while the building is
 * fetched with its own query. Guardar writes everything with one upsert.
 */
using System.Collections.Generic;
using RALVAVEX.GRSalas.BC.Util;

namespace RALVAVEX.GRSalas.BC
{
    /// <summary>Preferencias de una persona: edificio (obligatorio), sala, zona horaria e idioma.</summary>
    public class PREFERENCIAS
    {
        #region Propiedades

        /// <summary>
        /// Backing fields for the navigation properties; only their setters write them.
        /// </summary>
        private EDIFICIO edificio;
        private SALA sala;
        private TIME_ZONE zona;
        private IDIOMA idioma;

        public string EMAIL_USUARIO { get; set; }
        public int? ID_EDIFICIO { get; set; }
        public int? ID_SALA { get; set; }
        public int? ID_TIME_ZONE { get; set; }
        public int? ID_IDIOMA { get; set; }

        /// <summary>Edificio (al leer, cargado con su ID_PAIS); asignarlo fija ID_EDIFICIO.</summary>
        public EDIFICIO EDIFICIO
        {
            get { return edificio; }
            // The id is copied at assignment, so a later change to the building's ID_EDIFICIO is
            // not reflected in ID_EDIFICIO here.
            set { edificio = value; ID_EDIFICIO = value == null ? (int?)null : value.ID_EDIFICIO; }
        }

        /// <summary>Sala; asignarla fija ID_SALA.</summary>
        public SALA SALA
        {
            get { return sala; }
            set { sala = value; ID_SALA = value == null ? (int?)null : value.ID_SALA; }
        }

        /// <summary>Zona horaria; asignarla fija ID_TIME_ZONE.</summary>
        public TIME_ZONE TIME_ZONE
        {
            get { return zona; }
            set { zona = value; ID_TIME_ZONE = value == null ? (int?)null : value.ID_TIME_ZONE; }
        }

        /// <summary>Idioma; asignarlo fija ID_IDIOMA.</summary>
        public IDIOMA IDIOMA
        {
            get { return idioma; }
            set { idioma = value; ID_IDIOMA = value == null ? (int?)null : value.ID_IDIOMA; }
        }

        #endregion

        #region Constructores

        /// <summary>Preferencias nuevas.</summary>
        public PREFERENCIAS()
        {
        }

        /// <summary>Carga las preferencias de esa persona (si no tiene, EMAIL_USUARIO queda null).</summary>
        public PREFERENCIAS(string email)
        {
            BaseDatos.Recorrer("SELECT p.*, s.desc_sala, t.desc_time_zone, i.cultura, i.desc_idioma FROM preferencias p " +
                "LEFT JOIN sala s ON s.id_sala = p.id_sala LEFT JOIN time_zone t ON t.id_time_zone = p.id_time_zone " +
                "LEFT JOIN idioma i ON i.id_idioma = p.id_idioma WHERE lower(p.email_usuario) = lower(@p0)", r =>
            {
                EMAIL_USUARIO = (string)r["email_usuario"];
                // The EDIFICIO constructor runs its own query on a new connection while this
                // reader is still open, which gives the building all its fields, such as ID_PAIS.
                EDIFICIO = new EDIFICIO((int)r["id_edificio"]);
                int? id = BaseDatos.Valor<int?>(r, "id_sala");
                // The room carries only its id and the joined description, not its other fields.
                SALA = id.HasValue ? new SALA { ID_SALA = id.Value, DESC_SALA = (string)r["desc_sala"] } : null;
                id = BaseDatos.Valor<int?>(r, "id_time_zone");
                TIME_ZONE = id.HasValue ? new TIME_ZONE { ID_TIME_ZONE = id.Value, DESC_TIME_ZONE = (string)r["desc_time_zone"] } : null;
                id = BaseDatos.Valor<int?>(r, "id_idioma");
                // The language columns come from the join, so IDIOMA.Llenar reads id_idioma,
                // cultura and desc_idioma from this same row.
                IDIOMA = id.HasValue ? IDIOMA.Llenar(r) : null;
            }, email);
        }

        #endregion

        #region Guardar y borrar

        /// <summary>Inserta o actualiza las preferencias de EMAIL_USUARIO.</summary>
        public void Guardar()
        {
            List<string> errores = new List<string>();
            if (string.IsNullOrWhiteSpace(EMAIL_USUARIO)) errores.Add("Falta el usuario de las preferencias.");
            // A null id becomes 0 here and fails the check just like an explicit 0.
            if (ID_EDIFICIO.GetValueOrDefault() <= 0) errores.Add("Debe seleccionar un edificio.");
            BaseDatos.Comprobar(errores);

            // When the email already has a row, every column is overwritten, so a null room, zone
            // or language clears whatever was stored before.
            BaseDatos.Ejecutar("INSERT INTO preferencias (email_usuario, id_edificio, id_sala, id_time_zone, id_idioma) " +
                "VALUES (@p0, @p1, @p2, @p3, @p4) ON CONFLICT (email_usuario) DO UPDATE SET id_edificio = @p1, id_sala = @p2, " +
                "id_time_zone = @p3, id_idioma = @p4", EMAIL_USUARIO, ID_EDIFICIO, ID_SALA, ID_TIME_ZONE, ID_IDIOMA);
        }

        /// <summary>Borra las preferencias de EMAIL_USUARIO.</summary>
        public void Borrar()
        {
            // Matches the email case-insensitively, as the loading constructor does.
            BaseDatos.Ejecutar("DELETE FROM preferencias WHERE lower(email_usuario) = lower(@p0)", EMAIL_USUARIO);
        }

        #endregion
    }
}
