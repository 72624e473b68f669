/*
 * Drives the running web site through a Navegador client. Rows are seeded straight into the
 * database with BaseDatos, and the tests then check the returned HTML, URL, cookies, log file and
 * mail folder. Each instance gets a fresh GUID mark that tags its building, room, bookings and
 * resource type, and Dispose deletes rows by that mark. The page helpers find grid rows in the raw
 * HTML with regular expressions, then build form posts that name that row's checkbox or event
 * argument. Sala creates the building and room lazily, once per instance, and every booking the
 * test seeds shares them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using RALVAVEX.GRSalas.BC.Util;
using Xunit;

namespace GRSalas.Tests.Web
{
    /// <summary>Login, Default, SessionTimeOut y Error en el sitio en marcha (bash scripts/sitio.sh).</summary>
    public class DefaultTests : IDisposable
    {
        /// <summary>
        /// Seeded bookings and the room's responsible both use this account, so one booking can
        /// appear both as the user's own and as pending for the user's room.
        /// </summary>
        private const string Admin = "admin@ralvavex.com";
                /// <summary>
                /// A new GUID in N format (32 hex digits, no dashes) per instance; every seeded
                /// name ends with it, so Dispose and Estado touch only this instance's rows.
                /// </summary>
                private readonly string marca = Guid.NewGuid().ToString("N");
        private readonly Navegador nav = new Navegador();
        /// <summary>
        /// Stays 0 until Sala() first runs; Dispose reads it when deleting the room's resource
        /// links.
        /// </summary>
        private int sala;
        /// <summary>
        /// The boxed id returned by Escalar, passed back unchanged as a room parameter and as a
        /// dropdown value.
        /// </summary>
        private object edificio;

        #region Datos

        /// <summary>Sala de la que Admin es responsable.</summary>
        private int Sala()
        {
            // Created only on the first call: a building in country 1 and time zone 1, then a room
            // inside it with Admin as the responsible.
            if (sala == 0)
            {
                edificio = BaseDatos.Escalar("INSERT INTO edificio (desc_edificio, id_pais, id_time_zone) VALUES (@p0, 1, 1) RETURNING id_edificio", "Edificio " + marca);
                sala = (int)BaseDatos.Escalar("INSERT INTO sala (desc_sala, id_edificio, email_responsable) VALUES (@p0, @p1, @p2) RETURNING id_sala", "Sala " + marca, edificio, Admin);
            }

            return sala;
        }

        /// <summary>Reserva de Admin en su sala, con una repetición pendiente por fecha.</summary>
        private string Reserva(string nombre, int? repeticiones, params DateTime[] fechas)
        {
            string asunto = nombre + " " + marca;
            // repeticiones may be null for a single booking; each date then gets one repetition
            // from 09:00 to 10:30 with no estado given.
            object id = BaseDatos.Escalar("INSERT INTO reserva (id_sala, email_usuario, asunto, repeticiones) VALUES (@p0, @p1, @p2, @p3) RETURNING id_reserva", Sala(), Admin, asunto, repeticiones);
            foreach (DateTime fecha in fechas)
            {
                BaseDatos.Ejecutar("INSERT INTO reserva_repeticion (id_reserva, fecha, hora_inicio, hora_fin) VALUES (@p0, @p1, '09:00', '10:30')", id, fecha);
            }

            return asunto;
        }

        /// <summary>
        /// Dia(0) is 1 January 1000 and Dia(3) is 4 January 1000.
        /// </summary>
        private static DateTime Dia(int n) => new DateTime(1000, 1, 1).AddDays(n);

        /// <summary>
        /// Used only for bookings with one date, where the subject picks out a single repetition.
        /// </summary>
        private static string Estado(string asunto) =>
            Convert.ToString(BaseDatos.Escalar("SELECT estado FROM reserva_repeticion JOIN reserva USING (id_reserva) WHERE asunto = @p0", asunto));

        public void Dispose()
        {
            // The "% mark" pattern catches every subject ending in the mark, including the one
            // typed into the web form. The deletes run from bookings to resource links and the
            // type, then the room, then the building.
            BaseDatos.Ejecutar("DELETE FROM reserva WHERE asunto LIKE @p0", "% " + marca);
            // If Sala() never ran, sala is 0 and the first delete matches nothing.
            BaseDatos.Ejecutar("DELETE FROM sala_tipo_recurso WHERE id_sala = @p0; DELETE FROM tipo_recurso WHERE desc_tipo_recurso = @p1", sala, "Recurso " + marca);
            BaseDatos.Ejecutar("DELETE FROM sala WHERE desc_sala = @p0", "Sala " + marca);
            BaseDatos.Ejecutar("DELETE FROM edificio WHERE desc_edificio = @p0", "Edificio " + marca);
            nav.Dispose();
        }

        #endregion

        #region Página

        /// <summary>Filas de la rejilla con ese asunto.</summary>
        private List<string> Filas(string rejilla, string asunto) =>
            Regex.Matches(nav.Html, "<tr[^>]*>.*?</tr>", RegexOptions.Singleline).Cast<Match>().Select(m => m.Value)
                .Where(f => f.Contains("$" + rejilla + "$") && f.Contains("value=\"" + asunto + "\"")).ToList();

        /// <summary>Fila de la rejilla con ese asunto (null si no se ve).</summary>
        private string Fila(string rejilla, string asunto) => Filas(rejilla, asunto).FirstOrDefault();

        /// <summary>
        /// Returns the row's selection checkbox as checked, taking its full name from the HTML
        /// because the name depends on the row position; if the row is missing, Fila returns null
        /// and Regex.Match throws.
        /// </summary>
        private Dictionary<string, string> Marcar(string rejilla, string asunto) =>
            new Dictionary<string, string> { [Regex.Match(Fila(rejilla, asunto), "name=\"([^\"]*chkSeleccionar)\"").Groups[1].Value] = "on" };

        /// <summary>
        /// Reads n from the row's FilaSeleccionadaMisReservas(n) call; that index is the event
        /// argument that opens the booking.
        /// </summary>
        private string Indice(string asunto) => Regex.Match(Fila("grdMisReservas", asunto), @"FilaSeleccionadaMisReservas\((\d+)\)").Groups[1].Value;

        /// <summary>
        /// Booking ids of the own-bookings grid in page order, read from the txtReserva inputs; the
        /// pattern needs the value attribute to come before the name.
        /// </summary>
        private List<int> Reservas() => Regex.Matches(nav.Html, @"value=""(\d+)""[^>]*name=""[^""]*grdMisReservas\$ctl\d+\$txtReserva\$txt""")
            .Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).ToList();

        /// <summary>
        /// A button click is posted as the button's full name under Navegador.Contenido, with its
        /// caption as the value.
        /// </summary>
        private string Pulsar(string boton, string texto) => nav.Post(new Dictionary<string, string> { [Navegador.Contenido + boton] = texto });

        #endregion

        [Fact]
        public void IniciarSesionMuestraLasTresListasYGuardaElIdioma()
        {
            string asunto = Reserva("Propia", null, Dia(0));
            object tipo = BaseDatos.Escalar("INSERT INTO tipo_recurso (desc_tipo_recurso) VALUES (@p0) RETURNING id_tipo_recurso", "Recurso " + marca);
            BaseDatos.Ejecutar("INSERT INTO reserva_repeticion_tipo_recurso (id_repeticion, id_tipo_recurso) SELECT id_repeticion, @p0 FROM reserva_repeticion JOIN reserva USING (id_reserva) WHERE asunto = @p1", tipo, asunto);

            // After logging in with en-GB, the booking must show in all three grids, because its
            // repetition has a resource request, and each grid title must show a positive count.
            nav.IniciarSesion(idioma: "en-GB");

            Assert.Equal("/Default.aspx", nav.Url.AbsolutePath);
            foreach (string rejilla in new[] { "grdMisReservas", "grdMisSalas", "grdMisRecursos" })
            {
                Assert.NotNull(Fila(rejilla, asunto));
            }

            foreach (string lista in new[] { "Mis reservas", "Reservas pendientes de mis salas", "Recursos que gestiono" })
            {
                Assert.Matches(lista + @" \([1-9]\d*\)", nav.Texto);
            }

            // The chosen culture is kept in the GRSalasIdioma cookie and comes back preselected on
            // a later visit to the login page.
            Assert.Equal("en-GB", nav.Cookies.GetCookies(nav.Url)["GRSalasIdioma"].Value);
            nav.Get("Default.aspx");
            nav.Get("Login.aspx");
            Assert.Contains("value=\"en-GB\" selected", nav.Html);
        }

        [Fact]
        public void ContrasenaIncorrectaOUsuarioSinAltaVuelvenAlLoginConElMotivo()
        {
            nav.IniciarSesion();
            // A second login with a wrong password returns to the login form with the reason; an
            // unknown user gets a different message.
            nav.IniciarSesion(passwd: "mala");

            Assert.Contains("Usuario o contraseña incorrectos", nav.Texto);
            Assert.Contains("name=\"passwd\"", nav.Html);
            nav.IniciarSesion("nadie@ralvavex.com", "nadie");
            Assert.Contains("Usuario no autorizado", nav.Texto);
        }

        [Fact]
        public void AprobarYRechazarLasReservasSeleccionadas()
        {
            string aprobar = Reserva("Aprobar", null, Dia(1)), rechazar = Reserva("Rechazar", null, Dia(2));
            nav.IniciarSesion();

            // Approving with nothing ticked only shows a warning.
            nav.Evento("AprobarMisReservasSalas", "");
            Assert.Contains("Debe seleccionar algún registro.", nav.Texto);

            nav.Evento("AprobarMisReservasSalas", "", Marcar("grdMisSalas", aprobar));
            Assert.Equal("A", Estado(aprobar));
            Assert.Contains("Las reservas seleccionadas se han aprobado.", nav.Texto);

            // A rejected booking gets state C, leaves the room grid, and still shows as Cancelado
            // in the owner's grid.
            nav.Evento("RechazarMisReservasSalas", "", Marcar("grdMisSalas", rechazar));
            Assert.Equal("C", Estado(rechazar));
            Assert.Contains("Las reservas seleccionadas se han rechazado.", nav.Texto);
            Assert.Null(Fila("grdMisSalas", rechazar));
            Assert.Contains("Cancelado", Fila("grdMisReservas", rechazar));
        }

        [Fact]
        public void GestionarLosRecursosSeleccionados()
        {
            string asunto = Reserva("Recurso", null, Dia(3));
            object tipo = BaseDatos.Escalar("INSERT INTO tipo_recurso (desc_tipo_recurso) VALUES (@p0) RETURNING id_tipo_recurso", "Recurso " + marca);
            BaseDatos.Ejecutar("INSERT INTO reserva_repeticion_tipo_recurso (id_repeticion, id_tipo_recurso) SELECT id_repeticion, @p0 FROM reserva_repeticion JOIN reserva USING (id_reserva) WHERE asunto = @p1", tipo, asunto);
            nav.IniciarSesion();

            nav.Evento("AprobarMisReservasRecursos", "", Marcar("grdMisRecursos", asunto));

            // Managing the request sets gestionado and removes the row from the resource grid.
            Assert.True((bool)BaseDatos.Escalar("SELECT gestionado FROM reserva_repeticion_tipo_recurso WHERE id_tipo_recurso = @p0", tipo));
            Assert.Null(Fila("grdMisRecursos", asunto));
        }

        [Fact]
        public void OrdenarPorUnaColumnaYDespuesAlReves()
        {
            Reserva("Orden1", null, Dia(4));
            Reserva("Orden2", null, Dia(5));
            nav.IniciarSesion();

            // The first click on the Reserva header sorts by booking id descending and marks the
            // header desc; a second click reverses to ascending.
            nav.Enlace("Reserva", "grdMisReservas");
            List<int> ids = Reservas();
            // At least the two seeded bookings must be visible; other rows may also be listed.
            Assert.True(ids.Count >= 2);
            Assert.Equal(ids.OrderByDescending(i => i), ids);
            Assert.Contains("class=\"desc\"", nav.Html);

            nav.Enlace("Reserva", "grdMisReservas");
            ids = Reservas();
            Assert.Equal(ids.OrderBy(i => i), ids);
            Assert.Contains("class=\"asc\"", nav.Html);
        }

        [Fact]
        public void PasarDePagina()
        {
            // Eleven bookings on consecutive days; the assertions expect index 9 on page one, and
            // index 10 only after moving to page 2.
            List<string> asuntos = Enumerable.Range(0, 11).Select(i => Reserva("Pagina" + i, null, Dia(10 + i))).ToList();
            nav.IniciarSesion();
            Assert.NotNull(Fila("grdMisReservas", asuntos[9]));
            Assert.Null(Fila("grdMisReservas", asuntos[10]));

            nav.Enlace("2", "grdMisReservas");

            Assert.NotNull(Fila("grdMisReservas", asuntos[10]));
            Assert.Null(Fila("grdMisReservas", asuntos[0]));
        }

        [Fact]
        public void AbrirUnaReservaSimpleODeUnaSerieYCrearUnaNueva()
        {
            string simple = Reserva("Simple", null, Dia(6)), serie = Reserva("Serie", 2, Dia(7), Dia(8));
            nav.IniciarSesion();

            // A single booking opens Reserva.aspx at once. A series first shows the
            // rdbAbrirReserva choice; Cancelar dismisses it, while option 1 with Aceptar goes on
            // to Reserva.aspx.
            nav.Evento("filaSeleccionadaMisReservas", Indice(simple));
            Assert.Equal("/Reserva.aspx", nav.Url.AbsolutePath);

            nav.Get("Default.aspx");
            nav.Evento("filaSeleccionadaMisReservas", Indice(serie));
            Assert.Contains(Navegador.Contenido + "rdbAbrirReserva", nav.Html);
            Pulsar("btnCancelar", "Cancelar");
            Assert.NotNull(Fila("grdMisReservas", serie));

            nav.Evento("filaSeleccionadaMisReservas", Indice(serie));
            nav.Post(new Dictionary<string, string> { [Navegador.Contenido + "rdbAbrirReserva"] = "1", [Navegador.Contenido + "btnAceptar"] = "Aceptar" });
            Assert.Equal("/Reserva.aspx", nav.Url.AbsolutePath);

            nav.Get("Default.aspx");
            Pulsar("btnNuevo", "Nueva reserva");
            Assert.Equal("/Reserva.aspx", nav.Url.AbsolutePath);
        }

        [Fact]
        public void ReservarUnaSerieConUnRecursoYCancelarUnaRepeticion()
        {
            object tipo = BaseDatos.Escalar("INSERT INTO tipo_recurso (desc_tipo_recurso) VALUES (@p0) RETURNING id_tipo_recurso", "Recurso " + marca);
            BaseDatos.Ejecutar("INSERT INTO sala_tipo_recurso VALUES (@p0, @p1)", Sala(), tipo);
            string asunto = "Nueva " + marca;
            nav.IniciarSesion();
            Pulsar("btnNuevo", "Nueva reserva");
            // Country, building and room are posted one at a time, in that order, each as a
            // postback naming the dropdown in __EVENTTARGET.
            foreach (var (lista, valor) in new[] { ("cboPais", (object)1), ("cboEdificio", edificio), ("cboSala", sala) })
            {
                nav.Post(new Dictionary<string, string> { ["__EVENTTARGET"] = Navegador.Contenido + lista, [Navegador.Contenido + lista] = valor.ToString() });
            }

            // Finds the generated name of the cblTiposRecurso checkbox whose value is this type's
            // id.
            string recurso = Regex.Match(nav.Html, "name=\"([^\"]*cblTiposRecurso\\$\\d+)\" value=\"" + tipo + "\"").Groups[1].Value;
            var ficha = new Dictionary<string, string> { [recurso] = tipo.ToString(), [Navegador.Contenido + "ToolbarEdicion$btnGuardar"] = "Guardar" };
            foreach (var (campo, valor) in new[] { ("txtFecha", "2030-01-07"), ("txtHoraInicio", "10:00"), ("txtHoraFin", "09:30"), ("txtAsunto", asunto), ("txtRepeticiones", "2") })
            {
                ficha[Navegador.Contenido + campo + "$txt"] = valor;
            }

            // The first post has its end, 09:30, before its start, 10:00, and is refused with the
            // hour message. Changing only the end to 11:00 then saves and returns to Default.aspx.
            nav.Post(ficha);
            Assert.Contains("La hora de inicio debe ser anterior a la hora de fin.", nav.Texto);
            ficha[Navegador.Contenido + "txtHoraFin$txt"] = "11:00";
            nav.Post(ficha);
            Assert.Equal("/Default.aspx", nav.Url.AbsolutePath);
            Assert.Contains("Reserva guardada.", nav.Texto);
            foreach (string rejilla in new[] { "grdMisReservas", "grdMisSalas", "grdMisRecursos" })
            {
                // Two repetitions mean two rows for the subject in each of the three grids.
                Assert.Equal(2, Filas(rejilla, asunto).Count);
            }

            nav.Evento("filaSeleccionadaMisReservas", Indice(asunto));
            Pulsar("btnAceptar", "Aceptar");
            // Aceptar opens the first repetition, dated 07/01/2030 in the form; Eliminar then
            // cancels only that one, leaving the second Pendiente.
            Assert.Contains("value=\"07/01/2030\"", nav.Html);
            Pulsar("ToolbarEdicion$BotonEliminar", "Eliminar");
            Assert.Contains("Reserva cancelada.", nav.Texto);
            Assert.Contains("value=\"Cancelado\"", Filas("grdMisReservas", asunto)[0]);
            Assert.Contains("value=\"Pendiente\"", Filas("grdMisReservas", asunto)[1]);
        }

        [Fact]
        public void SinSesionVaASessionTimeOutYConectarLlevaAlLogin()
        {
            // Without a session, a protected page leads to SessionTimeOut.aspx, whose Conectar
            // button goes to Login.aspx.
            nav.Get("BuscarEdificio.aspx");
            Assert.Equal("/SessionTimeOut.aspx", nav.Url.AbsolutePath);
            Pulsar("btnConectar", "Conectar");
            Assert.Equal("/Login.aspx", nav.Url.AbsolutePath);
        }

        [Fact]
        public void UnErrorNoControladoSeMuestraSeRegistraYSeEnvia()
        {
            const string correos = "/tmp/grsalas-correo";
            string log = Ralsara.Utils.Rutas.Log;
            // The log length and the existing mail files are recorded first, so only output
            // produced by this request is checked.
            long antes = File.Exists(log) ? new FileInfo(log).Length : 0;
            string[] enviados = Directory.Exists(correos) ? Directory.GetFiles(correos, "*", SearchOption.AllDirectories) : new string[0];

            nav.IniciarSesion();
            nav.Get("BuscarEdificio.aspx");
            // A non-numeric row argument makes the page raise a FormatException. It is expected on
            // Error.aspx, in the log, and in a new mail file.
            nav.Evento("filaSeleccionada", "x");

            Assert.Equal("/Error.aspx", nav.Url.AbsolutePath);
            Assert.Contains("FormatException", nav.Texto);
            // FileShare.ReadWrite lets the read coexist with a writer that keeps the file open,
            // and reading starts at the old length.
            using (FileStream fichero = new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                fichero.Seek(antes, SeekOrigin.Begin);
                Assert.Contains("|Excepcion|", new StreamReader(fichero, Encoding.UTF8).ReadToEnd());
            }

            Assert.Contains(Directory.GetFiles(correos, "*", SearchOption.AllDirectories).Except(enviados), f => File.ReadAllText(f).Contains("Excepcion Lanzada en GRSalas"));
        }
    }
}
