/*
 * Database tests for buildings and rooms. They cover the filters and order strings of each
 * listing, the messages Guardar throws when rules break, Borrar deleting a free row or marking it
 * BAJA when related rows exist, and the country list built from rooms. Each test uses its own
 * random country and unique names from Datos, so listings only see that test's rows.
 */
using System.Linq;
using RALVAVEX.GRSalas.BC;
using RALVAVEX.GRSalas.BC.Util;
using RALVAVEX.GRSalas.BC.WSRalvavexBuscador;
using Ralsara.ExceptionManagement;
using Xunit;

namespace GRSalas.Tests.BC
{
    public class EdificioSalaTests
    {
        [Fact]
        public void EdificioGuardarYListarFiltraYOrdena()
        {
            int pais = Datos.Pais();
            string marca = Datos.Unico("e");
            EDIFICIO b = Datos.Edificio(pais, "B " + marca, 2);
            EDIFICIO a = Datos.Edificio(pais, "A " + marca, 1);
            EDIFICIO deBaja = Datos.Edificio(pais, "C " + marca);
            deBaja.BAJA = true;
            deBaja.REPETICION_DIAS = 7;
            deBaja.DIRECCION = "Calle Mayor 1";
            deBaja.Guardar();

            // The BAJA building is left out. The order string with a double space still sorts by
            // name, and A comes before B although A was saved second.
            Assert.Equal(new[] { a.ID_EDIFICIO, b.ID_EDIFICIO }, Datos.Filas<FilaEdificio>(EDIFICIO.Listar("", false, pais, null, "Descripcion  asc")).Select(f => f.Codigo));
            // Filtering by the shared mark alone, across every country, finds both buildings.
            // Descending order puts B first.
            Assert.Equal(new[] { b.ID_EDIFICIO, a.ID_EDIFICIO }, Datos.Filas<FilaEdificio>(EDIFICIO.Listar(marca, false, null, null, "descripcion desc")).Select(f => f.Codigo));
            // The upper-case mark still matches, so the text filter ignores case. Zone 2 keeps
            // only B.
            FilaEdificio fila = Datos.Filas<FilaEdificio>(EDIFICIO.Listar(marca.ToUpper(), false, pais, 2, "ZonaHoraria")).Single();
            Assert.Equal(b.ID_EDIFICIO, fila.Codigo);
            Assert.Equal("(UTC+00:00) Londres", fila.ZonaHoraria);
            Assert.Equal(pais, fila.IdPais);
            // With the BAJA flag set to true, only the retired building is listed.
            Assert.Equal("Calle Mayor 1", Datos.Filas<FilaEdificio>(EDIFICIO.Listar("", true, pais, null, "Codigo")).Single().Direccion);
            // ListarEdificios returns entities rather than rows, with the same name order and the
            // same exclusion of BAJA buildings.
            Assert.Equal(new[] { a.DESC_EDIFICIO, b.DESC_EDIFICIO }, EDIFICIO.ListarEdificios("", false, pais, null).Select(e => e.DESC_EDIFICIO));

            EDIFICIO leido = new EDIFICIO(deBaja.ID_EDIFICIO);
            Assert.True(leido.BAJA);
            Assert.Equal(7, leido.REPETICION_DIAS);
            // REPETICION_VECES was never set and reads back as null.
            Assert.Null(leido.REPETICION_VECES);
        }

        [Fact]
        public void EdificioGuardarRechazaReglasRotas()
        {
            // Breaks every rule at once. All four messages appear in one exception, so Guardar
            // reports them together rather than stopping at the first.
            EDIFICIO e = new EDIFICIO { DESC_EDIFICIO = " ", ID_PAIS = -1, ID_TIME_ZONE = -1, REPETICION_VECES = -2 };
            string mensaje = Assert.Throws<BusinessException>(() => e.Guardar()).Message;
            Assert.Contains("nombre", mensaje);
            Assert.Contains("país", mensaje);
            Assert.Contains("zona horaria", mensaje);
            Assert.Contains("negativos", mensaje);
            // A failed save leaves the id at 0.
            Assert.Equal(0, e.ID_EDIFICIO);
        }

        [Fact]
        public void EdificioBorrarEliminaOSinoDaDeBaja()
        {
            int pais = Datos.Pais();
            EDIFICIO libre = Datos.Edificio(pais);
            EDIFICIO conSala = Datos.Edificio(pais);
            Datos.Sala(conSala.ID_EDIFICIO, "Sala");
            EDIFICIO conPreferencia = Datos.Edificio(pais);
            // A preference also counts as a relation, just as a room does.
            new PREFERENCIAS { EMAIL_USUARIO = Datos.Unico("p"), EDIFICIO = conPreferencia }.Guardar();

            Assert.False(libre.ExisteRelaciones());
            libre.Borrar();
            // A deleted building reads back with a null description.
            Assert.Null(new EDIFICIO(libre.ID_EDIFICIO).DESC_EDIFICIO);
            foreach (EDIFICIO e in new[] { conSala, conPreferencia })
            {
                Assert.True(e.ExisteRelaciones());
                e.Borrar();
                Assert.True(new EDIFICIO(e.ID_EDIFICIO).BAJA);
            }
            Assert.Equal(2, Datos.Filas<FilaEdificio>(EDIFICIO.Listar("", true, pais, null, "Codigo")).Count);
        }

