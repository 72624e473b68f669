/*
 * Exercises the resource-type search and edit pages by driving a Navegador against the running
 * site and by seeding and reading the database through BaseDatos. Each test instance gets its own
 * GUID in marca and appends it to every description it writes. That lets Filas, Columna and the
 * cleanup in Dispose touch only this test's rows. Pulsar, Buscar and Abrir build the postback
 * fields for toolbar buttons, the search filter and opening the first result. xUnit calls Dispose
 * after each test, which deletes the seeded rooms, buildings and types and then closes the
 * browser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using RALVAVEX.GRSalas.BC.Util;
using Xunit;

namespace GRSalas.Tests.Web
{
    /// <summary>BuscarTipoRecurso y TipoRecurso en el sitio en marcha.</summary>
    public class TipoRecursoTests : IDisposable
    {
        private const string C = Navegador.Contenido;
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so the value can be appended
        /// straight onto descriptions and room names.
        /// </summary>
        private readonly string marca = Guid.NewGuid().ToString("N");
        private readonly Navegador nav = new Navegador();

        /// <summary>Tipo "es marca", descrito en español e inglés.</summary>
        private int Tipo(string es, string en, bool baja = false)
        {
            // One statement inserts the type with the Spanish text as its main description, then
            // adds two rows to tipo_recurso_idioma for language ids 1 and 2. Both rows carry the
            // same id, so whichever row Escalar reads gives the new type's id.
            return (int)BaseDatos.Escalar("WITH t AS (INSERT INTO tipo_recurso (desc_tipo_recurso, baja) VALUES (@p0, @p1) RETURNING id_tipo_recurso) INSERT INTO " +
                "tipo_recurso_idioma SELECT id_tipo_recurso, 1, @p0 FROM t UNION SELECT id_tipo_recurso, 2, @p2 FROM t RETURNING id_tipo_recurso", es + " " + marca, baja, en + " " + marca);
        }

        /// <summary>
        /// The column name is concatenated into the SQL, so callers pass only literal column names.
        /// The row is found by the same Spanish description plus marca that Tipo stored.
        /// </summary>
        private object Columna(string columna, string es) => BaseDatos.Escalar("SELECT " + columna + " FROM tipo_recurso WHERE desc_tipo_recurso = @p0", es + " " + marca);

        public void Dispose()
        {
            // Room links are deleted before the rooms, and rooms before buildings and types. The
            // LIKE pattern matches any description ending in a space plus marca, so it also
            // removes types created through the page, such as "Proyector".
            BaseDatos.Ejecutar("DELETE FROM sala_tipo_recurso WHERE id_sala IN (SELECT id_sala FROM sala WHERE desc_sala = @p0); DELETE FROM sala WHERE desc_sala = @p0; " +
                "DELETE FROM edificio WHERE desc_edificio = @p0; DELETE FROM tipo_recurso WHERE desc_tipo_recurso LIKE '% ' || @p0", marca);
            nav.Dispose();
        }

        /// <summary>
        /// The caller's dictionary is copied so it is not changed. The toolbar button's field is
        /// added with a non-empty value so the post counts as a click on it.
        /// </summary>
        private void Pulsar(string boton, Dictionary<string, string> campos = null) =>
            nav.Post(new Dictionary<string, string>(campos ?? new Dictionary<string, string>()) { [C + "Toolbar" + boton] = "x" });

        private void Buscar(string texto, bool baja = false) =>
            Pulsar("Busqueda$btnBuscar", new Dictionary<string, string> { [C + "txtDescripcion"] = texto, [C + "chkBaja"] = baja ? "on" : null });

        /// <summary>Descripciones de esta prueba en la rejilla de búsqueda.</summary>
        private List<string> Filas() => Regex.Matches(nav.Html, @"value=""([^""]*)""[^>]*grdBuscar\$ctl\d+\$txtDescripcion""")
            .Cast<Match>().Select(m => m.Groups[1].Value).Where(d => d.EndsWith(marca)).ToList();

        /// <summary>
        /// Filtering by the full description leaves the wanted type as row 0, and the
        /// filaSeleccionada event opens that row for editing.
        /// </summary>
        private void Abrir(string es)
        {
            nav.Get("BuscarTipoRecurso.aspx");
            Buscar(es + " " + marca);
            nav.Evento("filaSeleccionada", "0");
        }

        /// <summary>Descripción de la fila de ese idioma: valor (1) y nombre (2).</summary>
        private GroupCollection Descripcion(string idioma) =>
            Regex.Match(Regex.Matches(nav.Html, "<tr>.*?</tr>", RegexOptions.Singleline).Cast<Match>().First(f => f.Value.Contains(">" + idioma + "<")).Value,
                @"<input(?:[^>]*value=""([^""]*)"")?[^>]*name=""([^""]*txtDescripcion)""").Groups;

        [Fact]
        public void BuscarOrdenarPaginarYVolverConElFiltro()
        {
            for (int i = 0; i < 11; i++) Tipo($"Tipo {i:00}", $"Type {i:00}");
            Tipo("Tipo baja", "Type baja", true);
            // With the English culture, the grid shows the "Type" descriptions.
            nav.IniciarSesion(idioma: "en-GB");
            nav.Get("BuscarTipoRecurso.aspx");

            // "Type 0" matches Type 00 to Type 09, which is ten names; Type 10 does not contain
            // it.
            Buscar("Type 0");
            Assert.Equal(10, Filas().Count);
            Buscar(marca);
            // Two clicks on the header sort descending, so Type 10 comes first, and page 2 holds
            // only the eleventh row, Type 00.
            nav.Enlace("Descripción", "grdBuscar");
            nav.Enlace("Descripción", "grdBuscar");
            Assert.Equal("Type 10 " + marca, Filas()[0]);
            nav.Enlace("2", "grdBuscar");
            Assert.Equal(new[] { "Type 00 " + marca }, Filas());

            // Opening a row and pressing Salir must return with the filter text and the page it
            // left.
            nav.Evento("filaSeleccionada", "0");
            Pulsar("Edicion$btnSalir");
            Assert.Equal(marca, nav.Campos()[C + "txtDescripcion"]);
            Assert.Equal(new[] { "Type 00 " + marca }, Filas());

            // Ticking chkBaja lists only the deregistered type.
            Buscar(marca, true);
            Assert.Equal(new[] { "Type baja " + marca }, Filas());
        }

        [Fact]
        public void NuevoGuardaSusDescripcionesYEditarAnadeLosIdiomasNuevos()
        {
            nav.IniciarSesion();
            nav.Get("TipoRecurso.aspx");
            // The description inputs are named per row, so their names are read from the page
            // before posting.
            Pulsar("Edicion$btnGuardar", new Dictionary<string, string>
            {
                [Descripcion("Español")[2].Value] = "Proyector " + marca,
                [Descripcion("English")[2].Value] = "Projector " + marca
            });

            Assert.NotNull(Columna("id_tipo_recurso", "Proyector"));

            // The culture is "x-" plus the first 8 characters of marca; the language name is marca
            // itself, which Descripcion then uses to find that language's row.
            object idioma = BaseDatos.Escalar("INSERT INTO idioma (cultura, desc_idioma) VALUES (@p0, @p1) RETURNING id_idioma", "x-" + marca.Substring(0, 8), marca);
            // Dispose does not remove languages, so finally deletes this language's descriptions
            // and then the language, even if an assert fails.
            try
            {
                Abrir("Proyector");
                Assert.Equal("Proyector " + marca, Descripcion("Español")[1].Value);
                Assert.Equal("Projector " + marca, Descripcion("English")[1].Value);
                // The language added after saving still gets a row when the type is edited, and
                // that row is prefilled with the Spanish text.
                Assert.Equal("Proyector " + marca, Descripcion(marca)[1].Value);
            }
            finally
            {
                BaseDatos.Ejecutar("DELETE FROM tipo_recurso_idioma WHERE id_idioma = @p0", idioma);
                BaseDatos.Ejecutar("DELETE FROM idioma WHERE id_idioma = @p0", idioma);
            }
        }

        [Fact]
        public void EliminarBorraDaDeBajaOAvisaSiNoEstaCreado()
        {
            Tipo("Libre", "Free");
            // Builds a building and a room named marca and links the "Usado" type to that room, so
            // that type is in use.
            BaseDatos.Ejecutar("WITH e AS (INSERT INTO edificio (desc_edificio, id_pais, id_time_zone) VALUES (@p0, 1, 1) RETURNING id_edificio), s AS (INSERT INTO sala " +
                "(desc_sala, id_edificio) SELECT @p0, id_edificio FROM e RETURNING id_sala) INSERT INTO sala_tipo_recurso SELECT id_sala, @p1 FROM s", marca, Tipo("Usado", "Used"));
            nav.IniciarSesion();

            Abrir("Libre");
            Pulsar("Edicion$BotonEliminar");
            Assert.Null(Columna("id_tipo_recurso", "Libre"));

            // For the type in use, Eliminar only emits the ConfirmarBaja script, and baja stays
            // false until the darBaja event sets it.
            Abrir("Usado");
            Pulsar("Edicion$BotonEliminar");
            Assert.Contains("ConfirmarBaja();", nav.Html);
            Assert.Equal(false, Columna("baja", "Usado"));
            nav.Evento("darBaja", "");
            Assert.Equal(true, Columna("baja", "Usado"));

            // Nuevo followed by Guardar with no fields posted, then Eliminar, must show the
            // not-created message and stop rendering the delete button.
            Pulsar("Busqueda$btnNuevo");
            Pulsar("Edicion$btnGuardar");
            Pulsar("Edicion$BotonEliminar");
            Assert.Contains("No se puede eliminar un registro que aún no se ha creado.", nav.Texto);
            Assert.DoesNotContain("BotonEliminar", nav.Html);
        }

        [Fact]
        public void ElegirEnLaVentanaEmergenteAvisaALaQueLaAbrio()
        {
            int id = Tipo("Emergente", "Popup");
            nav.IniciarSesion();
            // The query string puts the search into popup-list mode and names the parent callback
            // Actualiza.
            nav.Get("BuscarTipoRecurso.aspx?TipoBusqueda=lista&Fnc_Actualiza_Busqueda=Actualiza");
            Buscar(marca);

            nav.Evento("filaSeleccionada", "0");

            // Choosing a row must call the parent's callback with the type id and close the modal.
            Assert.Contains("window.parent.Actualiza(" + id + ",'Actualiza');", nav.Html);
            Assert.Contains("window.parent.$.modal.close();", nav.Html);
        }
    }
}
