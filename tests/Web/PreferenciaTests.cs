/*
 * Tests the preference page on the running site. Preferences belong to the signed-in user, and
 * every test uses the same default account, so the constructor first deletes that user's
 * preferences. It then seeds a building (through the EDIFICIO class) and one room in it, logs in
 * and opens the page. Elegir imitates an AutoPostBack list change, Pulsar a toolbar button,
 * Elegido reads a list's selected value from the re-rendered form, and Guardada reads a saved
 * column from the database. Dispose removes preferences for the building, then the room, then the
 * building.
 */
using System;
using System.Collections.Generic;
using RALVAVEX.GRSalas.BC;
using RALVAVEX.GRSalas.BC.Util;
using Xunit;

namespace GRSalas.Tests.Web
{
    /// <summary>Preferencia.aspx. Las preferencias son de admin@ralvavex.com: cada prueba parte sin ellas.</summary>
    public class PreferenciaTests : IDisposable
    {
        private const string Admin = "admin@ralvavex.com";
                private readonly string marca = Guid.NewGuid().ToString("N");
        private readonly Navegador nav = new Navegador();
        private readonly EDIFICIO edificio;
        private readonly int sala;

        #region Datos

        public PreferenciaTests()
        {
            // lower() lets a stored address in any case match the lower-case constant.
            BaseDatos.Ejecutar("DELETE FROM preferencias WHERE lower(email_usuario) = @p0", Admin);
            // Country 4 is the country the tests choose, so the building appears once that country
            // is picked.
            edificio = new EDIFICIO { DESC_EDIFICIO = "Edificio " + marca, ID_PAIS = 4, ID_TIME_ZONE = 1 };
            edificio.Guardar();
            sala = (int)BaseDatos.Escalar("INSERT INTO sala (desc_sala, id_edificio) VALUES (@p0, @p1) RETURNING id_sala", "Sala " + marca, edificio.ID_EDIFICIO);
            nav.IniciarSesion();
            nav.Get("Preferencia.aspx");
        }

        public void Dispose()
        {
            BaseDatos.Ejecutar("DELETE FROM preferencias WHERE id_edificio = @p0", edificio.ID_EDIFICIO);
            BaseDatos.Ejecutar("DELETE FROM sala WHERE id_sala = @p0", sala);
            BaseDatos.Ejecutar("DELETE FROM edificio WHERE id_edificio = @p0", edificio.ID_EDIFICIO);
            nav.Dispose();
        }

        /// <summary>
        /// The column name is pasted into the SQL text, so only fixed column names are passed.
        /// </summary>
        private static object Guardada(string columna) =>
            BaseDatos.Escalar("SELECT " + columna + " FROM preferencias WHERE email_usuario = @p0", Admin);

        #endregion

        #region Página

        /// <summary>Cambia una lista con AutoPostBack.</summary>
        private void Elegir(string lista, object valor) =>
            nav.Post(new Dictionary<string, string> { [Navegador.Contenido + lista] = valor.ToString(), ["__EVENTTARGET"] = Navegador.Contenido + lista });

        /// <summary>
        /// The button is posted with its caption as the value.
        /// </summary>
        private void Pulsar(string boton, string texto, Dictionary<string, string> campos = null)
        {
            campos = campos ?? new Dictionary<string, string>();
            campos[Navegador.Contenido + "ToolbarEdicion$" + boton] = texto;
            nav.Post(campos);
        }

        /// <summary>
        /// Throws KeyNotFoundException if the list is absent from the form, and Campos also leaves
        /// out disabled lists.
        /// </summary>
        private string Elegido(string lista) => nav.Campos()[Navegador.Contenido + lista];

        #endregion

        [Fact]
        public void ElegirEnCascadaGuardarYVolverAVerlo()
        {
            Assert.Contains("Ana García (admin@ralvavex.com)", nav.Texto);

            // Lists cascade: the country limits the buildings, and rooms appear only after a
            // building is chosen.
            Elegir("cboPais", 4);
            Assert.Contains("Edificio " + marca, nav.Texto);
            Assert.DoesNotContain("Sala " + marca, nav.Texto);
            Elegir("cboEdificio", edificio.ID_EDIFICIO);
            Assert.Contains("Sala " + marca, nav.Texto);
            // Room, zone and language go with the save. Country and building are already in the
            // form from the earlier postbacks.
            Pulsar("btnGuardar", "Guardar", new Dictionary<string, string>
            {
                [Navegador.Contenido + "cboSala"] = sala.ToString(), [Navegador.Contenido + "cboZonaHoraria"] = "3", [Navegador.Contenido + "cboIdioma"] = "2"
            });

            Assert.Equal("/Default.aspx", nav.Url.AbsolutePath);
            // Escalar's boxed value is compared with the int room id as objects, so the column
            // must come back as an int.
            Assert.Equal(sala, Guardada("id_sala"));
            // Reloading the page shows each list is filled from the stored preference, not from
            // the last post.
            nav.Get("Preferencia.aspx");
            Assert.Equal("4", Elegido("cboPais"));
            Assert.Equal(edificio.ID_EDIFICIO.ToString(), Elegido("cboEdificio"));
            Assert.Equal(sala.ToString(), Elegido("cboSala"));
            Assert.Equal("3", Elegido("cboZonaHoraria"));
            Assert.Equal("2", Elegido("cboIdioma"));
        }

        [Fact]
        public void EliminarBorraLasPreferenciasYSalirVuelveAlInicio()
        {
            // A preference with a building and no room must show the building selected and an
            // empty room list value.
            BaseDatos.Ejecutar("INSERT INTO preferencias (email_usuario, id_edificio) VALUES (@p0, @p1)", Admin, edificio.ID_EDIFICIO);
            nav.Get("Preferencia.aspx");
            Assert.Equal(edificio.ID_EDIFICIO.ToString(), Elegido("cboEdificio"));
            Assert.Equal("", Elegido("cboSala"));

            Pulsar("BotonEliminar", "Eliminar");
            Assert.Equal("/Default.aspx", nav.Url.AbsolutePath);
            Assert.Null(Guardada("id_edificio"));

            nav.Get("Preferencia.aspx");
            // With no preference stored, the country list falls back to its empty option.
            Assert.Equal("", Elegido("cboPais"));
            Pulsar("btnSalir", "Salir");
            Assert.Equal("/Default.aspx", nav.Url.AbsolutePath);
        }

        [Fact]
        public void GuardarSinEdificioAvisaYNoGuarda()
        {
            // A country with no building chosen must fail validation, stay on the page and store
            // nothing.
            Elegir("cboPais", 4);
            Pulsar("btnGuardar", "Guardar");

            Assert.Equal("/Preferencia.aspx", nav.Url.AbsolutePath);
            Assert.Contains("Debe seleccionar un edificio.", nav.Texto);
            Assert.Null(Guardada("id_edificio"));
        }
    }
}
