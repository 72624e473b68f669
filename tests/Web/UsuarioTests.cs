/*
 * Exercises the user search, the user edit page and the people finder against the running site,
 * seeding and checking rows through BaseDatos. Each user a test creates has marca at the end of
 * its nombre and in apellido2 and email, so Filtro can narrow searches to it and Dispose can
 * delete it. Alta inserts directly into the database, Ficha fills the edit form, and Boton posts
 * the form with the named toolbar button.
 */
using System;
using System.Collections.Generic;
using RALVAVEX.GRSalas.BC.Util;
using Xunit;

namespace GRSalas.Tests.Web
{
    /// <summary>BuscarUsuario, Usuario y BuscarUsuarioGesusu en el sitio en marcha.</summary>
    public class UsuarioTests : IDisposable
    {
        private const string C = Navegador.Contenido;
        /// <summary>
        /// Keeps the first 12 of the 32 hex digits.
        /// </summary>
        private readonly string marca = Guid.NewGuid().ToString("N").Substring(0, 12);
        private readonly Navegador nav = new Navegador();

        /// <summary>
        /// A correo without "@" gets the marca domain appended; for example, "e3" becomes "e3@"
        /// plus marca plus ".es". A full address is stored unchanged.
        /// </summary>
        private void Alta(string nombre, string apellido1, string correo, bool activo = true) =>
            BaseDatos.Ejecutar("INSERT INTO usuario (nombre, apellido1, apellido2, email, activo) VALUES (@p0, @p1, @p2, @p3, @p4)",
                nombre, apellido1, "B" + marca, correo.Contains("@") ? correo : correo + "@" + marca + ".es", activo);

        /// <summary>
        /// Lookup is by nombre alone, so callers pass names that contain marca.
        /// </summary>
        private static object Campo(string columna, string nombre) =>
            BaseDatos.Escalar("SELECT " + columna + " FROM usuario WHERE nombre = @p0", nombre);

        /// <summary>
        /// The button field's value is its caption text, which is posted along with a copy of the
        /// given fields.
        /// </summary>
        private string Boton(string boton, string texto, Dictionary<string, string> campos = null)
        {
            var datos = new Dictionary<string, string>(campos ?? new Dictionary<string, string>());
            datos[C + boton] = texto;
            return nav.Post(datos);
        }

        /// <summary>
        /// Apellidos and name are sent in lower case while Alta stores upper-case prefixes, so
        /// these searches also check that matching ignores case. A null chkActivo leaves only
        /// inactive users in scope, as the test at the end of the first fact shows.
        /// </summary>
        private Dictionary<string, string> Filtro(string nombre, bool activo = true) => new Dictionary<string, string>
        {
            [C + "txtNombre"] = nombre, [C + "txtApellidos"] = "b" + marca, [C + "txtEmail"] = marca, [C + "chkActivo"] = activo ? "on" : null
        };

        /// <summary>
        /// The edit inputs carry a "$txt" suffix on their names. Apellido1 is fixed to "A", which
        /// the edit test later reads back.
        /// </summary>
        private Dictionary<string, string> Ficha(string nombre, string correo, string observaciones = "") => new Dictionary<string, string>
        {
            [C + "txtNombre$txt"] = nombre, [C + "txtApellido1$txt"] = "A", [C + "txtApellido2$txt"] = "B" + marca,
            [C + "txtEmail$txt"] = correo, [C + "txtObservaciones$txt"] = observaciones
        };

        public void Dispose()
        {
            // The seeded finder account is also removed by its email, because one test renames it
            // so that its nombre no longer ends in marca.
            BaseDatos.Ejecutar("DELETE FROM usuario WHERE nombre LIKE @p0 OR email = 'gesusu@ralvavex.com'", "%" + marca);
            nav.Dispose();
        }

        [Fact]
        public void BuscarFiltraOrdenaPaginaYRecuerdaElFiltro()
        {
            // Eleven active users A00 to A10 match; the inactive one and the one named "O" plus
            // marca must not appear, which gives 11 records.
            for (int i = 0; i < 11; i++) Alta("N" + marca, "A" + i.ToString("00"), "e" + i);
            Alta("N" + marca, "Baja", "baja", false);
            Alta("O" + marca, "Otro", "otro");
            nav.IniciarSesion();
            nav.Get("/BuscarUsuario.aspx");

            Boton("ToolbarBusqueda$btnBuscar", "Buscar", Filtro("n" + marca));
            Assert.Contains("[11  registros]", nav.Texto);
            // Two header clicks sort descending, so page 2 holds only A00.
            nav.Enlace("Apellidos", "grdBuscar");
            nav.Enlace("Apellidos", "grdBuscar");
            Assert.Contains(">A10 B" + marca + "<", nav.Html);
            nav.Enlace("2", "grdBuscar");
            Assert.Contains(">A00 B" + marca + "<", nav.Html);
            Assert.DoesNotContain(">A10 B", nav.Html);

            nav.Evento("filaSeleccionada", "0");
            Assert.EndsWith("/Usuario.aspx", nav.Url.AbsolutePath);
            Assert.Contains("value=\"A00\"", nav.Html);
            // Salir must restore the lower-case filter and the descending sort, shown by the
            // "desc" class.
            Boton("ToolbarEdicion$btnSalir", "Salir");
            Assert.Contains("value=\"n" + marca + "\"", nav.Html);
            Assert.Contains(">A00 B" + marca + "<", nav.Html);
            Assert.Contains("class=\"desc\"", nav.Html);

            // An empty name with activo off lists only the inactive user.
            Boton("ToolbarBusqueda$btnBuscar", "Buscar", Filtro("", false));
            Assert.Contains("[1  registros]", nav.Texto);
            Assert.Contains(">Baja B" + marca + "<", nav.Html);
        }

