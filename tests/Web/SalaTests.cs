/*
 * Tests the room search and room pages on the running site with rooms, buildings and resource
 * types seeded directly. Each name ends in " " + marca and Buscar always filters by that marker,
 * so only this instance's rows appear. Sala creates one shared building on first use unless it is
 * given one. Abrir logs in with a language and opens the search. Buscar posts the search and
 * returns the name column, and Columna reads any grid column from the last page. Dispose deletes
 * room–resource links, rooms, resource types and buildings, in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using RALVAVEX.GRSalas.BC.Util;
using Xunit;

namespace GRSalas.Tests.Web
{
    /// <summary>BuscarSala y Sala en el sitio en marcha, con salas propias.</summary>
    public class SalaTests : IDisposable
    {
        private const string C = Navegador.Contenido;
        private readonly string marca = Guid.NewGuid().ToString("N");
        private readonly Navegador nav = new Navegador();
        /// <summary>
        /// Holds the boxed id of the shared building. It is null until a test sets it or Sala first
        /// needs it.
        /// </summary>
        private object edificio;

        /// <summary>
        /// Time zone is fixed at 1 and the country defaults to 1.
        /// </summary>
        private object Edificio(string nombre = "E", int pais = 1) =>
            BaseDatos.Escalar("INSERT INTO edificio (desc_edificio, id_pais, id_time_zone) VALUES (@p0, @p1, 1) RETURNING id_edificio", nombre + " " + marca, pais);

        private string Sala(string nombre, string tipo = "N", bool baja = false, bool video = false, bool audio = false, object e = null)
        {
            nombre += " " + marca;
            // A building passed in e wins. Otherwise the shared building is created once, stored
            // in the field and reused.
            BaseDatos.Ejecutar("INSERT INTO sala (desc_sala, id_edificio, tipo_sala, baja, video, audiovisual) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                nombre, e ?? (edificio = edificio ?? Edificio()), tipo, baja, video, audio);
            return nombre;
        }

        public void Dispose()
        {
            // "% " + marca matches every marked room, building and "R …" resource type.
            BaseDatos.Ejecutar("DELETE FROM sala_tipo_recurso WHERE id_sala IN (SELECT id_sala FROM sala WHERE desc_sala LIKE @p0); " +
                "DELETE FROM sala WHERE desc_sala LIKE @p0; DELETE FROM tipo_recurso WHERE desc_tipo_recurso LIKE @p0; " +
                "DELETE FROM edificio WHERE desc_edificio LIKE @p0", "% " + marca);
            nav.Dispose();
        }

        /// <summary>
        /// Reads the value of each grid input whose name is grdBuscar$ctlNN$campo, in page order.
        /// For example, "txtTipoSala" gives the type labels.
        /// </summary>
        private List<string> Columna(string campo = "txtDescripcion") =>
            Regex.Matches(nav.Texto, "value=\"([^\"]*)\"[^>]*grdBuscar\\$ctl\\d+\\$" + campo + "\"").Cast<Match>().Select(m => m.Groups[1].Value).ToList();

        private void Abrir(string idioma = "es-ES", string url = "")
        {
            // The session language decides which translation of a resource type the page shows.
            nav.IniciarSesion(idioma: idioma);
            nav.Get("BuscarSala.aspx" + url);
        }

        private List<string> Buscar(params string[] campos)
        {
            var datos = new Dictionary<string, string> { [C + "txtSala"] = marca, [C + "ToolbarBusqueda$btnBuscar"] = "Buscar" };
            // Arguments alternate name and value. For example, Buscar("cboTipoRecurso", "",
            // "chkBaja", "on") clears the type filter and checks baja.
            for (int i = 0; i < campos.Length; i += 2) datos[C + campos[i]] = campos[i + 1];
            nav.Post(datos);
            return Columna();
        }

        /// <summary>
        /// Setting __EVENTTARGET to the control imitates an AutoPostBack change. It is also used
        /// for toolbar buttons.
        /// </summary>
        private void Pulsar(string control, string valor = "") =>
            nav.Post(new Dictionary<string, string> { ["__EVENTTARGET"] = C + control, [C + control] = valor });

        [Fact]
        public void FiltrarPorNombrePaisEdificioYTipoConElRecuento()
        {
            edificio = Edificio("E1");
            // Rooms a and b are in E1 (country 1) with types N and F, c is in E2 (country 2), and
            // D is in E3 (country 99).
            string a = Sala("A"), b = Sala("B", "F"), c = Sala("C", "E", e: Edificio("E2", 2));
            Sala("D", e: Edificio("E3", 99));
            Abrir();
            Buscar();
            Assert.Contains("[99]  ", Columna("txtDescPais"));

            // Changing the country must reload the building list with only that country's
            // buildings.
            Pulsar("cboPais", "2");
            Assert.Contains(">E2 " + marca + "</option>", nav.Texto);
            Assert.DoesNotContain(">E1 " + marca + "</option>", nav.Texto);
            Assert.Equal(new[] { c }, Buscar());
            Assert.Equal(new[] { "[2]  Portugal" }, Columna("txtDescPais"));

            Pulsar("cboPais", "1");
            // Back in country 1, the building filter gives a and b, and type F narrows the list to
            // b, whose type label is expected as "Formación".
            Assert.Equal(new[] { a, b }, Buscar("cboEdificio", edificio.ToString()));
            Assert.Contains("Resultado de la búsqueda [2  registros]", nav.Texto);
            Assert.Equal(new[] { b }, Buscar("cboTipoSala", "F"));
            Assert.Equal(new[] { "Formación" }, Columna("txtTipoSala"));
        }

        [Fact]
        public void FiltrarPorTipoDeRecursoEnElIdiomaDeLaSesionYPorBaja()
        {
            string con = Sala("Con"), sin = Sala("Sin"), baja = Sala("Baja", baja: true);
            object tipo = BaseDatos.Escalar("INSERT INTO tipo_recurso (desc_tipo_recurso) VALUES (@p0) RETURNING id_tipo_recurso", "R " + marca);
            // Adds two translations, for languages 1 and 2, and links the resource only to "Con".
            // The en-GB session is expected to show the language-2 text.
            BaseDatos.Ejecutar("INSERT INTO tipo_recurso_idioma VALUES (@p0, 1, 'Proyector'), (@p0, 2, @p1); " +
                "INSERT INTO sala_tipo_recurso SELECT id_sala, @p0 FROM sala WHERE desc_sala = @p2", tipo, "Projector " + marca, con);
            Abrir("en-GB");

            Assert.Contains(">Projector " + marca + "</option>", nav.Texto);
            Assert.Equal(new[] { con, sin }, Buscar());
            Assert.Equal(new[] { con }, Buscar("cboTipoRecurso", tipo.ToString()));
            // With baja checked and no resource filter, only the baja room is expected, and
            // without it the baja room is left out.
            Assert.Equal(new[] { baja }, Buscar("cboTipoRecurso", "", "chkBaja", "on"));
        }

        /// <summary>
        /// "v" must find only the video room and "a" only the audiovisual one, with a room of the
        /// other kind and one with neither as decoys.
        /// </summary>
        [Theory, InlineData("v", true), InlineData("a", false)]
        public void CadaEquipamientoDevuelveLasSalasQueLoTienen(string valor, bool conVideo)
        {
            string[] salas = { conVideo ? Sala("Video", video: true) : Sala("Audio", audio: true) };
            Sala(conVideo ? "Audio" : "Video", video: !conVideo, audio: conVideo);
            Sala("Nada");
            Abrir();

            Assert.Equal(salas, Buscar("cboVideoAudio", valor));
            nav.Enlace("Nombre");
            Assert.Equal(salas, Columna());
        }

        [Fact]
        public void OrdenarPorUnaColumnaYDespuesAlReves()
        {
            // Types N, F and E. The first Tipo click is expected to list E, F, N and the second to
            // reverse it, marking the header with class "desc".
            string n = Sala("1"), f = Sala("2", "F"), x = Sala("3", "E");
            Abrir();
            Buscar();

            nav.Enlace("Tipo");
            Assert.Equal(new[] { x, f, n }, Columna());
            nav.Enlace("Tipo");
            Assert.Equal(new[] { n, f, x }, Columna());
            Assert.Contains("class=\"desc\"", nav.Html);
        }

        [Fact]
        public void PasarDePagina()
        {
            // Eleven rooms, "10" to "20", one more than the ten rows a page shows.
            List<string> salas = Enumerable.Range(10, 11).Select(i => Sala(i.ToString())).ToList();
            Abrir();

            Assert.Equal(salas.Take(10), Buscar());
            nav.Enlace("2", "grdBuscar");
            Assert.Equal(salas.Skip(10), Columna());

            // Two Nombre clicks give descending order while page 2 stays current. After opening a
            // row and returning, the restored view must keep both, so it shows only "10".
            nav.Enlace("Nombre");
            nav.Enlace("Nombre");
            nav.Evento("filaSeleccionada", "0");
            nav.Get("BuscarSala.aspx?existeFiltro=true");
            Assert.Equal(salas.Take(1), Columna());
            Assert.Contains("class=\"desc\"", nav.Html);
        }

        [Fact]
        public void UnaFilaONuevoPasanASalaYVolverRecuperaElFiltro()
        {
            Sala("A");
            string b = Sala("B", "F");
            Abrir();
            Buscar("cboTipoSala", "F");

            // Opening row 0 goes to the room page, and returning with existeFiltro=true restores
            // the type filter.
            nav.Evento("filaSeleccionada", "0");
            Assert.Equal("/Sala.aspx", nav.Url.AbsolutePath);
            nav.Get("BuscarSala.aspx?existeFiltro=true");
            Assert.Equal(new[] { b }, Columna());

            Pulsar("ToolbarBusqueda$btnNuevo");
            Assert.Equal("/Sala.aspx", nav.Url.AbsolutePath);
        }

        [Fact]
        public void NuevaSalaConUnRecursoSeEncuentraSeEditaYSeElimina()
        {
            edificio = Edificio();
            object tipo = BaseDatos.Escalar("INSERT INTO tipo_recurso (desc_tipo_recurso) VALUES (@p0) RETURNING id_tipo_recurso", "R " + marca);
            Abrir();
            Pulsar("ToolbarBusqueda$btnNuevo");
            Pulsar("cboPais", "1");
            // The resource checkbox's posted name is found from the item whose value is the new
            // type's id.
            string recurso = Regex.Match(nav.Html, "name=\"([^\"]*cblTiposRecurso\\$\\d+)\" value=\"" + tipo + "\"").Groups[1].Value;
            // The same dictionary is posted twice: first without a name, to get the validation
            // message, then with one.
            var ficha = new Dictionary<string, string> { [C + "cboEdificio"] = edificio.ToString(), [recurso] = tipo.ToString(), [C + "ToolbarEdicion$btnGuardar"] = "Guardar" };
            nav.Post(ficha);
            Assert.Contains("El nombre de la sala es obligatorio.", nav.Texto);

            ficha[C + "txtNombre$txt"] = "Nueva " + marca;
            nav.Post(ficha);
            Assert.Equal("/BuscarSala.aspx?existeFiltro=true", nav.Url.PathAndQuery);
            Assert.Equal(new[] { "Nueva " + marca }, Buscar("cboTipoRecurso", tipo.ToString()));

            nav.Evento("filaSeleccionada", "0");
            // The edit page must show the resource checked and include the modal script that
            // writes the picked user's address into the responsible field.
            Assert.Matches("cblTiposRecurso\\$\\d+\" checked=\"checked\" value=\"" + tipo + "\"", nav.Html);
            Assert.Matches("\\$\\.modal\\('<iframe src=\"BuscarUsuarioGesusu\\.aspx\"[\\s\\S]*function ActualizaUsuario\\(nombre, email\\) \\{\\s*document\\.getElementById\\('\\w*txtResponsable_txt'\\)\\.value = email;", nav.Html);
            nav.Post(new Dictionary<string, string> { [C + "txtNombre$txt"] = "Cambiada " + marca, [C + "ToolbarEdicion$btnGuardar"] = "Guardar" });
            Assert.Equal(new[] { "Cambiada " + marca }, Buscar("cboTipoRecurso", tipo.ToString()));

            nav.Evento("filaSeleccionada", "0");
            Pulsar("ToolbarEdicion$BotonEliminar", "Eliminar");
            Assert.Empty(Buscar());
        }

        [Fact]
        public void EnModoListaLaFilaLlamaAlPadreYSalirCierraElModal()
        {
            Sala("A");
            Abrir(url: "?TipoBusqueda=lista&Fnc_Actualiza_Busqueda=ActualizaUsuario");
            Buscar();
            // Single throws unless exactly one row is listed.
            string id = Columna("txtCodigo").Single();

            nav.Evento("filaSeleccionada", "0");
            Assert.Contains("window.parent.ActualizaBusquedaAbogado(" + id + ",'ActualizaAbogado');", nav.Html);
            Assert.Contains("window.parent.$.modal.close();", nav.Html);

            Pulsar("ToolbarBusqueda$btnSalir");
            Assert.Contains("window.parent.$.modal.close();", nav.Html);
        }
    }
}
