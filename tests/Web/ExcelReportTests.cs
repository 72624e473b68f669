/*
 * Checks that the Excel export of the building search returns the rows the search found. Two
 * marked rows are seeded and the user logs in and searches by the marker. Pressing Excel answers
 * with a script that opens the report page, and the test then fetches that page directly and
 * compares its lines. Dispose removes the seeded buildings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RALVAVEX.GRSalas.BC.Util;
using Xunit;

namespace GRSalas.Tests.Web
{
    /// <summary>Exportar a Excel desde BuscarEdificio (Includes/ExcelReport.aspx).</summary>
    public class ExcelReportTests : IDisposable
    {
        private const string C = Navegador.Contenido;
        private readonly string marca = Guid.NewGuid().ToString("N");
        private readonly Navegador nav = new Navegador();

        public void Dispose()
        {
            BaseDatos.Ejecutar("DELETE FROM edificio WHERE desc_edificio LIKE @p0", "%" + marca);
            nav.Dispose();
        }

        [Fact]
        public void ExcelDescargaLasFilasBuscadas()
        {
            // The address holds a ';', the field separator, so the expected output has it quoted.
            // ToList runs both inserts now, before the search. Without it, the lazy Select would
            // insert only when ids is indexed during the final assertion.
            var ids = new[] { "A", "B" }.Select(n => BaseDatos.Escalar("INSERT INTO edificio (desc_edificio, direccion, id_pais, id_time_zone) " +
                "VALUES (@p0, 'Calle; 1', 2, 2) RETURNING id_edificio", n + " " + marca)).ToList();
            nav.IniciarSesion();
            nav.Get("/BuscarEdificio.aspx");
            // The search post must come first, because the Excel post is sent on the form of the
            // page the search returned.
            nav.Post(new Dictionary<string, string> { [C + "txtNombre"] = marca, [C + "ToolbarBusqueda$btnBuscar"] = "Buscar" });
            nav.Post(new Dictionary<string, string> { [C + "ToolbarBusqueda$btnExcel"] = "Excel" });
            Assert.Contains("window.open('Includes/ExcelReport.aspx'", nav.Html);

            nav.Get("/Includes/ExcelReport.aspx");

            // The attachment disposition makes a browser save the response as a file instead of
            // showing it.
            Assert.Equal("attachment", nav.Respuesta.Content.Headers.ContentDisposition.DispositionType);
            // A leading byte order mark (U+FEFF) is stripped, and splitting on CRLF with
            // RemoveEmptyEntries keeps a trailing newline from adding a blank line.
            string[] filas = nav.Html.TrimStart('\uFEFF').Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(new[]
            {
                "Codigo;Descripcion;Direccion;IdPais;ZonaHoraria;Baja",
                ids[0] + ";A " + marca + ";\"Calle; 1\";2;(UTC+00:00) Londres;False",
                ids[1] + ";B " + marca + ";\"Calle; 1\";2;(UTC+00:00) Londres;False"
            }, filas);
        }
    }
}
