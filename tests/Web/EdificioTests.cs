/*
 * Drives the building search and edit pages of the running site through Navegador, with rows
 * inserted straight into the database. Every name ends in a per-instance GUID marker, so a search
 * by that marker sees only this test's rows and Dispose can delete them afterwards. The
 * constructor logs in, so each test starts with a session. Edificio seeds rows, Buscar loads the
 * search page and posts the filter form, and Nombres reads the listed names from the returned
 * HTML. Abrir picks a row by its position in that list, so it needs a search result on screen
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using RALVAVEX.GRSalas.BC.Util;
using Xunit;

namespace GRSalas.Tests.Web
{
    /// <summary>BuscarEdificio y Edificio en el sitio en marcha.</summary>
    public class EdificioTests : IDisposable
    {
        /// <summary>
        /// Prefix for every content control name the page posts.
        /// </summary>
        private const string C = Navegador.Contenido;
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so names are like "E00
        /// &lt;marca&gt;" and LIKE "%" + marca finds them all.
        /// </summary>
        private readonly string marca = Guid.NewGuid().ToString("N");
        private readonly Navegador nav = new Navegador();

        public EdificioTests() => nav.IniciarSesion();

        public void Dispose()
        {
            // Rooms inserted by a test carry a building id, so they are removed before the
            // buildings.
            BaseDatos.Ejecutar("DELETE FROM sala WHERE desc_sala = @p0", marca);
            BaseDatos.Ejecutar("DELETE FROM edificio WHERE desc_edificio LIKE @p0", "%" + marca);
            nav.Dispose();
        }

        /// <summary>
        /// Returns the new id through RETURNING. The defaults, country 2, zone 2 and not baja, are
        /// the values the filter test searches for, so a default row matches that search.
        /// </summary>
        private int Edificio(string nombre, int pais = 2, int zona = 2, bool baja = false) =>
            (int)BaseDatos.Escalar("INSERT INTO edificio (desc_edificio, id_pais, id_time_zone, baja) VALUES (@p0, @p1, @p2, @p3) RETURNING id_edificio",
                nombre + " " + marca, pais, zona, baja);

        /// <summary>
        /// A submit button reaches the server as its name with any value, here C + toolbar + "$" +
        /// button. The caller's dictionary is changed in place.
        /// </summary>
        private string Pulsar(string barra, string boton, Dictionary<string, string> campos = null)
        {
            campos = campos ?? new Dictionary<string, string>();
            campos[C + barra + "$" + boton] = "x";
            return nav.Post(campos);
        }

        /// <summary>
        /// An empty country or zone leaves that filter unset. For chkBaja, null removes the field
        /// from the posted form (Navegador.Post drops null values), so the box is unchecked, while
        /// "on" checks it. The name filter is always the marker.
        /// </summary>
        private void Buscar(string url = "/BuscarEdificio.aspx", string pais = "", string zona = "", bool baja = false)
        {
            nav.Get(url);
            Pulsar("ToolbarBusqueda", "btnBuscar", new Dictionary<string, string>
                { [C + "txtNombre"] = marca, [C + "cboPais"] = pais, [C + "cboZonaHoraria"] = zona, [C + "chkBaja"] = baja ? "on" : null });
        }

        /// <summary>
        /// Takes every value attribute ending in " " + marca from the decoded page, in page order,
        /// which is the order of the result rows.
        /// </summary>
        private List<string> Nombres() => Regex.Matches(nav.Texto, "value=\"([^\"]+ " + marca + ")\"").Cast<Match>().Select(m => m.Groups[1].Value).ToList();

        /// <summary>
        /// Raises the page's own filaSeleccionada event with the row's index. For example, with
        /// Nombres() = ["Libre …", "Ocupado …"], Abrir("Ocupado") sends "1". A name that is not
        /// listed sends "-1".
        /// </summary>
        private void Abrir(string nombre) => nav.Evento("filaSeleccionada", Nombres().IndexOf(nombre + " " + marca).ToString());

        /// <summary>
        /// The name is posted exactly as given, with no marker added, so callers append it
        /// themselves when the record must be found again.
        /// </summary>
        private Dictionary<string, string> Ficha(string nombre) => new Dictionary<string, string>
        {
            [C + "txtNombre$txt"] = nombre, [C + "txtDireccion$txt"] = "Calle 1", [C + "cboPais"] = "3",
            [C + "cboZonaHoraria"] = "2", [C + "txtRepeticionDias$txt"] = "7", [C + "txtRepeticionVeces$txt"] = "4"
        };

        [Fact]
        public void BuscarPorFiltrosOrdenarYPaginar()
        {
            // Eleven matching rows, E00 to E10. Zero padding makes text order match number order.
            // The assertions expect ten rows on the first page and one on the second.
            for (int i = 0; i < 11; i++) Edificio("E" + i.ToString("00"));
            // Each of these rows fails exactly one filter: another country, another zone, baja, or
            // an unlisted country.
            Edificio("Otro país", pais: 1);
            Edificio("Otra zona", zona: 1);
            Edificio("De baja", baja: true);
            Edificio("A", pais: 99);

            Buscar(pais: "2", zona: "2");
            Assert.Contains("Resultado de la búsqueda [11  registros]", nav.Texto);
            Assert.Equal(Enumerable.Range(0, 10).Select(i => "E" + i.ToString("00") + " " + marca), Nombres());
            Assert.Contains("value=\"[2]  Portugal\"", nav.Texto);

            // The first click on the Nombre header sorts ascending (E00 first) and the second
            // sorts descending (E10 first). Page 2 of the descending order then holds only the
            // eleventh row, E00.
            nav.Enlace("Nombre");
            Assert.Equal("E00 " + marca, Nombres()[0]);
            nav.Enlace("Nombre");
            Assert.Equal("E10 " + marca, Nombres()[0]);
            nav.Enlace("2");
            Assert.Equal(new[] { "E00 " + marca }, Nombres());

            Buscar(baja: true);
            Assert.Equal(new[] { "De baja " + marca }, Nombres());
            // Without a country filter, the row with country 99 is listed, and its country label
            // is expected to have nothing after the code.
            Buscar();
            Assert.Contains("value=\"[99]  \"", nav.Texto);
        }

        [Fact]
        public void NuevoGuardaYVuelveConElFiltro()
        {
            // Searching first stores the filter, so after saving the page returns with
            // existeFiltro=true and the name box still holds the marker.
            Buscar();
            Pulsar("ToolbarBusqueda", "btnNuevo");
            Assert.Equal("/Edificio.aspx", nav.Url.AbsolutePath);
            Assert.DoesNotContain("BotonEliminar", nav.Html);

            // A name made of one space must fail validation and keep the user on the edit page.
            Pulsar("ToolbarEdicion", "btnGuardar", Ficha(" "));
            Assert.Contains("El nombre del edificio es obligatorio.", nav.Texto);
            Assert.Equal("/Edificio.aspx", nav.Url.AbsolutePath);

            Pulsar("ToolbarEdicion", "btnGuardar", Ficha("Nuevo " + marca));
            Assert.Equal("/BuscarEdificio.aspx?existeFiltro=true", nav.Url.PathAndQuery);
            Assert.Contains("value=\"" + marca + "\"", nav.Html);
            Assert.Equal(new[] { "Nuevo " + marca }, Nombres());
            // concat_ws joins the five saved columns with '|', so one query checks every field
            // posted by Ficha.
            Assert.Equal("Calle 1|3|2|7|4", BaseDatos.Escalar("SELECT concat_ws('|', direccion, id_pais, id_time_zone, repeticion_dias, repeticion_veces) FROM edificio WHERE desc_edificio = @p0", "Nuevo " + marca));
        }

        [Fact]
        public void EditarDesdeLaLista()
        {
            int id = Edificio("Antes");
            Buscar();
            Abrir("Antes");
            Assert.Equal("/Edificio.aspx", nav.Url.AbsolutePath);
            Assert.Contains("value=\"Antes " + marca + "\"", nav.Html);
            Assert.Contains("value=\"" + id + "\"", nav.Html);

            // Only the name is posted. Post fills in the rest from the form the page rendered. The
            // count of 1 shows the record was updated, not inserted again.
            Pulsar("ToolbarEdicion", "btnGuardar", new Dictionary<string, string> { [C + "txtNombre$txt"] = "Después " + marca });
            Assert.Equal(new[] { "Después " + marca }, Nombres());
            Assert.Equal(1L, BaseDatos.Escalar("SELECT count(*) FROM edificio WHERE desc_edificio LIKE @p0", "%" + marca));
        }

        [Fact]
        public void EliminarBorraDaDeBajaConRelacionesYAvisaSiNoEstaCreado()
        {
            // "Libre" has no rooms and must be deleted outright. "Ocupado" gets a room, so
            // deleting it first asks for confirmation and then marks it baja.
            int libre = Edificio("Libre"), ocupado = Edificio("Ocupado");
            BaseDatos.Ejecutar("INSERT INTO sala (desc_sala, id_edificio) VALUES (@p0, @p1)", marca, ocupado);
            Buscar();
            Abrir("Libre");
            Pulsar("ToolbarEdicion", "BotonEliminar");
            Assert.Equal("/BuscarEdificio.aspx", nav.Url.AbsolutePath);
            Assert.Equal(0L, BaseDatos.Escalar("SELECT count(*) FROM edificio WHERE id_edificio = @p0", libre));

            Abrir("Ocupado");
            Pulsar("ToolbarEdicion", "BotonEliminar");
            // The page answers with a confirm script that calls EliminarRegistro. The test raises
            // that event directly, as the browser would after the user clicks OK.
            Assert.Contains("se dará de baja. ¿Desea continuar?')){ EliminarRegistro();}", nav.Texto);
            nav.Evento("EliminarRegistro", "");
            Assert.Equal("/BuscarEdificio.aspx", nav.Url.AbsolutePath);
            Assert.True((bool)BaseDatos.Escalar("SELECT baja FROM edificio WHERE id_edificio = @p0", ocupado));

            int borrado = Edificio("Borrado");
            Buscar();
            // The row is listed and then removed from the database, so the edit page opens on a
            // record that no longer exists, and delete must warn instead.
            BaseDatos.Ejecutar("DELETE FROM edificio WHERE id_edificio = @p0", borrado);
            Abrir("Borrado");
            Pulsar("ToolbarEdicion", "BotonEliminar");
            Assert.Contains("No se puede eliminar un registro que aún no se ha creado.", nav.Texto);
        }

        [Fact]
        public void ListaEmergenteDevuelveLaFilaYSeCierra()
        {
            int id = Edificio("Lista");
            // List mode opens the search as a popup picker, with no menu.
            Buscar("/BuscarEdificio.aspx?TipoBusqueda=lista&Fnc_Actualiza_Busqueda=ActualizaUsuario");
            Assert.DoesNotContain("class=\"menu\"", nav.Html);

            Abrir("Lista");
            // "\r" is removed so the script's line break compares equal whatever newline style the
            // page uses.
            Assert.Contains("window.parent.ActualizaBusquedaAbogado(" + id + ",'ActualizaAbogado');\nwindow.parent.$.modal.close();", nav.Html.Replace("\r", ""));

            // In list mode, Salir only closes the parent's modal.
            Pulsar("ToolbarBusqueda", "btnSalir");
            Assert.Contains("window.parent.$.modal.close();", nav.Html);
        }
    }
}