        [Fact]
        public void SalaListarFiltraPorCadaCriterioYOrdena()
        {
            int pais = Datos.Pais();
            EDIFICIO e1 = Datos.Edificio(pais, "E1");
            EDIFICIO e2 = Datos.Edificio(pais, "E2");
            int normal = Datos.Sala(e1.ID_EDIFICIO, "Normal");
            int video = Datos.Sala(e1.ID_EDIFICIO, "Video", "F", video: true);
            int audio = Datos.Sala(e2.ID_EDIFICIO, "Audio", "E", audiovisual: true);
            int baja = Datos.Sala(e2.ID_EDIFICIO, "Baja", baja: true);
            TIPO_RECURSO proyector = Datos.TipoRecurso(Datos.Unico("Proyector"));
            BaseDatos.Ejecutar("INSERT INTO sala_tipo_recurso VALUES (@p0, @p1)", audio, proyector.ID_TIPO_RECURSO);

            // The parameters follow SALA.Listar: text, country, building, type, resource, BAJA,
            // video, audiovisual and order.
            System.Func<int?, char?, int?, bool, bool?, bool?, string, int[]> listar = (edificio, tipo, recurso, deBaja, v, a, orden) =>
                Datos.Filas<FilaSala>(SALA.Listar("", pais, edificio, tipo, recurso, deBaja, v, a, orden)).Select(f => f.Codigo).ToArray();

            // The BAJA room is excluded, and the rest are sorted by name: Audio, Normal, Video.
            Assert.Equal(new[] { audio, normal, video }, listar(null, null, null, false, null, null, "Descripcion"));
            // False for video and audiovisual filters nothing, just like null, since all three
            // rooms come back.
            Assert.Equal(new[] { video, normal, audio }, listar(null, null, null, false, false, false, "descripcion  desc"));
            Assert.Equal(new[] { normal, video }, listar(e1.ID_EDIFICIO, null, null, false, null, null, "Descripcion"));
            Assert.Equal(new[] { video }, listar(null, 'F', null, false, null, null, "Descripcion"));
            Assert.Equal(new[] { video }, listar(null, null, null, false, true, null, "Descripcion"));
            Assert.Equal(new[] { audio }, listar(null, null, null, false, null, true, "Descripcion"));
            Assert.Equal(new[] { audio }, listar(null, null, proyector.ID_TIPO_RECURSO, false, null, null, "Descripcion"));
            // Only the retired room is returned when BAJA is true.
            Assert.Equal(new[] { baja }, listar(null, null, null, true, null, null, "Descripcion"));
            // Sorting on two keys puts E2's Audio first, then E1's rooms with Video before Normal.
            Assert.Equal(new[] { audio, video, normal }, listar(null, null, null, false, null, null, "Edificio desc, Descripcion desc"));

            // "vid" matches part of the name "Video".
            FilaSala fila = Datos.Filas<FilaSala>(SALA.Listar("vid", pais, null, null, null, false, null, null, "Codigo")).Single();
            Assert.Equal("F", fila.TipoSala);
            Assert.Equal("E1", fila.Edificio);
            Assert.True(fila.Video);
            // ListarSalasEdificio leaves out E2's BAJA room.
            Assert.Equal(new[] { "Audio" }, SALA.ListarSalasEdificio(e2.ID_EDIFICIO).Select(s => s.DESC_SALA));
        }

        [Fact]
        public void SalaGuardarSustituyeSusRecursosYBorrarEliminaOSinoDaDeBaja()
        {
            int edificio = Datos.Edificio(Datos.Pais()).ID_EDIFICIO;
            int[] tipos = { Datos.TipoRecurso(Datos.Unico("A")).ID_TIPO_RECURSO, Datos.TipoRecurso(Datos.Unico("B")).ID_TIPO_RECURSO };
            SALA sala = new SALA { DESC_SALA = " " };
            // A blank name and a missing building are both reported.
            string mensaje = Assert.Throws<BusinessException>(() => sala.Guardar()).Message;
            Assert.Contains("nombre", mensaje);
            Assert.Contains("edificio", mensaje);

            // The initializer adds to the list SALA already holds, so TIPOS_RECURSO starts out
            // non-null.
            sala = new SALA { DESC_SALA = "Sala", ID_EDIFICIO = edificio, TIPO_SALA = "E", TIPOS_RECURSO = { tipos[0] } };
            sala.Guardar();
            sala.TIPOS_RECURSO = new System.Collections.Generic.List<int> { tipos[1] };
            // The second save replaces the room's resource types instead of adding to them.
            sala.Guardar();
            SALA leida = new SALA(sala.ID_SALA);
            Assert.Equal("E", leida.TIPO_SALA);
            Assert.Equal(new[] { tipos[1] }, leida.TIPOS_RECURSO);

            int reservada = Datos.Sala(edificio, "Reservada");
            // A reservation makes the room related, so Borrar only marks it BAJA.
            BaseDatos.Ejecutar("INSERT INTO reserva (id_sala, email_usuario) VALUES (@p0, 'x@x.com')", reservada);
            sala.Borrar();
            Assert.Null(new SALA(sala.ID_SALA).DESC_SALA);
            new SALA(reservada).Borrar();
            Assert.True(new SALA(reservada).BAJA);
        }

        [Fact]
        public void ListarPaisesConSalasDaLosPaisesConSalas()
        {
            int conSalas = Datos.Pais();
            int sinSalas = Datos.Pais();
            Datos.Sala(Datos.Edificio(conSalas).ID_EDIFICIO, "Sala");
            Datos.Sala(Datos.Edificio(sinSalas).ID_EDIFICIO, "Sala de baja", baja: true);
            WsPais[] paises = { new WsPais { ID_PAIS = sinSalas, DESC_PAIS = "Sin" }, new WsPais { ID_PAIS = conSalas, DESC_PAIS = "Con" } };

            // Null input gives null.
            Assert.Null(SALA.ListarPaisesConSalas(null));
            // The country whose only room is BAJA is left out.
            Assert.Equal(new[] { "Con" }, SALA.ListarPaisesConSalas(paises).Select(p => p.DESC_PAIS));
        }
    }
}
