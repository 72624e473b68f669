/*
 * Stores a room booking as a reservation row, one row per weekly repetition, and, for each
 * repetition, one request row per requested resource type. Guardar writes a new series or edits an
 * existing one inside a single transaction. The instance methods that read or change repetitions
 * and resource requests scope their SQL by ID_RESERVA, so the object must be loaded or saved
 * first. The static listings join reservations with rooms and buildings into FilaReserva rows,
 * which can be reordered by a property name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Npgsql;
using RALVAVEX.GRSalas.BC.Util;

namespace RALVAVEX.GRSalas.BC
{
    /// <summary>Reserva de una sala: una serie de repeticiones (fecha y horas), cada una con su estado.</summary>
    public class RESERVA
    {
        #region Propiedades

        public int ID_RESERVA { get; set; }
        public int ID_SALA { get; set; }

        /// <summary>Correo de quien reserva.</summary>
        public string EMAIL_USUARIO { get; set; }
        public string ASUNTO { get; set; }

        /// <summary>Número de repeticiones de la serie.</summary>
        public int? REPETICIONES { get; set; }

        /// <summary>Tipos de recurso que pide cada repetición de una reserva nueva (nunca null).</summary>
        public List<int> TIPOS_RECURSO { get; set; }

        #endregion

        #region Constructores

        /// <summary>Reserva nueva.</summary>
        public RESERVA()
        {
            TIPOS_RECURSO = new List<int>();
        }

        /// <summary>Carga la reserva con ese identificador.</summary>
        public RESERVA(int id) : this()
        {
            // When no row matches, nothing is assigned and ID_RESERVA stays 0, so a later Guardar
            // would insert a new reservation. TIPOS_RECURSO is not read here and stays the empty
            // list from the chained constructor.
            BaseDatos.Recorrer("SELECT * FROM reserva WHERE id_reserva = @p0", r =>
            {
                ID_RESERVA = (int)r["id_reserva"];
                ID_SALA = (int)r["id_sala"];
                EMAIL_USUARIO = (string)r["email_usuario"];
                // Asunto and repeticiones may be NULL in the table; Valor turns them into null
                // instead of failing the cast.
                ASUNTO = BaseDatos.Valor<string>(r, "asunto");
                REPETICIONES = BaseDatos.Valor<int?>(r, "repeticiones");
            }, id);
        }

        #endregion

        #region Guardar

        /// <summary>
        /// Reserva nueva (ID_RESERVA 0): la guarda con REPETICIONES repeticiones semanales pendientes desde la fecha y a las horas
        /// de <paramref name="repeticion"/>, y una petición sin gestionar por tipo de recurso y repetición.
        /// Reserva guardada: cambia el asunto y la fecha y horas de esa repetición o, con ID_REPETICION 0, las horas de todas.
        /// </summary>
        public void Guardar(RESERVA_REPETICION repeticion)
        {
            // All checks run before Comprobar, so every message is reported at once as one
            // BusinessException with a list item per error.
            List<string> errores = new List<string>();
            if (ID_SALA <= 0) errores.Add("Debe seleccionar una sala.");
            if (repeticion.FECHA == DateTime.MinValue) errores.Add("La fecha es obligatoria.");
            if (repeticion.HORA_INICIO >= repeticion.HORA_FIN) errores.Add("La hora de inicio debe ser anterior a la hora de fin.");
            // REPETICIONES is nullable: when it is null, the lifted comparison null >= 1 is false,
            // so a new reservation without a count is rejected just like one with 0.
            if (ID_RESERVA == 0 && !(REPETICIONES >= 1)) errores.Add("Debe haber al menos una repetición.");
            BaseDatos.Comprobar(errores);

            // The new identifier is kept in a local and copied to ID_RESERVA only after Commit. If
            // any statement throws, the transaction is disposed uncommitted and the object still
            // reads as unsaved.
            int idReserva = ID_RESERVA;
            using (NpgsqlConnection conexion = BaseDatos.Abrir())
            using (NpgsqlTransaction transaccion = conexion.BeginTransaction())
            {
                if (ID_RESERVA == 0)
                {
                    // The series row is inserted first because its RETURNING id is needed by every
                    // repetition row.
                    idReserva = (int)BaseDatos.Escalar(conexion, "INSERT INTO reserva (id_sala, email_usuario, asunto, repeticiones) " +
                        "VALUES (@p0, @p1, @p2, @p3) RETURNING id_reserva", ID_SALA, EMAIL_USUARIO, ASUNTO, REPETICIONES);
                    // Each iteration adds seven days: with REPETICIONES 3, the repetitions fall on
                    // FECHA, FECHA plus 7 and FECHA plus 14 days, all with the same start and end
                    // hours.
                    for (int i = 0; i < REPETICIONES; i++)
                    {
                        object idRepeticion = BaseDatos.Escalar(conexion, "INSERT INTO reserva_repeticion (id_reserva, fecha, hora_inicio, hora_fin) " +
                            "VALUES (@p0, @p1, @p2::time, @p3::time) RETURNING id_repeticion", idReserva, repeticion.FECHA.AddDays(7 * i),
                            repeticion.HORA_INICIO, repeticion.HORA_FIN);
                        // Every repetition gets one request row per entry of TIPOS_RECURSO, so 3
                        // repetitions and 2 resource types give 6 rows; an empty list inserts
                        // none.
                        foreach (int idTipoRecurso in TIPOS_RECURSO)
                        {
                            BaseDatos.Ejecutar(conexion, "INSERT INTO reserva_repeticion_tipo_recurso (id_repeticion, id_tipo_recurso) VALUES (@p0, @p1)",
                                idRepeticion, idTipoRecurso);
                        }
                    }
                }
                else
                {
                    // Editing an existing reservation only changes the subject and the repetition
                    // times; REPETICIONES, the room and the resource requests are left as stored.
                    BaseDatos.Ejecutar(conexion, "UPDATE reserva SET asunto = @p0 WHERE id_reserva = @p1", ASUNTO, ID_RESERVA);
                    // @p3 is ID_REPETICION. With 0, the WHERE matches every repetition of the
                    // reservation and the CASE keeps each stored date, so only the hours change;
                    // with a real id, only that repetition is matched and it gets the new date as
                    // well as the hours.
                    BaseDatos.Ejecutar(conexion, "UPDATE reserva_repeticion SET fecha = CASE WHEN @p3 = 0 THEN fecha ELSE @p0::date END, " +
                        "hora_inicio = @p1::time, hora_fin = @p2::time WHERE id_reserva = @p4 AND (@p3 = 0 OR id_repeticion = @p3)",
                        repeticion.FECHA, repeticion.HORA_INICIO, repeticion.HORA_FIN, repeticion.ID_REPETICION, ID_RESERVA);
                }
                transaccion.Commit();
                ID_RESERVA = idReserva;
            }
        }

        #endregion

        #region Repeticiones y recursos

        /// <summary>Las repeticiones de esta reserva, por fecha.</summary>
        public List<RESERVA_REPETICION> ListarRepeticiones()
        {
            // An empty condition leaves only the id_reserva filter, giving every repetition of
            // this reservation.
            return LeerRepeticiones("", 0);
        }

        /// <summary>La repetición de esta reserva con ese identificador, o null.</summary>
        public RESERVA_REPETICION ObtenerRepeticion(int idRepeticion)
        {
            // Because @p0 is always this object's ID_RESERVA, an id belonging to another
            // reservation matches nothing and yields null.
            return LeerRepeticiones(" AND id_repeticion = @p1", idRepeticion).FirstOrDefault();
        }

        private List<RESERVA_REPETICION> LeerRepeticiones(string condicion, int idRepeticion)
        {
            // The condition text is placed between the id_reserva filter and ORDER BY, so it must
            // start with AND and may only refer to @p0 and @p1.
            return BaseDatos.Leer("SELECT * FROM reserva_repeticion WHERE id_reserva = @p0" + condicion + " ORDER BY fecha, hora_inicio",
                r => new RESERVA_REPETICION
                {
                    ID_REPETICION = (int)r["id_repeticion"],
                    ID_RESERVA = (int)r["id_reserva"],
                    FECHA = (DateTime)r["fecha"],
                    HORA_INICIO = (TimeSpan)r["hora_inicio"],
                    HORA_FIN = (TimeSpan)r["hora_fin"],
                    ESTADO = (string)r["estado"]
                }, ID_RESERVA, idRepeticion);
        }

        /// <summary>Acepta la repetición (ESTADO "A").</summary>
        public void AceptaReserva(RESERVA_REPETICION repeticion)
        {
            CambiaEstado(repeticion, "A");
        }

        /// <summary>Cancela la repetición (ESTADO "C").</summary>
        public void CancelaReserva(RESERVA_REPETICION repeticion)
        {
            CambiaEstado(repeticion, "C");
        }

        private void CambiaEstado(RESERVA_REPETICION repeticion, string estado)
        {
            // Filtering by id_reserva as well as id_repeticion limits the change to repetitions of
            // this reservation; the object's ESTADO is then set so callers see the new state
            // without reloading.
            BaseDatos.Ejecutar("UPDATE reserva_repeticion SET estado = @p0 WHERE id_repeticion = @p1 AND id_reserva = @p2",
                estado, repeticion.ID_REPETICION, ID_RESERVA);
            repeticion.ESTADO = estado;
        }

        /// <summary>La petición de ese tipo de recurso en esa repetición de esta reserva, o null.</summary>
        public RESERVA_REPETICION_TIPO_RECURSO ObtenerRepeticionTipoRecurso(int idRepeticion, int idTipoRecurso)
        {
            // The join to reserva_repeticion checks through @p2 that the repetition belongs to
            // this reservation; otherwise no row is found and null is returned.
            return BaseDatos.Leer("SELECT t.* FROM reserva_repeticion_tipo_recurso t JOIN reserva_repeticion r " +
                "ON r.id_repeticion = t.id_repeticion WHERE t.id_repeticion = @p0 AND t.id_tipo_recurso = @p1 AND r.id_reserva = @p2",
                r => new RESERVA_REPETICION_TIPO_RECURSO
                {
                    ID_REPETICION = (int)r["id_repeticion"],
                    ID_TIPO_RECURSO = (int)r["id_tipo_recurso"],
                    GESTIONADO = (bool)r["gestionado"]
                }, idRepeticion, idTipoRecurso, ID_RESERVA).FirstOrDefault();
        }

        /// <summary>Marca la petición de recurso como gestionada.</summary>
        public void GestionaRecurso(RESERVA_REPETICION_TIPO_RECURSO recurso)
        {
            // The row is identified by the pair of repetition and resource type, and the object's
            // GESTIONADO is set to true to match.
            BaseDatos.Ejecutar("UPDATE reserva_repeticion_tipo_recurso SET gestionado = true WHERE id_repeticion = @p0 AND id_tipo_recurso = @p1",
                recurso.ID_REPETICION, recurso.ID_TIPO_RECURSO);
            recurso.GESTIONADO = true;
        }

        #endregion

        #region Listados

        /// <summary>Repeticiones de las reservas de esa persona.</summary>
        public static IQueryable Listar_MisReservas(string email, string ordenadoPor)
        {
            // Returns repetitions in every state, comparing the email without regard to case.
            return Listar("", "lower(r.email_usuario) = lower(@p0)", email, ordenadoPor);
        }

        /// <summary>Repeticiones pendientes de las salas de las que esa persona es responsable.</summary>
        public static IQueryable Listar_ReservasSalaResponsable(string email, string ordenadoPor)
        {
            // Only repetitions in state P are returned.
            return Listar("", "rr.estado = 'P' AND lower(s.email_responsable) = lower(@p0)", email, ordenadoPor);
        }

        /// <summary>Peticiones de recursos sin gestionar en las salas de esa persona.</summary>
        public static IQueryable Listar_ReservasSalaRecursosResponsable(string email, string ordenadoPor)
        {
            // The extra joins produce one row per unhandled resource request, so a repetition with
            // two such requests appears twice, each with its own resource type.
            return Listar("JOIN reserva_repeticion_tipo_recurso rt ON rt.id_repeticion = rr.id_repeticion " +
                "JOIN tipo_recurso t ON t.id_tipo_recurso = rt.id_tipo_recurso",
                "NOT rt.gestionado AND lower(s.email_responsable) = lower(@p0)", email, ordenadoPor);
        }

        private static IQueryable Listar(string recursos, string condicion, string email, string ordenadoPor)
        {
            bool conRecursos = recursos.Length > 0;
            List<FilaReserva> filas = BaseDatos.Leer("SELECT r.id_reserva, r.asunto, rr.*, s.desc_sala, s.email_responsable, " +
                "e.desc_edificio, e.id_pais" + (conRecursos ? ", t.id_tipo_recurso, t.desc_tipo_recurso" : "") +
                " FROM reserva r JOIN reserva_repeticion rr ON rr.id_reserva = r.id_reserva JOIN sala s ON s.id_sala = r.id_sala " +
                "JOIN edificio e ON e.id_edificio = s.id_edificio " + recursos + " WHERE " + condicion +
                " ORDER BY rr.fecha, rr.hora_inicio",
                r => new FilaReserva
                {
                    IdReserva = (int)r["id_reserva"],
                    IdRepeticion = (int)r["id_repeticion"],
                    Fecha = (DateTime)r["fecha"],
                    HoraInicio = (TimeSpan)r["hora_inicio"],
                    HoraFin = (TimeSpan)r["hora_fin"],
                    Asunto = BaseDatos.Valor<string>(r, "asunto"),
                    Sala = (string)r["desc_sala"],
                    Edificio = (string)r["desc_edificio"],
                    IdPais = (int)r["id_pais"],
                    Estado = (string)r["estado"],
                    ResponsableSala = BaseDatos.Valor<string>(r, "email_responsable"),
                    IdTipoRecurso = conRecursos ? (int)r["id_tipo_recurso"] : 0,
                    TipoRecurso = conRecursos ? (string)r["desc_tipo_recurso"] : ""
                }, email);
            // Rows arrive from SQL ordered by date and start time; Ordenar reorders them in memory
            // by a FilaReserva property such as "Sala desc", and a blank ordenadoPor keeps the SQL
            // order.
            return BaseDatos.Ordenar(filas, ordenadoPor);
        }

        #endregion
    }

    /// <summary>Repetición (fecha y horas) de una reserva.</summary>
    public class RESERVA_REPETICION
    {
        public int ID_REPETICION { get; set; }
        public int ID_RESERVA { get; set; }
        public DateTime FECHA { get; set; }
        /// <summary>
        /// Guardar requires HORA_INICIO to be earlier than HORA_FIN, so equal hours are rejected
        /// too.
        /// </summary>
        public TimeSpan HORA_INICIO { get; set; }
        public TimeSpan HORA_FIN { get; set; }

        /// <summary>"P" pendiente, "A" aceptada, "C" cancelada.</summary>
        public string ESTADO { get; set; }
    }

    /// <summary>Petición de un tipo de recurso en una repetición.</summary>
    public class RESERVA_REPETICION_TIPO_RECURSO
    {
        public int ID_REPETICION { get; set; }
        public int ID_TIPO_RECURSO { get; set; }
        public bool GESTIONADO { get; set; }
    }

    /// <summary>Fila de los listados de reservas de la página de inicio.</summary>
    public class FilaReserva
    {
        public int IdReserva { get; set; }
        public int IdRepeticion { get; set; }
        public DateTime Fecha { get; set; }
        public TimeSpan HoraInicio { get; set; }
        public TimeSpan HoraFin { get; set; }
        public string Asunto { get; set; }
        public string Sala { get; set; }
        public string Edificio { get; set; }
        public int IdPais { get; set; }
        public string Estado { get; set; }
        public string ResponsableSala { get; set; }
        public int IdTipoRecurso { get; set; }
        public string TipoRecurso { get; set; }
    }
}
