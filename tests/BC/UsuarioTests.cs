/*
 * Covers saving, loading, listing and deleting USUARIO. It uses the seeded administrator account
 * and users created per test with a Datos.Unico mark. Listar takes name, surname and email
 * filters, an active flag and an order expression. The assertions show its matching ignores case
 * and its ordering accepts free-form casing and spacing.
 */
using System.Linq;
using RALVAVEX.GRSalas.BC;
using Ralsara.ExceptionManagement;
using Xunit;

namespace GRSalas.Tests.BC
{
    public class UsuarioTests
    {
        [Fact]
        public void GuardarInsertaActualizaYListarFiltraYOrdena()
        {
            string marca = Datos.Unico("u");
            USUARIO b = new USUARIO { NOMBRE = "Beatriz " + marca, APELLIDO1 = "Sanz", APELLIDO2 = "Mora", EMAIL = "b" + marca + "@x.com", ACTIVO = true };
            b.Guardar();
            // Guardar on a new user assigns the generated id to ID_USUARIO.
            Assert.True(b.ID_USUARIO > 0);
            USUARIO a = new USUARIO { NOMBRE = "Alberto " + marca, APELLIDO1 = "Sanz", EMAIL = "a" + marca + "@x.com", ACTIVO = true };
            a.Guardar();
            USUARIO inactivo = new USUARIO { NOMBRE = "Carla " + marca, APELLIDO1 = "Sanz", EMAIL = "c" + marca + "@x.com", ACTIVO = false };
            inactivo.Guardar();

            // With the flag true, the inactive user is left out; ordering by description puts a
            // before b, and "descripcion  desc" reverses it.
            Assert.Equal(new[] { a.ID_USUARIO, b.ID_USUARIO }, Datos.Filas<FilaUsuario>(USUARIO.Listar(marca, "", "", true, "Descripcion")).Select(f => f.Codigo));
            Assert.Equal(new[] { b.ID_USUARIO, a.ID_USUARIO }, Datos.Filas<FilaUsuario>(USUARIO.Listar(marca, "", "", true, "descripcion  desc")).Select(f => f.Codigo));
            // The surname filter "SANZ MO" matches the joined surnames "Sanz Mora" regardless of
            // case, which excludes a, whose second surname is empty.
            FilaUsuario fila = Datos.Filas<FilaUsuario>(USUARIO.Listar(marca.ToUpper(), "SANZ MO", "", true, "Email asc")).Single();
            Assert.Equal("Sanz Mora", fila.Apellidos);
            Assert.Equal(b.EMAIL, Datos.Filas<FilaUsuario>(USUARIO.Listar("", "", "b" + marca, true, "Codigo")).Single().Email);
            // With the flag false, only the inactive user is listed.
            Assert.Equal(inactivo.ID_USUARIO, Datos.Filas<FilaUsuario>(USUARIO.Listar(marca, "", "", false, "Codigo")).Single().Codigo);

            // Loading by an upper-cased email finds the row. Saving then updates it in place,
            // keeping the id and untouched fields such as APELLIDO2.
            USUARIO leido = new USUARIO(b.EMAIL.ToUpper());
            leido.OBSERVACIONES = "cambiado";
            leido.ACTIVO = false;
            leido.Guardar();
            USUARIO releido = new USUARIO(b.ID_USUARIO);
            Assert.Equal(b.ID_USUARIO, leido.ID_USUARIO);
            Assert.Equal("cambiado", releido.OBSERVACIONES);
            Assert.False(releido.ACTIVO);
            Assert.Equal("Mora", releido.APELLIDO2);

            a.Borrar();
            // After Borrar, loading by that email gives an object whose EMAIL is null.
            Assert.Null(new USUARIO(a.EMAIL).EMAIL);
        }

        [Fact]
        public void GuardarRechazaDatosIncompletosYCorreoRepetido()
        {
            USUARIO vacio = new USUARIO();
            // An empty user fails with one message naming both the name and the email, and no id
            // is assigned.
            BusinessException ex = Assert.Throws<BusinessException>(() => vacio.Guardar());
            Assert.Contains("nombre", ex.Message);
            Assert.Contains("correo", ex.Message);
            Assert.Equal(0, vacio.ID_USUARIO);

            USUARIO repetido = new USUARIO { NOMBRE = "Otra", APELLIDO1 = "Ana", EMAIL = "ADMIN@ralvavex.com", ACTIVO = true };
            // The duplicate check ignores case: the administrator's email in upper case counts as
            // already existing.
            Assert.Contains("Ya existe", Assert.Throws<BusinessException>(() => repetido.Guardar()).Message);

            USUARIO admin = new USUARIO("admin@ralvavex.com");
            // Re-saving the loaded administrator is not treated as a duplicate of itself, and the
            // stored name stays as it was.
            admin.Guardar();
            Assert.Equal("Ana", new USUARIO(admin.ID_USUARIO).NOMBRE);
        }

        [Fact]
        public void ListarParaBusquedasDaLosAdministradoresActivos()
        {
            USUARIO inactivo = new USUARIO { NOMBRE = "Inactivo", APELLIDO1 = "X", EMAIL = Datos.Unico("i") + "@x.com", ACTIVO = false };
            inactivo.Guardar();
            // ListarParaBusquedas returns people whose ID_PERSONA equals their USUARIO id; the
            // inactive user created here is left out.
            var personas = USUARIO.ListarParaBusquedas();
            var ana = personas.Single(p => p.EMAIL == "admin@ralvavex.com");
            Assert.Equal(new USUARIO("admin@ralvavex.com").ID_USUARIO, ana.ID_PERSONA);
            Assert.Equal("García", ana.APELLIDO1);
            Assert.DoesNotContain(personas, p => p.EMAIL == inactivo.EMAIL);
        }
    }
}
