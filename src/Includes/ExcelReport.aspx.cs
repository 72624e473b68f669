/*
 * Turns the list a search left in the session into a semicolon-separated CSV download.
 * TipoElemento finds the element type, and EsSimple keeps its scalar properties as columns. Celda
 * formats and quotes each value, and the header row uses the property names. The bytes are written
 * with a UTF-8 byte order mark, and the response is ended so no page markup follows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

/// <summary>
/// Envía como hoja de cálculo (CSV separado por ';', UTF-8) el listado que la búsqueda dejó en
/// Session["__dataToExportToExcel__"]: una columna por propiedad pública simple, una fila por elemento.
/// Sin listado, muestra la página que lo dice.
/// </summary>
public class Includes_ExcelReport : PageBase
{
    #region "Eventos página"

    /// <summary>Escribe el listado como descarga Listado.csv.</summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        IEnumerable datos = Session["__dataToExportToExcel__"] as IEnumerable;
        // A string is itself an IEnumerable of characters, so it is excluded along with a missing
        // value; the page then renders normally.
        if (datos == null || datos is string)
        {
            return;
        }

        // For FilaEdificio the columns would be Codigo, Descripcion, Direccion, IdPais,
        // ZonaHoraria and Baja; indexers and complex properties are skipped.
        PropertyInfo[] columnas = TipoElemento(datos).GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.GetIndexParameters().Length == 0 && EsSimple(p.PropertyType)).ToArray();
        StringBuilder csv = new StringBuilder();
        csv.Append(string.Join(";", columnas.Select(c => Celda(c.Name)))).Append("\r\n");
        foreach (object fila in datos)
        {
            csv.Append(string.Join(";", columnas.Select(c => Celda(c.GetValue(fila, null))))).Append("\r\n");
        }

        // Clear discards any output already buffered, so the file is the whole body.
        Response.Clear();
        Response.ContentType = "text/csv";
        Response.Charset = "utf-8";
        Response.AddHeader("Content-Disposition", "attachment; filename=Listado.csv");
        Response.BinaryWrite(Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes(csv.ToString())).ToArray());
        Response.End();
    }

    #endregion

    #region "Métodos privados"

    /// <summary>
    /// The type comes from an IQueryable's ElementType, else from an IEnumerable&lt;T&gt; the list
    /// implements, else from the first non-null item. An empty untyped list yields object, which
    /// has no public properties, so no columns appear.
    /// </summary>
    private static Type TipoElemento(IEnumerable datos)
    {
        IQueryable consulta = datos as IQueryable;
        if (consulta != null)
        {
            return consulta.ElementType;
        }

        Type generico = datos.GetType().GetInterfaces().Concat(new[] { datos.GetType() })
            .FirstOrDefault(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>));
        if (generico != null && generico.GetGenericArguments()[0] != typeof(object))
        {
            return generico.GetGenericArguments()[0];
        }

        object primero = datos.Cast<object>().FirstOrDefault(o => o != null);
        return primero != null ? primero.GetType() : typeof(object);
    }

    private static bool EsSimple(Type tipo)
    {
        // Unwrapping lets nullable types such as int? count as simple.
        tipo = Nullable.GetUnderlyingType(tipo) ?? tipo;
        return tipo.IsPrimitive || tipo.IsEnum || tipo == typeof(string) || tipo == typeof(decimal)
            || tipo == typeof(DateTime) || tipo == typeof(TimeSpan) || tipo == typeof(Guid);
    }

    /// <summary>Valor como celda (entre comillas si hace falta).</summary>
    private static string Celda(object valor)
    {
        string texto = Convert.ToString(valor, CultureInfo.CurrentCulture) ?? string.Empty;
        // Values containing a separator, quote or line break are quoted with inner quotes doubled,
        // so a"b;c becomes "a""b;c".
        if (texto.IndexOfAny(new[] { ';', '"', '\r', '\n' }) >= 0)
        {
            texto = "\"" + texto.Replace("\"", "\"\"") + "\"";
        }

        return texto;
    }

    #endregion
}
