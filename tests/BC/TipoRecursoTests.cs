/*
 * Checks how TIPO_RECURSO stores descriptions per language, how its listing filters and sorts, and
 * how deleting either removes a type or marks it BAJA. It also checks the IDIOMA and TIME_ZONE
 * lookups. Each test builds its own types tagged with a Datos.Unico mark. The listing assertions
 * pass that mark as the filter, so only those rows are counted.
 */
using System.Linq;
using RALVAVEX.GRSalas.BC;
using RALVAVEX.GRSalas.BC.Util;
using Ralsara.ExceptionManagement;
using Xunit;

namespace GRSalas.Tests.BC
{
    public class TipoRecursoTests
    {
        [Fact]
        public void DescripcionesPorIdiomaIdaYVuelta()
        {
            string marca = Datos.Unico("t");
            TIPO_RECURSO t = new TIPO_RECURSO { DESC_TIPO_RECURSO = "Pizarra " + marca };
            t.TIPO_RECURSO_IDIOMA.Add(new TIPO_RECURSO_IDIOMA { ID_IDIOMA = 2, DESC_TIPO_RECURSO = "Whiteboard " + marca });
            t.TIPO_RECURSO_IDIOMA.Add(new TIPO_RECURSO_IDIOMA { ID_IDIOMA = 1, DESC_TIPO_RECURSO = "Pizarra " + marca });
            t.Guardar();

            TIPO_RECURSO leido = new TIPO_RECURSO(t.ID_TIPO_RECURSO);
            // Descriptions come back ordered by language id, even though they were added as 2 and
            // then 1.
            Assert.Equal(new[] { 1, 2 }, leido.TIPO_RECURSO_IDIOMA.Select(d => d.ID_IDIOMA));
            Assert.Equal("en-GB", leido.TIPO_RECURSO_IDIOMA[1].IDIOMA.CULTURA);
            Assert.Equal("Whiteboard " + marca, leido.TIPO_RECURSO_IDIOMA[1].DESC_TIPO_RECURSO);
            // Listar_LeftJoin(2) shows the language-2 text for this type.
            Assert.Equal("Whiteboard " + marca, TIPO_RECURSO.Listar_LeftJoin(2).Single(e => e.Codigo == t.ID_TIPO_RECURSO).Descripcion);

            leido.DESC_TIPO_RECURSO = "Pizarra blanca " + marca;
            leido.TIPO_RECURSO_IDIOMA[0].DESC_TIPO_RECURSO = "Pizarra blanca " + marca;
            // Blanking a translated description makes Guardar drop that language row. Only one
            // description remains, and the language-2 listing then falls back to the base
            // description.
            leido.TIPO_RECURSO_IDIOMA[1].DESC_TIPO_RECURSO = "";
            leido.Guardar();
            TIPO_RECURSO releido = new TIPO_RECURSO(t.ID_TIPO_RECURSO);
            Assert.Equal("Pizarra blanca " + marca, releido.DESC_TIPO_RECURSO);
            Assert.Equal("Pizarra blanca " + marca, releido.TIPO_RECURSO_IDIOMA.Single().DESC_TIPO_RECURSO);
            Assert.Equal("Pizarra blanca " + marca, TIPO_RECURSO.Listar_LeftJoin(2).Single(e => e.Codigo == t.ID_TIPO_RECURSO).Descripcion);
        }