        [Fact]
        public void NuevoGuardaEditaYElimina()
        {
            nav.IniciarSesion();
            nav.Get("/BuscarUsuario.aspx");
            Boton("ToolbarBusqueda$btnNuevo", "Nuevo");
            // 600 characters of observations are posted, and the assert expects 500 stored.
            Boton("ToolbarEdicion$btnGuardar", "Guardar", Ficha("N" + marca, "n@" + marca + ".es", new string('x', 600)));
            Assert.EndsWith("/BuscarUsuario.aspx", nav.Url.AbsolutePath);
            Assert.Equal(500, Campo("length(observaciones)", "N" + marca));

            Boton("ToolbarBusqueda$btnBuscar", "Buscar", Filtro("n" + marca));
            nav.Evento("filaSeleccionada", "0");
            // Only the name is posted; the assert checks that apellido1 still reads "A".
            Boton("ToolbarEdicion$btnGuardar", "Guardar", new Dictionary<string, string> { [C + "txtNombre$txt"] = "M" + marca });
            Assert.Equal("A", Campo("apellido1", "M" + marca));

            Boton("ToolbarBusqueda$btnBuscar", "Buscar", Filtro("m" + marca));
            nav.Evento("filaSeleccionada", "0");
            Boton("ToolbarEdicion$BotonEliminar", "Eliminar");
            Assert.EndsWith("/BuscarUsuario.aspx", nav.Url.AbsolutePath);
            Assert.Null(Campo("id_usuario", "M" + marca));
        }

        [Fact]
        public void ReglaRotaMuestraSuMensajeYNoSeEliminaLoNoGuardado()
        {
            nav.IniciarSesion();
            nav.Get("/Usuario.aspx");
            // The email differs from an existing account only in case, and the page must reject
            // the save and write nothing.
            Boton("ToolbarEdicion$btnGuardar", "Guardar", Ficha("N" + marca, "ADMIN@ralvavex.com"));
            Assert.Contains("Ya existe un usuario con el correo electrónico", nav.Texto);
            Assert.Null(Campo("id_usuario", "N" + marca));

            // Borrado por otro mientras se ve en la lista: se abre sin guardar.
            Alta("N" + marca, "A", "n");
            nav.Get("/BuscarUsuario.aspx");
            Boton("ToolbarBusqueda$btnBuscar", "Buscar", Filtro("n" + marca));
            // The user is deleted after it is listed but before it is opened, so Eliminar must
            // report a record that is not yet created.
            BaseDatos.Ejecutar("DELETE FROM usuario WHERE nombre = @p0", "N" + marca);
            nav.Evento("filaSeleccionada", "0");
            Boton("ToolbarEdicion$BotonEliminar", "Eliminar");
            Assert.Contains("No se puede eliminar un registro que aún no se ha creado.", nav.Texto);
        }

        [Fact]
        public void BuscadorDePersonasFiltraEligeYSale()
        {
            nav.IniciarSesion();
            nav.Get("/BuscarUsuarioGesusu.aspx");
            // The default login sees three people, and the two header clicks must put one listed
            // person ahead of the admin account.
            Assert.Contains("[3  registros]", nav.Texto);
            Assert.Contains("luis.martin@ralvavex.com", nav.Html);
            Assert.Contains("marta.ruiz@ralvavex.com", nav.Html);
            Assert.DoesNotContain("jorge.diaz@ralvavex.com", nav.Html);
            nav.Enlace("Nombre");
            nav.Enlace("Nombre");
            Assert.True(nav.Html.IndexOf("marta.ruiz@") < nav.Html.IndexOf("admin@"));

            // Upper-case "MAR" and lower-case "ruiz" must still narrow the list to one person.
            Boton("ToolbarBusqueda$btnBuscar", "Buscar", new Dictionary<string, string> { [C + "txtNombre"] = "MAR", [C + "txtApellido1"] = "ruiz" });
            Assert.Contains("[1  registros]", nav.Texto);
            nav.Evento("filaSeleccionada", "0");
            // Choosing a person passes their full name and email to the parent and closes the
            // modal; Salir only closes it.
            Assert.Contains("window.parent.ActualizaUsuario('Marta Ruiz Sanz','marta.ruiz@ralvavex.com');\nwindow.parent.$.modal.close();", nav.Html);

            Boton("ToolbarBusqueda$btnSalir", "Salir");
            Assert.Contains("<script>\nwindow.parent.$.modal.close();", nav.Html);
        }

        [Fact]
        public void BuscadorSinPersonaOSinPuestosEnMaestros()
        {
            Alta("G" + marca, "A", "gesusu@ralvavex.com");
            nav.IniciarSesion("gesusu@ralvavex.com", "gesusu");
            nav.Get("/BuscarUsuarioGesusu.aspx");
            // Logged in as the seeded account, the name filter is prefilled with that user's full
            // name, and the list changes accordingly.
            Assert.Contains("value=\"G" + marca + " A B" + marca + "\"", nav.Html);
            Assert.Contains("admin@ralvavex.com", nav.Html);
            Assert.DoesNotContain("luis.martin@ralvavex.com", nav.Html);

            // After the rename, the page must load without redirecting and list none of the seeded
            // addresses.
            BaseDatos.Ejecutar("UPDATE usuario SET nombre = 'Sin', apellido1 = 'Puesto', apellido2 = NULL WHERE email = 'gesusu@ralvavex.com'");
            nav.IniciarSesion("gesusu@ralvavex.com", "gesusu");
            nav.Get("/BuscarUsuarioGesusu.aspx");
            Assert.Equal("/BuscarUsuarioGesusu.aspx", nav.Url.AbsolutePath);
            Assert.DoesNotContain("@ralvavex.com", nav.Html);
        }
    }
}
