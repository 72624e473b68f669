/*
 * Exercises the full life of a user's PREFERENCIAS record. Saving without a building is refused. A
 * saved record reloads with its building, room, time zone and language. Clearing the room and
 * language persists as nulls, and Borrar removes the row.
 */
using RALVAVEX.GRSalas.BC;
using Ralsara.ExceptionManagement;
using Xunit;

namespace GRSalas.Tests.BC
{
    public class PreferenciasTests
    {
        [Fact]
        public void GuardarLeerActualizarYBorrar()
        {
            string email = Datos.Unico("pref") + "@x.com";
            // An email with no stored preferences still builds an object, but its EMAIL_USUARIO
            // stays null; the test uses this to detect absence here and again after Borrar.
            Assert.Null(new PREFERENCIAS(email).EMAIL_USUARIO);
            PREFERENCIAS sinEdificio = new PREFERENCIAS { EMAIL_USUARIO = email };
            Assert.Contains("edificio", Assert.Throws<BusinessException>(() => sinEdificio.Guardar()).Message);

            int pais = Datos.Pais();
            EDIFICIO edificio = Datos.Edificio(pais);
            int sala = Datos.Sala(edificio.ID_EDIFICIO, "Sala");
            PREFERENCIAS p = new PREFERENCIAS { EMAIL_USUARIO = email };
            p.EDIFICIO = new EDIFICIO { ID_EDIFICIO = edificio.ID_EDIFICIO };
            p.SALA = new SALA { ID_SALA = sala };
            p.TIME_ZONE = new TIME_ZONE { ID_TIME_ZONE = 3 };
            p.IDIOMA = new IDIOMA { ID_IDIOMA = 2 };
            p.Guardar();

            PREFERENCIAS leida = new PREFERENCIAS(email);
            Assert.Equal(email, leida.EMAIL_USUARIO);
            // Only ID_EDIFICIO was set before saving, so getting the country back on EDIFICIO
            // shows the constructor loads the related building; likewise language 2 returns with
            // culture en-GB.
            Assert.Equal(pais, leida.EDIFICIO.ID_PAIS);
            Assert.Equal(edificio.ID_EDIFICIO, leida.ID_EDIFICIO);
            Assert.Equal(sala, leida.ID_SALA);
            Assert.Equal(3, leida.ID_TIME_ZONE);
            Assert.Equal("en-GB", leida.IDIOMA.CULTURA);

            leida.SALA = null;
            leida.IDIOMA = null;
            // Setting SALA and IDIOMA to null and saving clears them in storage, while the
            // untouched time zone survives.
            leida.Guardar();
            PREFERENCIAS releida = new PREFERENCIAS(email);
            Assert.Null(releida.ID_SALA);
            Assert.Null(releida.IDIOMA);
            Assert.Equal(3, releida.TIME_ZONE.ID_TIME_ZONE);

            releida.Borrar();
            Assert.Null(new PREFERENCIAS(email).EMAIL_USUARIO);
        }
    }
}