        [Fact]
        public void ListarFiltraPorDescripcionDelIdiomaYBajaYOrdena()
        {
            string marca = Datos.Unico("t");
            TIPO_RECURSO a = new TIPO_RECURSO { DESC_TIPO_RECURSO = "Zeta " + marca };
            a.TIPO_RECURSO_IDIOMA.Add(new TIPO_RECURSO_IDIOMA { ID_IDIOMA = 2, DESC_TIPO_RECURSO = "Alpha " + marca });
            a.Guardar();
            TIPO_RECURSO b = Datos.TipoRecurso("Beta " + marca);
            TIPO_RECURSO deBaja = new TIPO_RECURSO { DESC_TIPO_RECURSO = "Gamma " + marca, BAJA = true };
            deBaja.Guardar();

            // With language 2, type a shows its translated text Alpha and sorts before Beta. With
            // language 0, the base description Zeta is shown. The order expression "descripcion
            // desc", with lower case and a double space, still sorts descending.
            Assert.Equal(new[] { "Alpha " + marca, "Beta " + marca }, Datos.Filas<FilaTipoRecurso>(TIPO_RECURSO.Listar(marca, false, 2, "Descripcion")).Select(f => f.Descripcion));
            Assert.Equal(new[] { "Zeta " + marca, "Beta " + marca }, Datos.Filas<FilaTipoRecurso>(TIPO_RECURSO.Listar(marca, false, 0, "descripcion  desc")).Select(f => f.Descripcion));
            // The filter matches the translated description regardless of case.
            Assert.Equal(a.ID_TIPO_RECURSO, Datos.Filas<FilaTipoRecurso>(TIPO_RECURSO.Listar("ALPHA " + marca, false, 2, "Codigo")).Single().Codigo);
            // Passing true lists only deactivated types, so among the marked types only the one
            // saved with BAJA appears.
            Assert.Equal(deBaja.ID_TIPO_RECURSO, Datos.Filas<FilaTipoRecurso>(TIPO_RECURSO.Listar(marca, true, 1, "Codigo")).Single().Codigo);
            // Deactivated types are left out of Listar_LeftJoin.
            Assert.DoesNotContain(TIPO_RECURSO.Listar_LeftJoin(1), e => e.Codigo == deBaja.ID_TIPO_RECURSO);
            // A type with no description is rejected with a BusinessException.
            Assert.Throws<BusinessException>(() => new TIPO_RECURSO().Guardar());
        }

        [Fact]
        public void BorrarEliminaOSinoDaDeBaja()
        {
            TIPO_RECURSO libre = Datos.TipoRecurso(Datos.Unico("Libre"));
            libre.TIPO_RECURSO_IDIOMA.Add(new TIPO_RECURSO_IDIOMA { ID_IDIOMA = 1, DESC_TIPO_RECURSO = "Libre" });
            libre.Guardar();
            TIPO_RECURSO enSala = Datos.TipoRecurso(Datos.Unico("EnSala"));
            int sala = Datos.Sala(Datos.Edificio(Datos.Pais()).ID_EDIFICIO, "Sala");
            BaseDatos.Ejecutar("INSERT INTO sala_tipo_recurso VALUES (@p0, @p1)", sala, enSala.ID_TIPO_RECURSO);

            // ExisteRelacion is false for a type not linked to any room, so Borrar deletes the row
            // and its language descriptions. For a type linked through sala_tipo_recurso it is
            // true, and Borrar sets BAJA instead.
            Assert.False(libre.ExisteRelacion());
            libre.Borrar();
            Assert.Null(new TIPO_RECURSO(libre.ID_TIPO_RECURSO).DESC_TIPO_RECURSO);
            Assert.Empty(new TIPO_RECURSO(libre.ID_TIPO_RECURSO).TIPO_RECURSO_IDIOMA);

            Assert.True(enSala.ExisteRelacion());
            enSala.Borrar();
            Assert.True(new TIPO_RECURSO(enSala.ID_TIPO_RECURSO).BAJA);
        }

        [Fact]
        public void IdiomasYZonasHorarias()
        {
            // An unknown culture yields ID_IDIOMA 0 rather than an exception.
            Assert.Equal(0, new IDIOMA("xx-XX").ID_IDIOMA);
            Assert.Equal(1, new IDIOMA("es-ES").ID_IDIOMA);
            // Lista orders languages by description and ListaByID by id; TIME_ZONE.Listar and
            // Lista return the same number of entries.
            Assert.Equal(new[] { "English", "Español" }, IDIOMA.Lista().Select(i => i.DESC_IDIOMA));
            Assert.Equal(new[] { 1, 2 }, IDIOMA.ListaByID().Select(i => i.ID_IDIOMA));
            Assert.Equal("(UTC+01:00) Madrid", TIME_ZONE.Listar().First(z => z.Codigo == 1).Descripcion);
            Assert.Equal(TIME_ZONE.Listar().Count, TIME_ZONE.Lista().Count);
        }
    }
}
